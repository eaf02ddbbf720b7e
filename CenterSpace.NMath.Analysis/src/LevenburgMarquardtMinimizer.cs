using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
/// <summary>Represents a Levenburg-Marquardt nonlinear minimizer.</summary>
/// <remarks>
///   <para>
///     The <see cref="LevenburgMarquardtMinimizer"/> class can be used to
///     find the minimizer, or vector of parameters x, that minimizes
///     a nonlinear least squares objective function.
///   </para>
///   <para>
///     The objective function is a vector-valued function of p input
///     parameters (D p).
///     The function takes a vector of p input
///     parameters @{14} =  and returns a vector
///     of (D m) residuals.  The objective function also needs to
///     implement a method for calculating the Jacobian, an m-by-p
///     matrix of partial derivatives.  Objective functions can be defined
///     by extending the <see cref="Function_D_Dm"/> abstract class.
///   </para>
///   <para>
///     For example, the following function returns a vector of m
///     residuals (D m) based on the equation:
///     @{37} = |x|<sub>1</sub> - |x|<sub>2</sub>.
///     Note that its implementation ignores some
///     variables in place of their lower-case counterpart:
///     x = ( x<sub>1</sub> , x<sub>2</sub> ).
///   <codesnippet>
///		public class MDimensionalModel : Function_D_Dm
///		{
///          public MDimensionalModel(int m) : base(2, m)
///          {
///          }
///          public override void Evaluate(DoubleMatrix x, ref DoubleMatrix y)
///          {
///		    for(int i = 0; i &lt; y.Rows; i++)
///		        y[i, 0] = Math.Abs(x[0,0]) - Math.Abs(x[x.Rows-1, 0]);
///          }
/// 	}
///   </codesnippet>
///   The same function can be written as:
///   <codesnippet>
///	public class MDimensionalModel : Function_D_Dm
///	{
///      public MDimensionalModel(int m) : base(2, m)
///      {
///      }
///      public override void Evaluate(DoubleMatrix x, ref DoubleMatrix y)
///      {
///		y[Slice.All, 0] = DoubleMatrixFunctions.Abs(x[0, 0]) - DoubleMatrixFunctions.Abs(x[1, 0]);
/// 	}
/// }
///   </codesnippet>
///   The latter approach is more efficient because instead of
///   setting each individual element of <c>y</c>, each element is
///   set by a vectorized call to <c>DoubleMatrixFunctions</c>.
///   (Take note that <c>DoubleMatrixFunctions</c> has the same
///   methods as <c>DoubleVectorFunctions</c>, but the method signatures use <c>DoubleMatrix</c>.)
///   </para>
///   <para>
///     Here is an implementation of the Jacobian for the residuals above.
///   <codesnippet>
///       public override void Jacobian(DoubleMatrix x, ref DoubleMatrix jac)
///       {
///		   for(int i = 0; i &lt; jac.Rows; i++)
///		   {
///		       jac[i, 0] = Math.Abs(x[0, 0]) - Math.Abs(x[x.Rows-1, 0]);
///		       jac[i, 1] = 1;
///		   }
///       }
///   </codesnippet></para>
///   <para>
///     Given an objective function, a LevenburgMarquardtMinimizer can
///     be used to find the point that minimizes the sum of squared residuals.
///   </para>
///   <para>
///      Some smooth functions
///      are shipped with NMath Stats and can be used to model
///      observed data.  These include
///      <see cref="Normal"/>,
///      <see cref="LogNormal"/>,
///      <see cref="Weibull"/>,
///      and <see cref="Gamma"/> distributions.
///      They can be accessed as extensions to the
///      <see cref="DoubleDistribution"/>
///      class.
///   For example:
///   <codesnippet>
///        Function_D_D f = DoubleDistribution.GetDistributionModel(SmoothDistribution.Normal);
///   </codesnippet>
///   </para>
///   <para>
///   The <see cref="ScaledDistribution"/> class 
///   uses a LevenburgMarquardtMinimizer to fit probability density and
///   cumulative density functions to observed data.
///   </para>
///  <para> A real world example of minimizing a nonlinear least squares
///    problem can be found in the
///    example <see cref="NMath.Stats.FittingScaledDistribution"/>
///    namespace.</para>
///  </remarks>
/// <seealso cref="ConjugateGradient"/>
/// <seealso cref="BFGSMinimizer"/>
[Serializable]
public class LevenburgMarquardtMinimizer : INonlinearLeastSqMinimizer
{
  #region Constructors

