using System;

namespace CenterSpace.NMath.Core
{
  ///<summary>
  /// Supports a simple iteration over DoubleComplex data.
  ///</summary>
  public interface IDoubleComplexEnumerator : System.Collections.IEnumerator
  {
    /// <summary>
    /// Provides the complex element of the collection at the current position 
    /// of the enumerator.
    /// </summary>
    new DoubleComplex Current { get;  }
  }
}
