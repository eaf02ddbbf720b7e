using System;

namespace CenterSpace.NMath.Core
{
  ///<summary>
  /// Supports a simple iteration over FloatComplex data.
  ///</summary>
  public interface IFloatComplexEnumerator : System.Collections.IEnumerator
  {
    /// <summary>
    /// Provides the complex element of the collection at the current position 
    /// of the enumerator.
    /// </summary>
    new FloatComplex Current { get;  }
  }
}