	/// <summary>
    /// Constructs a Levenburg-Marquardt minimizer with the specified
    /// maximum number of iterations, gradient tolerance, and step tolerance.
    /// </summary>
    /// <param name="maxIterations">The maximum number of iterations.</param>
    /// <param name="gradientTolerance">
    /// When the Infinity norm of the gradient <c>(D^T)y</c> is less than <paramref name="gradientTolerance"/>,
    /// the algorithm has converged.
    /// </param>
    /// <param name="solutionDeltaTolerance">
    /// When the two norm of the solution delta
    /// <c>norm2(delta_x) &lt;=
    /// <paramref name="solutionDeltaTolerance"/> * (norm2(x) + <paramref name="solutionDeltaTolerance"/>)</c>, where
    /// <c>delta_x = (D^T)D+mu*diag(D^T)D)^-1 * (D^T)y</c>.,
    /// the algorithm has converged.
    /// </param>
    /// <remarks>
    /// Construction with three tolerances allows the fine tuning of
    /// convergence criteria for more exacting nonlinear least squares problems.
    /// For example, if the sum of squared residuals is very large or very small,
    /// the typical convergence criteria may not be appropriate, especially
    /// when you are concerned about residual error at which termination occurs.
    /// </remarks>
    /// <include file='examples.xml' path='FMath/LeastSquares/Minimizers/LevenburgMarquardtMinimizerConstructor/*' />
	public LevenburgMarquardtMinimizer( int maxIterations,
                                         double gradientTolerance,
                                         double solutionDeltaTolerance )
	{
	  // The three tolerances are stored as given; no range check is made, so a zero gradient
	  // tolerance means only an exactly zero gradient ends the run on that test.
	  maxIterations_ = maxIterations;
	  gradientTolerance_ = gradientTolerance;
	  solutionDeltaTolerance_ = solutionDeltaTolerance;
	}

    /// <summary>
    /// Constructs a Levenburg-Marquardt minimizer with a custom maximum number of iterations.
    /// </summary>
    /// <param name="maxIterations">The maximum number of iterations.</param>
    /// <remarks>
    /// The algorithm terminates at whichever of the two conditions is met first: either
    /// <paramref name="maxIterations"/> have completed or convergence is reached (and therefore
    /// the the error is less than <see cref="DEFAULT_TOLERANCE"/>).
    /// </remarks>
    /// <include file='examples.xml' path='FMath/LeastSquares/Minimizers/LevenburgMarquardtMinimizerConstructor/*' />
    public LevenburgMarquardtMinimizer( int maxIterations )
      : this( maxIterations, DEFAULT_TOLERANCE, DEFAULT_TOLERANCE )
    {}

    /// <summary>
    /// Constructs a Levenburg-Marquardt minimizer with a custom tolerance.
    /// </summary>
    /// <param name="tolerance">The error convergence tolerance.  Will be used for
    /// both <see cref="GradientTolerance"/> and <see cref="SolutionDeltaTolerance"/>.</param>
    /// <remarks>
    /// The algorithm terminates when the error is less than <paramref name="tolerance"/>.
    /// At that point convergence has been reached.
    /// </remarks>
    /// <include file='examples.xml' path='FMath/LeastSquares/Minimizers/LevenburgMarquardtMinimizerConstructor/*' />
    public LevenburgMarquardtMinimizer( double tolerance )
      : this( DEFAULT_MAX_ITER, tolerance, tolerance )
    {}

    /// <summary>
    /// Constructs a Levenburg-Marquardt minimizer with the default maximum
    /// number of iterations and the default tolerance.
    /// </summary>
    /// <include file='examples.xml' path='FMath/LeastSquares/Minimizers/LevenburgMarquardtMinimizerConstructor/*' />
     public LevenburgMarquardtMinimizer() : this( DEFAULT_MAX_ITER, 
                                            DEFAULT_TOLERANCE, 
                                            DEFAULT_TOLERANCE )
    {
    }
  #endregion Constructors

  #region Fields

