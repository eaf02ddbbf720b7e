/*
 * Checks the analysis library's curve fitting, root finding, minimizing, nonlinear least-squares,
 * two-variable integration and Box-Cox jobs, each on data small enough to check by hand. The
 * fitting tests pair a fitter with a root finder. A model is fitted first, and then the x where
 * the fitted curve reaches a reading is found by solving fitted(x) minus the reading equal to zero
 * on an interval. Model, F and V wrap lambdas and arrays as the library's function and vector
 * types. Bowl and its gradient are read-only and shared by the multivariable and annealing tests.
 */
using System;
using CenterSpace.NMath.Analysis;
using CenterSpace.NMath.Core;
using Xunit;

namespace Modulus.Tests.NMathAnalysis
{
    // The program's own curve-fit models (Analysis.cs) and each job of the analysis library.
    public class AnalysisJobsTests
    {
        /// <summary>
        /// Turns a lambda of (parameters, x) into the library's parameterized function type. The
        /// same object serves the fitter during the fit, and afterwards it is evaluated at the
        /// fitted parameters to find the unknown.
        /// </summary>
        class Model : DoubleParameterizedFunction
        {
            readonly Func<DoubleVector, double, double> f;
            public Model(Func<DoubleVector, double, double> f) { this.f = f; }
            public override double Evaluate(DoubleVector p, double x) { return f(p, x); }
        }

        static DoubleVector V(params double[] a) { return new DoubleVector(a); }
        /// <summary>
        /// Wraps a plain delegate as a one-variable function, the type taken by the root finders
        /// and one-variable minimizers. The inner lambda forwards each call to f.
        /// </summary>
        static OneVariableFunction F(Func<double, double> f) { return new OneVariableFunction(new NMathFunctions.DoubleUnaryFunction(x => f(x))); }

        // Linear and quadratic fits as Analysis.DoPolynomialFit does them, then the unknown by secant.
        [Theory]
        [InlineData(1, new double[] { 1, 2, 3, 4 }, new double[] { 3, 5, 7, 9 }, new double[] { 1, 2 }, 6, 2, 3, 2.5)]
        [InlineData(2, new double[] { 0, 1, 2, 3 }, new double[] { 1, 2, 5, 10 }, new double[] { 1, 0, 1 }, 5, 1, 3, 2)]
        public void PolynomialFitAndSecantUnknown(int order, double[] x, double[] y, double[] coef, double yu, double lo, double hi, double xu)
        {
            // Both data sets lie exactly on their curves: y = 2x + 1 gives coefficients {1, 2},
            // lowest power first, and y = x^2 + 1 gives {1, 0, 1}. So the residual sum of squares
            // must be zero.
            var lsq = new PolynomialLeastSquares(order, V(x), V(y));
            for (int i = 0; i < coef.Length; i++) Assert.Equal(coef[i], lsq.Coefficients[i], 6);
            Assert.Equal(0, lsq.LeastSquaresSolution.ResidualSumOfSquares, 8);
            var solver = new SecantRootFinder { Tolerance = 1e-6 };
            // The unknown is the root of fitted(t) - yu. In the linear case 2t + 1 = 6 gives 2.5,
            // inside [2, 3]; in the quadratic case t^2 + 1 = 5 gives 2, inside [1, 3].
            Assert.Equal(xu, solver.Find(F(t => lsq.FittedPolynomial.Evaluate(t) - yu), lo, hi), 5);
        }

        // Two-parameter model Bmax*x/(Kd+x), start {y at max x, 0.1}; unknown by Ridders on [0, max x].
        [Fact]
        public void TwoParameterFitAndRiddersUnknown()
        {
            var f = new Model((p, x) => p[0] * x / (p[1] + x));
            var fitter = new OneVariableFunctionFitter(f);
            // The y values are exactly 10x/(2 + x) at x = 1, 2, 4, 8 (10/3, 5, 20/3, 8). So the
            // fit from {8, 0.1} must reach p = {10, 2} with a near-zero final residual.
            DoubleVector s = fitter.Fit(V(1, 2, 4, 8), V(10.0 / 3, 5, 20.0 / 3, 8), V(8, 0.1));
            Assert.Equal(10, s[0], 5);
            Assert.Equal(2, s[1], 5);
            Assert.True(fitter.Minimizer.FinalResidual < 1e-6);
            var solver = new RiddersRootFinder { Tolerance = 1e-6 };
            // At x = p[1] the curve is half of p[0]: 10·2/(2 + 2) = 5. So the root of f - 5 on [0,
            // 8] is 2.
            Assert.Equal(2, solver.Find(F(t => f.Evaluate(s, t) - 5), 0, 8), 5);
        }

