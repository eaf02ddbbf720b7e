/*
 * Checks the statistics calls the program makes, and then each job of the statistics library,
 * against values worked out by hand. Helpers build vectors, row-major matrices, the named
 * distributions, and a balanced two-factor data frame that several ANOVA tests share. Each
 * assertion carries its own tolerance in decimal places, so a test with few places accepts more
 * rounding.
 */
using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Modulus.Tests.NMathStats
{
    // The program's own statistics calls and each job of the statistics library.
    public class StatsJobsTests
    {
        static DoubleVector V(params double[] a) { return new DoubleVector(a); }

        static DoubleMatrix M(int rows, params double[] rowMajor)
        {
            var m = new DoubleMatrix(rows, rowMajor.Length / rows);
            // The column count is rowMajor.Length / rows. Value i goes to row i / cols and column
            // i % cols.
            for (int i = 0; i < rowMajor.Length; i++) m[i / m.Cols, i % m.Cols] = rowMajor[i];
            return m;
        }

        /// <summary>
        /// The mean is 5 and the squared deviations sum to 32, so the biased variance is 32 / 8 = 4
        /// and the unbiased one is 32 / 7.
        /// </summary>
        static readonly double[] Sample = { 2, 4, 4, 4, 5, 5, 7, 9 };

        // Instrument.cs: Mean and StandardDeviation of double[] with the default (biased) setting;
        // Analysis.cs: StandardDeviation of a DoubleVector.
        [Fact]
        public void ProgramMeanAndStandardDeviation()
        {
            Assert.Equal(5, StatsFunctions.Mean(Sample), 12);
            Assert.Equal(2, StatsFunctions.StandardDeviation(Sample), 12);
            Assert.Equal(2, StatsFunctions.StandardDeviation(V(Sample)), 12);
        }

        [Theory]
        [InlineData(BiasType.Biased, 4.0, 4.0 / 3)]
        [InlineData(BiasType.Unbiased, 32.0 / 7, 2.0)]
        public void BiasSelectsTheDivisor(BiasType bias, double variance, double covariance)
        {
            // The deviations (-1, 0, 1) and (-2, 0, 2) have products that sum to 4. Dividing by 3
            // (biased) gives 4/3, and dividing by 2 (unbiased) gives 2.
            Assert.Equal(covariance, StatsFunctions.Covariance(new double[] { 1, 2, 3 }, new double[] { 2, 4, 6 }, bias), 12);
            Assert.Equal(variance, StatsFunctions.Variance(Sample, bias), 12);
            Assert.Equal(variance, StatsFunctions.Variance(V(Sample), bias), 12);
            Assert.Equal(Math.Sqrt(variance), StatsFunctions.StandardDeviation(Sample, bias), 12);
        }

        [Fact]
        public void DescriptiveStatistics()
        {
            Assert.Equal(2, StatsFunctions.Median(new double[] { 3, 1, 2 }), 12);
            Assert.Equal(2.5, StatsFunctions.Median(new[] { 4, 1, 3, 2 }), 12);
            // Sorted, the values are 10, 20, 30, 40. The 0.5 percentile falls between 20 and 30,
            // and the result is 25.
            Assert.Equal(25, StatsFunctions.Percentile(new double[] { 40, 10, 30, 20 }, 0.5), 12);
            // With 0.4 of five values trimmed, 1 and 100 are gone and the mean of 2, 3, 4 is 3.
            Assert.Equal(3, StatsFunctions.TrimmedMean(new double[] { 1, 2, 3, 4, 100 }, 0.4), 12);
            Assert.Equal(2.5, StatsFunctions.TrimmedMean(new double[] { 4, 1, 3, 2 }, 1.0), 12);
            // (1 * 2 * 4)^(1/3) = 8^(1/3) = 2.
            Assert.Equal(2, StatsFunctions.GeometricMean(new double[] { 1, 2, 4 }), 12);
            Assert.Equal(2, StatsFunctions.Mode(new double[] { 1, 2, 2, 3 }), 12);
            Assert.Equal(1, StatsFunctions.Correlation(new double[] { 1, 2, 3 }, new double[] { 2, 4, 6 }), 12);
            // y = x² has the same ranks as x, so the rank correlation is exactly 1 even though the
            // relation is not linear.
            Assert.Equal(1, StatsFunctions.Spearmans(new double[] { 1, 2, 3 }, new double[] { 1, 4, 9 }), 12);
            Assert.Equal(0, StatsFunctions.Skewness(new double[] { 1, 2, 3 }), 12);
            // Ranks start at 1 and give the largest value the highest rank.
            Assert.Equal(new[] { 3, 1, 2 }, StatsFunctions.Ranks(new double[] { 30, 10, 20 }));
            Assert.Equal(2, StatsFunctions.Rank(new double[] { 5 }, 6, SortingType.Ascending));
            Assert.Equal(2, StatsFunctions.CountIf(new double[] { 1, 2, 3, 4 }, x => x > 2));
            // Only 3 and 4 pass x > 2, so the count is 2 and the sum is 7.
            Assert.Equal(7, StatsFunctions.SumIf(new double[] { 1, 2, 3, 4 }, x => x > 2), 12);
        }

        static ProbabilityDistribution Make(string name)
        {
            // Each name picks fixed parameters that the InlineData rows were worked out for. Any
            // name not listed, including "Weibull", gets Weibull(1, 1).
            switch (name)
            {
                case "Normal": return new NormalDistribution(0, 1);
                case "T": return new TDistribution(1);
                case "ChiSquare": return new ChiSquareDistribution(2);
                case "F": return new FDistribution(2, 2);
                case "Exponential": return new ExponentialDistribution(2);
                case "Uniform": return new UniformDistribution(0, 4);
                case "Beta": return new BetaDistribution(2, 1);
                case "Gamma": return new GammaDistribution(1, 2);
                case "Binomial": return new BinomialDistribution(4, 0.5);
                case "Geometric": return new GeometricDistribution(0.5);
                case "NegativeBinomial": return new NegativeBinomialDistribution(2, 0.5);
                case "Poisson": return new PoissonDistribution(2);
                case "Lognormal": return new LognormalDistribution(0, 1);
                case "Logistic": return new LogisticDistribution(0, 1);
                case "Triangular": return new TriangularDistribution(0, 2, 1);
                default: return new WeibullDistribution(1, 1);
            }
        }

        // Each distribution: PDF(x), CDF(x), and InverseCDF(p) = q.
        [Theory]
        [InlineData("Normal", 0, 0.398942, 0.5, 0.975, 1.959964)]
        [InlineData("T", 1, 0.1591549, 0.75, 0.75, 1)]
        [InlineData("ChiSquare", 2, 0.183940, 0.632121, 0.632121, 2)]
        [InlineData("F", 1, 0.25, 0.5, 0.2, 0.25)]
        [InlineData("Exponential", 1, 0.270671, 0.864665, 0.864665, 1)]
        [InlineData("Uniform", 1, 0.25, 0.25, 0.5, 2)]
        [InlineData("Beta", 0.5, 1, 0.25, 0.25, 0.5)]
        [InlineData("Gamma", 2, 0.183940, 0.632121, 0.632121, 2)]
        [InlineData("Binomial", 2, 0.375, 0.6875, 0.6, 2)]
        [InlineData("Geometric", 1, 0.25, 0.75, 0.75, 1)]
        [InlineData("NegativeBinomial", 3, 0.25, 0.5, 0.6, 4)]
        [InlineData("Poisson", 1, 0.270671, 0.406006, 0.5, 2)]
        [InlineData("Lognormal", 1, 0.398942, 0.5, 0.5, 1)]
        [InlineData("Logistic", 0, 0.25, 0.5, 0.75, 1.098612)]
        [InlineData("Triangular", 1, 1, 0.5, 0.125, 0.5)]
        [InlineData("Weibull", 1, 0.367879, 0.632121, 0.632121, 1)]
        public void Distribution(string name, double x, double pdf, double cdf, double p, double q)
        {
            ProbabilityDistribution d = Make(name);
            // Worked example for F(2, 2): the density is 1 / (1 + x)², so PDF(1) = 0.25.
            // Exponential(2) gives 2e⁻² = 0.270671 at 1. ChiSquare(2) and Gamma(1, 2) share the
            // row values 0.183940 and 0.632121.
            Assert.Equal(pdf, d.PDF(x), 5);
            // Binomial(4, 0.5) has CDF(2) = 11/16 = 0.6875. Poisson(2) has CDF(1) = 3e⁻² =
            // 0.406006. The Geometric row's 0.25 and 0.75 at 1 follow from counting failures from
            // 0.
            Assert.Equal(cdf, d.CDF(x), 5);
            // F(2, 2): CDF(x) = x / (1 + x), so p = 0.2 gives 0.25. Binomial: CDF(1) = 5/16 < 0.6
            // ≤ CDF(2), so the answer is 2. Triangular: CDF(0.5) = 0.125. Logistic: p = 0.75 gives
            // ln 3.
            Assert.Equal(q, d.InverseCDF(p), 5);
        }

        // Excess kurtosis, as the other distributions give it: 6 for the exponential.
        [Fact]
        public void ExcessKurtosis()
        {
            // Weibull(1, 1) is the exponential with rate 1.
            Assert.Equal(6, new WeibullDistribution(1, 1).Kurtosis, 6);
            // For Lognormal(0, 1), e⁴ + 2e³ + 3e² − 6 = 110.936392.
            Assert.Equal(110.936392, new LognormalDistribution(0, 1).Kurtosis, 5);
        }

        // A discrete inverse returns the smallest count whose CDF reaches p: on a step it returns
        // the step, and below CDF(0) it returns 0.
        [Theory]
        [InlineData("Binomial", 2, false)]
        [InlineData("Binomial", 0, true)]
        [InlineData("Poisson", 3, false)]
        [InlineData("Poisson", 0, true)]
        public void DiscreteInverseCdf(string name, double k, bool belowFirstStep)
        {
            ProbabilityDistribution d = Make(name);
            // Passing exactly CDF(k) must return k, not k + 1. Binomial(4, 0.5) has CDF(0) = 1/16,
            // so the probability 1/32 lies below every step and gives 0.
            Assert.Equal(k, d.InverseCDF(belowFirstStep ? d.CDF(0) / 2 : d.CDF(k)));
        }

        [Fact]
        public void HypothesisTests()
        {
            var z = new OneSampleZTest(1.0, 4, 0, 2);
            // The statistic is 1, and its two-sided p is 0.317311.
            Assert.Equal(1, z.Statistic, 10);
            Assert.Equal(0.317311, z.P, 5);
            var t = new OneSampleTTest(new double[] { 2, 4, 6 }, 0);
            // Mean 4 and standard deviation 2 give t = 4 / (2 / √3) = 2√3, which has a two-sided p
            // of 0.074180 on 2 degrees of freedom.
            Assert.Equal(3.464102, t.Statistic, 5);
            Assert.Equal(0.074180, t.P, 5);
            var u = new TwoSampleUnpairedTTest(new double[] { 1, 2, 3 }, new double[] { 4, 5, 6 });
            // Means 2 and 5 with pooled variance 1 give t = −3 / √(2/3) ≈ −3.674 on 4 degrees of
            // freedom.
            Assert.Equal(-3.6742346, u.Statistic, 5);
            Assert.Equal(0.021312, u.P, 5);
            var paired = new TwoSamplePairedTTest(new double[] { 1, 2, 3 }, new double[] { 2, 4, 6 });
            // The differences 1, 2, 3 reproduce the one-sample case above. The sign depends on
            // which sample is subtracted, so only the size is compared.
            Assert.Equal(3.464102, Math.Abs(paired.Statistic), 5);
            Assert.Equal(0.074180, paired.P, 5);
            var f = new TwoSampleFTest(new double[] { 1, 2, 3 }, new double[] { 2, 4, 6 });
            Assert.Equal(0.25, f.Statistic, 10);
            // Variances 1 and 4 give F = 0.25. Under F(2, 2), CDF(0.25) = 0.2, and doubling it
            // gives p = 0.4.
            Assert.Equal(0.4, f.P, 5);
            // The samples do not overlap, so the CDFs differ by the full 1.
            Assert.Equal(1, new TwoSampleKSTest(new double[] { 1, 2, 3 }, new double[] { 4, 5, 6 }).Statistic, 10);
            // Two samples of 50,000 values, the second shifted by 316: D = 0.00632, and the
            // effective size 50,000 * 50,000 / 100,000 is past an int's range as a product.
            double[] first = new double[50000], shifted = new double[50000];
            for (int i = 0; i < first.Length; i++) { first[i] = i; shifted[i] = i + 316; }
            Assert.Equal(0.269954, new TwoSampleKSTest(first, shifted).P, 4);
        }

        [Fact]
        public void OneWayAnovaFromVectorsAndFromDataFrame()
        {
            OneWayAnovaTable table = new OneWayAnova(new[] { V(1, 2, 3), V(4, 5, 6) }).AnovaTable;
            // Group means 2 and 5 with grand mean 3.5 give 6 * 1.5² = 13.5 between groups. F =
            // 13.5 / (4 / 4) equals the square of the unpaired t above, so it shares its p.
            Assert.Equal(13.5, table.SumOfSquaresBetween, 10);
            Assert.Equal(4, table.SumOfSquaresWithin, 10);
            Assert.Equal(13.5, table.FStatistic, 10);
            Assert.Equal(0.021312, table.FStatisticPValue, 5);

            // Grouped by a factor column, rows interleaved: the grouping follows the factor's levels.
            var df = new DataFrame();
            df.AddColumn(new DFStringColumn("g", "b", "a", "b", "a", "b", "a"));
            df.AddColumn(new DFNumericColumn("y", 4, 1, 5, 2, 6, 3));
            var byFactor = new OneWayAnova(df, 0, 1);
            Assert.Equal(13.5, byFactor.AnovaTable.SumOfSquaresBetween, 10);
            // Group 0 has mean 2, the mean of a's values 1, 2, 3, although "b" comes first in the
            // column.
            Assert.Equal(2, byFactor.GroupMeans[0], 10);
        }

        [Fact]
        public void OneWayRepeatedMeasuresAnova()
        {
            // Three rows of two: (1,4), (2,4), (3,7). The column means 2 and 5 give 13.5, and the
            // row means 2.5, 3 and 5 give 7. The total of 21.5 leaves 1 for error, so F = 13.5 /
            // (1 / 2) = 27.
            OneWayRanovaTable table = new OneWayRanova(M(3, 1, 4, 2, 4, 3, 7)).RanovaTable;
            Assert.Equal(13.5, table.SumOfSquaresTreatment, 10);
            Assert.Equal(7, table.SumOfSquaresWithinSubject, 10);
            Assert.Equal(1, table.SumOfSquaresError, 10);
            Assert.Equal(27, table.FStatistic, 8);
            Assert.Equal(0.035099, table.FStatisticPValue, 5);
        }

        // Balanced 2 x 2 design, two observations per cell, rows in mixed order. Cell means
        // (a1,b1) 2, (a1,b2) 4, (a2,b1) 6, (a2,b2) 12, grand mean 6: SS A 72, B 32, AB 8, error 8,
        // total 120. Observation j of a cell is subject j of its B level: subject means 4, 4 | 7, 9.
        static DataFrame TwoByTwo()
        {
            var df = new DataFrame();
            df.AddColumn(new DFStringColumn("A", "a1", "a1", "a1", "a1", "a2", "a2", "a2", "a2"));
            df.AddColumn(new DFStringColumn("B", "b1", "b2", "b1", "b2", "b1", "b2", "b1", "b2"));
            df.AddColumn(new DFNumericColumn("y", 1, 3, 3, 5, 7, 11, 5, 13));
            return df;
        }

        [Fact]
        public void TwoWayAnova()
        {
            TwoWayAnovaTable table = new TwoWayAnova(TwoByTwo(), 0, 1, 2).AnovaTable;
            Assert.Equal(72, table.SumOfSquares("A"), 8);
            Assert.Equal(32, table.SumOfSquares("B"), 8);
            Assert.Equal(8, table.InteractionSumOfSquares, 8);
            Assert.Equal(8, table.ErrorSumOfSquares, 8);
            Assert.Equal(120, table.TotalSumOfSquares, 8);
            // A's 72 over the error mean square 8 / 4 = 2 gives 36. The error degrees of freedom
            // are 8 observations minus 4 cells.
            Assert.Equal(36, table.Fstatistic("A"), 8);
            Assert.Equal(4, table.ErrorDegreesOfFreedom);
        }

        // A repeated with B between subjects: subjects within B take 4 of the error's 8, and B is
        // tested against them. Both repeated: A x subjects 2, B x subjects 2, error 2.
        [Fact]
        public void TwoWayRepeatedMeasuresAnova()
        {
            TwoWayRanovaTable one = new TwoWayRanova(TwoByTwo(), 0, 1, 2).RanovaTable;
            Assert.Equal(72, one.SumOfSquares("A"), 8);
            Assert.Equal(4, one.SubjectsSumOfSquares, 8);
            // Four subjects within two B levels leave 2 degrees of freedom, so B's F is 32 / (4 /
            // 2) = 16.
            Assert.Equal(16, one.Fstatistic("B"), 8);
            Assert.Equal(8, one.InteractionSumOfSquares, 8);
            Assert.Equal(4, one.ErrorSumOfSquares, 8);

            TwoWayRanovaTwoTable two = new TwoWayRanovaTwo(TwoByTwo(), 0, 1, 2).RanovaTable;
            Assert.Equal(2, two.SubjectInteractionSumOfSquares("A"), 8);
            // A x subjects has 1 degree of freedom, so A's F is 72 / 2 = 36.
            Assert.Equal(36, two.Fstatistic("A"), 8);
            Assert.Equal(2, two.ErrorSumOfSquares, 8);
            Assert.Equal(120, two.TotalSumOfSquares, 8);
        }

        [Fact]
        public void LinearRegressionWithAnovaAndParameterTests()
        {
            // Sxy = 11.5 and Sxx = 5 give the slope 2.3. The intercept is 4.25 − 2.3 * 1.5 = 0.8.
            var lr = new LinearRegression(M(4, 0, 1, 2, 3), V(1, 3, 5, 8), true);
            Assert.Equal(0.8, lr.Parameters[0], 10);
            Assert.Equal(2.3, lr.Parameters[1], 10);
            LinearRegressionParameter slope = lr.ParameterEstimates[1];
            // The residuals 0.2, −0.1, −0.4, 0.3 sum to 0.3 when squared. With s² = 0.3 / 2, the
            // slope's standard error is √(0.15 / 5) ≈ 0.1732 and t ≈ 13.279.
            Assert.Equal(0.1732051, slope.StandardError, 5);
            Assert.Equal(13.279056, slope.TStatistic(0), 5);
            var anova = new LinearRegressionAnova(lr);
            Assert.Equal(0.3, anova.ResidualSumOfSquares, 10);
            Assert.Equal(26.45, anova.RegressionSumOfSquares, 10);
            Assert.Equal(26.45 / 26.75, anova.RSquared, 10);
            // F = 26.45 / (0.3 / 2).
            Assert.Equal(176.333333, anova.FStatistic, 5);
            // A new observation's error widens the interval: t(0.975, 2) * s * sqrt(1 + x0'(X'X)^-1 x0).
            Interval predicted = lr.PredictionInterval(V(1.5), 0.95);
            // At x0 = 1.5, the mean of x, the term inside the root is 1 + 1/4. The half-width is
            // 4.3027 * √0.15 * √1.25 ≈ 1.8631 around 4.25.
            Assert.Equal(2.386897, predicted.Min, 4);
            Assert.Equal(6.113103, predicted.Max, 4);
        }

        [Fact]
        public void RegressionCalculators()
        {
            // The column of ones is part of A, so no intercept is added. y = 1 + 2x fits exactly,
            // and each calculator must return the same two parameters.
            DoubleMatrix A = M(3, 1, 0, 1, 1, 1, 2);
            foreach (IRegressionCalculation c in new IRegressionCalculation[] {
                new QRRegressionCalculation(), new SVDRegressionCalculation(), new CORegressionCalculation() })
            {
                var lr = new LinearRegression(A, V(1, 3, 5), false, c);
                Assert.Equal(1, lr.Parameters[0], 10);
                Assert.Equal(2, lr.Parameters[1], 10);
            }
        }

        [Fact]
        public void PrincipalComponents()
        {
            // The second column is twice the first, so the first component carries all of the
            // variance.
            var pca = new DoublePCA(M(3, 1, 2, 2, 4, 3, 6));
            Assert.Equal(1, pca.VarianceProportions[0], 10);
            Assert.Equal(0, pca.VarianceProportions[1], 10);
            var f = new FloatMatrix(3, 2);
            for (int i = 0; i < 3; i++) { f[i, 0] = i + 1; f[i, 1] = 2 * (i + 1); }
            Assert.Equal(1, new FloatPCA(f).VarianceProportions[0], 5);

            var power = new PowerMethod();
            // diag(2, 1): the eigenvector's sign is not fixed, so only its absolute value is
            // compared.
            Assert.True(power.CalculateDominantEigenvector(M(2, 2, 0, 0, 1)));
            Assert.Equal(2, power.DominantEigenvalue, 6);
            Assert.Equal(1, Math.Abs(power.DominantEigenvector[0]), 6);
        }

        [Fact]
        public void PartialLeastSquaresWithCrossValidation()
        {
            DoubleMatrix X = M(4, 1, 2, 3, 4);
            var pls1 = new PLS1(X, V(2, 4, 6, 8), 1);
            // y = 2x, so the prediction at 5 is 10.
            Assert.Equal(10, pls1.Predict(V(5)), 8);
            Assert.Equal(1, new PLS1Anova(pls1).CoefficientOfDetermination, 8);
            var cv1 = new PLS1CrossValidation(new LeaveOneOutSubsets());
            cv1.DoCrossValidation(X, V(2, 4, 6, 8), 1);
            // Leave-one-out on 4 rows gives 4 subsets. The exact line makes each held-out error 0.
            Assert.Equal(4, cv1.Results.Length);
            Assert.Equal(0, cv1.AverageMeanSqrError, 8);

            // PLS2 takes fewer components than predictors: a second, collinear predictor 2x.
            X = M(4, 1, 2, 2, 4, 3, 6, 4, 8);
            DoubleMatrix Y = M(4, 2, 3, 4, 6, 6, 9, 8, 12);
            var pls2 = new PLS2(X, Y, 1);
            // A second model fitted on other data leaves the first one's fit alone.
            Assert.Equal(5, new PLS2(X, M(4, 1, 1, 2, 2, 3, 3, 4, 4), 1).Predict(V(5, 10))[0], 8);
            DoubleVector p = pls2.Predict(V(5, 10));
            // Y's columns are 2x and 3x, so at x = 5 the predictions are 10 and 15.
            Assert.Equal(10, p[0], 8);
            Assert.Equal(15, p[1], 8);
            var cv2 = new PLS2CrossValidation(new KFoldSubsets(2));
            cv2.DoCrossValidation(X, Y, 1);
            // Two folds give two results.
            Assert.Equal(2, cv2.Results.Length);
            Assert.Equal(0, cv2.AverageMeanSqrError[1], 8);
        }

        [Fact]
        public void ClusterAnalysisCutsTheTree()
        {
            var ca = new ClusterAnalysis(M(4, 0, 1, 10, 11));
            // The first merge joins 0 and 1, at distance 1.
            Assert.Equal(1, ca.Linkages[0, 2], 10);
            ClusterSet set = ca.CutTree(2);
            Assert.Equal(set[0], set[1]);
            Assert.Equal(set[2], set[3]);
            Assert.NotEqual(set[0], set[2]);
            Assert.Equal(5, Distance.EuclideanDistance(V(0, 0), V(3, 4)), 12);
            // {0, 1} joins {2}, then 10 joins: the unweighted average counts each point, the
            // weighted one each cluster.
            Assert.Equal(9, new ClusterAnalysis(M(4, 0, 1, 2, 10), Linkage.UnweightedAverageFunction).Linkages[2, 2], 10);
            // Weighted: ({0,1} to 10 is 9.5, plus {2} to 10 is 8) / 2 = 8.75. Unweighted: (10 + 9
            // + 8) / 3 = 9.
            Assert.Equal(8.75, new ClusterAnalysis(M(4, 0, 1, 2, 10), Linkage.WeightedAverageFunction).Linkages[2, 2], 10);
        }

        [Fact]
        public void DataFrameColumnsFactorAndTable()
        {
            // The first column, key, names the rows, so column 0 is g and column 1 is y.
            var df = new DataFrame("key\tg\ty\nr1\tb\t1\nr2\ta\t2\nr3\tb\t3\n");
            Assert.Equal(3, df.Rows);
            Assert.Equal(2, (int)df[1, 1]);
            Factor f = df.GetFactor(0);
            Assert.Equal(new object[] { "a", "b" }, f.Levels);
            // The levels are sorted, so a is 0 and b is 1. Each row stores its level's index.
            Assert.Equal(new[] { 1, 0, 1 }, f.Data);
            DataFrame counts = df.Tabulate(0, 1, StatsFunctions.Count);
            Assert.Equal(3, counts.Rows);
            // b occurs in two rows.
            Assert.Equal(2, (int)counts[1, 0]);
            Assert.Equal(2, StatsFunctions.Median(df[1]), 12);
        }
    }
}
