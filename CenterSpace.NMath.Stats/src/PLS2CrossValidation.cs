using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Performs the method of cross-validation to help evaluate the accuracy
  /// of multi variate response Partial Least Squares (PLS2).
  /// </summary>
  /// <remarks>
  /// <para>
  /// Throughout the NMath PLS classes we explain example concepts in terms of 
  /// spectroscopy for predicting multiple responses. If your application domain 
  /// is different feel free to mentally replace the 
  /// terms "spectrum" with "observation vector", the term "predictor matrix" 
  /// with "observation matrix", and the term "response matrix"
  /// with "dependent variable matrix".
  /// </para>
  /// 
  /// <para>
  /// Cross validation provides an estimate of the ability of a PLS model to 
  /// predict response vectors. For example suppose we have a calibrated 
  /// PLS model for predicting several percentages of <c>Y</c> compounds given 
  /// an infrared spectrum.
  /// </para>
  /// <img src="../images/PLS2CrossValidation-1.gif"/>
  /// 
  /// <para>
  /// We can estimate the accuracy of the model for various numbers of PLS 
  /// components by cross-validating the data. We simply remove a subset of the
  /// spectra and response vectors from X and Y. Calibrate a PLS model against the
  /// remaining X and Y data and apply the model to predict the response for the 
  /// spectra that were removed.
  /// </para>
  /// <img src="../images/PLS2CrossValidation-2.gif"/>
  /// 
  /// <para>
  /// We do this n times using n different subsets in order to 
  /// predict the response for each of the n spectra in X. The cross-validation 
  /// error is given by the square of the difference between the actual and 
  /// predicted response.
  /// </para>
  /// <img src="../images/PLS2CrossValidation-3.gif"/>
  /// 
  /// <para>
  /// For calculating the error in each element of the response vector:
  /// </para>
  /// <img src="../images/PLS2CrossValidation-4.gif"/>
  /// 
  /// <para>
  /// The average squared error for each element in the response vector is then:
  /// </para>
  /// <img src="../images/PLS2CrossValidation-5.gif"/>
  /// 
  /// <para>
  /// An estimate of how well the model will predict responses from new data is 
  /// given by the root mean square of the average squared errors:
  /// </para>
  /// <img src="../images/PLS2CrossValidation-6.gif"/>
  /// 
  /// <para>
  /// By training several PLS models using different numbers of PLS factors we can
  /// find a number PLS factors which produces the smallest estimate of prediction
  /// error. This number is usually between 3 and 10. <c>PLS2CrossValidation</c> 
  /// doesn't do this evaluation; it only produces the prediction for a particular 
  /// number of PLS components.
  /// </para>
  /// </remarks>
  [Serializable]
  public class PLS2CrossValidation : ICloneable
  {
    #region Fields
    private const string subsetGeneratorName_ = "subsetGenerator";
    private const string calculatorName_ = "calculator";
    private const string testingSubsetsName_ = "testingSubsets";
    private const string resultsName_ = "results";
    private const string averageMeanSqrErrorName_ = "averageMeanSqrError";
    private const string isGoodName_ = "isGood";
    private const string messageName_ = "message";

    private Subset[] testingSubsets_;
    private PLS2CrossValidationResult[] results_;
    private DoubleVector averageMeanSqrError_;
    private bool isGood_;
    private string message_;

    /// <summary>
    /// These defaults apply unless a constructor or setter replaces them; the two-argument
    /// constructor can set them to null.
    /// </summary>
    private ICrossValidationSubsets subsetGenerator_ = 
      new LeaveOneOutSubsets();
    private IPLS2Calc calculator_ = new PLS2NipalsAlgorithm();
    #endregion // Fields

    #region Constructors

    /// <summary>
    /// Constructs a PLS2CrossValidation instance. 
    /// </summary>
    public PLS2CrossValidation()
    { }

    /// <summary>
    /// Constructs a PLS2CrossValidation instance using the inputted
    /// PLS2 calculation subset generator.
    /// </summary>
    /// <param name="subsetGenerator">
    /// The PLS2 calculation subset generator, which specifies rows of X and Y 
    /// to be excluded from the PLS model used to calculate the prediction error.
    /// </param>
    public PLS2CrossValidation( ICrossValidationSubsets subsetGenerator )
    { subsetGenerator_ = subsetGenerator; }

    /// <summary>
    /// Constructs a PLS2CrossValidation instance using the inputted
    /// PLS2 calculation subset generator and <see cref="IPLS2Calc">IPLS2Calc</see> 
    /// algorithm.
    /// </summary>
    /// <param name="calculator">
    /// The <see cref="IPLS2Calc">IPLS2Calc</see> algorithm used to generate
    /// a PLS2 model and a response vector, given a predictor matrix,
    /// response matrix and number of PLS components.
    /// </param>
    /// <param name="subsetGenerator">
    /// The PLS2 calculation subset generator, which specifies rows of X and Y 
    /// to be excluded from the PLS model used to calculate the prediction error.
    /// </param>
    public PLS2CrossValidation( IPLS2Calc calculator, 
      ICrossValidationSubsets subsetGenerator )
    {
      subsetGenerator_ = subsetGenerator;
      calculator_ = calculator;
    }
    #endregion // Constructors

    #region Properties

    /// <summary>
    /// The diagnostic message describing whether cross-validation calculation
    /// succeeded.
    /// </summary>
    public string Message
    {
      get { return message_;  }
    }

    /// <summary>
    /// A <see cref="PLS2CrossValidationResult">PLS2CrossValidationResult</see> 
    /// instance for each cross-validation subset.
    /// </summary>
    /// <remarks>
    /// This array is the same size as the
    /// <see cref="TestingSubsets">TestingSubsets</see> array, and its 
    /// i<sup>th</sup> element specifies the cross-validation results computed
    /// with the i<sup>th</sup> testing subset.
    /// </remarks>
    public PLS2CrossValidationResult[] Results
    {
      get { return results_; }
    }

    /// <summary>
    /// The average mean square error for each response variable.
    /// </summary>
    public DoubleVector AverageMeanSqrError
    {
      get { return averageMeanSqrError_; }
    }
    
    /// <summary>
    /// Property to access the calculator.
    /// </summary>
    public IPLS2Calc Calculator
    {
     get { return calculator_; }
     set { calculator_ = value; }
    }

    /// <summary>
    /// Property to access the subset generator.
    /// </summary>
    public ICrossValidationSubsets SubsetGenerator
    {
      get { return subsetGenerator_; }
      set { subsetGenerator_ = value; }
    }

    /// <summary>
    /// Did the cross validation calculations work.
    /// </summary>
    public bool IsGood
    {
      get { return isGood_;  }
    }
    #endregion // Properties

    #region ICloneable Members
    /// <summary>
    /// Returns a deep copy.
    /// </summary>
    /// <returns>A deep copy.</returns>
    public object Clone()
    {
      PLS2CrossValidation fit = new PLS2CrossValidation();
      fit.subsetGenerator_ = (ICrossValidationSubsets)subsetGenerator_.Clone();
      fit.calculator_ = (IPLS2Calc)calculator_.Clone();
      if ( testingSubsets_ != null )
      {
        fit.testingSubsets_ = new Subset[ testingSubsets_.Length ];
        for( int i = 0; i < fit.testingSubsets_.Length; ++i )
          fit.testingSubsets_[i] = (Subset)( testingSubsets_[i].Clone() );
      }
      if( results_ != null )
      {
        fit.results_ = new PLS2CrossValidationResult[ results_.Length ];
        for( int i = 0; i < fit.results_.Length; ++i )
          fit.results_[i] =
            (PLS2CrossValidationResult)( results_[i].Clone() );
      }
      // The error vector is shared by reference, not cloned, so both instances see later changes
      // to it.
      fit.averageMeanSqrError_ = averageMeanSqrError_;
      fit.isGood_ = isGood_;
      fit.message_ = message_ == null ? null : string.Copy(message_);
      return fit;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Performs cross-validation calculations.
    /// </summary>
    /// <param name="X">The predictor matrix. It's assumed that X has been 
    /// centered.</param>
    /// <param name="Y">The response matrix. It's assumed that Y has been 
    /// centered.</param>
    /// <param name="numComponents">
    /// The number PLS components used to fit the PLS models.
    /// </param>
    public void DoCrossValidation( DoubleMatrix X, DoubleMatrix Y,
      int numComponents )
    {
      DoCrossValidation( X, Y, calculator_, numComponents );
    }

    /// <summary>
    /// Performs cross-validation calculations using the specified PLS calculator.
    /// </summary>
    /// <param name="X">The predictor matrix. It's assumed that X has been 
    /// centered.</param>
    /// <param name="Y">The response matrix. It's assumed that Y has been 
    /// centered.</param>
    /// <param name="calculator">
    /// The calculator to use for computing the PLS fit.
    /// </param>
    /// <param name="numComponents">
    /// The number PLS components used to fit the PLS models.
    /// </param>
    public void DoCrossValidation( DoubleMatrix X, DoubleMatrix Y,
      IPLS2Calc calculator, int numComponents )
    {
      isGood_ = true;
      // If an exception is thrown, these values are left set while the results are partly filled.
      message_ = "Success"; // By default if an exception is thrown we won't get this far.

      testingSubsets_ = subsetGenerator_.GetTestingSubsets( X, Y );
      results_ = new PLS2CrossValidationResult[ testingSubsets_.Length ];

      // A new vector starts at zero, so it can be used directly as the running sum.
      averageMeanSqrError_ = new DoubleVector( Y.Cols );
      // One data object is reused for every subset, and SetData refills it each time.
      PLS2CrossValidationData pls2XvalData = new PLS2CrossValidationData();

      for( int i = 0; i < testingSubsets_.Length; ++i )
      {

        pls2XvalData.SetData( X, Y, testingSubsets_[i] );
        results_[i] = new PLS2CrossValidationResult( pls2XvalData, calculator,
          numComponents );
        if( !results_[i].IsGood )
        {
          // The first failure replaces "Success"; later failures are appended after a comma.
          if( isGood_ )
          {
            isGood_ = false;
            message_ = results_[i].Message;
          }
          else
            message_ = message_ + ", " + results_[i].Message;
        }

        for( int j = 0; j < averageMeanSqrError_.Length; ++j )
        {
          // Failed subsets still add their error to the average.
          averageMeanSqrError_[j] += results_[i].MeanSqrError[j];
        }
      }
      for( int j = 0; j < averageMeanSqrError_.Length; ++j )
      {
        // Zero subsets give 0/0, which is NaN.
        averageMeanSqrError_[j] /= testingSubsets_.Length;
      }
    }
    #endregion
  }
}
