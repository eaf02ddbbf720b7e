using System;
using CenterSpace.NMath.Core;


namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// The <c>PLS2CrossValidationResult</c> performs a
  /// <a href= "http://www.statsoft.com/textbook/stathome.html?multrreg.html&1">
  /// cross-validation</a> on the results of a partial least squares regression.
  /// </summary>
  ///
  /// <preliminary/>
  [ Serializable ]
  public class PLS2CrossValidationResult : ICloneable
  {
    #region Constructors

    /// <summary>
    /// Performs cross validation and presents the errors.
    /// </summary>
    /// <param name="data">PLS2 data for cross-validation</param>
    /// <param name="calculator">The pls calculator performing the cross-validation</param>
    /// <param name="numComponents">Number of components in the PLS model.</param>
    public PLS2CrossValidationResult( PLS2CrossValidationData data, IPLS2Calc calculator,
                                      int numComponents)
    {
      crossValidationData_ = data;

      // The model is fitted on the training rows only and then scored on the held-out testing
      // rows.
      calculator.Calculate( data.PredictorTrainingSet, data.ResponseTrainingSet,
                            numComponents );

      // The status and message are copied now; later changes to the calculator do not affect this
      // result.
      isGood_ = calculator.IsGood;
      message_ = calculator.Message;

      DoubleMatrix residuals =
        PLS2Anova.GetResiduals(
          data.PredictorTestingSet,
          data.ResponseTestingSet,
          calculator);

      // One sum of squared residuals for each response column.
      meanSqrError_ = PLS2Anova.GetSumOfSquaresResiduals(residuals);

      // Dividing by the number of testing rows gives the mean squared error per response. For
      // example, a sum of 12 over 4 testing rows gives 3. Zero testing rows give NaN or Infinity
      // rather than an exception.
      for ( int i = 0; i < meanSqrError_.Length; i++ )
      {
        meanSqrError_[i] /= data.NumTestingSamples;
      }
    }

    #endregion

    #region Public Interface

    /// <summary>
    /// Returns the cross-validation data for this result.
    /// </summary>
    public PLS2CrossValidationData CrossValidationData
    {
      get
      {
        return crossValidationData_;
      }
    }

    /// <summary>
    /// Returns the mean square errors of the cross-validation.
    /// </summary>
    public DoubleVector MeanSqrError
    {
      get
      {
        return meanSqrError_;
      }
    }

    /// <summary>
    /// Returns true if the model fit.
    /// </summary>
    public bool IsGood
    {
      get
      {
        return isGood_;
      }
    }

    /// <summary>
    /// Diagnostic message, may indicate why the regression failed.
    /// </summary>
    public string Message
    {
      get
      {
        return message_;
      }
    }

    #endregion

    #region Private Implementation


    /// <summary>
    /// Used only by Clone, which fills every field.
    /// </summary>
    private PLS2CrossValidationResult()
    {}

    #endregion
    #region ICloneable Members

    /// <summary>
    /// Clones the CrossValidationResult object.
    /// </summary>
    /// <returns> A deep copy.</returns>
    public object Clone()
    {
      PLS2CrossValidationResult cvr = new PLS2CrossValidationResult();
      cvr.crossValidationData_ = (PLS2CrossValidationData)crossValidationData_.Clone();
      cvr.meanSqrError_ = (DoubleVector)meanSqrError_.Clone();
      cvr.isGood_ = isGood_;
      // String.Copy throws on null, so cloning needs a non-null Message.
      cvr.message_ = String.Copy( message_ );
      return cvr;
    }


    #endregion

    #region Private Implementation

    private PLS2CrossValidationData crossValidationData_;
    private DoubleVector meanSqrError_;

    private bool isGood_;
    private string message_;


    // Class data needed for serialization.
    private const string crossValidationDataName_ = "crossValidationData";
    private const string meanSqrErrorName_ = "meanSqrError";
    private const string isGoodName_ = "isGood";
    private const string messageName_ = "message";

    #endregion
  }
}
