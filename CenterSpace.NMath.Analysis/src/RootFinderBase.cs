using System;

namespace CenterSpace.NMath.Analysis
{

  /// <summary>
  /// Encapsulates basic root finding functionality.
  /// </summary>
  ///
  /// <remarks>
  /// <para>
  /// The user controls the tolerance.  The <see cref="Tolerance">convergence
  /// tolerance</see> is a fractional tolerance on the position of the root.
  /// </para>
  ///
  /// <para>
  /// The maximum number of iterations can also be controlled by the user. This is
  /// important for cases like fractals where the algorithm may converge slowly or
  /// not at all under certain circumstances.  Derived classes are responsible for
  /// checking the value of <see cref="MaxIterations"/> during iteration.
  /// </para> 
  ///
  /// <para>
  /// The number of iterations is updated internally during execution of a root
  /// finding method.  It can be accessed through the <see cref="Iterations"/>
  /// property.
  /// </para>
  /// </remarks>
  [Serializable]
  public abstract class RootFinderBase : ICloneable
  {

    #region constants
    /// <summary>
    /// These defaults are static and mutable. Changing them through DefaultMaxIterations or
    /// DefaultTolerance affects every finder constructed afterwards, but not existing ones.
    /// </summary>
    protected static int DEFAULT_MAX_ITER = 100;
    protected static double DEFAULT_TOLERANCE = 0.0000001;
    #endregion

    #region Constructors

    /// <summary>
    /// Construct a <see cref="RootFinderBase" /> object given a convergence
    /// tolerance.  <see cref="Tolerance" />
    /// </summary>
    /// <param name="tolerance">Desired convergence tolerance.</param>
    protected RootFinderBase(double tolerance, int maxIterations)
    {
      // Assignment goes through the properties, so an override of the virtual MaxIterations runs
      // here, before any derived constructor body.
      this.Tolerance = tolerance;
      this.MaxIterations = maxIterations;
    }

    /// <summary>
    /// Don't allow users to use a 0-arg constructor.
    /// </summary>
    protected RootFinderBase() {}
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the default maximum number of iterations for all 
    /// <see cref="RootFinderBase"/> methods.
    /// </summary>
    public static int DefaultMaxIterations
    {
      get { return DEFAULT_MAX_ITER; }
      set { DEFAULT_MAX_ITER = value; }
    }

    /// <summary>
    /// Gets or sets the default convergence tolerance for all
    /// <see cref="RootFinderBase" /> methods.  
    /// </summary>
    public static double DefaultTolerance
    {
      get { return DEFAULT_TOLERANCE; }
      set { DEFAULT_TOLERANCE = value; }
    }

    /// <summary>
    /// Controls the accuracy required in the root.  
    /// </summary>
    /// <remarks>
    /// Because this is a <i>fractional</i> tolerance, the absolute tolerance will
    /// vary widely depending on the magnitude of position of the root.  In other
    /// words if the root is at <c>1.00000e+10</c>, a fractional tolerance of 
    /// <c>0.000001</c> would require that the root be accurate to at least 5
    /// decimal places.
    /// </remarks>
    public double Tolerance
    {
      get { return this.tolerance_; }
      set { this.tolerance_ = value; }
    }

    /// <summary>
    /// Controls the maximum number of iterations allowed.
    /// </summary>
    ///
    /// <remarks>This is important for fractals where the algorithm may converge
    /// very slowly or not at all.</remarks>
    public virtual int MaxIterations
    {
      get {return this.max_;}
      set {this.max_ = value;}
    }
    #endregion

    #region Properties - Read Only

    /// <summary>
    /// Indicates the number of iterations required by last call to one of the find
    /// methods.
    /// </summary>
    public int Iterations
    {
      get { return iter_; }
    }

    /// <summary>
    /// Gets the last known error for the root.
    /// </summary>
    /// <remarks>
    /// This value is left at its initialized value until the an algorithm has a
    /// reason to update it.
    /// </remarks>
    public double Error
    {
      get { return error_; }
    }

    /// <summary>
    /// Indicates whether the <see cref="Tolerance" /> was met.
    /// </summary>
    public bool ToleranceMet
    {
      // error_ starts at Double.MaxValue, so this stays false until a find method records an
      // error.
      get { return error_ <= tolerance_; }
    }

    /// <summary>
    /// Indicates whether the <see cref="MaxIterations" /> were met.
    /// </summary>
    public virtual bool MaxIterationsMet
    {
      // This is an exact equality. Loops that start iter_ at 0 and add one per pass stop exactly
      // at max_. With max_ of 0 they run no iterations.
      get { return iter_ == max_; }
    }
    #endregion

    /// <summary>
    /// Allows users to clone root finder object.
    /// </summary>
    /// <returns>A copy of this object.</returns>
    public abstract Object Clone();

    #region serialization stuff
    private const String ErrorName = "Error";
    private const String ToleranceName = "Tolerance";
    private const String IterationsName = "Iterations";
    private const String MaximumIterationsName = "MaximumIterations";

    protected double tolerance_;
    protected double error_ = Double.MaxValue;
    protected int iter_;
    protected int max_;
    #endregion
  }
}
/* namespace CenterSpace.NMath.Analysis */
