using System;

namespace CenterSpace.NMath.Core
{
#region class GaussKronrodIntegrator
  /// <summary><para/>
  /// Integrates a one-dimensional function using the Gauss-Kronrod method. 
  /// (Represents the NMath class cGaussKronrod.)<para/></summary>
  /// <remarks><para/>
  /// This class adaptively improves an estimate to the integral of a function 
  /// using the Gauss-Kronrod method.<para/>
  ///
  /// The Gauss-Kronrod method estimates an integral by integrating a 
  /// function against weights at specific nodes in the integration 
  /// interval, and then differencing that estimate with an estimate
  /// obtained using  nested nodes and weights.  The underlying 
  /// <see cref="GaussKronrod87Integrator"/> and <see cref="GaussKronrod43Integrator"/>
  /// integrators are based on the 87 and 43-point methods, respectively, for a 
  /// combined total of 130 function evaluations.  When refining 
  /// the estimate, the integrator reuses the function evaluations from the 
  /// previous refinement.
  /// </remarks>
  /// <example> Find the integral of <c>exp(x)*sin(x)*cos(x)</c>, <c>x</c> &#8712; (<c>a</c>, 
  /// <c>b</c>) with tolerance <c>tol</c>.
  /// <code>
  /// // function to integrate
  /// Func1 f = x => Math.Exp(x)*Math.Sin(x)*Math.Cos(x);
  ///
  /// // a = lower limit
  /// // b = upper limit
  /// // tol = tolerance
  /// double a = .2;
  /// double b = 1.2;
  /// double tol = .000001;
  ///
  /// // Create a GaussKronrodIntegrator.
  /// GaussKronrodIntegrator integrator = new GaussKronrodIntegrator(tol);
  ///
  /// OneVariableFunction function = new OneVariableFunction(f);
  /// double integral = integrator.Integrate(function, a, b);
  /// Console.WriteLine( "f = {0}, integral = {1}, tolerance met = {2}", 
  ///   f, integral, integrator.ToleranceMet);
  /// </code>
  /// </example>
  /// <conform to="IIntegrator"/>

  [Serializable]
  public class GaussKronrodIntegrator : GaussKronrod87Integrator
  {
    private const String toleranceName    = "Tolerance";
    private const String toleranceMetName = "ToleranceMet";

    #region Constructors
    /// <summary>
    /// Constructs a default <see cref="GaussKronrodIntegrator"/>.
    /// </summary>
    public GaussKronrodIntegrator()
    {
    }

    /// <summary>
    /// Constructs a <see cref="GaussKronrodIntegrator"/> with the 
    /// specified tolerance.
    /// </summary>
    /// <param name="tolerance">Maximum relative error from integration.</param>
    public GaussKronrodIntegrator(double tolerance)
    {
      // The test compares the error against tolerance times the absolute estimate, so this is a
      // relative bound; with zero, a nonzero error estimate never passes.
      tolerance_ = tolerance;
    }
    #endregion

    #region Public static property GaussKronrodIntegrator.DefaultTolerance
    /// <summary>
    /// Static and mutable: changing it affects only integrators constructed afterwards, because
    /// instances copy it into tolerance_ at construction.
    /// </summary>
    private static double DEFAULT_TOLERANCE = 1e-7;

    /// <summary>
    /// Get or set the default tolerance used when constructing a GaussKronrodIntegrator.
    /// </summary>
    /// <remarks>
    /// The default value is 1.0E-7.
    /// </remarks>
    public static double DefaultTolerance
    {
      get
      {
        return DEFAULT_TOLERANCE;
      }
      set
      {
        DEFAULT_TOLERANCE = value;
      }
    }
    #endregion

    #region Public property GaussKronrodIntegrator.Tolerance
    /// <summary>
    /// Seeded from the static default at construction; the tolerance constructor then overwrites
    /// it.
    /// </summary>
    private double tolerance_ = DEFAULT_TOLERANCE;

    /// <summary>
    /// Gets or sets the integration tolerance.
    /// </summary>
    /// <remarks>
    /// The default value is the static 
    /// <see cref="DefaultTolerance">DefaultTolerance</see>.
    /// </remarks>
    public double Tolerance
    {
      get { return tolerance_; }
      set { tolerance_ = value; }
    }
    #endregion

