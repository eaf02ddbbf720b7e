/*
 * Declares the set kinds and an enumerator that also exposes the current SetEntry and a Length.
 */
using System;
using System.Collections;

namespace CenterSpace.NMath.Stats
{
  internal enum SetType { SortedSet, SortedMultiSet, HashSet, HashMultiSet }

  interface ISetEnumerator : IEnumerator
  {
    SetEntry SetEntry { get; }
    int Length { get; }
  }
}
