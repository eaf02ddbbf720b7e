using System;
using System.Text;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Structure that stores the levels and data associated with a factor.
  /// </summary>
  // Design
  // * Levels stores the unique set of values that characterize the factor.  The
  // encoding of the data is such that Data[n] is an index into Levels.
  // * Because Levels is an object vector, we are using index based equality.  Combining
  // Factors is not a simple operation because the levels from two different factors
  // rarely line up.
  // * This structure is not immutable because users will need to change a data point or
  // two from time to time.

  [Serializable]
  public class Factor : ICloneable {
    /// <summary>
    /// Construct a factor based on the supplied category levels and data.
    /// </summary>
    /// <param name="levels">List of unique categories associated with this factor.</param>
    /// <param name="data">Categorical data stored.</param>

    public Factor(object[] levels, int[] data)
    : this(levels, data, "") {
    }

    /// <summary>
    /// Each constructor writes name_ itself. The initializer only matters for the private
    /// parameterless constructor that Clone uses, and Clone then overwrites it.
    /// </summary>
    protected string name_ = "";

    /// <summary>
    /// Construct a factor based on the supplied category levels and data and name.
    /// </summary>
    /// <param name="levels">List of unique categories associated with this factor.</param>
    /// <param name="data">Categorical data.</param>
    /// <param name="name">Name of the factor.</param>

    public Factor(object[] levels, int[] data, string name) {
      // Only the upper bound is checked. IntArray.MaxValue gives the largest code, and that code
      // has to be a valid index into levels.
      if (IntArray.MaxValue(data) >= levels.Length) {
        throw new InvalidArgumentException("Invalid Factor: " +
            "Categorical vector contains an invalid level.");
      }

      // Both arrays are stored by reference and not copied, so later changes the caller makes to
      // them are visible through Data and Levels.
      levels_ = levels;
      data_ = data;
      name_ = name;
    }
    /// <summary>
    /// Construct a factor based on the supplied category data.
    /// </summary>
    /// <param name="values">Categorical values used to build the factor levels and data.</param>

    public Factor(object[] values)
    : this(values, "") {
    }
    /// <summary>
    /// Construct a factor based on the supplied category data and name.
    /// </summary>
    /// <param name="values">Categorical values used to build the factor levels and data.</param>
    /// <param name="name">Name of the factor.</param>

    public Factor(object[] values, string name) {
      // The sorted set fails with InvalidOperationException when the values cannot be compared
      // with each other. In that case the catch builds the levels from a hash set instead and
      // matches them by Equals.
      try {
        Set uniqueLevels = new Set(values, SetType.SortedSet);
        levels_ = new object[uniqueLevels.Count];
        // The levels come out in sorted order, and BinarySearch depends on that order. Because
        // every value is itself a level, each search finds a valid index.
        uniqueLevels.Keys.CopyTo(levels_, 0);

        data_ = new int[values.Length];
        for (int i = 0; i < values.Length; i++) {
          // For example, the values {"b","a","b"} give the levels {"a","b"} and the data {1,0,1}.
          data_[i] = Array.BinarySearch(levels_, values[i]);
        }
      }
      catch (InvalidOperationException) {
        // With a hash set the order of the levels follows the set's enumeration, not the order in
        // which values first appear. Each value is matched to its level by a linear scan with
        // Equals.
        Set uniqueLevels = new Set(values, SetType.HashSet);
        levels_ = new object[uniqueLevels.Count];
        uniqueLevels.Keys.CopyTo(levels_, 0);

        data_ = new int[values.Length];
        for (int i = 0; i < values.Length; i++) {
          for (int j = 0; j < levels_.Length; j++) {
            // values[i] must not be null here, or the call throws. The scan always finds a match
            // because the levels were built from these same values.
            if (values[i].Equals(levels_[j])) {
              data_[i] = j;
              break;
            }
          }
        }
      }

      name_ = name;
    }
    /// <summary>
    /// Construct a factor based on the supplied category levels and data.
    /// </summary>
    /// <param name="levels">List of unique categories associated with this factor.</param>
    /// <param name="values">Categorical values.</param>

    public Factor(object[] levels, object[] values)
    : this(levels, values, "") {
    }
    /// <summary>
    /// Construct a factor based on the supplied category levels and data and name.
    /// </summary>
    /// <param name="levels">List of unique categories associated with this factor.</param>
    /// <param name="values">Categorical values.</param>
    /// <param name="name">Name of the factor.</param>

    public Factor(object[] levels, object[] values, string name) {
      levels_ = levels;

      data_ = new int[values.Length];
      // Each slot is set to -1 before the search. A slot that is still -1 afterwards means the
      // value matched no level.
      int unusedCategory = -1;
      for (int i = 0; i < values.Length; i++) {
        data_[i] = unusedCategory;
        for (int j = 0; j < levels_.Length; j++) {
          // Equality is tested with values[i].Equals, so a null value throws before any level is
          // compared. When a level appears twice, the first match is used.
          if (values[i].Equals(levels_[j])) {
            data_[i] = j;
            break;
          }
        }
        // This is currently a linear search.

        if (data_[i].Equals(unusedCategory)) {
          throw new InvalidArgumentException("Data value encountered that " +
              "is not a factor level in Factor constructor.");
        }
      }

      name_ = name;
    }

    private Factor() { }
    #region Properties

    /// <summary>
    /// The raw factor data.
    /// </summary>

    public int[] Data {
      get { return data_; }
    }
    /// <summary>
    /// The factor levels.
    /// </summary>

    public object[] Levels {
      get { return levels_; }
    }
    /// <summary>
    /// The length of the factor data.
    /// </summary>

    public int Length {
      get { return data_.Length; }
    }
    /// <summary>
    /// The factor name.
    /// </summary>

    public string Name {
      get { return name_; }
      set { name_ = value; }
    }
    /// <summary>
    /// The number of levels of the factor.
    /// </summary>

    public int NumberOfLevels {
      get { return levels_.Length; }
    }
    /// <summary>
    /// Accesses the categorical level at the specified index.
    /// </summary>

    public object this[int index] {
      // The stored code is used as an index into levels, so an entry such as data {2,0} with
      // levels {"x","y","z"} returns "z" first.
      get { return levels_[data_[index]]; }
    }

    #endregion Properties
    #region ToString methods

    /// <summary>
    /// Returns a string representation of the Factor.
    /// </summary>
    /// <returns>A string representation of the Factor values using
    /// a comma as the delimiter.</returns>

    public override string ToString() {
      char delimiter = ',';
      StringBuilder sb = new StringBuilder();
      if (Length > 0) {
        sb.Append(this[0]);
        for (int i = 1; i < Length; i++) {
          sb.Append(delimiter);
          sb.Append(this[i]);
        }
      }
      return sb.ToString();
    }
    /// <summary>
    /// Returns a string representation of the Levels.
    /// </summary>
    /// <returns>A string representation of the Levels using
    /// a comma as the delimiter.</returns>

    public string LevelsToString() {
      return Functions.ToString(levels_, ",");
    }
    /// <summary>
    /// Returns a string representation of the Data.
    /// </summary>
    /// <returns>A string representation of the Data using
    /// a comma as the delimiter.</returns>

    public string DataToString() {
      return Functions.ToString(data_, ",");
    }
    #endregion ToString methods
    #region Clone method

    public object Clone() {
      Factor factor = new Factor();
      // name_.Clone() returns the same string instance. Strings cannot be changed, so nothing is
      // actually copied.
      factor.name_ = (string)name_.Clone();

      if (data_ != null) {
        factor.data_ = new int[data_.Length];
        Array.Copy(data_, factor.data_, data_.Length);
      }

      if (levels_ != null) {
        factor.levels_ = new object[levels_.Length];
        // This is a shallow copy. The clone has its own array, but both arrays point to the same
        // level objects.
        Array.Copy(levels_, factor.levels_, levels_.Length);
      }

      return factor;
    }
    #endregion Clone method
    #region Cast operators

    /// <summary>
    /// Cast the factor to a <c>string[]</c> vector.
    /// </summary>

    public static implicit operator string[] (Factor factor) {
      string[] stringData = new string[factor.Length];
      for (int i = 0; i < stringData.Length; i++) {
        // A null level throws here, because ToString is called on every entry.
        stringData[i] = factor[i].ToString();
      }
      return stringData;
    }
    /// <summary>
    /// Cast the factor to an <c>object[]</c> vector.
    /// </summary>

    public static implicit operator object[] (Factor factor) {
      object[] objData = new object[factor.Length];
      for (int i = 0; i < objData.Length; i++) {
        objData[i] = factor[i];
      }
      return objData;
    }
    #endregion Cast operators
    #region Private Fields

    private const string nameName_ = "name";
    private const string dataName_ = "data";
    private const string levelsName_ = "levels";
    private int[] data_;
    private object[] levels_;
    #endregion Private Fields
  }
}
