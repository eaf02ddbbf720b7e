/*
 * Minimizes a multivariable function with a simplex search. The overloads build an (n+1)×n simplex
 * matrix from a start point and step sizes, and all of them end in the matrix overload. That
 * overload wraps the simplex in an AnnealingHistory.Step with temperature 0.0 and hands it to
 * AnnealingMinimizer.MinimizeStep. Afterwards it copies the step's iteration count and error into
 * the inherited fields for callers to read.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    [Serializable]
    public class DownhillSimplexMinimizer : MinimizerBase, IMultiVariableMinimizer
    {
        public DownhillSimplexMinimizer()
            : base(DEFAULT_TOLERANCE, DEFAULT_MAX_ITER)
        { }

        public DownhillSimplexMinimizer(double tolerance)
            : base(tolerance, DEFAULT_MAX_ITER)
        { }

        public DownhillSimplexMinimizer(int maxIterations)
            : base(DEFAULT_TOLERANCE, maxIterations)
        { }

        public DownhillSimplexMinimizer(double tolerance, int maxIterations)
            : base(tolerance, maxIterations)
        { }

        /// <summary>
        /// Used only by Clone, which sets every inherited field itself; the flag is never read.
        /// </summary>
        private DownhillSimplexMinimizer(bool ignore)
        { }

        public override object Clone()
        {
            return new DownhillSimplexMinimizer(false)
            {
                error_ = this.error_,
                tolerance_ = this.tolerance_,
                iter_ = this.iter_,
                max_ = this.max_
            };
        }

        public DoubleVector Minimize(MultiVariableFunction f, DoubleVector x)
        {
            return Minimize(f, x, 1.0);
        }

        public DoubleVector Minimize(MultiVariableFunction f,
            DoubleVector x, double lambda)
        {
            // A scalar step becomes a vector holding the same step for every coordinate.
            return Minimize(f, x, new DoubleVector(x.Length, lambda));
        }

        public DoubleVector Minimize(MultiVariableFunction f, DoubleVector x,
            DoubleVector lambda)
        {
            if (lambda.Length != x.Length)
            {
                throw new MismatchedSizeException(
                    "Vector of lambdas must be of length N in downhill simplex minimization.");
            }

            // Row r is a vertex. Vertex 0 is x, and vertex r is x moved by lambda[r-1] along axis
            // r-1. For example, x=(1,2) with lambda=(0.5,0.5) gives the rows (1,2), (1.5,2) and
            // (1,2.5).
            DoubleMatrix simplex = new DoubleMatrix(x.Length + 1, x.Length);
            simplex.Row(0)[Slice.All] = x;
            for (int r = 1; r < simplex.Rows; r++)
            {
                simplex.Row(r)[Slice.All] = x;
                simplex[r, r - 1] = simplex[r, r - 1] + lambda[r - 1];
            }

            return Minimize(f, simplex);
        }

        public DoubleVector Minimize(MultiVariableFunction f,
            DoubleMatrix simplex)
        {
            AnnealingHistory.Step step = new AnnealingHistory.Step();
            step.SetTemperature(0.0);
            step.SetMaximumIterations(max_);
            // The caller's matrix is passed straight into the step.
            step.SetSimplex(simplex);

            DoubleVector minimum =
		        AnnealingMinimizer.MinimizeStep(f, null, tolerance_, step);

            // These values are overwritten by every call, so they describe only the most recent
            // minimization.
            iter_ = step.Iterations;
            error_ = step.Error;

            return minimum;
        }
    }
}
