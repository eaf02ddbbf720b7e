using System;
using System.Collections.Generic;

namespace Beltetro.Instrument
{
    /// <summary>
    /// Compares wells by their standard replicate group id.
    /// </summary>
    public class ReplicateGroupIdComparer : IComparer<WellDetails>
    {
        /// <summary>
        /// Null wells throw; null or empty group ids sort first, so ungrouped wells precede grouped
        /// ones.
        /// </summary>
        public int Compare(WellDetails info1, WellDetails info2)
        {
            // Culture-sensitive comparison: "10" sorts before "9", and ordering can vary with the
            // current culture.
            return String.Compare(info1.StandardReplicateGroupId, info2.StandardReplicateGroupId);
        }
    }
}
