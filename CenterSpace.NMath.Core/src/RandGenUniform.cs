/*
 * Produces uniform deviates on a chosen range by scaling a [0,1] source delegate held in the base
 * class. Next computes intervalLength_ * rand_() + lowerBound_ and clamps the result into the
 * bounds. SetRange and the bound setters keep lowerBound_ <= upperBound_ and recompute
 * intervalLength_, which Next relies on. The Interval overload turns each open end into the
 * adjacent representable double. Fill, NextDouble and NextDoubleComplex all draw through Next, and
 * Clone copies the source through CloneUniformSource so the copy continues on its own when the
 * source can be cloned.
 */
namespace CenterSpace.NMath.Core {
    using System;
    using System.Security.Permissions;

    // random number generator which returns random numbers in a specified
    // range given a random number generator on [0,1]
    //
    // Generates random numbers within a given range according to: U[a,b] = a + (b - a)U[0,1]
    // where U[0,1] is a random number from the UniformRandomNumber delegate.
    //
    // If a > b the bounds are swapped; equal bounds are rejected.

    [Serializable()]
    public class RandGenUniform : RandomNumberGenerator {
        #region Construction

        /// <summary>
        /// The default range is [0,1], drawn from a new unseeded RandGenMTwist.
        /// </summary>
        public RandGenUniform()
            : this(DEFAULT_LOWER_BOUND, DEFAULT_UPPER_BOUND) {
        }

        /// <summary>
        /// Same default range, but the source RandGenMTwist is built from seed.
        /// </summary>
        public RandGenUniform(int seed)
            : this(DEFAULT_LOWER_BOUND, DEFAULT_UPPER_BOUND, seed) {
        }

        public RandGenUniform(double lowerBound, double upperBound)
            : this(lowerBound, upperBound,
                 new UniformRandomNumber(new RandGenMTwist().NextDouble)) {
        }

        public RandGenUniform(double lowerBound, double upperBound,
                    int seed)
            : this(lowerBound, upperBound,
                 new UniformRandomNumber(new RandGenMTwist(seed).NextDouble)) {
        }

        /// <summary>
        /// The bounds come from the interval and its type; see SetRange(Interval).
        /// </summary>
        public RandGenUniform(Interval interval)
            : base(new UniformRandomNumber(new RandGenMTwist().NextDouble)) {
        SetRange(interval);
        }

        public RandGenUniform(Interval interval, int seed)
            : base(new UniformRandomNumber(new RandGenMTwist(seed).NextDouble)) {
            SetRange(interval);
        }

        public RandGenUniform(UniformRandomNumber rand)
            : this(DEFAULT_LOWER_BOUND, DEFAULT_UPPER_BOUND, rand) {
        }

        public RandGenUniform(double lowerBound, double upperBound,
                    UniformRandomNumber rand)
            : base(rand) {
            SetRange(lowerBound, upperBound);
        }

        #endregion Construction

        #region Properties

        // lower bound of random number generation range
        public double LowerBound {
            get {
                return lowerBound_;
            }

            // A lower bound above the current upper bound swaps roles: with [0,1], LowerBound = 3
            // gives [1,3]. Unlike SetRange, an equal value is accepted, which leaves
            // intervalLength_ at 0 so that Next returns that bound.
            set {
                if (value <= upperBound_) {
                    lowerBound_ = value;
                } else {
                    lowerBound_ = upperBound_;
                    upperBound_ = value;
                }
                intervalLength_ = upperBound_ - lowerBound_;
            }
        }

        // upper bound of random number generation range
        public double UpperBound {
            get {
                return upperBound_;
            }

            // This mirrors LowerBound: with [2,5], UpperBound = 1 gives [1,2].
            set {
                if (value >= lowerBound_) {
                    upperBound_ = value;
                } else {
                    upperBound_ = lowerBound_;
                    lowerBound_ = value;
                }
                intervalLength_ = upperBound_ - lowerBound_;
            }
        }
        #endregion Properties

        #region ICloneable Members

