/*
 * Defines a scalar function of a parameter vector and a domain point x of fixed dimension, where a
 * subclass implements only the single-point Evaluate. The matrix overload and the
 * finite-difference gradient check sizes against xDimension_ and then call that Evaluate, once per
 * row or twice per parameter. The gradient edits the caller's parameters vector in place while it
 * works, so a subclass Evaluate should read that vector only during the call.
 */
using System;

namespace CenterSpace.NMath.Core {
    [Serializable]
    public abstract class DoubleParameterizedFunctional : ICloneable {
        public DoubleParameterizedFunctional(int xDimension) {
            xDimension_ = xDimension;
        }

        public abstract double Evaluate(DoubleVector parameters, DoubleVector x);

        // virtual method for computing the value of the function for many domain values
        public virtual void Evaluate(DoubleVector parameters,
                        DoubleMatrix X,
                        ref DoubleVector y)
        {
            // Each row of X is one domain point, so the column count must match XDimension.
            if (xDimension_ != X.Cols) {
                throw new InvalidArgumentException(
                   string.Format("Domain values x has wrong dimension. Expected {0} but found {1}",
                   xDimension_, X.Cols));
            }

            // y is filled in place, not resized, so the caller must supply one slot per row.
            if (X.Rows != y.Length) {
                throw new InvalidArgumentException(
                   string.Format("The number of rows in X must equal the length of the output vector y. Found X rows = {0}, y length = {1}",
                   X.Rows, y.Length));
            }

            for (int i = 0; i < X.Rows; ++i) {
                y[i] = Evaluate(parameters, X.Row(i));
            }
        }

        // method for computing the gradient with respect to the parameters at given domain values
        // default algorithm approximates the gradient using finite differences
        public virtual void GradientWithRespectToParams(DoubleVector parameters, DoubleVector x, ref DoubleVector grad) {
            if (xDimension_ != x.Length) {
                throw new InvalidArgumentException(
                    string.Format("Domain values x has wrong dimension. Expected {0} but found {1}",
                    xDimension_, x.Length));
            }

            // The length of the caller's grad sets the expected parameter count, and a null
            // parameters vector is reported as length 0.
            if (parameters == null || parameters.Length != grad.Length) {
                throw new InvalidArgumentException(
                    string.Format("Dimension of parameters incorrect. Expected {0}, but found {1}",
                    grad.Length, parameters == null ? 0 : parameters.Length));

            }

            double pLess, pSave, original, delta;

            for (int i = 0; i < parameters.Length; i++) {
                // The step is 0.0001 times the parameter's magnitude, with CentralDifferenceDelta
                // as the floor: for 50 it is 0.005, and for 0.001 it is 1.0e-7, which is raised to
                // the default 1.0e-6.
                delta = 0.0001 * parameters[i];
                delta = Math.Abs(delta);
                if (delta < centralDifferenceDelta_) delta = centralDifferenceDelta_;

                original = parameters[i];
                parameters[i] -= delta;

                pLess = Evaluate(parameters, x);

                parameters[i] = original + delta;

                pSave = Evaluate(parameters, x);

                parameters[i] = original;
                // delta now holds 1/(2h), so grad[i] = (f(p+h) - f(p-h)) / (2h), a central
                // difference; parameters[i] was set back to its exact original value first.
                delta = 1 / (2 * delta);
                grad[i] = (pSave - pLess) * delta;
            }
        }

        public int XDimension {
            get {
                return xDimension_;
            }

            set {
                xDimension_ = value;
            }
        }

        public double CentralDifferenceDelta {
            get {
                return centralDifferenceDelta_;
            }

            set {
                centralDifferenceDelta_ = value;
            }
        }

        private int xDimension_;
        private double centralDifferenceDelta_ = 1.0E-6;

        public object Clone() {
            return MemberwiseClone();
        }
    }
}
