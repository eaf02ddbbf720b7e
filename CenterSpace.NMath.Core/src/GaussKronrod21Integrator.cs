using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// An integrator which uses 21-point Gauss-Kronrod integration.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This integrator is based on the GAUSS-KRONROD routines in the CERN Program Library.
  /// This integrator doesn't accept infinite integration
  /// ranges or range endpoints where the integrand has a singularity. For these problems, it would be preferable
  /// to first transform the integral into a proper Riemann integral using one of the function
  /// transform classes and then call this integrator.
  /// </para>
  /// </remarks>
  /// <seealso cref="RiemannTransform"/>
  public class GaussKronrod21Integrator : IIntegrator, ICloneable 
  {
    #region Public Constructor
    /// <summary>
    /// Constructs a new GaussKronrod21Integrator.
    /// </summary>
    public GaussKronrod21Integrator() {
        // The delegate reads intervalCenter_ and intervalHalfLength_ when it is called, so it
        // follows whichever interval is currently being integrated.
        translate_ = new NMathFunctions.DoubleUnaryFunction( Translate );
    }
    #endregion
    #region Public Properties

    /// <summary>
    /// The relative error estimate of the last integration.
    /// </summary>
    /// <remarks>
    /// This is the value of the fractional difference between the 21-point and the
    /// 10-point Gauss-Kronrod integration.
    /// </remarks>
    public double RelativeErrorEstimate {
      get { return relativeErrorEstimate_; }
    }

    /// <summary>
    /// The 10-point Gauss estimate computed during the last integration.
    /// </summary>
    public double PreviousEstimate {
      get { return previousEstimate_; }
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// Returns a copy of the GaussKronrod21Integrator.
    /// </summary>
    /// <returns>A copy of the integrator.</returns>
    public virtual object Clone()
    {
      // Only the last results are copied. All working fields are recomputed on every integration.
      GaussKronrod21Integrator gk21 = new GaussKronrod21Integrator();

      gk21.relativeErrorEstimate_ = this.relativeErrorEstimate_;
      gk21.previousEstimate_ = this.previousEstimate_;
      return gk21;
    }
    #endregion

    #region IIntegrator Members
    /// <summary>
    /// Integrates the function over the given range.
    /// </summary>
    /// <param name="function">The function to be integrated.</param>
    /// <param name="lower">The lower bound of integration.</param>
    /// <param name="upper">The upper bound of integration.</param>
    /// <returns>The integral of the function over the given range.</returns>
    /// 
    /// <example>
    /// <para>This example defines the function <c>LogInverseOneMinus</c>, whose integral is the
    /// dilog function.</para>
    /// <code region="LogInverseOneMinus" lang="cs">
    /// </code>
    /// <para>In this first segment we approximate the integral over the singularity at 1, using
    /// a simple parameter transformation.  This transformation maps the original range to
    /// [0,1).</para>
    /// <code region="LIOMIntegrateLeft" lang="cs" />
    /// <para>Similarly, approximate the range near 0, again using a parameter transformation.</para>
    /// <code region="LIOMIntegrateRight" lang="cs">
    /// </code>
    /// </example>
    public virtual double Integrate( OneVariableFunction function, double lower, double upper ) {
      return InitialEstimate( function, lower, upper );
    }
    #endregion

    #region Protected Methods

    // integrate f from a to b over [a,b] using localized 10 point Gauss-Kronrod 
    // followed by 21 point iteration
    /// <summary>
    /// Integrates the function over the range [a,b] using 10 point Gauss-Kronrod followed
    /// by 21 point iteration.
    /// </summary>
    /// <param name="function">The function to integrate.</param>
    /// <param name="lower">The lower bound of integration.</param>
    /// <param name="upper">The upper bound of integration.</param>
    /// <returns>The 21-point estimate of the integral.</returns>
    protected double InitialEstimate( OneVariableFunction function, double lower, double upper )
    {
      // The map is x → center + halfLength·x, which takes [-1, 1] onto [lower, upper]. For lower 2
      // and upper 6, the center is 4 and the half-length is 2, so node 0.5 maps to 5. If lower
      // equals upper, the half-length is 0, and the mean below divides by zero.
      intervalHalfLength_ = 0.5 * (upper - lower);
      intervalCenter_ = 0.5 * (upper + lower);
      // The center is evaluated once. Only the 21-point rule has a center node, and it uses the
      // last entry of weightsGK21_.
      functionValueAtCenter_ = function.Function( intervalCenter_ );

      // compute both G10 and G21
      previousEstimate_ = GetGauss10PointEstimate( function );
      double resultGK21 = Integrate( function, nodesGK21_, weightsGK21_ );

      GetErrorEstimates( lower, upper, resultGK21 );

      return resultGK21;
    }

    /// <summary>
    /// Integrates the function over the range [a,b] using the supplied nodes and weights
    /// vectors.
    /// </summary>
    /// <param name="function">The <code>OneVariableFunction</code> to integrate</param>
    /// <param name="nodes">The nodes of integration</param>
    /// <param name="weights">The weights for integration at each node</param>
    /// <returns>The estimate of the integral.</returns>
    protected double Integrate( OneVariableFunction function, DoubleVector nodes, DoubleVector weights )
    {
      // Transform nodes from [-1,1] to integral over [a,b]
      DoubleVector f = TranslateNodesToInterval( nodes );

      f.Transform( function.Function ); // apply function to vector

      // After this append there are 10 pair sums, the 10-point nodes followed by the Kronrod
      // nodes. They line up with the first 10 entries of weightsGK21_.
      int offset = functionValues_.Length;
      functionValues_.Resize( offset + f.Length / 2 );
      // f holds the negative nodes followed by the positive nodes reversed. So f[i] + f[len-1-i]
      // is g(-x)+g(x) for one node pair.
      functionValues_[new Range( offset, Position.End )] = f[new Range( 0, f.Length/2-1 )] +
					          f[new Range( f.Length-1, f.Length/2, -1 )];
      // Apply weights
      double result = weights[weights.Length-1] * functionValueAtCenter_;
      result += NMathFunctions.Dot( functionValues_, weights[new Slice( 0, weights.Length-1 )] );

      // Scaling by the half-length undoes the change of variable from [-1, 1].
      return intervalHalfLength_ * result;
    }

    protected double Translate( double x ) { return intervalCenter_ + intervalHalfLength_ * x; }

    /// <summary>
    /// Performs a Gauss-Kronrod 10-point integration.
    /// </summary>
    /// <param name="function">The function to integrate.</param>
    /// <returns>The 10-point estimate of the integral.</returns>
    protected double GetGauss10PointEstimate( OneVariableFunction function ) {
      // Transform nodes from [-1,1] to integral over [a,b]
      DoubleVector f = TranslateNodesToInterval( nodesG10_ );

      f.Transform( function.Function ); // apply function to vector

      // This replaces any earlier contents, so each integration starts from fresh pair sums.
      functionValues_ = f[new Range( 0, f.Length/2-1 )] + f[new Range( f.Length-1, f.Length/2, -1 )];

      return NMathFunctions.Dot( weightsG10_, functionValues_ ) * intervalHalfLength_;
    }

    /// <summary>
    /// Modifies the given error estimate.
    /// </summary>
    /// <param name="error">The error estimate to modify.</param>
    /// <returns>The modified error estimate.</returns>
    protected double RescaleError( double error )
    {
      // The difference is reshaped as min(1, (200·err/resasc)^1.5)·resasc, where resasc is the
      // scaled estimate. For example, err 1e-6 and resasc 1 give (2e-4)^1.5 ≈ 2.8e-6. If either
      // value is 0, the difference is kept unscaled.
      error = Math.Abs( error );

      if ( absScaledFunctionEstimate_ != 0.0 && error != 0.0 ) {
        double scale = Math.Pow( (200.0 * error / absScaledFunctionEstimate_), 1.5);
        if ( scale < 1 )
            error = absScaledFunctionEstimate_ * scale;
        else
            error = absScaledFunctionEstimate_;
      }
      // The error is floored at 50·machineEpsilon times the absolute integral. This is done only
      // when that floor cannot underflow.
      if ( absFunctionEstimate_ > Double.Epsilon / (50.0 * machineEpsilon ) ) {
        double errorBnd = 50.0 * machineEpsilon * absFunctionEstimate_;
        if ( errorBnd > error )
          error = errorBnd;
      }
      return error;
    }
    #endregion

    #region Private Instance Methods
    private DoubleVector TranslateNodesToInterval( DoubleVector nodes ) {
      DoubleVector f = new DoubleVector( 2 * nodes.Length );
      // The layout is symmetric: negated nodes in order, then the same nodes from last to first.
      // The pairing of f[i] with f[len-1-i] depends on this.
      f[new Range( 0, nodes.Length-1 )] = -nodes;
      f[new Range( nodes.Length, Position.End )] = nodes[new Range( Position.End, Position.Start, -1 )];
      f.Transform( translate_ );
      
      return f;
    }

    private void GetErrorEstimates( double lower, double upper, double resultGK21 ) {
      // This is the integral of |g|, built with the 21-point weights and the half-length.
      DoubleVector absNodes = functionValues_.Apply( NMathFunctions.AbsFunction );
      absFunctionEstimate_ = weightsGK21_[weightsGK21_.Length - 1] 
                            * Math.Abs( functionValueAtCenter_ );
      absFunctionEstimate_ += NMathFunctions.Dot( absNodes, weightsGK21_[new Slice( 0, weightsGK21_.Length - 1 )] );
      absFunctionEstimate_ *= Math.Abs( intervalHalfLength_ );

      // The mean value of g over [lower, upper] is the integral divided by (upper-lower), which
      // equals 2·halfLength.
      double mean = 0.5 * resultGK21 / intervalHalfLength_; // estimate of mean value

      DoubleVector scaleNodes = functionValues_ - mean; // scaled function values
      scaleNodes.Transform( NMathFunctions.AbsFunction );

      absScaledFunctionEstimate_ = weightsGK21_[weightsGK21_.Length - 1] 
                                    * Math.Abs( functionValueAtCenter_ - mean );
      // This is the integral of |g - mean|. It measures how much g varies and is used as the scale
      // in RescaleError.
      absScaledFunctionEstimate_ += NMathFunctions.Dot( scaleNodes, weightsGK21_[new Slice( 0, weightsGK21_.Length - 1 )] );
      absScaledFunctionEstimate_ *= Math.Abs( intervalHalfLength_ );

      relativeErrorEstimate_ = RescaleError( previousEstimate_ - resultGK21 );
    }
    #endregion

    #region Private Fields

    protected const string relativeErrorEstimateName = "relativeErrorEstimate";
    protected const string previousEstimateName = "previousEstimate";

    /// <summary>
    /// The relative estimated error in the integration.
    /// </summary>
    protected double relativeErrorEstimate_ = Double.NaN;

    /// <summary>
    /// The 10-point Gauss estimate of the last integration.
    /// </summary>
    protected double previousEstimate_ = Double.NaN;

    // Fields used to keep integration local

    /// <summary>
    /// Half of the local interval length.
    /// </summary>
    protected double intervalHalfLength_;

    /// <summary>
    /// The center of the local interval.
    /// </summary>
    protected double intervalCenter_;

    protected double functionValueAtCenter_;

    protected double absFunctionEstimate_;

    protected double absScaledFunctionEstimate_;

    // Constants
    private NMathFunctions.DoubleUnaryFunction translate_;
    /// <summary>
    /// This is the double-precision machine epsilon, 2^-52.
    /// </summary>
    private static readonly double machineEpsilon = 2.220446049250313e-16;

    // nodes and weights from CERN's GAUSS-KRONROD
    protected static readonly DoubleVector nodesG10_ = new DoubleVector( 
      new double[] { 0.9739065285171717,  0.8650633666889845,  0.6794095682990244,
               0.4333953941292472,  0.14887433898163122 });

    protected static readonly DoubleVector weightsG10_ = new DoubleVector(
      new double[] { 0.06667134430868814, 0.1494513491505806, 0.21908636251598204,
               0.26926671930999635, 0.29552422471475287 });

    protected static readonly DoubleVector nodesGK21_ = new DoubleVector( 
      new double[] { 0.9956571630258081, 0.9301574913557082, 0.7808177265864169,
               0.5627571346686047, 0.2943928627014602 });

    /// <summary>
    /// The first five weights go with the 10-point nodes and the next five with the Kronrod nodes.
    /// The last one is for the center.
    /// </summary>
    protected static readonly DoubleVector weightsGK21_ = new DoubleVector( 
      new double[] { 0.032558162307964725, 0.07503967481091996, 0.10938715880229764,
               0.13470921731147334, 0.14773910490133849, 0.011694638867371874,
               0.054755896574351995, 0.0931254545836976, 0.12349197626206584, 
               0.14277593857706009, 0.1494455540029169 });

    protected DoubleVector functionValues_;
    #endregion
  } // End Class GaussKronrod21Integrator
} // End namespace CenterSpace.NMath.Core