        public override object Clone() {
            // The default constructor builds a source that is then replaced by a copy of this
            // one's, and the range is copied after that.
            RandGenUniform clone = new RandGenUniform();
            clone.UniformDeviateMethod = CloneUniformSource();
            clone.SetRange(lowerBound_, upperBound_);
            return clone;
        }
        #endregion

        public override void Fill(double[] v) {
            for (int i = 0; i < v.Length; i++) {
                v[i] = Next();
            }
        }

        public override void Fill(DoubleComplex[] v) {
            for (int i = 0; i < v.Length; i++) {
                v[i].real = Next();
                v[i].imag = Next();
            }
        }

        // calculate the next random number
        public double Next() {
            double tmp;

            // Rounding in the product and the sum can push the value just past either bound, so
            // both ends are clamped.
            tmp = intervalLength_ * rand_() + lowerBound_;
            if (tmp > upperBound_) {
                return upperBound_;
            }

            if (tmp < lowerBound_) {
                return lowerBound_;
            }

            return tmp;
        }

        public override double NextDouble() {
            return Next();
        }

        public override DoubleComplex NextDoubleComplex() {
            DoubleComplex z;
            z.real = Next();
            z.imag = Next();
            return z;
        }

        /// <summary>
        /// Reversed arguments are swapped, so SetRange(5, 2) gives [2,5]; equal arguments throw.
        /// Returns this for chaining.
        /// </summary>
        public RandGenUniform SetRange(double lowerBound, double upperBound) {
            if (lowerBound < upperBound) {
                lowerBound_ = lowerBound;
                upperBound_ = upperBound;
            } else if (upperBound < lowerBound) {
                lowerBound_ = upperBound;
                upperBound_ = lowerBound;
            } else {
                throw new InvalidArgumentException("Upper and lower bounds for uniform deviates are equal.");
            }

            intervalLength_ = upperBound_ - lowerBound_;

            return this;
        }

        public RandGenUniform SetRange(Interval interval) {
            if (interval.IntervalType.Equals(Interval.Type.Closed)) {
                return SetRange(interval.Min, interval.Max);
            } else if (interval.IntervalType.Equals(Interval.Type.ClosedOpen)) {
                // The open end is replaced by the adjacent double inside the interval, so [0,1)
                // becomes [0, NextDown(1)] and the clamp in Next keeps 1 out.
                return SetRange(interval.Min, NextDown(interval.Max));
            } else if (interval.IntervalType.Equals(Interval.Type.OpenClosed)) {
                return SetRange(NextUp(interval.Min), interval.Max);
            } else {
                // Any other interval type is treated as open at both ends.
                return SetRange(NextUp(interval.Min), NextDown(interval.Max));
            }
        }

        // smallest double greater than x
        private static double NextUp(double x) {
            if (Double.IsNaN(x) || Double.IsPositiveInfinity(x)) {
                return x;
            }
            // Zero, and also negative zero since it compares equal, steps to the smallest positive
            // subnormal.
            if (x == 0.0) {
                return Double.Epsilon;
            }
            long bits = BitConverter.DoubleToInt64Bits(x);
            // For finite doubles of one sign the bit patterns are ordered like their magnitudes.
            // Adding 1 moves a positive value up, and subtracting 1 moves a negative value toward
            // zero, which is also up.
            bits += (x > 0.0) ? 1 : -1;
            return BitConverter.Int64BitsToDouble(bits);
        }

        // largest double less than x
        private static double NextDown(double x) {
            // Negating, stepping up and negating back gives the next value below x.
            return -NextUp(-x);
        }

        private double lowerBound_;
        private double upperBound_;

        // intervalLength_ = upperBound_ - lowerBound_ ; stored for efficiency
        private double intervalLength_;

        private static double DEFAULT_LOWER_BOUND = 0.0;
        private static double DEFAULT_UPPER_BOUND = 1.0;

        private const string LowerBoundName = "LowerBound";
        private const string UpperBoundName = "UpperBound";
    }
}