        // Four-parameter logistic, start {y at min x, y at max x, mid x, 0.1}.
        [Fact]
        public void FourParameterFitAndRiddersUnknown()
        {
            // p[0] is the value at x = 0, p[1] the limit as x grows, p[2] the x where the curve is
            // halfway between them, and p[3] the steepness.
            var f = new Model((p, x) => p[0] + (p[1] - p[0]) * Math.Pow(x, p[3]) / (Math.Pow(x, p[3]) + Math.Pow(p[2], p[3])));
            double[] x = { 1, 3, 10, 30, 100 };
            var y = new double[5];
            // The data come from 100x/(x + 10), which this model reproduces with p = {0, 100, 10,
            // 1}. For example, x = 10 gives 50. The start value 50.5 is (1 + 100)/2.
            for (int i = 0; i < 5; i++) y[i] = 100 * x[i] / (x[i] + 10);
            var fitter = new OneVariableFunctionFitter(f);
            DoubleVector s = fitter.Fit(V(x), V(y), V(y[0], y[4], 50.5, 0.1));
            Assert.True(fitter.Minimizer.FinalResidual < 1e-3);
            var solver = new RiddersRootFinder { Tolerance = 1e-6 };
            // Halfway between 0 and 100 is 50, which the generating curve reaches at x = 10. So
            // the unknown must be 10 to three places.
            Assert.Equal(10, solver.Find(F(t => f.Evaluate(s, t) - 50), 0, 100), 3);
        }

        // A reading outside the curve gives no bracket: the program turns the exception into -999.
        [Fact]
        public void RiddersWithoutBracketThrows()
        {
            // t*t + 1 is positive at both 0 and 2, so the interval holds no sign change and Find
            // throws NMathException.
            Assert.Throws<NMathException>(() => new RiddersRootFinder().Find(F(t => t * t + 1), 0, 2));
        }

        [Fact]
        public void FitterNeedsAsManyPointsAsParameters()
        {
            var fitter = new OneVariableFunctionFitter(new Model((p, x) => p[0] + p[1] * x + p[2] * x * x));
            // The quadratic model has three parameters but only two points are given, so Fit
            // throws InvalidArgumentException before any fitting.
            Assert.Throws<InvalidArgumentException>(() => fitter.Fit(V(1, 2), V(1, 2), V(0, 0, 0)));
        }

        [Fact]
        public void OneVariableMinimizers()
        {
            OneVariableFunction f = F(x => (x - 2) * (x - 2));
            // Starting from 0 and 1 on (x - 2)^2, the bracket must end as an ordered triple whose
            // interior value lies below both end values.
            var bracket = new Bracket(f, 0, 1);
            Assert.True(bracket.Lower < bracket.Interior && bracket.Interior < bracket.Upper);
            Assert.True(bracket.FInterior < bracket.FLower && bracket.FInterior < bracket.FUpper);
            // All three minimizers must reach 2, the minimum of (x - 2)^2. Golden section searches
            // [0, 5], Brent starts from the bracket, and DBrent also takes the derivative 2(x -
            // 2).
            Assert.Equal(2, new GoldenMinimizer().Minimize(f, 0, 5), 5);
            Assert.Equal(2, new BrentMinimizer().Minimize(bracket), 5);
            Assert.Equal(2, new DBrentMinimizer().Minimize(f, F(x => 2 * (x - 2)), 0, 5), 5);
            // f rises from 0 to 1, so the search runs toward negative x and still ends ordered.
            var down = new Bracket(F(x => (x + 1.5) * (x + 1.5)), 0, 1);
            // The minimum is at -1.5, outside the starting pair 0 and 1.
            Assert.True(down.Lower < down.Interior && down.Interior < down.Upper);
        }