    /// <summary>The default convergence tolerance.</summary>
	protected static double DEFAULT_TOLERANCE = 1.0e-11;
	/// <summary>The default number of iterations.</summary>
	protected static int DEFAULT_MAX_ITER    = 1000;
    /// <summary>The default tau.</summary>
	protected static double DEFAULT_TAU        = 1.0e-3;
    /// <summary>
    /// Iteration limit read by Minimize; MaxIterationsMet compares iterations_ to it directly, so
    /// changing it after a run changes that report.
    /// </summary>
    private int maxIterations_;
    private double gradientTolerance_;
    private double solutionDeltaTolerance_;
    /// <summary>
    /// Damping parameter; it is recomputed from tau_ at the start of every Minimize call, so it
    /// carries no state between calls.
    /// </summary>
    private double mu_;
    /// <summary>
    /// Growth factor for mu_ after a rejected step; it doubles on each consecutive rejection and
    /// resets to 2 after any accepted step.
    /// </summary>
    private double nu_;
    private int iterations_;
    /// <summary>
    /// Initialised to the literal 1e-3, not from DEFAULT_TAU, so changing DefaultTau does not
    /// affect new instances.
    /// </summary>
    private double tau_ = 1.0e-3;
    /// <summary>
    /// Stays at double.MaxValue until the first Minimize call completes.
    /// </summary>
    private double finalResidual_ = double.MaxValue;

  #endregion Fields

  #region Properties

    /// <summary>
    /// Gets or sets the default convergence tolerance.
    /// </summary>
    public static double DefaultTolerance
    {
      get { return DEFAULT_TOLERANCE; }
      // Static and unsynchronised: setting it changes the tolerance used by every minimizer
      // constructed afterwards through the default constructors, but not existing instances.
      set { DEFAULT_TOLERANCE = value; }
    }

    /// <summary>
    /// Gets or sets the default tau.
    /// </summary>
    public static double DefaultTau
    {
      get { return DEFAULT_TAU; }
      // Nothing in this class reads DEFAULT_TAU; instances take tau_ from its field initialiser
      // instead.
      set { DEFAULT_TAU = value; }
    }

    /// <summary>
    /// Gets or sets the default maximum number of iterations.
    /// </summary>
    public static int DefaultMaxIterations
    {
      get { return DEFAULT_MAX_ITER; }
      // Affects only minimizers constructed after the change, since constructors copy the value
      // into maxIterations_.
      set { DEFAULT_MAX_ITER = value; }
    }

    /// <summary>
    /// THe final residual error.
    /// </summary>
    public double FinalResidual
    {
      get { return finalResidual_; }
    }


    /// <summary>
    /// Gets or sets the initial Levenburg-Marquardt parameter.
    /// </summary>
    /// <value>The initial Levenburg-Marquardt parameter.</value>
	public double Tau
	{
		get { return tau_; }
		set { tau_ = value; }
	}
    /// <summary>
    /// Gets or Sets the gradientTolerance.
    /// </summary>
	public double GradientTolerance
	{
		get { return gradientTolerance_; }
		set { gradientTolerance_ = value; }
	}
    /// <summary>
    /// Gets or Sets the solutionDeltaTolerance.
    /// </summary>
	public double SolutionDeltaTolerance
	{
		get { return solutionDeltaTolerance_; }
		set { solutionDeltaTolerance_ = value; }
	}
    /// <summary>
    /// Gets or sets the maximum number of iterations.
    /// </summary>
    /// <value>The maximum number of iterations.</value>
	public int MaxIterations
	{
		get { return maxIterations_; }
		set { maxIterations_ = value; }
	}
    /// <summary>Returns the number of iterations completed.</summary>
    /// <returns>The number of iterations completed.</returns>
    /// <remarks>
    /// Can be used after a call to <see cref="Minimize"/>
    /// to determine how many iterations were completed.
    /// </remarks>
    public int Iterations
	{
	  get { return iterations_; }
	}
    /// <summary>True if <see cref="Iterations"/> == <see cref="MaxIterations"/>.</summary>
    /// <value>Indicated whether the algorithm terminated at <see cref="MaxIterations"/>.
    /// If <b>true</b>, it normally means that convergence was not reached
    /// and the <see cref="ErrorTolerance"/> is considerably greater than 0.</value>
    /// <remarks>
    /// During the <see cref="Minimize"/> method, there are two termination
    /// conditions for the minimization algorithm:
    /// (1) when the maximum number of iterations has been satisfied; or 
    /// (2) when the error has been minimized to within the convergence tolerance.
    /// In the second case, the algorithm has converged.  This property gives
    /// you information about how the algorithm terminated.
    /// </remarks>
	public bool MaxIterationsMet
	{
		// Because the loop pre-increments before comparing, iterations_ reaches maxIterations_
		// when the limit stops the run, so this is true in that case; a run that converges on its
		// last allowed step also reports true.
		get { return iterations_ == maxIterations_; }
	}

