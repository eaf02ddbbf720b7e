using System;

namespace CenterSpace.NMath.Core
{
  ///<summary>
  /// Supports a simple iteration over Double data.
  ///</summary>
  public interface IDoubleEnumerator : System.Collections.IEnumerator
  {
    /// <summary>
    /// Provides the double element of the collection at the current position of 
    /// the enumerator.
    /// </summary>
    new Double Current { get; }
  }
}