        /// <summary>
        /// Minimum 0 at (1, -2). The two gradient functions are its partial derivatives, in the
        /// order x then y.
        /// </summary>
        static readonly MultiVariableFunction Bowl = new MultiVariableFunction(
            new NMathFunctions.DoubleVectorDoubleFunction(v => (v[0] - 1) * (v[0] - 1) + (v[1] + 2) * (v[1] + 2)));
        static readonly MultiVariableFunction[] BowlGradient = {
            new MultiVariableFunction(new NMathFunctions.DoubleVectorDoubleFunction(v => 2 * (v[0] - 1))),
            new MultiVariableFunction(new NMathFunctions.DoubleVectorDoubleFunction(v => 2 * (v[1] + 2))) };

        /// <summary>
        /// digits sets the decimal places for both coordinates, so slower methods can be checked
        /// more loosely.
        /// </summary>
        static void AssertAtMinimum(DoubleVector m, int digits)
        {
            Assert.Equal(1, m[0], digits);
            Assert.Equal(-2, m[1], digits);
        }

        [Fact]
        public void MultiVariableMinimizers()
        {
            // The simplex is checked to three places and the rest to five. Conjugate gradient and
            // variable metric also take the analytic gradient.
            AssertAtMinimum(new DownhillSimplexMinimizer().Minimize(Bowl, V(0, 0)), 3);
            AssertAtMinimum(new PowellMinimizer().Minimize(Bowl, V(0, 0)), 5);
            AssertAtMinimum(new ConjugateGradientMinimizer().Minimize(Bowl, BowlGradient, V(0, 0)), 5);
            AssertAtMinimum(new VariableMetricMinimizer().Minimize(Bowl, BowlGradient, V(0, 0)), 5);
            // Rosenbrock's valley takes the inverse-Hessian updates to reach (1, 1).
            var rosenbrock = new MultiVariableFunction(new NMathFunctions.DoubleVectorDoubleFunction(
                v => (1 - v[0]) * (1 - v[0]) + 100 * (v[1] - v[0] * v[0]) * (v[1] - v[0] * v[0])));
            MultiVariableFunction[] gradient = {
                new MultiVariableFunction(new NMathFunctions.DoubleVectorDoubleFunction(v => -2 * (1 - v[0]) - 400 * v[0] * (v[1] - v[0] * v[0]))),
                new MultiVariableFunction(new NMathFunctions.DoubleVectorDoubleFunction(v => 200 * (v[1] - v[0] * v[0]))) };
            // From (-1.2, 1) the minimizer must reach (1, 1), where both gradient terms vanish:
            // -2·0 - 400·1·0 = 0 and 200·0 = 0.
            DoubleVector m = new VariableMetricMinimizer().Minimize(rosenbrock, gradient, V(-1.2, 1));
            Assert.Equal(1, m[0], 4);
            Assert.Equal(1, m[1], 4);
        }

        [Fact]
        public void SimulatedAnnealingWithSchedulesAndHistory()
        {
            // With KeepHistory set, the run records one entry per schedule step. The test requires
            // five steps, with the last at temperature 0.
            var linear = new AnnealingMinimizer(new LinearAnnealingSchedule(5, 200, 1.0)) { KeepHistory = true };
            AssertAtMinimum(linear.Minimize(Bowl, V(0, 0)), 2);
            Assert.Equal(5, linear.History.Steps.Count);
            Assert.Equal(0, linear.History.Temperatures[4], 10);
            // The temperature list passed here ends at 0.0, which the constructor requires; see
            // CustomScheduleMustEndAtZero.
            var custom = new AnnealingMinimizer(new CustomAnnealingSchedule(200, 1.0, 0.5, 0.0));
            AssertAtMinimum(custom.Minimize(Bowl, V(0, 0)), 2);
            // The schedule is reset after a run, so a second run works the same way.
            AssertAtMinimum(custom.Minimize(Bowl, V(3, 3)), 2);
        }

