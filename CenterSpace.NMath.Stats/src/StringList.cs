using System;
using System.Collections.Generic;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A growable list of strings.
  /// </summary>
  [Serializable]
  internal class StringList : List<string>
  {
  }
}
