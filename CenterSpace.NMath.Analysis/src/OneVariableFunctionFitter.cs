using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
/// <summary>
///	A class for fitting a single variable, scalar-valued function to data,
///	optimizing the function's parameters in the process.
///	</summary>
/// <includesource>Analysis/OneVariableFunctionFitter.cs</includesource>
/// <example>
/// <para>The following example generates a library of random circles and
/// fits a circle equation to each. The minimizer used is the default
/// minimizer for least squares problems, appropriate for most but
/// not all situations.
/// </para>
/// <para>For example:
/// <codesnippet>
///   
///  // User defined function that takes three parameters and x and returns y. This
///  // function is a two dimensional circle with a radius given by parameters[1],
///  // and a center given by (parameters[2], parameters[3]). x is the angle
///  // measured in degrees to the horizontal. parameters[0] is unused.
///  private class CircleModel : DoubleParameterizedFunction
///  {
///
///	public CircleModel():base(3){}
///
///	public override double Evaluate(DoubleVector parameters, double x)
///	{
///	    const double PI = 3.14159265;
///	    double angle = 180*x/PI;
///	    return Math.Sqrt( parameters[1]*parameters[1] - (angle-parameters[2])*(angle-parameters[2])) + parameters[0];
///	}
///  }
///
///   // function to be fitted. Location (111, 222) 
///   // with radius 123
///   OneVariableFunctionFitter circle = new OneVariableFunctionFitter( new CircleModel() );
///
///   // This DoubleParameterizedFunction also has some handy gradients for the function. They
///   // will be used to improve the minimizer's performance by defining the Jacobian
///   // of the residual errors.
///
///   circle.Function.GradientWithRespectToParams = 
///       new CircleModel.DoubleVectorGradientFunction( CircleGradient );
///
///   private void CircleGradient( DoubleVector parameters, double x, ref DoubleVector gradient )
///   {
///	    const double PI = 3.14159265;
///	    double angle = 180*x/PI;
///	    gradient[0] = 1;
///	    gradient[1] = parameters[1]/Math.Sqrt(parameters[1]*parameters[1]-(angle-parameters[2])*(angle-parameters[2]));
///	    gradient[2] = (angle-parameters[2])/Math.Sqrt(parameters[1]*parameters[1]-(angle-parameters[2])*(angle-parameters[2]));
///   }
/// </codesnippet>
///  </para>
/// <para> Here is an example of fitting the random data, created with
/// the code above, to the model.  The initial guesses for the free
/// parameters along with the data are given.
///  <codesnippet>
///   DoubleVector xValues = new DoubleVector(size);
///   DoubleVector yValues = new DoubleVector(size);
///	Random r = new Random(1234);
/// 
///	for(int i = 0; i &lt; size; i++)
///	{
///	    xValues[i] = Math.PI*r.NextDouble();
///	    yValues[i] = Math.Sqrt(radius*radius - (180*xValues[i]/Math.PI-xloc)*
///	        (180*xValues[i]/Math.PI-xloc)) + 10*(r.NextDouble()-0.5) + yloc;
///	}
///
///   // initial parameters
///   DoubleVector initialParameters = new DoubleVector( new double[] {0, 100.0, 200.0 } );
///
///   // print reporting header.
///   Console.WriteLine(
///     "     ACTUAL VALUES      INITIAL GUESS             SOLUTION VALUES      CHI-SQUARED");
///   Console.WriteLine(
///     " RADIUS      X         Y      RADIUS      X         Y      RADIUS      X         Y")
///   Console.WriteLine(
///		String.Format(null,
///			  "{0,7}{1,7}{2,10}{3,10}{4,10}{5,10}{6,10}{7,10}{8,10}{9,12}",
///			  radius, xloc, yloc, 
///			  initialParameters[1],initialParameters[2],initialParameters[3],
///			  solution[1], solution[2], solution[3],
///			  chiSqr));
///   Console.WriteLine(
///   "                                                CONVERGENCE OBTAINED");
///   Console.WriteLine(
///     "INPUT    X      Y      MODEL    RESIDUAL");
///   for ( int i = 0; i &lt; size; i++ )
///   {
///    Console.WriteLine( String.Format(null,
///		    "{0,10:f2}{1,7}{2,10}{3,10}{4,10:2}",
///		     180*xValues[i]/Math.PI, i+1, yValues[i], 
///			model.Evaluate( solution, xValues[i]),
///			residuals[i]));
///   }
/// </codesnippet>
/// The output produced by the code looks something like this:
/// <code>
///<![CDATA[
///      ACTUAL VALUES      INITIAL GUESS             SOLUTION VALUES      CHI-SQUARED
///  RADIUS      X         Y      RADIUS      X         Y      RADIUS      X         Y
///   100.00 200.00   100.00     100.00     0.00     0.00       96.63    184.43     93.06     4.2124
///                                                 CONVERGENCE OBTAINED
/// INPUT    X      Y      MODEL    RESIDUAL
///    142.98      1     191.01     196.61    5.60
///     59.16      2     164.28     163.43    -0.85
///     94.48      3     194.26     194.63    0.38
///     37.21      4     175.83     175.24    -0.59
///     28.18      5     182.70     182.13    -0.57
///     12.68      6     188.89     189.90    1.01
///     45.85      7     190.29     190.69    0.40
///    158.31      8     194.17     198.95    4.78
///    161.01      9     195.65     200.24    4.59
///    172.42     10     196.89     200.10    3.21
///    154.15     11     194.90     198.66    3.76
///      9.48     12     188.15     188.92    0.77
///     17.86     13     185.14     184.36    -0.78
///     81.73     14     195.77     196.36    0.59
///    174.05     15     197.05     201.07    4.02
///     52.80     16     193.83     193.86    0.03
///     70.33     17     181.84     180.68    -1.16
///  159.22     18     196.88     200.97    4.09
///   118.21     19     185.75     184.05    -1.70
///     21.27     20     183.36     182.82    -0.53
///]]>
/// </code>
/// </para>
/// </example>
[Serializable]
public class OneVariableFunctionFitter : ICloneable
{

#region OneVariableFunctionFitter Constructors