        [Fact]
        public void CustomScheduleMustEndAtZero()
        {
            // A list whose last temperature is 0.5 instead of 0 is rejected with
            // InvalidArgumentException.
            Assert.Throws<InvalidArgumentException>(() => new CustomAnnealingSchedule(10, 1.0, 0.5));
        }

        [Fact]
        public void RootFinders()
        {
            OneVariableFunction f = F(x => x * x - 2);
            // Each finder must return sqrt(2), the root of x^2 - 2. Secant starts from 1 and 2,
            // Ridders uses [0, 2] where f goes from -2 to 2, and Newton-Raphson also takes the
            // derivative 2x.
            Assert.Equal(Math.Sqrt(2), new SecantRootFinder().Find(f, 1, 2), 6);
            Assert.Equal(Math.Sqrt(2), new RiddersRootFinder().Find(f, 0, 2), 6);
            Assert.Equal(Math.Sqrt(2), new NewtonRaphsonRootFinder().Find(f, F(x => 2 * x), 1, 2), 6);
        }

        /// <summary>
        /// Two residuals, x0 - 1 and x1 - 2, with the identity Jacobian. The minimizer must drive
        /// both to zero at (1, 2), starting from (5, -5).
        /// </summary>
        class Residuals : DoubleMultiVariableFunction
        {
            public Residuals() : base(2, 2) { }
            public override void Evaluate(DoubleVector x, ref DoubleVector y) { y[0] = x[0] - 1; y[1] = x[1] - 2; }
            public override void Jacobian(DoubleVector x, ref DoubleMatrix j) { j[0, 0] = 1; j[0, 1] = 0; j[1, 0] = 0; j[1, 1] = 1; }
        }

        /// <summary>
        /// Linear in its two parameters: p[0]·x[0] + p[1]·x[1].
        /// </summary>
        class Plane : DoubleParameterizedFunctional
        {
            public Plane() : base(2) { }
            public override double Evaluate(DoubleVector p, DoubleVector x) { return p[0] * x[0] + p[1] * x[1]; }
        }

        [Fact]
        public void NonlinearLeastSquares()
        {
            var lm = new LevenburgMarquardtMinimizer();
            DoubleVector p = lm.Minimize(new Residuals(), V(5, -5));
            Assert.Equal(1, p[0], 6);
            Assert.Equal(2, p[1], 6);
            Assert.True(lm.FinalResidual < 1e-6);

            var X = new DoubleMatrix(3, 2);
            // Rows (1, 0), (0, 1) and (1, 1) with y = 2, 3, 5 fit exactly with p = (2, 3), since 2
            // + 3 = 5.
            X[0, 0] = 1; X[1, 1] = 1; X[2, 0] = 1; X[2, 1] = 1;
            DoubleVector q = new MultiVariableFunctionFitter(new Plane()).Fit(X, V(2, 3, 5), V(0, 0));
            Assert.Equal(2, q[0], 5);
            Assert.Equal(3, q[1], 5);
        }

        [Fact]
        public void TwoVariableIntegration()
        {
            var integrator = new TwoVariableIntegrator();
            var xy = new MultiVariableFunction(new NMathFunctions.DoubleVectorDoubleFunction(v => v[0] * v[1]));
            // The integral of xy over [0, 1] × [0, 2] is (1/2)(2) = 1.
            Assert.Equal(1, integrator.Integrate(xy, 0, 1, 0, 2), 6);
            var one = new MultiVariableFunction(new NMathFunctions.DoubleVectorDoubleFunction(v => 1));
            // When the upper y limit is the function x, the region is the triangle under y = x on
            // [0, 1], so integrating 1 gives its area, 1/2.
            Assert.Equal(0.5, integrator.Integrate(one, 0, 1, 0, F(x => x)), 6);
        }

        [Fact]
        public void BoxCoxLambda()
        {
            // The logs of e^-1, 1 and e are -1, 0 and 1, evenly spaced around 0. The test requires
            // the chosen lambda to be 0 to three places.
            var bc = new BoxCoxTransformation(V(Math.Exp(-1), 1, Math.E));
            Assert.Equal(0, bc.Lambda, 3);
        }
    }
}
