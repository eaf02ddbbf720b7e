using System;
using System.Data.SqlTypes;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A wrapper type for int values that is Cloneable and Comparable.
  /// </summary>
  [Serializable]
  internal class Integer			: IComparable, ICloneable
  {    
    private int aInt;

    /// <summary>
    /// Construct an Integer value from the passed in int.
    /// </summary>
    /// <param name="aInt">The integer to use as the integer's value.</param>
    internal Integer(int aInt) 
    {
      // The held int can change after construction, so an Integer used as a sorted key must not be
      // changed while it sits in a collection.
      this.aInt = aInt;
    }

    internal void SetValue(int val) 
    {
      aInt = val;
    }

    /// <summary>
    /// Increments the stored int by count.
    /// </summary>
    /// <param name="count">The count by which to increment stored int.</param>
    internal void Increment(int count) 
    {
      aInt += count;
    }
    
    /// <summary>
    /// Increments the stored int by 1.
    /// </summary>
    internal void Increment() 
    {
      ++aInt;
    }
    
    /// <summary>
    /// Resets the stored int to 0.
    /// </summary>
    internal void Reset() 
    {
      aInt = 0;
    }

    /// <summary>
    /// Decrements the stored int by count.
    /// </summary>
    /// <param name="count">The count by which to decrement stored int.</param>
    internal void Decrement(int count) 
    {
      aInt -= count;
    }

    /// <summary>
    /// Decrements the stored int by 1.
    /// </summary>
    internal void Decrement() 
    {
      --aInt;
    }

    /// <summary>
    /// The integer value.
    /// </summary>
    internal int IntValue 
    {
      get
      {
        return aInt;
      }
    }

    /// <summary>
    /// Overrides the ToString method to display the integer's value.
    /// </summary>
    /// <returns>The value in string format.</returns>
    public override string ToString() 
    {
      return aInt.ToString();
    }

    /// <summary>
    /// Compares two Integer's values.
    /// </summary>
    /// <param name="obj">The object being compared with.</param>
    /// <returns>1 if this object is greater than comparee, -1 if this object is less than comparee,
    /// 0 if they are the same.</returns>
    /// <exception cref="InvalidCastException">Thrown when obj is not an Integer</exception>
    public int CompareTo(Object obj) 
    {
      // Any non-Integer argument, null included, fails before comparison. The cast throws
      // InvalidCastException, and null throws when its field is read.
      Integer i = ((Integer) obj);
      return aInt.CompareTo(i.aInt);
    }

    /// <summary>
    /// Clones an Integer.
    /// </summary>
    /// <returns>An Integer with the same value.</returns>
    public object Clone() 
    {
      return new Integer(aInt);
    }
  }
}