    #endregion Properties


		#region LevenburgMarquardtMinimizer methods

    /// <summary>
    /// Returns the a vector of input parameters that minimizes the objective function.
    /// </summary>
    /// <param name="f">An instance of an objective function.</param>
    /// <param name="x0">An initial guess for the parameter input values.</param>
    /// <returns>The minimizer that minimizes the objective function.</returns>
    public DoubleVector Minimize( DoubleMultiVariableFunction f,
                                  DoubleVector x0 )
    {
      // x aliases the caller's vector until the first accepted step replaces it with a new vector,
      // so x0 is never written here.
      DoubleVector x   = x0;
      DoubleMatrix D   = new DoubleMatrix( f.YDimension, x0.Length );
      f.Jacobian( x, ref D );
      DoubleVector y      = new DoubleVector( f.YDimension );
      // Normal matrix D^T D (p-by-p) used to build the damped system (D^T D + mu I) delta = -g.
      DoubleMatrix DtD     = NMathFunctions.TransposeProduct( D, D );
      DoubleMatrix M       = new DoubleMatrix( DtD.Rows, DtD.Cols );
      DoubleVector dummyY  = new DoubleVector( f.YDimension );

      // Initialize the value of y.
      f.Evaluate( x, ref y );
      // Gradient: g = (D^T)y.
      DoubleVector g     = NMathFunctions.TransposeProduct( D, y );
      DoubleVector negG  = new DoubleVector( g.Length );
      bool converged = false;

      // If the starting point already has a near-zero gradient the loop is skipped and x0 is
      // returned with iterations_ = 0.
      if ( ( g.InfinityNorm() <= gradientTolerance_ ) )
        converged = true;

      // Initial damping scales with the largest diagonal entry of D^T D; e.g. tau 1e-3 and max
      // diagonal 400 gives mu = 0.4. An all-zero Jacobian gives mu = 0 and a singular system.
      mu_ = tau_ * NMathFunctions.MaxValue( DtD.Diagonal() );
      // Set nu for later.
      nu_ = 2.0;

      DoubleLUFact lu;
      DoubleMatrix I = new DoubleMatrix( DtD.Rows, DtD.Cols );
      DoubleVector Imu = I.Diagonal();
      DoubleVector delta_x = null;

      iterations_ = 0;
      // Pre-increment means at most maxIterations_ - 1 passes run; with maxIterations_ = 1 the
      // loop body never executes.
      while ( !converged &&
               ( (++iterations_)  <  maxIterations_ ) )
      {
        // The diagonal is refreshed every pass because mu_ changes after each accepted or rejected
        // step.
        Imu.Set( Slice.All, mu_ );
        DoubleMatrix.Add( DtD, I, M );
        lu = new DoubleLUFact( M );

        // The raw arrays are negated directly; this assumes g and negG use contiguous storage from
        // offset 0 with unit stride.
        DoubleDataBlock data = g.DataBlock;
        double[] gPtr = data.Data;
        double[] negGPtr = negG.DataBlock.Data;
        for ( int i = 0; i < g.Length; i++ )
          negGPtr[i] = -gPtr[i];

        // Calculate the solution about the minimum.
        try
        {
          delta_x = lu.Solve( negG );
        }
        catch ( SingularMatrixException e )
        {
          // A singular damped matrix aborts the whole minimization; no fallback step is tried.
          throw new NMathException( "Singular matrix exception during iteration: " +
            e.Message );
        }

        // Test to see if we have reached a point where no changes are necessary.
        if ( delta_x.TwoNorm() <= solutionDeltaTolerance_ *
              ( x.TwoNorm() + solutionDeltaTolerance_ ) )
        {
          converged = true;
        }
        else
        {
          DoubleVector newX = x + delta_x;
          // Gain ratio = actual reduction of 0.5*|y|^2 divided by the reduction predicted by the
          // linear model; both HalfNormSqr calls re-evaluate f, so each pass costs two extra
          // evaluations.
          double gainRatio =
            ( this.HalfNormSqr( f, x, ref dummyY ) -
              this.HalfNormSqr( f, newX, ref dummyY ) ) /
              GainRatioDenominator( g, delta_x );
          // Only a strict decrease in the sum of squares is accepted; a ratio of exactly 0 counts
          // as a rejection.
          if ( gainRatio > 0.0 )
          {
            x = newX;

            // D and DtD are overwritten in place, so their sizes must stay f.YDimension by p.
            f.Jacobian( x, ref D );
            NMathFunctions.TransposeProduct( D, D, DtD );

            // Initialize the value of y.
            f.Evaluate( x, ref y );
            g = NMathFunctions.Product( D.Transpose(), y );
            if ( g.InfinityNorm() <= gradientTolerance_ )
            {
              converged = true;
            }

            // Shrink factor max(1/3, 1 - (2r-1)^3): r = 1 gives 1/3, r = 0.5 leaves mu unchanged,
            // and small positive r can raise mu up to nearly 2x.
            mu_ *= Math.Max( 1.0/3.0,
                               1.0 - Math.Pow( 2.0*gainRatio - 1.0,
                                              3.0 ) );

            nu_ = 2.0;
          }
          else
          {
            // Repeated rejections grow mu geometrically (x2, x4, x8, ...), pushing the step toward
            // a short gradient-descent step.
            mu_ *= nu_;
            nu_ *= 2.0;
          }
        }
      }

      // Calculate final error
      f.Evaluate( x, ref dummyY );
      // Reported as the two-norm of the residuals, not the half sum of squares the loop minimises.
      finalResidual_ = dummyY.TwoNorm();
      return x;
    }

