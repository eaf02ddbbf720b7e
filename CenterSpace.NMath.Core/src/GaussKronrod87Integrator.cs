/*
 * Estimates a definite integral twice, first with the inherited 43-point Gauss-Kronrod rule and
 * then with an 87-point rule built from the static node and weight tables below. The difference
 * between the two results becomes the stored relative error estimate, and the 87-point value is
 * returned. Clone copies only the per-instance error state, because the tables are static and
 * shared.
 */
using System;

namespace CenterSpace.NMath.Core
{

    [Serializable]
    public class GaussKronrod87Integrator : GaussKronrod43Integrator
    {
        #region Constructor

        public GaussKronrod87Integrator()
            : base()
        {
        }

        #endregion Constructor


        /// <inheritdoc/>
        public override double Integrate( OneVariableFunction function, double lower,
            double upper )
        {
            // The 43-point result is needed only as the reference value for the error estimate.
            double gk43Integral = base.Integrate( function, lower, upper );
            // This three-argument call goes to a different inherited overload, so it does not
            // recurse into this override.
            double gk87Integral =
                Integrate( function, nodesGK87_, weightsGK87_ );

            // Any error value the base call stored is overwritten here. For example, 1.0002 from
            // the 43-point rule and 1.0000 from the 87-point rule give a difference of 0.0002,
            // which RescaleError converts.
            relativeErrorEstimate_ = RescaleError( gk43Integral - gk87Integral );

            // The finer 87-point result is returned, not the 43-point one.
            return gk87Integral;
        }


        /// <inheritdoc cref="IntegratorBase.Clone"/>
        public override Object Clone()
        {
            // The parameterless constructor creates a fresh instance, and the node and weight
            // tables need no copying because they are static.
            GaussKronrod87Integrator gk87Clone = new GaussKronrod87Integrator();
            gk87Clone.relativeErrorEstimate_ = this.relativeErrorEstimate_;
            gk87Clone.previousEstimate_ = this.previousEstimate_;

            return gk87Clone;
        }

        /// <summary>
        /// The node and weight tables are shared by every instance and are passed as a pair to the
        /// inherited evaluation overload.
        /// </summary>
        protected static readonly DoubleVector nodesGK87_ = new DoubleVector(
        new[]
        {
            0.9999029772627293,
            0.9979898959866788,
            0.9921754978606873,
            0.9813581635727128,
            0.9650576238583847,
            0.9431676131336706,
            0.9158064146855072,
            0.8832216577713164,
            0.8457107484624157,
            0.8035576580352309,
            0.7570057306854956,
            0.7062732097873218,
            0.6515894665011779,
            0.5932233740579611,
            0.531493605970832,
            0.46676362304202285,
            0.3994248478592188,
            0.3298748771061883,
            0.25850355920216156,
            0.18569539656834666,
            0.11184221317990747,
            0.03735212339461987
        }
        );

        protected static readonly DoubleVector weightsGK87_ = new DoubleVector(
        new[]
        {
            0.008148377384149173,
            0.018761438201562824,
            0.027347451050052287,
            0.03367770731163793,
            0.036935099820427905,
            0.0028848724302115306,
            0.013685946022712702,
            0.02328041350288831,
            0.03087249761171336,
            0.03569363363941877,
            0.0009152833452022414,
            0.005399280219300471,
            0.01094767960111893,
            0.016298731696787336,
            0.021081568889203834,
            0.025370969769253827,
            0.029189697756475754,
            0.03237320246720279,
            0.034783098950365146,
            0.03641222073135179,
            0.037253875503047706,
            0.00027414556376207234,
            0.0018071241550579428,
            0.0040968692827591646,
            0.006758290051847379,
            0.009549957672201646,
            0.012329447652244854,
            0.015010447346388952,
            0.01754896798624319,
            0.019938037786440887,
            0.022194935961012286,
            0.024339147126000805,
            0.026374505414839208,
            0.0282869107887712,
            0.030052581128092695,
            0.03164675137143993,
            0.033050413419978504,
            0.034255099704226064,
            0.03526241266015668,
            0.0360769896228887,
            0.03669860449845609,
            0.037120549269832576,
            0.03733422875193504,
            0.037361073762679026
        }
        );
    }
}
