/*
 * Holds a key with its count and frequency, fixed at construction by readonly fields.
 */
using System;

namespace CenterSpace.NMath.Stats {
    internal class SetEntry {
        internal readonly object Key;
        internal readonly int Count;
        internal readonly double Frequency;

        internal SetEntry(object key, int count, double frequency) {
            Key = key;
            Count = count;
            Frequency = frequency;
        }
    }
}
