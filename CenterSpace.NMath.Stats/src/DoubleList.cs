using System;
using System.Collections.Generic;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A growable list of doubles.
  /// </summary>
  [Serializable]
  internal class DoubleList : List<double>
  {
  }
}