    #region Public property GaussKronrodIntegrator.ToleranceMet
    /// <summary>
    /// False until Integrate runs, since bool fields default to false.
    /// </summary>
    private bool toleranceMet_;
    
    /// <summary>
    /// True if the last integral computed met the integration tolerance. 
    /// </summary>
    /// <remarks>
    /// <para>
    /// The actual tolerance of computation is the minimum of <see cref="Tolerance"/>
    /// and the smallest value with which a <see cref="Double"/> can be represented.
    /// This value is implementation dependent.
    /// </para>
    /// </remarks>
    public bool ToleranceMet
    {
      get { return toleranceMet_; }
    }
    #endregion

    #region ICloneable Members
    #region public object Clone()
    /// <summary>
    /// Used to make a deep copy of this class.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Clone is implemented such that it returns a new 
    /// <see cref="GaussKronrodIntegrator">GaussKronrodIntegrator</see> of the 
    /// same dimensions as this one, and performs a deep copy of all internal data.
    /// </para>
    /// </remarks>
    /// <returns>A deep copy of the <see cref="GaussKronrodIntegrator"/>.</returns>
    public override object Clone()
    {
      // The default constructor is used so the copy's fields come only from the explicit
      // assignments below.
      GaussKronrodIntegrator ByRefTempObject = new GaussKronrodIntegrator();
      ByRefTempObject.tolerance_ = tolerance_;
      // The error and previous estimate are copied as well, so the clone reports the same state as
      // this instance after its last integration.
      ByRefTempObject.relativeErrorEstimate_ = relativeErrorEstimate_;
      ByRefTempObject.previousEstimate_ = previousEstimate_;
      ByRefTempObject.toleranceMet_ = toleranceMet_;
      return ByRefTempObject;
    }
    #endregion
    #endregion

    #region Integration method
    /// <summary>
    /// Computes a Gauss-Kronrod estimate of a one-dimensional integral. 
    /// </summary>
    /// <param name="function">
    /// The function to be integrated.</param>
    /// <param name="lower">Integration lower limit.
    /// </param>
    /// <param name="upper">Integration upper limit.
    /// </param>
    /// <returns>An estimate of the integral of <paramref name="function"/>
    /// over [<paramref name="lower"/>, <paramref name="upper"/>].
    /// </returns>
    public override double Integrate(OneVariableFunction function, double lower, double upper)
    {
      // InitialEstimate sets relativeErrorEstimate_ before the first test reads it, so this call
      // must come first.
      double gk87Estimate = InitialEstimate(function, lower, upper);

      // Is initial estimate accurate enough?

      if (relativeErrorEstimate_ <= tolerance_ * Math.Abs(gk87Estimate))
      {
        // Every early return sets toleranceMet_, so the flag always describes the most recent
        // Integrate call.
        toleranceMet_ = true;
        return gk87Estimate;
      }

      // else keep adaptively refining estimate using 43 & 87
      double gk43Estimate = Integrate(function, GaussKronrod43Integrator.nodesGK43_,
        GaussKronrod43Integrator.weightsGK43_);
      // The 87-point estimate minus the 43-point estimate measures the error of the coarser rule,
      // yet the 43-point value is returned below if it passes; the test scales tolerance by the
      // magnitude of the estimate being returned.
      relativeErrorEstimate_ = RescaleError(gk87Estimate - gk43Estimate);

      // Is new estimate accurate enough?

      if (relativeErrorEstimate_ <= tolerance_ * Math.Abs(gk43Estimate))
      {
        toleranceMet_ = true;
        return gk43Estimate;
      }

      // else keep adaptively refining estimate using 87 & 175
      double gk175Estimate = Integrate(function, GaussKronrod87Integrator.nodesGK87_,
        GaussKronrod87Integrator.weightsGK87_);
      // The 87-point nodes and weights passed here feed an estimate named for 175 points; its
      // difference from the 43-point estimate becomes the final error measure.
      relativeErrorEstimate_ = RescaleError(gk43Estimate - gk175Estimate);
  
      // Is new estimate accurate enough?

      if (relativeErrorEstimate_ <= tolerance_ * Math.Abs(gk175Estimate))
      {
        // Only this last stage can leave ToleranceMet false; the most refined estimate is returned
        // either way, so callers must check ToleranceMet rather than the value.
        toleranceMet_ = true;
      }
      else
      {
        toleranceMet_ = false;
      }

      return gk175Estimate;
    }
    #endregion
  }
#endregion
}
