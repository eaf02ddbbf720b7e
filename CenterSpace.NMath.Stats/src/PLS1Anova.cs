using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// The analysis of variance and associated statistic corresponding to a least
  /// squares regression model via Partial Least Squares.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The <c>PLS1Anova</c> class encapsulates the analysis of variance of a least 
  /// squares regression on a matrix 
  /// of independent variables and a response vector.
  /// </para>
  /// 
  /// <para>
  /// Throughout the NMath PLS classes we explain example concepts in terms of 
  /// spectroscopy as often used in chemometric applications of the PLS algorithm. 
  /// If your application domain is different feel free to mentally replace the 
  /// terms "spectrum" with "observation vector" and the term "predictor matrix" 
  /// with "observation matrix".
  /// </para>
  /// 
  /// <para>
  /// Closely related to the analysis of variance is the <see cref="Residuals"/> 
  /// vector and the 
  /// <see cref="CoefficientOfDetermination"/>. The coefficient of 
  /// determination, denoted R<sup>2</sup>, decribes the correlation between 
  /// the model response and the original response. The residuals are the 
  /// difference between the observations and the calculated responses: 
  /// y - X*b. The variance of the residuals is related to 
  /// R<sup>2</sup>. R<sup>2</sup> is 1 minus the ratio of the residual variance 
  /// to the total response variance: R<sup>2</sup> = 1 - ||y - X*b||<sup>2</sup> / 
  /// ||y||<sup>2</sup>.
  /// </para>
  /// 
  /// <para>
  /// Note that the number of samples is equivalent to <c>NMathFunctions.Length(Residuals)</c>. 
  /// </para>
	/// </remarks>
  [Serializable]
  public class PLS1Anova : System.ICloneable
  {
    #region Fields
    private const string residualsName_ = "residuals";
    private const string ssTotalName_ = "ssTotal";
    private const string ssResidualName_ = "ssResidual";
    private const string rSquaredName_ = "rSquared";
    private const string numSamplesName_ = "numSamples";
    private const string numComponentsName_ = "numComponents";

    private DoubleVector residuals_;
    private double ssTotal_;
    private double ssResidual_;
    private double rSquared_;
    private int numSamples_;
    private int numComponents_;
    #endregion //Fields

    #region Constructors

    /// <summary>
    /// Constructs a PLSAnova instance given a partial least squares (PLS1)
    /// instance.
    /// </summary>
    /// <param name="pls">
    /// The parital least squares (PLS1) model.
    /// </param>
    public PLS1Anova(PLS1 pls)
    {
      Initialize(pls);
    }

    private PLS1Anova()
    {}
    #endregion // Constructors

    #region Properties

    /// <summary>
    /// Returns the sum of squares corresponding to the total response variance.
    /// </summary>
    public double SumOfSquaresTotal
    {
      get { return ssTotal_; }
    }

    /// <summary>
    /// Returns the sum of squares of the residuals.
    /// </summary>
    public double SumOfSquaresResiduals
    {
      get { return ssResidual_; }
    }

    /// <summary>
    /// Returns the residual vector, defined as the difference between
    /// the response vector and the predicted response vector.
    /// </summary>
    public DoubleVector Residuals
    {
      get { return residuals_; }
    }

    /// <summary>
    /// Returns the mean squared error for the model defined as the sum of 
    /// squared residuals divided by the number of observations.
    /// </summary>
    public double MeanSqrErrorPrediction
    {
      // With zero samples this divides by zero and yields NaN or infinity rather than throwing.
      get { return ssResidual_ / numSamples_; }
    }

    /// <summary>
    /// Returns the square root of the mean squared error for the model.
    /// </summary>
    public double RootMeanSqrErrorPrediction
    {
      get { return Math.Sqrt( MeanSqrErrorPrediction ); }
    }

    /// <summary>
    /// Returns the number of degrees of freedom in the model which is 
    /// the number of samples minus the number of components used to create the
    /// PLS1 model minus one.
    /// </summary>
    public int DegreesOfFreedom
    {
      // Example: 20 samples and 3 components give 16 degrees of freedom; it can reach zero or go
      // negative when components are many relative to samples.
      get { return numSamples_ - numComponents_ - 1; }
    }

    /// <summary>
    /// Returns the standard error defined as the square root of the sum of
    /// squared residuals divided by the degrees of freedom of the model.
    /// </summary>
    public double StandardError
    {
      // When DegreesOfFreedom is zero or negative the result is infinity or NaN, since the integer
      // is converted to double before dividing.
      get { return Math.Sqrt(ssResidual_ / DegreesOfFreedom); }
    }

    /// <summary>
    /// Returns the coefficient of determination of the PLS1 model.
    /// </summary>
    public double CoefficientOfDetermination
    {
      get { return rSquared_; }
    }
    #endregion // Properties

    #region ICloneable members
    /// <summary>
    /// Creates a shallow copy, that is, the properties are copied with no clones
    /// being created. Currently this is a deep copy because the only properties
    /// are values, but if the implementation changes there could be references
    /// that are copied during the creation of the clone.
    /// </summary>
    /// <returns>A shallow copy.</returns>
    public object Clone()
    {
      PLS1Anova pls1Anova = new PLS1Anova();
      // The residual vector is cloned so the copy does not share data with this instance; the
      // remaining fields are values.
      pls1Anova.residuals_ = (DoubleVector)residuals_.Clone();
      pls1Anova.rSquared_ = rSquared_;
      pls1Anova.ssTotal_ = ssTotal_;
      pls1Anova.ssResidual_ = ssResidual_;
      pls1Anova.numSamples_ = numSamples_;
      pls1Anova.numComponents_ = numComponents_;

      return pls1Anova;
    }
    #endregion // ICloneable members

    #region Privates

    private void Initialize(PLS1 pls)
    {
      // The sample count comes from the response length, so it matches the residual vector length
      // used below.
      numSamples_ = pls.ResponseVector.Length;
      numComponents_ = pls.NumComponents;
      // The total sum of squares is taken about zero, not about the mean, so R squared here
      // matches the 1 - ||r||^2/||y||^2 form and assumes y is centered.
      ssTotal_ = NMathFunctions.SumOfSquares(pls.ResponseVector);
      residuals_ = GetResiduals( pls.PredictorMatrix, pls.ResponseVector, 
        pls.Calculator );

      ssResidual_ = 0.0;
      for( int i = 0; i < residuals_.Length; i++ )
      {
        double val = residuals_[i];
        ssResidual_ += (val*val);
      }

      // Example: ssTotal 50 and ssResidual 5 give R squared 0.9; a zero response vector makes
      // ssTotal zero and the result NaN or negative infinity.
      rSquared_ = 1.0 - ssResidual_/ssTotal_;
    }

    internal static DoubleVector GetResiduals( DoubleMatrix X,
      DoubleVector y, IPLS1Calc plsCalc )
    {
      // The vector is sized by y but filled by rows of X, so X.Rows must equal y.Length or the
      // indexing fails.
      DoubleVector residuals = new DoubleVector( y.Length );

      // The number of rows in the predictor matrix must equal the length of
      // the response matrix.
      for( int i = 0; i < X.Rows; i++ )
      {
        // Each row is predicted independently by the calculator, which must already hold a fitted
        // model.
        double approx = plsCalc.Predict( X.Row(i) );
        residuals[i] = y[i] - approx;
      }
      return residuals;
    }
    #endregion // Privates

  }
}
