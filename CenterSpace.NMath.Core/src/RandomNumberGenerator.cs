/*
 * Base for generators that hold a [0,1] source delegate in rand_ and give out values through the
 * abstract NextDouble. The float, complex and Fill methods are all built on NextDouble, so a
 * subclass needs only NextDouble and Clone and overrides the virtual ones where it draws
 * differently. gammln is a helper shared with subclasses, and CloneUniformSource lets a subclass's
 * Clone give the copy its own source state.
 */
namespace CenterSpace.NMath.Core {
    using System;

    // Definition of abstract random number generator
    [Serializable]
    public abstract class RandomNumberGenerator : ICloneable {
        public abstract object Clone();

        // Generic function for uniform random number generation
        // This is called by inheriting classes
        public delegate double UniformRandomNumber();

        /// <summary>
        /// Leaves rand_ null until UniformDeviateMethod is set.
        /// </summary>
        protected RandomNumberGenerator() {
        }

        protected RandomNumberGenerator(UniformRandomNumber r) {
            this.UniformDeviateMethod = r;
        }

        public UniformRandomNumber UniformDeviateMethod {
            get {
                return rand_;
            }

            set {
                rand_ = value;
            }
        }

        public void Fill(float[] v) {
            for (int i = 0; i < v.Length; i++) {
                v[i] = NextFloat();
            }
        }

        public virtual void Fill(double[] v) {
            for (int i = 0; i < v.Length; i++) {
                v[i] = NextDouble();
            }
        }

        public void Fill(FloatComplex[] v) {
            for (int i = 0; i < v.Length; i++) {
                v[i] = NextFloatComplex();
            }
        }

        public virtual void Fill(DoubleComplex[] v) {
            for (int i = 0; i < v.Length; i++) {
                v[i] = NextDoubleComplex();
            }
        }

        public virtual float NextFloat() {
            // Narrowing to float rounds to the nearest float, which can land on a range bound.
            return (float)NextDouble();
        }

        public abstract double NextDouble();

        public FloatComplex NextFloatComplex() {
            FloatComplex z;
            z.real = NextFloat();
            z.imag = NextFloat();
            return z;
        }

        public virtual DoubleComplex NextDoubleComplex() {
            DoubleComplex z;
            z.real = NextDouble();
            z.imag = NextDouble();
            return z;
        }

        protected static double gammln(double xx) {
            // Returns the value ln[gamma(xx)] for xx > 0
            double tmp, ser;
            double x = xx;
            // The loop adds cof[i] / (xx + i + 1) for i = 0..5 to the constant term. The result
            // subtracts tmp and adds the log of the scaled series divided by xx, so xx must be
            // positive for the logs to be defined.
            tmp = x + 5.5;
            tmp -= (x + 0.5) * System.Math.Log(tmp);
            ser = 1.000000000190015;
            for (int i = 0; i <= 5; i++) {
                ser += cof[i] / ++x;
            }
            return -tmp + System.Math.Log(2.5066282746310007 * ser / xx);
        }

        // A copy of rand_ bound to a copy of its source object when that object can be cloned, so
        // a cloned generator continues the same sequence independently.
        protected UniformRandomNumber CloneUniformSource() {
            ICloneable source = rand_.Target as ICloneable;
            if (source != null) {
                return (UniformRandomNumber)Delegate.CreateDelegate(typeof(UniformRandomNumber), source.Clone(), rand_.Method);
            }
            // A target that cannot be cloned, or a static method with no target, falls back to
            // Delegate.Clone. That copy still calls the same target object, so both generators
            // then draw from shared state.
            return (UniformRandomNumber)rand_.Clone();
        }

        /// <summary>
        /// Set by the constructor or by UniformDeviateMethod; subclasses call it directly for each
        /// deviate.
        /// </summary>
        protected UniformRandomNumber rand_;

        private static double[] cof = new double[6] {
            76.18009172947146, -86.50532032941678, 24.01409824083091,
            -1.231739572450155, 0.001208650973866179, -0.000005395239384953
        };

        private const string ResetMethodName = "Initialize";
        private const string RandName = "Random";
    }
}
