/*
 * Fits a standard curve to paired X/Y points using the model in SelectedFittingModel, then inverts
 * that curve to find an X for each unknown Y reading. A caller fills XData, YData, the model,
 * optional XValuesToEvaluate and YUnknownData (plus dilutions, path length and coefficients for
 * OD260_280), then calls Analyze. Analyze checks the inputs and hands off to one fitting routine,
 * which appends to YEvaluated, YValuesAfterEvaluate and XUnknownData and sets SolutionVector and
 * R2. Analyze then computes the mean and SD of the solved unknowns. Unknowns that cannot be solved
 * are stored as -999. The static root-finding helpers use no instance state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Analysis;

namespace Modulus
{
    public class Analysis
    {
        /// <summary>
        /// Only DoDnaRna reads this mode, and only under the OD260_280 model; Other makes that path
        /// throw.
        /// </summary>
        public enum ConcentrationCalculationModes
        {
            DnaRnaCalculation,
            ProteinCalculation,
            Other
        };
        /// <summary>
        /// Analyze switches on this value and calls one private routine for each member; a value
        /// outside the list throws InvalidOperationException.
        /// </summary>
        public enum FittingModels
        {
            SimpleMeasurement,
            LinearFit,
            QuadraticFit,
            CubicFit,
            TwoParameter,
            FourParameter,
            LinearSpline,
            CubicSpline,
            OD260_280
        };
        private DoubleVector xData, yData;
        /// <summary>
        /// Fitted Y at each XData point, in XData order; values are appended, so the list grows
        /// with each Analyze call on the same instance.
        /// </summary>
        private ArrayList yEvaluated = new System.Collections.ArrayList();
        private DoubleVector xValuesToEvaluate = new DoubleVector();
        /// <summary>
        /// Fitted Y for each XValuesToEvaluate entry, in the same order; SimpleMeasurement and
        /// OD260_280 leave it unchanged.
        /// </summary>
        private ArrayList yValuesAfterEvaluate = new System.Collections.ArrayList();
        /// <summary>
        /// Fitted parameters: polynomial coefficients or the two- or four-parameter vector; the
        /// splines and direct calculations do not set it.
        /// </summary>
        private ArrayList solutionVector = new System.Collections.ArrayList();
        /// <summary>
        /// Solved X per YUnknownData entry, in the same order, with -999 where the root search
        /// threw.
        /// </summary>
        private DoubleVector xUnknownData = new DoubleVector();
        private DoubleVector yUnknownData = new DoubleVector();
        /// <summary>
        /// Dilution factors read by DoDnaRna at the same index as YUnknownData.
        /// </summary>
        private DoubleVector unknownDilutions = new DoubleVector();
        private double meanValue, standardDeviationValue, r2;
        /// <summary>
        /// Starts at 1, so leaving it unset means the protein formula is not scaled by it.
        /// </summary>
        private double extinctionCoefficient = 1;
        private double standardCoefficient = 1;
        /// <summary>
        /// Defaults to 0; DoDnaRna divides by it, and double division by zero yields infinity or
        /// NaN rather than throwing, so it must be set before OD260_280 runs.
        /// </summary>
        private double pathLength;
        private FittingModels selectedFittingModel;
        private ConcentrationCalculationModes selectedCalculationMode;

        public Analysis()
        {
            XData = new DoubleVector();
            YData = new DoubleVector();
        }
        // get data as array
        public Analysis(double[] xData, double[] yData)
        {
            // An NMathException from building either vector is replaced with a plain Exception
            // carrying a fixed message, so the original exception is not passed on.
            try
            {
                XData = new DoubleVector(xData);
                YData = new DoubleVector(yData);
            }
            catch (NMathException)
            {
                throw new Exception("Input data is not correct for curve fitting.");
            }
        }
        // get data as string(one string, values separated with space)
        public Analysis(string xData, string yData)
        {
            // Each string is parsed into a vector; unlike the array constructor, exceptions here
            // are not rewrapped.
            XData = new DoubleVector(xData);
            YData = new DoubleVector(yData);
        }

        // incoming data:
        public DoubleVector XData
        {
            get { return xData; }
            set { xData = value; }
        }
        public DoubleVector YData
        {
            get { return yData; }
            set { yData = value; }
        }
        //evaluated data:
        public ArrayList YEvaluated
        {
            get { return yEvaluated; }
            set { yEvaluated = value; }
        }
        // x values to be evaluated
        public DoubleVector XValuesToEvaluate
        {
            get { return xValuesToEvaluate; }
            set { xValuesToEvaluate = value; }
        }
        // y values after evaluation
        public ArrayList YValuesAfterEvaluate
        {
            get { return yValuesAfterEvaluate; }
            set { yValuesAfterEvaluate = value; }
        }
        // storage for solution vector
        public ArrayList SolutionVector
        {
            get { return solutionVector; }
            set { solutionVector = value; }
        }
        // unknown x and y data
        public DoubleVector XUnknownData
        {
            get { return xUnknownData; }
            set { xUnknownData = value; }
        }
        public DoubleVector YUnknownData
        {
            get { return yUnknownData; }
            set { yUnknownData = value; }
        }
        public DoubleVector UnknownDilutions
        {
            get { return unknownDilutions; }
            set { unknownDilutions = value; }
        }
        // Mean and Standard Deviation of X data
        public double MeanValue
        {
            get { return meanValue; }
            set { meanValue = value; }
        }
        public double StandardDeviationValue
        {
            get { return standardDeviationValue; }
            set { standardDeviationValue = value; }
        }
        // R2
        public double R2
        {
            get { return r2; }
            set { r2 = value; }
        }
        // Extinction coefficient
        public double ExtinctionCoefficient
        {
            get { return extinctionCoefficient; }
            set { extinctionCoefficient = value; }
        }
        // Standard coefficient
        public double StandardCoefficient
        {
            get { return standardCoefficient; }
            set { standardCoefficient = value; }
        }
        // Path Length
        public double PathLength
        {
            get { return pathLength; }
            set { pathLength = value; }
        }
        //Fitting model
        public FittingModels SelectedFittingModel
        {
            get { return selectedFittingModel; }
            set { selectedFittingModel = value; }
        }
        public string FittingModelEquation
        {
            get
            {
                // Only the polynomial and parametric models have an equation; SimpleMeasurement,
                // both splines and OD260_280 give an empty string. For TwoParameter and
                // FourParameter the letters follow SolutionVector order: Bmax, Kd and B, T, EC50,
                // s.
                switch (selectedFittingModel)
                {
                    case FittingModels.LinearFit:
                        return "Y = A*x + B";
                    case FittingModels.QuadraticFit:
                        return "Y = A*x^2 + B*x + C";
                    case FittingModels.CubicFit:
                        return "Y = A*x^3 + B* x^2 + C*x + D";
                    case FittingModels.TwoParameter:
                        return "Y = (Bmax*x) / (Kd + x)";
                    case FittingModels.FourParameter:
                        return "Y = B+(((T-B)*x^s)/(x^s+(EC50)^s))";
                    default:
                        return "";
                }
            }
        }
        //Calculation mode
        public ConcentrationCalculationModes SelectedCalculationMode
        {
            get { return selectedCalculationMode; }
            set { selectedCalculationMode = value; }
        }

        #region Help functions

        // find min, max values of data

        #region Get Y at X min and max value

        private double getYatMinX()
        {
            // The strict comparison keeps the first index on ties: X {2, 0, 0} with Y {5, 7, 9}
            // gives index 1 and returns 7. This value seeds the four-parameter bottom B.
            double temp = XData[0];
            int index = 0;

            for (int i = 0; i < XData.Length; i++)
            {
                if (XData[i] < temp)
                {
                    temp = XData[i];
                    index = i;
                }
            }

            return YData[index];

        }

        private double getYatMaxX()
        {
            // Returns the Y paired with the largest X, taking the first one on ties; it seeds Bmax
            // and the four-parameter top T.
            double temp = XData[0];
            int index = 0;

            for (int i = 0; i < XData.Length; i++)
            {
                if (XData[i] > temp)
                {
                    temp = XData[i];
                    index = i;
                }
            }

            return YData[index];
        }

        #endregion

        private double getMinYValue(out int indexOfMin)
        {
            // Returns the smallest Y and its first index; getInterval uses this as its starting
            // lower candidate.
            double temp = YData[0];
            indexOfMin = 0;

            for (int i = 0; i < YData.Length; i++)
            {
                if (YData[i] < temp)
                {
                    temp = YData[i];
                    indexOfMin = i;
                }

            }

            return temp;
        }
        // find max Y value
        private double getMaxYValue(out int indexOfMax)
        {
            // Returns the largest Y and its first index; getInterval uses this as its starting
            // upper candidate.
            double temp = YData[0];
            indexOfMax = 0;

            for (int i = 0; i < YData.Length; i++)
            {
                if (YData[i] > temp)
                {
                    temp = YData[i];
                    indexOfMax = i;
                }
            }

            return temp;
        }
        // find min X value
        private double getMinXValue()
        {
            double temp = XData[0];

            for (int i = 0; i < XData.Length; i++)
            {
                temp = Math.Min(temp, XData[i]);
            }

            return temp;
        }
        // find max X value
        private double getMaxXValue()
        {
            double temp = XData[0];

            for (int i = 0; i < XData.Length; i++)
            {
                temp = Math.Max(temp, XData[i]);
            }

            return temp;
        }
        // find interval for solving linear equation for unknown conc.
        private double[] getInterval(double Yvalue)
        {
            // Finds the largest standard Y below Yvalue and the smallest standard Y above it, and
            // returns their X values in ascending order. For X {0,1,2,3}, Y {1,3,5,7} and Yvalue
            // 4: the lower candidate moves from Y 1 to Y 3 (index 1) and the upper from Y 7 to Y 5
            // (index 2), giving [1, 2]. Among equal Y values the later index wins because the
            // tests use >= and <=.
            int minIndex = 0;
            double temp1 = getMinYValue(out minIndex);
            int maxIndex = 0;
            double temp2 = getMaxYValue(out maxIndex);

            for (int i = 0; i < YData.Length; i++)
            {
                if (YData[i] >= temp1 && YData[i] < Yvalue)
                {
                    temp1 = yData[i];
                    minIndex = i;
                }
                if (YData[i] <= temp2 && YData[i] > Yvalue)
                {
                    temp2 = YData[i];
                    maxIndex = i;
                }
            }

            // If Yvalue lies below every Y or above every Y, both indices point to the same
            // standard, and the interval has zero width.
            return new double[] { Math.Min(XData[minIndex], XData[maxIndex]), Math.Max(XData[minIndex], XData[maxIndex]) };

        }

        // average of min and max X value:
        private double getAvgXValue()
        {
            // Midpoint of the X range: X from 2 to 10 gives 2 + 8/2 = 6. It seeds the
            // four-parameter EC50.
            return getMinXValue() + (getMaxXValue() - getMinXValue()) / 2;
        }
        #endregion

        #region ANALYZE

        // main function
        public void Analyze()
        {
            // check input data
            if (XData.Length == 0 || YData.Length == 0)
            {
                // This runs before the switch because every helper reads element 0 of XData or
                // YData.
                throw new ArgumentException("Invalid input data array size");
            }
            // Helpers pair XData[i] with YData[i], so both arrays must have the same length.
            if (XData.Length != YData.Length)
            {
                throw new ArgumentException("X and Y data arrays have different size!");
            }
            // call adequate local function
            switch (SelectedFittingModel)
            {
                // Nothing is cleared first. YEvaluated, YValuesAfterEvaluate and XUnknownData are
                // appended to, so results from an earlier Analyze call on this instance come
                // before the new ones.
                case FittingModels.SimpleMeasurement:
                    DoSimpleMeasurement();
                    break;
                case FittingModels.LinearFit:
                    SolutionVector = DoPolynomialFit(1);
                    break;
                case FittingModels.QuadraticFit:
                    SolutionVector = DoPolynomialFit(2);
                    break;
                case FittingModels.CubicFit:
                    SolutionVector = DoPolynomialFit(3);
                    break;
                case FittingModels.TwoParameter:
                    SolutionVector = DoTwoParametersFit();
                    break;
                case FittingModels.FourParameter:
                    SolutionVector = DoFourParametersFit();
                    break;
                case FittingModels.LinearSpline:
                    DoLinearSpline();
                    break;
                case FittingModels.CubicSpline:
                    DoCubicSpline();
                    break;
                case FittingModels.OD260_280:
                    DoDnaRna();
                    break;
                default:
                    throw new InvalidOperationException("Unsupported analysis model!");
            }

            // Mean and SD are taken over the solved unknowns; -999 entries are skipped.
            if(xUnknownData.Length > 0)
            {
                // A filtered copy is built so that -999 markers for failed solves do not enter the
                // statistics.
                DoubleVector solved = new DoubleVector();
                foreach (double value in XUnknownData)
                {
                    if (value != -999)
                        solved.Append(value);
                }
                // If every unknown failed, MeanValue and StandardDeviationValue keep their
                // previous values.
                if (solved.Length > 0)
                {
                    StandardDeviationValue = CenterSpace.NMath.Stats.StatsFunctions.StandardDeviation(solved);
                    MeanValue = NMathFunctions.Mean(solved);
                }
            }

        }
        #endregion ANALYZE

        #region Regression

        // do polynomial fit
        ArrayList DoPolynomialFit(int polynomialOrder)
        {
            ArrayList arr = new ArrayList();

            // Two points are the minimum for every polynomial order.
            if (XData.Length < 2 || YData.Length < 2)
                throw new InvalidArgumentException("Insufficient number of data points!");

            // get least squares polynomial fit
            PolynomialLeastSquares lsq = new PolynomialLeastSquares(polynomialOrder,
                XData, YData);
            for (int i = 0; i < lsq.Coefficients.Length; i++)
            {
                arr.Add(lsq.Coefficients[i]);
            }

            // This R2 divides by the sum of squares of Y about its mean. For example, a residual
            // of 0.2 with a sum of squares of 4 gives 0.95.
            R2 = 1 - lsq.LeastSquaresSolution.ResidualSumOfSquares / NMathFunctions.SumOfSquares(YData);

            foreach (double x in XData)
            {
                double y = lsq.FittedPolynomial.Evaluate(x);
                YEvaluated.Add(y);
            }
            foreach (double x in XValuesToEvaluate)
            {
                double y = lsq.FittedPolynomial.Evaluate(x);
                YValuesAfterEvaluate.Add(y);
            }

            // The secant search starts from the bracket returned by getInterval, that is, the X
            // positions of the nearest standards below and above each reading.
            SecantRootFinder solver = new SecantRootFinder();
            solver.Tolerance = 1e-6;

            for (int index = 0; index < YUnknownData.Length; index++)
            {
                try
                {
                    double[] interval = getInterval(YUnknownData[index]);

                    // The delegate reads index each time it is called. Find returns before the
                    // loop advances, so the delegate always sees the current unknown.
                    double x = solver.Find(new OneVariableFunction(new NMathFunctions.DoubleUnaryFunction(
                        delegate(double xValue) { return lsq.FittedPolynomial.Evaluate(xValue) - YUnknownData[index]; })),
                        interval[0], interval[1]);

                    XUnknownData.Append(x);
                }
                catch (NMathException)
                {
                    // -999 marks a reading whose search threw; Analyze leaves these out of the
                    // mean and SD.
                    XUnknownData.Append(-999);
                }
            }

            // Reversing makes SolutionVector hold the coefficients in the opposite order to
            // lsq.Coefficients.
            arr.Reverse();

            return arr;
        }

        // do two parameters fit
        ArrayList DoTwoParametersFit()
        {
            ArrayList arr = new ArrayList();

            if (XData.Length < 2 || YData.Length < 2)
                throw new InvalidArgumentException("Insufficient number of data points!");

            // Bmax starts at the Y of the largest X and Kd at 0.1. In p0*x/(p1+x) the curve
            // reaches half of Bmax at x = Kd: Bmax 10, Kd 2, x 2 gives 20/4 = 5.
            double Bmax = getYatMaxX();
            double Kd = 0.1;
            DoubleVector init = new DoubleVector(new double[] { Bmax, Kd });

            NonlinearFittingFunction f = new NonlinearFittingFunction(
                delegate(DoubleVector p, double x)
                {
                    return p[0] * x / (p[1] + x);
                });

            OneVariableFunctionFitter fitter = new OneVariableFunctionFitter(f);

            DoubleVector solution = fitter.Fit(XData, YData, init);
            // R2 comes from CalculateR2 applied to the minimizer's final residual.
            R2 = CalculateR2(YData, fitter.Minimizer.FinalResidual);

            for (int i = 0; i < solution.Length; i++)
            {
                arr.Add(solution[i]);
            }

            foreach (double x in XData)
            {
                double y = f.Evaluate(solution, x);
                YEvaluated.Add(y);
            }
            foreach (double x in XValuesToEvaluate)
            {
                double y = f.Evaluate(solution, x);
                YValuesAfterEvaluate.Add(y);
            }

            RiddersRootFinder solver = new RiddersRootFinder();
            solver.Tolerance = 1e-6;

            for (int index = 0; index < YUnknownData.Length; index++)
            {
                try
                {
                    // The search runs only between 0 and the largest standard X.
                    double x = solver.Find(new OneVariableFunction(new NMathFunctions.DoubleUnaryFunction(
                        delegate(double xValue) { return f.Evaluate(solution, xValue) - YUnknownData[index]; })),
                        0, getMaxXValue());
                    XUnknownData.Append(x);
                }
                catch (NMathException)
                {
                    XUnknownData.Append(-999);
                }
            }

            return arr;
        }

        //do four parameters fit
        ArrayList DoFourParametersFit()
        {
            ArrayList arr = new ArrayList();

            // The model has four parameters, so it needs at least four points.
            if (XData.Length < 4 || YData.Length < 4)
                throw new InvalidArgumentException("Insufficient number of data points!");

            // Starting guesses: B is the Y at the smallest X, T the Y at the largest X, EC50 the
            // midpoint of the X range, and the slope s is 0.1.
            double B = getYatMinX();
            double T = getYatMaxX();
            double EC50 = getAvgXValue();
            double s = 0.1;
            DoubleVector init = new DoubleVector(new double[] { B, T, EC50, s });

            NonlinearFittingFunction f = new NonlinearFittingFunction(
                delegate(DoubleVector p, double x)
                {
                    // p[0]=B, p[1]=T, p[2]=EC50, p[3]=s. At x = EC50 the powers are equal, so y =
                    // B + (T-B)/2; with B 0 and T 100 that is 50. Math.Pow of a negative x with a
                    // fractional s yields NaN.
                    return p[0] + (p[1] - p[0]) * Math.Pow(x, p[3]) / (Math.Pow(x, p[3]) + Math.Pow(p[2], p[3]));
                });

            OneVariableFunctionFitter fitter = new OneVariableFunctionFitter(f);

            DoubleVector solution = fitter.Fit(XData, YData, init);
            R2 = CalculateR2(YData, fitter.Minimizer.FinalResidual);

            for (int i = 0; i < solution.Length; i++)
            {
                arr.Add(solution[i]);
            }

            foreach (double x in XData)
            {
                double y = f.Evaluate(solution, x);
                YEvaluated.Add(y);
            }
            foreach (double x in XValuesToEvaluate)
            {
                double y = f.Evaluate(solution, x);
                YValuesAfterEvaluate.Add(y);
            }

            RiddersRootFinder solver = new RiddersRootFinder();
            solver.Tolerance = 1e-6;

            for (int index = 0; index < YUnknownData.Length; index++)
            {
                try
                {
                    // As with the two-parameter fit, the search runs between 0 and the largest
                    // standard X, and a throw stores -999.
                    double x = solver.Find(new OneVariableFunction(new NMathFunctions.DoubleUnaryFunction(
                        delegate(double xValue) { return f.Evaluate(solution, xValue) - YUnknownData[index]; })),
                        0, getMaxXValue());
                    XUnknownData.Append(x);
                }
                catch (NMathException)
                {
                    XUnknownData.Append(-999);
                }
            }

            return arr;
        }

        /// <summary>
        /// Do linear spline
        /// </summary>
        void DoLinearSpline()
        {
            // The linear spline passes through every standard and joins them with straight
            // segments.
            LinearSpline spline = new LinearSpline(XData, YData);

            foreach (double x in XData)
            {
                double y = spline.Evaluate(x);
                YEvaluated.Add(y);
            }
            foreach (double x in XValuesToEvaluate)
            {
                double y = spline.Evaluate(x);
                YValuesAfterEvaluate.Add(y);
            }

            // R2 is fixed at 1 because an interpolating spline has zero residual at every
            // standard.
            R2 = 1;

            // The search range extends 1 unit beyond the data on each side: X from 0 to 10 gives
            // [-1, 11].
            double lb = getMinXValue() - 1;
            double ub = getMaxXValue() + 1;
            RiddersRootFinder solver = new RiddersRootFinder();

            for(int index = 0; index < YUnknownData.Length; index++)
            {
                try
                {
                    // yUnknownData is the field behind YUnknownData, so both refer to the same
                    // vector.
                    double x = solver.Find(new OneVariableFunction(new NMathFunctions.DoubleUnaryFunction(
                        delegate(double xValue) { return spline.Evaluate(xValue) - yUnknownData[index]; })), lb, ub);
                    XUnknownData.Append(x);
                }
                catch (NMathException)
                {
                    XUnknownData.Append(-999);
                }
            }
        }

        /// <summary>
        /// Do Cubic Spline
        /// </summary>
        void DoCubicSpline()
        {
            // The natural cubic spline passes through every standard, so R2 below is also fixed at
            // 1.
            NaturalCubicSpline cubicSpline = new NaturalCubicSpline(XData, YData);

            foreach (double x in XData)
            {
                double y = cubicSpline.Evaluate(x);
                YEvaluated.Add(y);
            }
            foreach (double x in XValuesToEvaluate)
            {
                double y = cubicSpline.Evaluate(x);
                YValuesAfterEvaluate.Add(y);
            }

            R2 = 1;

            double lb = getMinXValue() - 1;
            double ub = getMaxXValue() + 1;
            RiddersRootFinder solver = new RiddersRootFinder();

            // The foreach variable y is captured by the delegate and is current while Find runs.
            foreach(double y in YUnknownData)
            {
                try
                {
                    double x = solver.Find(new OneVariableFunction(new NMathFunctions.DoubleUnaryFunction(
                        delegate(double xValue) { return cubicSpline.Evaluate(xValue) - y; })), lb, ub);
                    XUnknownData.Append(x);
                }
                catch (NMathException)
                {
                    XUnknownData.Append(-999);
                }
            }
        }

        void DoDnaRna()
        {
            switch(SelectedCalculationMode)
            {
                case ConcentrationCalculationModes.DnaRnaCalculation:
                    for(int index = 0; index < YUnknownData.Length; index++)
                    {
                        // Evaluated left to right as ((Y / PathLength) * dilution) *
                        // StandardCoefficient: 0.5 / 1 * 10 * 50 = 250. UnknownDilutions needs an
                        // entry for each unknown, or indexing throws.
                        double concentration = YUnknownData[index] / PathLength * UnknownDilutions[index] * StandardCoefficient;
                        XUnknownData.Append(concentration);
                    }
                    break;
                case ConcentrationCalculationModes.ProteinCalculation:
                    for(int index = 0; index < YUnknownData.Length; index++)
                    {
                        // PathLength and ExtinctionCoefficient are multiplied before dividing: 0.5
                        // / (1 * 2) * 10 = 2.5.
                        double concentration = YUnknownData[index] / (PathLength * ExtinctionCoefficient) * UnknownDilutions[index];
                        XUnknownData.Append(concentration);
                    }
                    break;
                default:
                    // The Other mode reaches this branch and throws.
                    throw new InvalidArgumentException("Invalid DNA/RNA/Protein calculation model");
            }
        }

        void DoSimpleMeasurement()
        {
            // The measured unknown readings themselves become the results; SolutionVector,
            // YEvaluated and R2 are not touched.
            XUnknownData.Append(YUnknownData);
        }
        #endregion Regression

        #region Help functions

        // Calculate R^2
        private double CalculateR2(DoubleVector data, double finalResidualSum)
        {
            // Fewer than two points make the fit statistic meaningless, so this throws.
            if (data.Length < 2)
            {
                throw new InvalidArgumentException("Invalid input data");
            }

            // sum of squares of the data points about their mean
            double data2Sum = NMathFunctions.SumOfSquares(data);
            // A zero sum of squares would divide by zero below, so this throws instead.
            if (data2Sum == 0)
            {
                throw new InvalidArgumentException("Invalid input data");
            }
            // sum of squared residuals
            double finalResidualSum2 = finalResidualSum * finalResidualSum;
            // The residual is squared before dividing: residual 0.5 with sum 5 gives 1 - 0.25/5 =
            // 0.95.
            return 1.0 - finalResidualSum2 / data2Sum;
        }

        #endregion Help functions

        #region Root Finding
        /// <summary>
        /// Iterate over all subintervals to look for zero brackets.
        /// </summary>
        public static List<Interval> ZeroBracket(OneVariableFunction fx, Interval interval,
            int numSubintervals, int maxZerosToBracket)
        {
            double a, fa, fb;
            Interval bracket;
            List<Interval> zeroBracketList = new List<Interval>();

            // The range is cut into equal steps. For [0, 10] with 5 subintervals the step is 2;
            // with f(x) = x - 3, f(2) = -1 and f(4) = 1, which gives the bracket (2, 4).
            double step = (interval.Max - interval.Min) / numSubintervals;
            a = interval.Min;
            fa = fx.Evaluate(a);
            for (int i = 0; i < numSubintervals; i++)
            {
                a += step;
                fb = fx.Evaluate(a);
                // The <= test includes an exact zero. A zero that lands on a grid point yields two
                // adjacent brackets, because the next fa is then 0.
                if (fb * fa <= 0)
                {
                    bracket = new Interval(a - step, a, Interval.Type.Open);
                    zeroBracketList.Add(bracket);
                    // A maxZerosToBracket of 0 or less never equals Count after an Add, so every
                    // bracket is collected.
                    if (zeroBracketList.Count == maxZerosToBracket)
                        break;
                }
                // The right end value is reused as the next left value, so each grid point is
                // evaluated only once.
                fa = fb;
            }

            return zeroBracketList;
        }

        /// <summary>
        /// Uses bisection to find a root of function f in an interval [a,b]. 
        /// This assumes that a root lies in this interval, that is, that f(a) 
        /// and f(b) are of opposite signs.
        /// </summary>
        public static double FindBracketedRoot(OneVariableFunction f, double a, double b)
        {
            double left, right;
            // The ends are ordered so that f(left) <= 0 and f(right) > 0. This lets the loop move
            // the end whose sign matches f(mid).
            if (f.Evaluate(a) <= 0.0)
            {
                left = a;
                right = b;
            }
            else
            {
                left = b;
                right = a;
            }

            // bisection iteration
            double mid = left + (right - left) / 2.0;
            // There is no tolerance. The loop stops when mid equals an end, meaning doubles can no
            // longer split the interval. For x - 3 on [0, 4], mid goes 2, 3, 3.5 and then
            // converges to 3. If f has the same sign at both ends, the loop still stops and
            // returns a value near one end.
            while (mid != left && mid != right)
            {
                if (f.Evaluate(mid) <= 0.0)
                    left = mid;
                else
                    right = mid;
                mid = left + (right - left) / 2.0;
            }

            return mid;
        }
        #endregion
    }
}
