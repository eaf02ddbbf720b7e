using System;

namespace CenterSpace.NMath.Core
{

    /// <summary>
    /// Pairs the 21-point estimate from the base class with a 43-point rule and uses their
    /// difference as the error estimate for the 43-point result.
    /// </summary>
    /// <remarks>
    /// The 43-point rule is Patterson's extension of the 21-point Gauss-Kronrod rule, as in the
    /// QUADPACK routine QNG: it reuses the 21 function values and adds 22 new nodes.
    /// </remarks>
    [Serializable]
    public class GaussKronrod43Integrator : GaussKronrod21Integrator
    {
        #region Constructor

        /// <summary>
        /// Constructs a new GaussKronrod43Integrator.
        /// </summary>
        public GaussKronrod43Integrator()
            : base()
        {
        }

        #endregion Constructor


        /// <inheritdoc/>
        public override double Integrate( OneVariableFunction function, double lower,
            double upper )
        {
            // The 21-point estimate also leaves the 10 pair sums that the 43-point rule reuses.
            double gk21Integral = InitialEstimate( function, lower, upper );
            double gk43Integral =
                Integrate( function, nodesGK43_, weightsGK43_ );

            relativeErrorEstimate_ = RescaleError( gk21Integral - gk43Integral );

            return gk43Integral;
        }


        /// <inheritdoc/>
        public override Object Clone()
        {
            GaussKronrod43Integrator gk43Clone = new GaussKronrod43Integrator();
            gk43Clone.relativeErrorEstimate_ = this.relativeErrorEstimate_;
            gk43Clone.previousEstimate_ = this.previousEstimate_;

            return gk43Clone;
        }

        /// <summary>
        /// The 11 positive abscissae added to the 21-point rule; the rule is symmetric about zero.
        /// </summary>
        protected static readonly DoubleVector nodesGK43_ = new DoubleVector(
        new[]
        {
            0.99933336090193208,
            0.98743340290808887,
            0.9548079348142663,
            0.90014869574832829,
            0.82519831498311415,
            0.73214838898930498,
            0.62284797053772524,
            0.4994795740710565,
            0.36490166134658077,
            0.2222549197766013,
            0.074650617461383322
        }
        );

        /// <summary>
        /// 22 weights: 5 for the 10-point nodes, 5 for the 21-point Kronrod nodes, 11 for the new
        /// nodes, and the centre weight last.
        /// </summary>
        protected static readonly DoubleVector weightsGK43_ = new DoubleVector(
        new[]
        {
            0.016296734289666565,
            0.037522876120869501,
            0.054694902058255442,
            0.067355414609478086,
            0.073870199632393953,
            0.0057685560597697962,
            0.027371890593248842,
            0.046560826910428831,
            0.061744995201442564,
            0.071387267268693398,
            0.0018444776402124141,
            0.010798689585891652,
            0.021895363867795428,
            0.032597463975345689,
            0.042163137935191812,
            0.050741939600184578,
            0.058379395542619248,
            0.064746404951445886,
            0.069566197912356485,
            0.072824441471833208,
            0.074507751014175118,
            0.074722147517403006
        }
        );
    }
}