  /// <summary>Creates one variable function fitter for double valued functions.
  /// The minimizer <see cref="LevenburgMarquardtMinimizer"/> is used. It is an
  /// efficient and accurate minimizer for least squares problems.
  /// </summary>
  /// <param name="f">The function to be minimized.</param>
    public OneVariableFunctionFitter( DoubleParameterizedFunction f )
    {
      // The function is stored by reference; Fit uses it directly, so later changes to it affect
      // later fits.
      f_ = f;

      minimizer_ =  new LevenburgMarquardtMinimizer();
    }


  /// <summary>Creates one variable function fitter for that uses the
  /// specified minimizer to optimize the parameters of a double valued function.</summary>
  /// <param name="f">The function to be minimized.</param>
  /// <param name="minimizer">The nonlinear least squares minimizer to be utilized.</param>
  /// <remarks>The types of <see cref="INonlinearLeastSqMinimizer"/> that are available
  /// for use with <c>OneVariableFunctionFitter</c> are <see cref="LevenburgMarquardtMinimizer"/>
  /// and <see cref="ConjugateGradient"/>. The <c>ConjugateGradient</c> may be less efficient
  /// than the <c>LevenburgMarquardtMinimizer</c>, but do not need
  /// a gradient of to be provided to minimize the function.</remarks>
  public OneVariableFunctionFitter( DoubleParameterizedFunction f,
                                    INonlinearLeastSqMinimizer minimizer )
                                  : this( f )
  {
    // The chained constructor first builds a default minimizer, which is then discarded.
    minimizer_ = minimizer;
  }

  /// <summary>
  /// Used only by Clone, which sets both fields itself.
  /// </summary>
  private OneVariableFunctionFitter( bool ignore )
  {
  }
#endregion

#region OneVariableFunctionFitter Properties


  /// <summary>Gets or sets the minimizer.</summary>
  public INonlinearLeastSqMinimizer Minimizer
  {
    get { return minimizer_; }
    set { minimizer_ = value; }
  }


  /// <summary>Gets the current function associated with this object.</summary>
  public DoubleParameterizedFunction Function
  {
    get { return f_; }
    set { f_ = value; }
  }

#endregion

  #region ICloneable methods

  /// <summary>
  /// Creates a copy of the current
  /// OneVariableFunctionFitter.
  /// </summary>
  public object Clone()
  {
    // Deep copy: both the function and the minimizer are cloned, so the copy shares no state with
    // the original.
    return new OneVariableFunctionFitter( false )
                  {
                      f_ = (DoubleParameterizedFunction)f_.Clone(),
                      minimizer_ = (INonlinearLeastSqMinimizer)minimizer_.Clone()
                  };
  }

  #endregion ICloneable methods


#region OneVariableFunctionFitter Methods

