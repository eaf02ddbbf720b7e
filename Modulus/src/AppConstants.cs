/*
 * Holds fixed strings for the application: configuration and log path pieces, the log
 * configuration file name, the names of the locale settings nodes, and message text for locale
 * changes and result loading. The fields are static readonly rather than const, so their values
 * are read from this class at run time.
 */
using System;

namespace Modulus
{
	/// <summary>
	/// Contains all the constants for the application.
	/// </summary>
	public static class AppConstants
	{
		#region Path Constants
		/// <summary>
		/// The PC path starts with a backslash, as LogsPath does, while the CE path starts with a
		/// folder name and has no leading separator.
		/// </summary>
		public static readonly String ConfigPathPC = "\\Valvabex\\Instinct";		
		public static readonly String ConfigPathCE = "Hard Disk\\Modulus Microplate";
		public static readonly String LogsPath = "\\Logs";
		/// <summary>
		/// Unlike LogsPath, this is a property name and not a path piece.
		/// </summary>
		public static readonly String LogsPathProp = "LogsPath";
		public static readonly String Log4NetConfigFileName = "log.config.xml";		
		#endregion

		#region Locale Constants
		public static readonly String LocaleNotSupportedHeader = "Unsupported Locale";
		/// <summary>
		/// PC and CE variants differ in outcome: the PC text keeps the application running, while
		/// the CE text announces a reboot.
		/// </summary>
		public static readonly String LocaleNotSupportedMsgPC = "Instinct doesn't support current locale of your OS. By defualt English (United States) locale will be selected for the application. You can select any other supporting locale from Tools tab.";
		public static readonly String LocaleNotSupportedMsgCE = "Instinct doesn't support current locale of your OS. By defualt English (United States) locale will be set as OS locale.  Device will REBOOT now. You can select any other supporting locale from application Tools tab after REBOOT.";
		/// <summary>
		/// Both restart warnings begin with a space, so they read correctly only when the selected
		/// locale's name is placed directly in front of them.
		/// </summary>
		public static readonly String RestartWarningPC = " locale selected. Changing locale requires application to restart. Do you want to continue?";
		public static readonly String RestartWarningCE = " locale selected. Changing locale requires instrument to restart. Do you want to continue?";
		public static readonly String LocaleSettingsNode = "LocaleSettings";
		public static readonly String SelectedLocaleNode = "SelectedLocale";
		public static readonly String LocaleChangeDialogHeader = "Locale Change";
		public static readonly String ResultLoadErrorHeader = "Result Load Error";
		/// <summary>
		/// These three messages each restrict a function to a locale condition; only the first
		/// names a specific locale, en-US.
		/// </summary>
		public static readonly String ResultLoadErrorMsg = "File created in previous version of software can only be opened in English (en-US) locale.";
		public static readonly String OSMismatchErrorMsg = "You are running application in locale other than OS locale. Export to Excel functionality is not supported.";
		public static readonly String LanguagePackErrorMsg = "Language pack for current locale settings is not installed. Export to Excel functionality is not supported.";
		#endregion
	}
}
