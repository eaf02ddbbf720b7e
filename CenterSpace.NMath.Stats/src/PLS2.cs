using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Partial least squares regression determines linear combinations of the predictor
  /// variables to use as regressors for the response variables. Contrast this with
  /// principal components regression, which determines linear combinations of the
  /// original variables. The new predictor variables, called factors, are chosen using
  /// an iterative algorithm (the NIPALS algorithm) so that they maximize the
  /// covariance with the response variables. The weights that define the factors
  /// are chosen recursively, so that each factor accounts for a maximum amount
  /// of the covariance of both the predictor variables and response variables.
  /// <para>
  /// The user specifies the number of factors with which to build the
  /// regression model. This number is optimized using, for example, cross-validation.
  /// Cross-validation can be performed by the <c>PLS2CrossValidation</c> class.
  /// </para>
  /// <para>
  /// The maximum number of factors with which to build the regression model
  /// can be no larger than the number of predictor variables in the data. The structure
  /// of the algorithm does not prevent the number of factors from exceeding the
  /// number of cases in the data, but this is not recommended.
  /// </para>
  /// <preliminary/> 
  ///  <para>
  ///  There are three variations on the PLS algorithm: PLS1, PLS2, and PLS-SB. PLS1
  ///  is the case when there is only one response variable. PLS2 is the case when
  ///  there are multiple resposne variables. This class implements the PLS2 algorithm.
  ///  </para>
  /// <para>
  /// NMath Stats includes two implementations of the PLS2 algorithm. <see cref="PLS2NipalsAlgorithm"/>
  /// implements the PLS2   NIPALS algorithm. <see cref="PLS2SimplsAlgorithm"/> implements the PLS2
  /// SIMPLS algorithm. The default implementation for this class is <see cref="PLS2NipalsAlgorithm"/>.
  /// </para>
  /// <para>  
  /// The implementations are based on the the paper by Wold, S. (1996).
  ///  &quot;PLS-Regression:
  ///  A Basic Tool of Chemometrics,&quot; <i> Chemometrics and Intelligent Laboratory Systems </i>,
  ///  37/28: 319-350.
  /// and on the paper by de Jong (1993).
  ///  &quot;SIMPLS: An Alternative Approach to PLS,&quot; <i>Chemometrics and Intelligent Laboratory Systems</i>,
  ///  18, 243-250.
  /// </para>
  /// </summary>
  [ Serializable ]
  public class PLS2 : ICloneable
  {
    #region Constructor and Data Members

    /// <summary>
    /// This property holds the default calculator used by calculations performed by this
    /// class. This property is set to an instance of the <see cref="PLS2NipalsAlgorithm"/> class.
    /// </summary>
    public static IPLS2Calc DEFAULT_CALCULATOR = new PLS2NipalsAlgorithm();

    /// <summary>
    /// Creates an instance of the <c>PLS2</c> class.
    /// Uses the default implementation (determined by <see cref="DEFAULT_CALCULATOR"/>)
    /// for performing the regression calculations.
    /// </summary>
    public PLS2() : this( (IPLS2Calc)DEFAULT_CALCULATOR.Clone() ) 
    {}


    /// <summary>
    /// Creates an instance of the <c>PLS2</c> class using the specified class,
    /// which must implement the <c>IPLS2Calc</c> interface, to compute the regression.
    /// </summary>
    /// <param name="calculator">must implement the <c>IPLS2Calc</c> interface</param>
    /// <remarks>
    /// Two implementations of the <see cref="IPLS2Calc">IPLS2Calc interface</see>
    /// come with the NMath Stats library. One is
    /// <see cref="PLS2NipalsAlgorithm">PLS2NipalsAlgorithm class</see>.
    /// The other is <see cref="PLS2SimplsAlgorithm">PLS2SimplsAlgorithm class.</see>
    /// </remarks>
    /// <example>
    /// The following code creates three identical PLS2 objects, the last using the 
    /// SIMPLS algorithm.
    /// <code>
    /// DoubleMatrix predictors, responses;
    /// int numComponents;
    /// 
    /// PLS2 pls2 = new PLS2( predictors, responses, numComponents );
    /// PLS2 pls2_1 = new PLS2( new PLS2NipalsAlgorithm(), predictors, responses, numComponents );
    /// PLS2 pls2_2 = new PLS2( new PLS2SimplsAlgorithm(), predictors, responses, numComponents );
    /// 
    /// </code>
    /// </example>
    public PLS2( IPLS2Calc calculator )
    {
      // No data is stored here. Until Calculate is called, X and Y are null and the calculator has
      // not been fitted by this object.
      calculator_ = calculator;
    }


    /// <summary>
    /// Create an instance of the <c>PLS2 </c> class using the default NIPALS algorithm implementation
    /// to compute regression.
    /// </summary>
    /// <param name="X">DoubleMatrix of predictor variables, usually cases by predictor variables.</param>
    /// <param name="Y">DoubleMatrix of response variables, usually cases by response variables</param>
    /// <param name="numComponents">number of components to stay in the PLS model</param>
    /// <seealso cref="IsGood"/>
    /// <seealso cref="Message"/>
    public PLS2( DoubleMatrix X, DoubleMatrix Y, int numComponents )
        : this( (IPLS2Calc)DEFAULT_CALCULATOR.Clone(), X, Y, numComponents )
    {}

    /// <summary>
    /// Creates an instance of the <c>PLS2</c> class using the user-defined algorithm implementation
    /// to compute regression.
    /// </summary>
    /// <param name="calculator">algorithm to use for computing regression</param>
    /// <param name="X">DoubleMatrix of predictor variables, usually cases by predictor variables</param>
    /// <param name="Y">DoubleMatrix of response variables, usually cases by response variables</param>
    /// <param name="numComponents">numbers of components to be left in the PLS model</param> 
    /// <seealso cref="IsGood"/>
    /// <seealso cref="Message"/>
    public PLS2( IPLS2Calc calculator, DoubleMatrix X, DoubleMatrix Y, int numComponents )
    {
      calculator_ = calculator;
      X_ = X;
      Y_ = Y;
      numComponents_ = numComponents;
      // The matrices are held by reference. Changes made to them later are only seen on the next
      // calculation.
      calculator_.Calculate( X, Y, numComponents );
    }

    #endregion

    #region Public Interface

    /// <summary>
    /// True if calculation worked without error.
    /// </summary>
    public bool IsGood
    {
      get
      {
        return calculator_.IsGood;
      }

    }

    /// <summary>
    /// Diagnostic message, indicates problems in calculation of the fit.
    /// </summary>
    public string Message
    {
      get
      {
        return calculator_.Message;
      }

    }

    /// <summary>
    /// The number of factors with which to build the regression model.
    /// </summary>
    public int NumComponents
    {
      get
      {
        return numComponents_;
      }
      // Refits right away with the stored data. If no data has been set, X_ and Y_ are null and
      // are passed on as-is.
      set
      {
        numComponents_ = value;
        calculator_.Calculate( X_, Y_, numComponents_ );
      }
    }

    /// <summary>
    /// The object that implements the calculations. This class uses an
    /// <see cref="IPLS2Calc">IPLS2Calc class</see> to deploy the strategy for calculating
    /// the components.
    /// </summary>
    /// <remarks>
    /// The NMath Stats library has two implementations of the <see cref="IPLS2Calc">IPLS2Calc
    ///interface</see>. The two classes are <see cref="PLS2NipalsAlgorithm">PLS2NipalsAlgorithm</see>
    /// and <see cref="PLS2SimplsAlgorithm">PLS2SimplsAlgorithm</see>.
    /// </remarks>
    /// <example>
    ///  The following code sample creates three identical pls2 objects, the last
    /// of which uses the SIMPLS algorithm.
    /// <code>
    /// DoubleMatrix predictors, responses;
    /// int numComponents;
    /// 
    /// PLS2 pls2 = new PLS2( predictors, responses, numComponents );
    /// PLS2 pls2_1 = new PLS2( new PLS2NipalsAlgorithm(), predictors, responses, numComponents );
    /// PLS2 pls2_2 = new PLS2( new PLS2SimplsAlgorithm(), predictors, responses, numComponents );
    /// </code>
    /// </example>
    public IPLS2Calc Calculator
    {
      get
      {
        return calculator_;
      }
      set
      {
        calculator_ = value;
        // A new calculator is fitted only if data and a positive component count already exist.
        // Otherwise IsGood, Message and Predict reflect whatever state the calculator already had.
        if ( X_ != null && Y_ != null && numComponents_ > 0 )
          calculator_.Calculate( X_, Y_, numComponents_ );
      }
    }

    /// <summary>
    /// The design matrix. This is the matrix of the factors in the regression.
    /// Usually has the form as defined by the factor hypothesis testing in
    /// the <see cref="DataFrame"/> class.
    /// </summary>
    public DoubleMatrix X
    {
      get
      {
        return X_;
      }
    }

    /// <summary>
    /// The response matrix. This matrix holds the response values for the regression.
    /// Usually has the form &lt;model factors&gt; * &lt;response variables&gt; as defined
    /// by the factor hypothesis testing in the <see cref="DataFrame"/> class.
    /// </summary>
    public DoubleMatrix Y
    {
      get
      {
        return Y_;
      }
    }

    #endregion

    #region Perform Calculations

    /// <summary>
    /// Performs the regression.
    /// </summary>
    /// <param name="X">DoubleMatrix of predictor variables, usually cases by predictor variables</param>
    /// <param name="Y">DoubleMatrix of responses, usually cases by responses </param>
    /// <param name="numComponents">number of factors with which to build regression model</param>
    /// <example>
    /// The following code sample creates three identical PLS2 objects, the last of which
    /// uses the alternative SIMPLS algorithm.
    /// <code>
    /// DoubleMatrix predictors, responses;
    /// int numComponents;
    /// 
    /// PLS2 pls2 = new PLS2( predictors, responses, numComponents );
    /// PLS2 pls2_1 = new PLS2( new PLS2NipalsAlgorithm(), predictors, responses, numComponents );
    /// PLS2 pls2_2 = new PLS2( new PLS2SimplsAlgorithm(), predictors, responses, numComponents );
    /// </code>
    /// </example> 
    public void Calculate( DoubleMatrix X, DoubleMatrix Y, int numComponents )
    {
      X_ = X;
      Y_ = Y;
      numComponents_ = numComponents;
      calculator_.Calculate( X, Y, numComponents );
    }

    /// <summary>
    /// Performs the calculations.
    /// </summary>
    /// <param name="xData">DataFrame of predictor variables, usually in the form of
    /// <see cref="DataFrame">design matrices</see>
    /// </param>
    /// <param name="yData">DataFrame of responses, usually in the form of
    /// <see cref="DataFrame">response matrices</see>
    /// </param>
    /// <param name="numComponents">number of factors with which to build regression model</param>
    /// <example>
    /// The following code sample performs the same regression with the default
    /// calculator and with the alternative SIMPLS algorithm.
    /// <code>
    /// DataFrame predictors, responses;
    /// int numComponents;
    /// 
    /// PLS2 pls2 = new PLS2();
    /// pls2.Calculate( predictors, responses, numComponents );
    /// PLS2 pls2_2 = new PLS2( new PLS2SimplsAlgorithm() );
    /// pls2_2.Calculate( predictors, responses, numComponents );
    /// </code>
    /// </example> 
    public void Calculate( DataFrame xData, DataFrame yData, int numComponents )
    {
      // Each frame is converted to a matrix, so the stored X and Y are those new matrices and no
      // longer the frames.
      Calculate( xData.ToDoubleMatrix(), yData.ToDoubleMatrix(), numComponents ); 
    }

    #endregion

    #region ICloneable Members
    /// <summary>
    /// Returns a copy of the PLS2.
    /// </summary>
    /// <returns> a deep copy of the PLS2
    /// </returns>
    public object Clone()
    {
      // Starts from a copy of DEFAULT_CALCULATOR and then swaps in a cloned calculator, so the
      // clone never shares calculator state.
      PLS2 pls2 = new PLS2();
      pls2.calculator_ = (IPLS2Calc)calculator_.Clone();
      pls2.numComponents_ = numComponents_;
      // Throws if no data has been set, because Y_ and X_ would be null.
      pls2.Y_ = (DoubleMatrix)Y_.Clone();
      pls2.X_ = (DoubleMatrix)X_.Clone();
      return pls2;
    }
    #endregion


    #region Making Predictions

    /// <summary>
    /// Makes a prediction based on the specified <see cref="DoubleVector"/> of predictors.
    /// </summary>
    /// <param name="z">DoubleVector of predictor variables.</param>
    /// <returns>One or more predicted responses</returns>
    public DoubleVector Predict( DoubleVector z )
    {
      // Uses the most recent fit. The result is undefined if no calculation has run.
      return calculator_.Predict( z );
    }

    /// <summary>
    /// Makes a prediction based on the specified collection of <see cref="DoubleMatrix"/>
    /// of predictors.
    /// </summary>
    /// <param name="Z">DoubleMatrix of predictor variables.</param>
    /// <returns>One or more predicted responses</returns>
    public DoubleMatrix Predict( DoubleMatrix Z )
    {
      return calculator_.Predict( Z );
    }

    #endregion

    #region Private Implementation

    private IPLS2Calc calculator_;

    private int numComponents_ = 0;
    private DoubleMatrix Y_;
    private DoubleMatrix X_;

    // Data members for serialization
    private const string calculatorName_ = "calculator";
    private const string numComponentsName_ = "numComponents";
    private const string YName_ = "Y";
    private const string XName_ = "X";
    #endregion
  }
}