  ///<summary>Finds the parameters that minimize the function.</summary>
  /// <param name="xValues">The domain values of a data set.</param>
  /// <param name="yValues">The range values corresponding to the <paramref name="xValues"/>.</param>
  /// <param name="initialParameters">The initial guess for the free parameters.</param>
  /// <remarks>The objective function partially determined by <paramref name="xValues"/> and
  /// and  <paramref name="yValues"/>  is the
  /// sum of the squares of <c>y[i] - f(x[i])</c> for all <c>x[i]</c> and <c>y[i]</c>.
  /// </remarks>
  /// <returns>The values of <c>xi</c> which minimize the objective function.</returns>
  /// <exception cref="InvalidArgumentException"> If the underdetermined system is indicated.</exception>
  /// <exception cref="InvalidArgumentException"> If the lengths of <c>initialParamters,
  /// xValues</c>, and, <c>yValues</c> are not all equivalent.</exception>
  /// <include file='examples.xml' path='fmath/LeastSquares/OneVariableFunctionFitter/*' />
  public DoubleVector Fit( DoubleVector xValues, DoubleVector yValues, DoubleVector initialParameters )
  {
    int m = xValues.Length;
    // Despite the message, this compares the counts of x and y values.
    if ( m != yValues.Length )
    {
      throw new InvalidArgumentException( "Number of parameters and y values are not equal." );
    }

    // Needs at least as many points as parameters; equality is allowed, giving a square system.
    if ( m < initialParameters.Length )
    {
      throw new InvalidArgumentException( "Underdetermined system - fewer points than " +
                                        "function parameters." );
    }
    // Builds the residual function for these data; the x and y vectors are held by reference for
    // the duration of the minimisation.
    FMin fminimizer = new FMin( f_, xValues, yValues, initialParameters.Length );
    return minimizer_.Minimize( fminimizer, initialParameters );
  }

  /// <summary>Calculates the residual vector.</summary>
  /// <param name="xValues">The domain values of a data set.</param>
  /// <param name="yValues">The range values corresponding to the <paramref name="xValues"/>.</param>
  /// <param name="solution">The vector of minima - that is returned by the Fit method.</param>
  /// <remarks><para>Based on the objective function <c>f</c> evaluated at the solution
  /// <paramref name="solution"/> returns
  /// a DoubleVector of residuals.  For each pair of <c>(xValues[i], yValues[i])</c>
  /// we return <c>f(solution, xValues[i]) - yValues[i])</c></para>
  /// <para>Based on the calculated residuals we can know more about the
  /// goodness of the data fit.
  /// </para>
  /// <para>To run this method successfully, we must
  /// have checked for the applicability of the minimization algorithm and
  /// that it has converged to a local, or global minimum.
  /// </para> </remarks>
  /// <returns>A vector of residuals at <c>f(solution)</c>.</returns>
  /// <exception cref="InvalidArgumentException"> If the lengths of
  /// <c>xValues</c>, and, <c>yValues</c> are not equivalent.</exception>
  /// <include file='examples.xml' path='fmath/LeastSquares/OneVariableFunctionFitter/*' />
  public DoubleVector ResidualVector( DoubleVector xValues,
                                     DoubleVector yValues,
                                     DoubleVector solution )
  {
    if ( xValues.Length != yValues.Length )
    {
      throw new InvalidArgumentException( "Number of parameters and y values are not equal." );
    }

    DoubleVector temp = new DoubleVector( yValues.Length );

    for ( int i = 0; i < temp.Length; i++ )
    {
      // Sign is model minus data, the reverse of the residual the minimizer works with inside
      // FMin.
      temp[i] = f_.Evaluate( solution, xValues[i] ) - yValues[i];
    }
    return temp;
  }

  #endregion

  #region Private Members
    private const string FunctionName = "Function";
    private const string MinimizerName = "Minimizer";

    private DoubleParameterizedFunction f_;
    private INonlinearLeastSqMinimizer minimizer_;

  	// an objective function.
  	// An multi dimentional function to be minimized.
    private sealed class FMin : DoubleMultiVariableFunction
  	{
      private DoubleParameterizedFunction ftnl_;
      private DoubleVector xValues_;
      private DoubleVector y_;

      /// <summary>
      /// Residual dimension is the number of data points and input dimension the parameter count.
      /// </summary>
      public FMin( DoubleParameterizedFunction ftnl,
                     DoubleVector xValues,
                     DoubleVector y,
                    int numParameters )
  		 : base( numParameters, y.Length )
  		{
  			ftnl_ = ftnl;
  			xValues_ = xValues;
  			y_ = y;
  		}

  		public override void Evaluate( DoubleVector parameters, ref DoubleVector y )
  		{
			for ( int i = 0; i < y.Length; i++ )
			{
				// Residual is data minus model, so each Jacobian entry is the negated model
				// gradient.
				y[i] = y_[i]
					- ftnl_.Evaluate( parameters, xValues_[i] );
			}
  		}

		public override void Jacobian( DoubleVector parameters, ref DoubleMatrix jac )
		{
		  // One gradient buffer is reused for every row; GradientWithRespectToParams must fill
		  // every entry on each call.
		  DoubleVector grad = new DoubleVector( parameters.Length );
		  for ( int i = 0; i < jac.Rows; i++ )
		  {
		    ftnl_.GradientWithRespectToParams( parameters, xValues_[i], ref grad );
		    for ( int j = 0; j < jac.Cols; j++ )
		    {
		      jac[i, j] = -grad[j];
		    }
		  }
		}
  	}
    #endregion
  }
}
