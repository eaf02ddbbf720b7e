using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// A differentiator for a single variable function based on Ridder's
  /// method.
  /// </summary>
  /// <remarks>
  /// <p>
  /// This differentiator derives from the IDifferentiator interface and therefore has the
  /// <see cref="IDifferentiator.Differentiate( OneVariableFunction, double )" /> method. Using this method
  /// Ridder's method to approximate the derivative of any single variable function at a
  /// given point. You can also specify the value of differentiator's tolerance
  /// property.  If it is greater than zero, the differentiator will return the best approximation
  /// that it has computed once the tolerance is met, or once the maximum number of orders has been
  /// executed. The maximum order defaults to 30, but can be changed.
  /// </p>
  /// <p>
  /// After performing the differentiation, the user can access the object's
  /// attributes for details about the computation.
  /// </p>
  /// </remarks>
  /// <example>
  /// <para>
  /// The example first defines the return of the polygamma function and the return of the
  /// polygamma function of order 1 in the namespace <c>ex</c>.
  /// </para>
  /// <code region='DefinePolyGamma' lang='cs' />
  /// <para>
  /// In this next example, we approximate the derivative of each of these functions.
  /// </para>
  /// <code region='RiddersDifferentiator' lang='cs' />
  /// </example>
  [Serializable]
  public class RiddersDifferentiator : IDifferentiator, ICloneable
  {
    /// <summary>
    /// Each overload fills in the static defaults as they stand at construction time.
    /// </summary>
    public RiddersDifferentiator()
      : this( DEFAULT_TOLERANCE ) { }
    public RiddersDifferentiator( double tolerance )
      : this( tolerance, DEFAULT_MAX_ORDER ) { }
    public RiddersDifferentiator( int maximumOrder )
      : this( DEFAULT_TOLERANCE, maximumOrder ) { }

    public RiddersDifferentiator( double tolerance, int maximumOrder )
    {
      tolerance_ = tolerance;
      maximumOrder_ = maximumOrder;
    }

    #region Static Properties

    /// <summary>
    /// Gets or sets the default stopping tolerance.
    /// </summary>
    public static double DefaultTolerance {
      // Changing the static defaults affects only instances created afterwards. Existing instances
      // keep their own tolerance and maximum order.
      get { return RiddersDifferentiator.DEFAULT_TOLERANCE; }
      set { RiddersDifferentiator.DEFAULT_TOLERANCE = value; }
    }

    /// <summary>
    /// Gets or sets the default maximum order.
    /// </summary>
    public static int DefaultMaxOrder {
      get { return RiddersDifferentiator.DEFAULT_MAX_ORDER; }
      set { RiddersDifferentiator.DEFAULT_MAX_ORDER = value; }
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets or sets the maximum order of the differentiator.
    /// </summary>
    /// <remarks>
    /// This is the number of iterations of the differentiator that should
    /// be undertaken, irrespective of the value of the <code>Tolerance</code>
    /// property.  This value must be greater than 2.
    /// </remarks>
    /// <value>An <c>int</c> representing the maximum number of iterations to be performed.  </value>
    public int MaximumOrder {
      get { return maximumOrder_; }
      set { maximumOrder_= value; }
    }

    /// <summary>
    /// Gets or sets the stopping tolerance.
    /// </summary>
    /// <remarks>
    /// The tolerance value.  If the tolerance is set to zero, the differentiation
    /// will continue for as many orders as specified by the <code>MaximumOrder</code>
    /// parameter and then return the value once that order has been computed.  Otherwise,
    /// the differentiator will halt once the estimated error is less than the
    /// tolerance.  This value must be greater than or equal to zero.
    /// </remarks>
    public double Tolerance {
      get { return tolerance_; }
      set { tolerance_ = value; }
    }

    /// <summary>
    /// Gets the estimation tableau.
    /// </summary>
    public DoubleMatrix Tableau {
      get {
        // can't return anything if not computed yet
        if ( order_ < 1 )
          return null;

        // Only the top-left order_ x order_ block has been filled by the last run. Cells beyond it
        // may hold values from an earlier run with a higher order.
        Slice sl = new Slice( 0, order_ );
        return tableau_[sl,sl];
      }
    }

    /// <summary>
    /// The order that the differentiation ended at.
    /// </summary>
    public int Order {
      get { return order_; }
    }

    /// <summary>
    /// The final computed estimate of the error in the differentiation.
    /// </summary>
    public double ErrorEstimate {
      get { return errorEstimate_; }
    }

    /// <summary>
    /// Whether or not the tolerance has been met by error estimate.
    /// </summary>
    /// <returns>
    /// Whether or not the tolerance has been met.
    /// </returns>
    public bool ToleranceMet {
      get { return errorEstimate_ <= tolerance_; }
    }
    #endregion

    #region Private Fields

    private const string OrderName = "Order";
    private const string MaximumOrderName = "MaximumOrder";
    private const string ToleranceName = "Tolerance";
    private const string ErrorName = "Error";
    private const string TableauName = "Tableau";

    private static double STEP_SIZE = 0.1;  // Initial step size used in computation
    private static int DEFAULT_MAX_ORDER = 30; // Max order by default
    private static double DEFAULT_TOLERANCE = 1.0e-8; // Default stopping tolerance
    private static double DECREASE = 1.4; // The ratio of the decreasing step size
    private static double DECREASE_SQUARED = DECREASE*DECREASE;  // Just cached to save later calculation
    private static int SAFE = 2; // used to see when the error is increasing again

    private DoubleMatrix tableau_;  // This is the log of the computation performed, so we can examine the mehod used at any point
    private int maximumOrder_;  // The maximum order the extrapolation can get
    private double tolerance_; // A parameter to determine when the error is small enough to return the differentiation early

    private double errorEstimate_ = Double.NaN;  // The error in the differentiation
    private int order_ = -1; // How many iterations were completed before the differentiation was finished
    #endregion

    #region ICloneable Members
    /// <summary>
    /// Deep copies a RiddersDifferentiator.
    /// </summary>
    /// <returns>
    /// An object that is identical to the original RiddersDifferentiator.
    /// </returns>
    public object Clone()
    {
      // The constructor copies the tolerance. The other state is copied field by field, including
      // a separate clone of the tableau.
      RiddersDifferentiator other = new RiddersDifferentiator( tolerance_ );

      other.order_ = order_;
      other.errorEstimate_ = errorEstimate_;
      other.maximumOrder_ = maximumOrder_;
      if ( tableau_ == null ) {
        other.tableau_ = null;
      }
      else {
        other.tableau_ = (DoubleMatrix)tableau_.Clone();
      }

      return other;
    }
    #endregion

    #region IDifferentiator Members

    /// <summary>
    /// Approximates the derivative of a OneVariableFunction at a certain point.
    /// </summary>
    /// <param name="f">The function to approximate.</param>
    /// <param name="x">The x value determining the point of approximation.</param>
    /// <returns>
    /// The approximated derivative.
    /// </returns>
    /// <example>
    /// <para>
    /// The example first defines the return of the polygamma function and the return of the
    /// polygamma function of order 1 in the namespace <c>ex</c>.
    /// </para>
    /// <code region='DefinePolyGamma' lang='cs' />
    /// <para>
    /// In this next example, we approximate the derivative of each of these functions.
    /// </para>
    /// <code region='RiddersDifferentiator' lang='cs' />
    /// </example>
    public double Differentiate( OneVariableFunction f, double x )
    {
      double tmp, errt;

      double h = STEP_SIZE;
      
      // Initialize a the differentiation matrix to the proper size
      if ( tableau_ == null ) 
        tableau_ = new DoubleMatrix( maximumOrder_, maximumOrder_ );
      else if ( tableau_.Rows != maximumOrder_ || tableau_.Cols != maximumOrder_ ) 
        tableau_.Resize( maximumOrder_, maximumOrder_ );
        

      // Get the first tableau value.
      tableau_[0,0] = ( f.Function( x + h ) - f.Function( x - h ) ) / ( 2 * h );
      double ans = tableau_[0,0];
      // Starting at MaxValue guarantees that the first extrapolated cell becomes the best answer.
      // If MaximumOrder is below 2 the loop never runs, and the plain central difference is
      // returned with this error estimate.
      errorEstimate_ = Double.MaxValue; // reset the error estimate to be overwritten

      for ( int i=1; i<maximumOrder_; i++ ) {  // Increasing the order to achieve successive orders of magnitude accuracy
        // order_ counts tableau columns filled so far, which is i+1.
        order_ = i + 1;

        // Each new column uses a step 1.4 times smaller. After two reductions h = 0.1/1.96 ≈
        // 0.051.
        h /= DECREASE;  // Successively smaller step sizes

        tableau_[0,i] = ( f.Function( x + h ) - f.Function( x - h ) ) / ( 2 * h ); // Filling in the new column of the tableau

        tmp = DECREASE_SQUARED; // The next error estimate will use the previous two solutions, the new col and the old col

        for ( int j=1; j<=i; j++ ) { // Cascade through the column
          // This is Richardson extrapolation. Row j cancels the next even power of h, using factor
          // 1.96, then 1.96², and so on.
          tableau_[j,i] = ( tableau_[j-1,i] * tmp - tableau_[j-1,i-1] ) / ( tmp - 1.0); // The highly non-trivial error estimate formula
          tmp *= DECREASE_SQUARED;  // Moving on to the next order
          // The error for a cell is the larger of its distances to the two lower-order estimates
          // it came from. Because the test is <=, a tie goes to the later cell.
          errt = Math.Max( Math.Abs( tableau_[j,i]-tableau_[j-1,i] ), Math.Abs( tableau_[j,i]-tableau_[j-1,i-1] ) ); // Check the error
          if ( errt <= errorEstimate_ ) {
            errorEstimate_ = errt;
            ans = tableau_[j,i];
          }
        }
        // The tolerance is checked only when it is positive. The run stops early either when the
        // error meets the tolerance or when the newest diagonal moves away from the previous one
        // by more than SAFE times the error. With a tolerance of 0, all MaximumOrder columns are
        // computed.
        if ( tolerance_ > 0.0 ) // The tolerance is only consulted if it is greater than zero, the default it to ignore this condition
          if ( Math.Abs( tableau_[i,i] - tableau_[i-1,i-1] ) > SAFE * errorEstimate_ // Ensure that we only return if we are both satisfying our tolerance and increasing the accuracy significantly since the last differentiation.
              || errorEstimate_ <=tolerance_ ) // Return the best estimate if the error is small enough
            return ans;

      }

      return ans; // The best the algorithm got at the end
    }
    #endregion
  }
} // End namespace CenterSpace.NMath.Core
