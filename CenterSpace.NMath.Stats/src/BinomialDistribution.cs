using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>Type double binomial probability distribution.</summary>
    /// <remarks>
    /// <para>A binomial trial is a random experiment with two outcomes: success or
    /// failure. The random variable of the distibution is the number of
    /// successes in a binomial experiment in <c>N</c> trials.  The distribution
    /// (also referred to as the PDF), f(x), gives the probability of x
    /// successes out of n trials.</para>
    /// <para>Each Distribution object has a set of defining parameters. For the
    /// Binomial distribution, the defining parameters are <c>N</c>,
    /// <c>P</c>.  <c>N</c> is the total number of trials and <c>P</c> is the
    /// probability of success.</para>
    /// <para>Methods are provided to calculate the PDF (<see
    /// cref="BinomialDistribution.PDF"/>), the cumulative distribution
    /// (<see cref="BinomialDistribution.CDF"/>), the inverse
    /// cumulative distribution (<see
    /// cref="BinomialDistribution.InverseCDF"/>), as well as the mean
    /// (<see cref="BinomialDistribution.Mean"/>), variance, skewness,
    /// and kurtosis of the distribution from a given set of parameters.
    /// </para>
    /// <para>Related definitions which can calculated as a function of the
    /// Binomial distribution:</para>
    /// <ul>
    /// <li>Hypergeometric distribution</li>
    /// <li>Geometric distribution</li>
    /// <li>Pascal distribution</li>
    /// </ul>
    /// <para>See, e.g., Hoffman and Kuenze, <i>Engineering Statistics</i>, 1984.
    /// </para>
    /// </remarks>
    [Serializable]
    public class BinomialDistribution : ProbabilityDistribution,
        IRandomVariableMoments
    {
        private const string nName_ = "n";
        private const string pName_ = "p";

        private int n_;
        private double p_;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BinomialDistribution()
            : this(2, 0.5)
        {
        }

        /// <summary>
        /// Constructs a Binomial distribution.
        /// </summary>
        /// <param name="n">Number of binomial observations.</param>
        /// <param name="p">Probability of success for each observation.</param>
        ///
        /// <exception cref="InvalidArgumentException">When <paramref name="n"/> is negative.
        /// </exception>
        /// <exception cref="InvalidArgumentException">When <paramref name="p"/> &lt; 0
        /// or &gt; 1.
        /// </exception>
        public BinomialDistribution(int n, double p)
        {
            // N = 0 is allowed; every count other than zero is then out of range.
            if (n < 0)
            {
                throw new InvalidArgumentException(
                    "Total number of trials must be >=0 in BinomialDistribution.");
            }
            // The bounds are inclusive, so p = 0 and p = 1 are accepted.
            if (p < 0 || p > 1)
            {
                throw new InvalidArgumentException(
                    "Probability of success in " +
                    "BinomialDistribution must be >= 0 and <= 1");
            }

            n_ = n;
            p_ = p;
        }

        /// <summary>
        /// Gets or sets number of binomial observations.
        /// </summary>
        public int N
        {
            get
            {
                return n_;
            }
            set
            {
                // This is the same rule the constructor enforces. The old value is kept when the
                // check throws.
                if (value < 0)
                {
                    throw new InvalidArgumentException(
                        "Total number of trials must be >=0 in " +
                        "BinomialDistribution.");
                }
                n_ = value;
            }
        }

        /// <summary>
        /// Gets or sets binomial success probability.
        /// </summary>
        public double P
        {
            get
            {
                return p_;
            }
            set
            {
                // This is the same inclusive [0, 1] rule as the constructor.
                if (value < 0 || value > 1)
                {
                    throw new InvalidArgumentException(
                        "Probability of success in " +
                        "BinomialDistribution must be >= 0 and <= 1");
                }
                p_ = value;
            }
        }


        /// <summary>
        /// Gets the mean of the binomial distribution.
        /// </summary>
        public double Mean
        {
            get
            {
                // With the default N = 2 and p = 0.5 the mean is 1.
                return n_ * p_;
            }
        }

        /// <summary>
        /// Gets the variance of the binomial distribution.
        /// </summary>
        public double Variance
        {
            get
            {
                // With the default N = 2 and p = 0.5 the variance is 2 * 0.5 * 0.5 = 0.5.
                return n_ * p_ * (1 - p_);
            }
        }

        /// <summary>
        /// Gets the skewness of the binomial distribution.
        /// </summary>
        public double Skewness
        {
            get
            {
                // When p is 0 or 1, or N is 0, the variance is zero and this divides by zero.
                return (1 - 2.0 * p_) / Math.Sqrt(Variance);
            }
        }

        /// <summary>
        /// Gets the kurtosis of the binomial distribution.
        /// </summary>
        public double Kurtosis
        {
            get
            {
                // This is excess kurtosis, (1 - 6p(1-p)) / (Np(1-p)). A zero variance gives the
                // same division by zero as skewness.
                return (1 - 6.0 * p_ * (1 - p_)) / Variance;
            }
        }

        /// <summary>
        /// Computes the probability density function of the binomial distribution.
        /// </summary>
        /// <param name="x">The value at which to calculate the PDF.</param>
        /// <returns>The value of the binomial probability density function at <paramref name="x"/>.</returns>
        /// <exception cref="InvalidArgumentException">When <paramref name="x"/> &lt;0 or &gt; <see cref="BinomialDistribution.N"/>.</exception>
        public override double PDF(double x)
        {
            // The range check comes before the integer check, so an out-of-range fractional x
            // still throws.
            if (x < 0 || x > n_)
            {
                throw new InvalidArgumentException(
                    "Bad x in binomial PDF function. " +
                    "x must be >= 0 and <= N.");
            }
            int xi = (int)Math.Floor(x);
            // Only whole counts of successes carry probability, so a fractional x within range
            // gives 0 rather than an exception.
            if (xi != x)
            {
                return 0.0;
            }

            // C(N, x) p^x (1-p)^(N-x). With N = 2, p = 0.5 and x = 1 this gives 2 * 0.5 * 0.5 =
            // 0.5.
            return StatsFunctions.Binomial(n_, xi) *
                Math.Pow(p_, xi) *
                Math.Pow(1.0 - p_, n_ - xi);
        }

        /// <summary>
        /// Computes the cumulative distribution function of the binomial
        /// distribution.
        /// </summary>
        /// <param name="x">The value at which to calculate the cdf.</param>
        /// <returns>The value of the binomial cumulative distribution function
        /// at <paramref name="x"/>.</returns>
        /// <exception cref="InvalidArgumentException">When <paramref name="x"/> &lt; 0 or
        /// &gt; <see cref="BinomialDistribution.N"/>.</exception>
        public override double CDF(double x)
        {
            if (x < 0 || x > n_)
            {
                throw new InvalidArgumentException(
                    "Bad x in binomial CDF function. " +
                    "x must be >= 0 and <= N.");
            }
            // The ends are handled apart because the beta form would get a zero shape argument at
            // x = N. At x = 0 the result is (1-p)^N, the chance of no successes.
            if (x == 0)
            {
                return Math.Pow(1.0 - p_, n_);
            }
            else if (x == n_)
            {
                return 1.0;
            }
            else
            {
                // For 0 < x < N this uses the complement of the incomplete beta with shape
                // arguments x+1 and N-x at p. With N = 10 and x = 3 the arguments are 4 and 7.
                return 1.0 - StatsFunctions.IncompleteBeta(x + 1.0,
                    n_ - x, p_);
            }
        }


        /// <summary>
        /// Computes the value of the inverse cumulative distribution function
        /// for the binomial distribution.
        /// </summary>
        /// <returns>The value, <c>x</c>, such that <c>CDF(x) = p</c>.</returns>
        /// <param name="p">The value at which to calculate the inverse cumulative
        /// distribution function.</param>
        /// <exception cref="InvalidArgumentException">When <paramref name="p"/> &lt;0
        /// or
        /// &gt; 1.</exception>
        public override double InverseCDF(double p)
        {
            if (p < 0 || p > 1)
            {
                throw new InvalidArgumentException(
                    "Bad p in binomial InverseCDF function. " +
                    "p must be >= 0 and <= 1.");
            }

            // The end values are returned directly, giving 0 for p = 0 and N for p = 1 without
            // running the search.
            if (p == 0.0)
            {
                return 0;
            }
            else if (p == 1.0)
            {
                return n_;
            }

            // The search runs over the continuous range [0, N] and can land between integers; the
            // steps below turn it into a whole count of successes.
            double result = InverseCdfUsingBracket(p, 0.0, n_);
            int ri = (int)Math.Floor(result);
            // A result within MACHINE_EPSILON above an integer is taken as that integer, so
            // round-off from the search does not push it up one. Otherwise the next integer is
            // returned, e.g. 3.4 gives 4.
            if (result - ri < MACHINE_EPSILON)
            {
                return ri;
            }
            else
            {
                return Math.Ceiling(result);
            }
        }

        /// <summary>
        /// Creates a copy of this BinomialDistribution object.
        /// </summary>
        /// <returns>A copy of the current object.</returns>
        public override object Clone()
        {
            // The parameterless constructor sets the default N = 2 and p = 0.5. Those values are
            // then overwritten with this object's values.
            BinomialDistribution dist = new BinomialDistribution();

            dist.n_ = n_;
            dist.p_ = p_;

            return dist;
        }

        /// <summary>
        /// String rep of Binomial Dist.
        /// </summary>
        /// <returns>The string rep of this distribution.</returns>
        public override string ToString()
        {
            return String.Format("Binomial distribution, n = {0}, p = {1}",
                n_, p_);
        }
    }
}
