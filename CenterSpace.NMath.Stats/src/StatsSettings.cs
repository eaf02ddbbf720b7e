/*
 * Holds process-wide settings for the Stats namespace: the marker for a missing value of each data
 * type, the format strings and precision used for display, and the bias and sorting types. Each
 * setting pairs a public default with a private static field that its property reads and writes,
 * and RestoreDefaults copies every default back. Because every member is static, a change made
 * anywhere affects each later reader in the process.
 */
using System;
using CenterSpace.NMath.Core;
namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Stats Namespace settings.
  /// </summary>
  /// <remarks>
  /// <para>The <see cref="StatsSettings" /> class provides settings for the 
  /// Stats namespace components such as <see cref="DataFrame" />,
  /// <see cref="DataSeries" /> etc. The formatting settings specify how 
  /// the data should be formatted in columns, missing values are treated,
  /// bias and sorting type (ascending/descending).</para>
  /// </remarks>
  public class StatsSettings {
    /// <summary>
    /// NaN compares unequal to everything, itself included, so an == test against this marker is
    /// always false; double.IsNaN finds it.
    /// </summary>
    static public readonly double DEFAULT_NUMERIC_MISSING_VALUE = double.NaN;
    static public readonly int DEFAULT_INTEGER_MISSING_VALUE = int.MinValue;
    static public readonly string DEFAULT_STRING_MISSING_VALUE = ".";
    static public readonly DateTime DEFAULT_DATETIME_MISSING_VALUE = DateTime.MinValue;
    static public readonly object DEFAULT_GENERIC_MISSING_VALUE = null;
    static public readonly int DEFAULT_FLOAT_PRECISION = 4;
    static public readonly string DEFAULT_NUMERIC_FORMAT = "F4";
    static public readonly string DEFAULT_DATETIME_FORMAT = "d";
    static public readonly string DEFAULT_INTEGER_FORMAT = "G";
    static public readonly BiasType DEFAULT_BIAS_TYPE = BiasType.Biased;
    /// <summary>
    /// Unlike the other defaults this field is not readonly, so RestoreDefaults restores whatever
    /// value it holds at that time.
    /// </summary>
    static public SortingType DEFAULT_SORTING_TYPE = SortingType.Ascending;
    static private double numericMissingValue_ = DEFAULT_NUMERIC_MISSING_VALUE;
    static private int integerMissingValue_ = DEFAULT_INTEGER_MISSING_VALUE;
    static private string stringMissingValue_ = DEFAULT_STRING_MISSING_VALUE;
    static private DateTime dateTimeMissingValue_ = DEFAULT_DATETIME_MISSING_VALUE;
    static private object genericMissingValue_ = DEFAULT_GENERIC_MISSING_VALUE;
    static private int floatPrecision_ = DEFAULT_FLOAT_PRECISION;
    static private string numericFormat_ = DEFAULT_NUMERIC_FORMAT;
    static private string dateTimeFormat_ = DEFAULT_DATETIME_FORMAT;
    static private string integerFormat_ = DEFAULT_INTEGER_FORMAT;
    /// <summary>
    /// These are the strings ParseAsMissing treats as missing; the list is separate from
    /// StringMissingValue, so changing that property does not change parsing.
    /// </summary>
    static private string[] PARSE_AS_MISSING = new string[] { 
      "?", "NA", "N/A", "." };
    static private BiasType biasType_ = DEFAULT_BIAS_TYPE;
    static private SortingType sortingType_ = DEFAULT_SORTING_TYPE;

    static public double NumericMissingValue {
      get {
        return numericMissingValue_;
      }
      set {
        numericMissingValue_ = value;
      }
    }

    static public int IntegerMissingValue {
      get {
        return integerMissingValue_;
      }
      set {
        integerMissingValue_ = value;
      }
    }

    static public string StringMissingValue {
      get {
        return stringMissingValue_;
      }
      set {
        stringMissingValue_ = value;
      }
    }

    static public DateTime DateTimeMissingValue {
      get {
        return dateTimeMissingValue_;
      }
      set {
        dateTimeMissingValue_ = value;
      }
    }

    static public object GenericMissingValue {
      get {
        return genericMissingValue_;
      }
      set {
        genericMissingValue_ = value;
      }
    }

    /// <summary>
    /// Kept separately from NumericFormat; the default F4 and a precision of 4 agree, but setting
    /// one does not update the other.
    /// </summary>
    static public int FloatPrecision {
      get {
        return floatPrecision_;
      }
      set {
        floatPrecision_ = value;
      }
    }

    static public string NumericFormat {
      get {
        return numericFormat_;
      }
      set {
        numericFormat_ = value;
      }
    }

    static public string IntegerFormat {
      get {
        return integerFormat_;
      }
      set {
        integerFormat_ = value;
      }
    }

    static public string DateTimeFormat {
      get {
        return dateTimeFormat_;
      }
      set {
        dateTimeFormat_ = value;
      }
    }

    static public BiasType Bias {
      get {
        return biasType_;
      }
      set {
        biasType_ = value;
      }
    }

    static public SortingType Sorting {
      get {
        return sortingType_;
      }
      set {
        sortingType_ = value;
      }
    }

    /// <summary>
    /// Resets every setting to its DEFAULT_ value; the setters do no checking, so this is how a
    /// null format or marker is undone.
    /// </summary>
    static public void RestoreDefaults() {
      numericMissingValue_ = DEFAULT_NUMERIC_MISSING_VALUE;
      integerMissingValue_ = DEFAULT_INTEGER_MISSING_VALUE;
      stringMissingValue_ = DEFAULT_STRING_MISSING_VALUE;
      dateTimeMissingValue_ = DEFAULT_DATETIME_MISSING_VALUE;
      genericMissingValue_ = DEFAULT_GENERIC_MISSING_VALUE;
      floatPrecision_ = DEFAULT_FLOAT_PRECISION;
      numericFormat_ = DEFAULT_NUMERIC_FORMAT;
      dateTimeFormat_ = DEFAULT_DATETIME_FORMAT;
      integerFormat_ = DEFAULT_INTEGER_FORMAT;
      biasType_ = DEFAULT_BIAS_TYPE;
      sortingType_ = DEFAULT_SORTING_TYPE;
    }

    static internal bool ParseAsMissing(object obj) {
      // Null throws instead of counting as missing.
      if (obj == null) {
        throw new InvalidArgumentException("Cannot parse null");
      }

      // Upper-casing with the current culture makes the match case-insensitive, so na and n/a
      // match; surrounding spaces are not trimmed, so " NA" does not.
      string str = obj.ToString().ToUpper();
      for (int i = 0; i < PARSE_AS_MISSING.Length; i++) {
        if (PARSE_AS_MISSING[i] == str) return true;
      }
      return false;
    }
  }
}
