/*
 * Scores a PLS1 model fitted to one cross-validation split by its mean squared prediction error.
 * The constructor does all the work up front. It fits the supplied calculator to the training
 * sets, copies its status, gets residuals on the testing sets from PLS1Anova and caches the
 * average squared residual. The properties only read those fields, and Clone fills a fresh
 * instance through the private parameterless constructor.
 */
using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Result of fitting a PLS1 model to one training subset and scoring it on the
  /// matching testing subset.
  /// </summary>

  [Serializable]
  public class PLS1CrossValidationResult : ICloneable
  {
    public PLS1CrossValidationResult(
      PLS1CrossValidationData data, IPLS1Calc calculator, 
      int numComponents)
    {
      crossValidationData_ = data;
      // The calculator is fitted in place and must be fitted before GetResiduals, which predicts
      // the testing responses with it; this result keeps only IsGood and Message, not the
      // calculator itself.
      calculator.Calculate(data.PredictorTrainingSet,
                           data.ResponseTrainingSet,
                           numComponents);
      isGood_ = calculator.IsGood;
      message_ = calculator.Message;
      DoubleVector residuals = PLS1Anova.GetResiduals(
                                 data.PredictorTestingSet,
                                 data.ResponseTestingSet,
                                 calculator);
      double sumSqr = 0;
      for (int i=0; i<residuals.Length; i++)
      {
        double residual = residuals[i];
        sumSqr += residual * residual;
      }
      // The sum is divided by NumTestingSamples; residuals 1 and -2 with two testing samples give
      // (1 + 4) / 2 = 2.5.
      meanSqrError_ = sumSqr/data.NumTestingSamples;
    }

    #region Properties

    public PLS1CrossValidationData CrossValidationData
    {
      get
      {
        return crossValidationData_;
      }
    }
    public double MeanSqrError
    {
      get
      {
        return meanSqrError_;
      }
    }
    public bool IsGood
    {
      get
      {
        return isGood_;
      }
    }
    public String Message
    {
      get
      {
        return message_;
      }
    }
    #endregion Properties

    #region Clone

    public object Clone()
    {
      PLS1CrossValidationResult newResult = new PLS1CrossValidationResult();
      // The copy gets its own clone of the split data rather than the same reference.
      newResult.crossValidationData_ = 
        (PLS1CrossValidationData) crossValidationData_.Clone();
      newResult.meanSqrError_ = meanSqrError_;
      newResult.isGood_ = isGood_;
      newResult.message_ = string.Copy(message_);
      return newResult;
    }
    #endregion Clone
    #region Private fields

    private const string crossValidationDataName_ = "crossValidationData";
    private const string meanSqrErrorName_ = "meanSqrError";
    private const string isGoodName_ = "isGood";
    private const string messageName_ = "message";
    private PLS1CrossValidationData crossValidationData_;
    private double meanSqrError_;
    private bool isGood_;
    private String message_;
    #endregion Private fields
    #region Private constructors

    private PLS1CrossValidationResult() { }
    #endregion Private constructors
  }
}
