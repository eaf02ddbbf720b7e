/*
 * Holds process-wide regional formatting state: a fixed table of supported LCIDs with display
 * names, plus the decimal separator, record separator and date-time pattern for the selected
 * locale. SetLoacleVariables must run before the separator and format properties are read; until
 * then they are null and IsCommaSeperator is false. GetKey maps a display name back to its LCID,
 * and IsLocaleSupported checks an LCID against the table. It also declares coredll.dll entry
 * points for setting the system LCID and power state.
 */
using System;
using System.Collections.Generic;

namespace Modulus
{
    #region Enums
    /// <summary>
    /// Values are Windows LCIDs for locales that use a comma as decimal separator.
    /// </summary>
    public enum CommaLocales
    {
        DutchBelgium = 2067,
        FrenchFrance = 1036,
        GermanGermany = 1031,
        ItalianItaly = 1040,
        SpanishSpain = 3082,
        /// <summary>
        /// SetLoacleVariables folds 1034 into 3082, so it never becomes the current LCID.
        /// </summary>
        SpanishSpainTraditional = 1034
    }
    public enum PeriodLocales
    {
        EnglishUS = 1033
    }
    #endregion

    public static class RegionalSettings
    {
        #region Globals
        private static readonly Dictionary<int, string> appLocales = new Dictionary<int, string>();
        /// <summary>
        /// GetKey returns this when no display name matches; 1033 equals PeriodLocales.EnglishUS.
        /// </summary>
        public static readonly int GetApplicationDefaultLocaleLCID = 1033;
        private static int applicationCurrentLocaleLCID;
        private static bool isCommaSeperator;
        /// <summary>
        /// Only the public setter changes this; nothing in this class reads it.
        /// </summary>
        private static bool isOSAndAppLocaleSame = false;
        private static string decimalSeperator;
        private static string recordSeparator;
        private static string dateTimeFormat;

        public enum SetSystemPowerStateAction
        {
            POWER_STATE_ON = 0x00010000,
            POWER_STATE_OFF = 0x00020000,
            POWER_STATE_SUSPEND = 0x00200000,
            POWER_FORCE = 0x00001000,
            POWER_STATE_RESET = 0x00800000
        };
        /// <summary>
        /// Nothing in this class calls these native entry points.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Coredll.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool SetSystemDefaultLCID(int Locale);
        [System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError = true)]
        public static extern int SetSystemPowerState(string psState, int StateFlags, int Options);

        #endregion

        #region Constructor
        static RegionalSettings()
        {
            // Keys are the enum values in hex, e.g. 0x813 = 2067 (DutchBelgium) and 0xC0A = 3082
            // (SpanishSpain); 1034 has no entry.
            appLocales.Add(0x813, "Dutch (Belgium)");
            appLocales.Add(0x409, "English (US)");
            appLocales.Add(0x40c, "French (France)");
            appLocales.Add(0x407, "German (Germany)");
            appLocales.Add(0x410, "Italian (Italy)");
            appLocales.Add(0xC0A, "Spanish (Spain)");
        }
        #endregion

        #region Public Properties
        public static string DecimalSeperator
        {
            get
            {
                return decimalSeperator;
            }
        }

        public static string RecordSeparator
        {
            get
            {
                return recordSeparator;
            }
        }

        public static bool IsCommaSeperator
        {
            get
            {
                return isCommaSeperator;
            }
        }

        public static bool IsOSAndAppLocaleSame
        {
            get { return isOSAndAppLocaleSame; }
            set { isOSAndAppLocaleSame = value; }
        }

        /// <summary>
        /// Returns the shared dictionary itself, so callers can change the table every method here
        /// reads.
        /// </summary>
        public static Dictionary<int, string> AppLocales
        {
            get { return appLocales; }
        }

        public static int ApplicationCurrentLocaleLCID
        {
            get { return applicationCurrentLocaleLCID; }
        }

        public static string DateTimeFormat
        {
            get { return dateTimeFormat; }
        }
        #endregion

        #region Public Methods
        public static bool IsLocaleSupported(int LCID)
        {
            // 0x40A (1034) is accepted although it is not in the table, because SetLoacleVariables
            // maps it to 3082.
            return (appLocales.ContainsKey(LCID) || (LCID == 0x40A));
        }

        public static void SetLoacleVariables(int lcid)
        {
            // Example: passing 1034 stores 3082, so ApplicationCurrentLocaleLCID reports 3082 and
            // the Spanish date format is used.
            if (lcid == (int)CommaLocales.SpanishSpainTraditional)
            {
                applicationCurrentLocaleLCID = (int)CommaLocales.SpanishSpain;
            }
            else
            {
                applicationCurrentLocaleLCID = lcid;
            }

            // Comma defaults are set first; only the EnglishUS case overrides them.
            isCommaSeperator = true;
            decimalSeperator = ",";
            recordSeparator = ";";
            // An LCID with no case keeps the comma defaults but leaves dateTimeFormat at its
            // previous value, which is null on the first call.
            switch (applicationCurrentLocaleLCID)
            {
                case (int)CommaLocales.FrenchFrance:
                    dateTimeFormat = "j/m/aaaa hh:mm:ss";
                    break;
                case (int)CommaLocales.GermanGermany:
                    dateTimeFormat = "T.M.JJJJ hh:mm:ss";
                    break;
                case (int)PeriodLocales.EnglishUS:
                    isCommaSeperator = false;
                    decimalSeperator = ".";
                    recordSeparator = ",";
                    dateTimeFormat = "m/d/yyyy hh:mm:ss AM/PM";
                    break;
                case (int)CommaLocales.ItalianItaly:
                    dateTimeFormat = "g/m/aaaa hh:mm:ss";
                    break;
                case (int)CommaLocales.DutchBelgium:
                    dateTimeFormat = "d/m/jjjj uu:mm:ss";
                    break;
                case (int)CommaLocales.SpanishSpain:
                    dateTimeFormat = "d/m/aaaa hh:mm:ss";
                    break;
            }
        }

        /// <summary>
        /// Matches names case-insensitively with the invariant culture, e.g. "english (us)" returns
        /// 0x409 = 1033.
        /// </summary>
        public static int GetKey(string value)
        {
            foreach (KeyValuePair<int, string> entry in AppLocales)
            {
                if (String.Compare(value, entry.Value, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    return entry.Key;
            }
            // An unmatched name, including null, falls back to 1033.
            return GetApplicationDefaultLocaleLCID;
        }
        #endregion
    }
}
