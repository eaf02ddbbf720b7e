using System;

namespace CenterSpace.NMath.Core
{
  ///<summary>
  /// Supports a simple iteration over Float data.
  ///</summary>
  public interface IFloatEnumerator : System.Collections.IEnumerator
  {
    /// <summary>
    /// Provides the element of the collection at the current position of 
    /// the enumerator.
    /// </summary>
    new float Current { get;}
  }
}