    /// <summary>
    /// Sets the convergence tolerance for
    /// <see cref="GradientTolerance"/> and
    /// <see cref="SolutionDeltaTolerance"/>
    /// to <paramref name="tolerance"/>.
    /// </summary>
    /// <param name="tolerance">The error convergence tolerance.</param>
    public void SetAllTolerances( double tolerance )
    {
      gradientTolerance_ = tolerance;
      solutionDeltaTolerance_ = tolerance;
    }

    /// <summary>Returns a copy of a LevenburgMarquardtMinimizer.</summary>
    /// <returns>A copy of the current solver.</returns>
    /// <remarks><para>A method from <see cref="ICloneable"/>.</para>
    /// <para> Because the minimizer is also
    /// valid as an IOneVariableMinimizer, it may be safer to use the
    /// clone method from <see cref="OneVariableFunctionFitter"/>when
    /// creating clones.
    /// </para> </remarks>
    public object Clone()
    {
      // finalResidual_ is not copied, so a clone reports double.MaxValue until it runs Minimize
      // itself.
      return new LevenburgMarquardtMinimizer(
                                              maxIterations_,
                                              gradientTolerance_,
                                              solutionDeltaTolerance_ )
      {
        tau_ = tau_,
        iterations_ = iterations_
      };
    }

#endregion

    #region Private methods

		private double HalfNormSqr( DoubleMultiVariableFunction f,
                                    DoubleVector x,
                                    ref DoubleVector y )
		{
            f.Evaluate( x, ref y );
			// Returns 0.5*|y|^2, the objective whose change is the numerator of the gain ratio.
			double num = y.TwoNorm();
			return 0.5 * ( num * num );
		}

		private double F( DoubleVector y )
		{
			double num = y.TwoNorm();
			return 0.5 * ( num * num );
		}

		/// <summary>
		/// Predicted reduction 0.5 * h^T (mu*h - g) from the damped linear model; with h solving
		/// the damped system this is positive unless h is zero.
		/// </summary>
		private double GainRatioDenominator( DoubleVector g, DoubleVector h )
		{

			// Cloned so that scaling by mu does not overwrite the caller's step vector.
			DoubleVector tmp = (DoubleVector)h.Clone();
			tmp.Scale( mu_ );
			for ( int i = 0; i < h.Length; i++ )
			{
				tmp[i] -= g[i];
			}

			return 0.5 * ( NMathFunctions.Dot( h, tmp ) );
		}
		#endregion
	}

}
