using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Performs the method of cross-validation to help evaluate the accuracy
  /// of single response Partial Least Squares (PLS1).
  /// </summary>
  /// <remarks>
  /// <para>
  /// Throughout the NMath PLS classes we explain example concepts in terms of 
  /// spectroscopy. If your application domain is different feel free to 
  /// mentally replace the 
  /// terms "spectrum" with "observation vector" and the term "predictor matrix" 
  /// with "observation matrix".
  /// </para>
  /// 
  /// <para>
  /// Cross validation provides an estimate of the ability of a PLS model to 
  /// predict response vectors. For example suppose we have a calibrated 
  /// PLS model for predicting percentage of <c>Y</c> compound given an
  /// infrared spectrum.
  /// </para>
  /// <img src="../images/PLS1CrossValidation-1.gif"/>
  /// 
  /// <para>
  /// We can estimate the accuracy of the model for various numbers of PLS 
  /// components by cross-validating the data. We simply hold out a subset of the
  /// spectra and spectra responses from X and y. Calibrate a PLS model against the
  /// remaining X and y data and apply the model to predict the response for the 
  /// spectra that were removed.
  /// </para>
  /// <img src="../images/PLS1CrossValidation-2.gif"/>
  /// 
  /// <para>
  /// We do this n times using n different subsets in order to 
  /// predict the response for each of the n spectra in X. The average 
  /// cross-validation error is given by the square of the difference 
  /// between the actual and predicted response.
  /// </para>
  /// <img src="../images/PLS1CrossValidation-3.gif"/>
  /// 
  /// <para>
  /// By training several PLS models using different numbers of PLS factors we can
  /// find a number PLS factors which produces the smallest estimate of prediction
  /// error. This number is usually between 3 and 10. <c>PLS1CrossValidation</c> doesn't
  /// calculate the estimate of forecast error, IsGood returns true if predictions
  /// were performed for all the subsets.
  /// </para>
  /// </remarks>
  [Serializable]
  public class PLS1CrossValidation : ICloneable
  {
    #region Fields
    private const string subsetGeneratorName_ = "subsetGenerator";
    private const string calculatorName_ = "calculator";
    private const string testingSubsetsName_ = "testingSubsets";
    private const string resultsName_ = "results";
    private const string averageMeanSqrErrorName_ = "averageMeanSqrError";

    private ICrossValidationSubsets subsetGenerator_;
    private IPLS1Calc calculator_;
    private Subset[] testingSubsets_;
    private PLS1CrossValidationResult[] results_;
    /// <summary>
    /// A value of -1 means cross-validation has not been run yet.
    /// </summary>
    private double averageMeanSqrError_ = -1;
    #endregion // Fields

    #region Constructors

    /// <summary>
    /// Constructs a PLS1CrossValidation instance using the leave-one-out 
    /// subset generator.
    /// </summary>
    public PLS1CrossValidation() :
      this( (ICrossValidationSubsets)new LeaveOneOutSubsets() )
    {}

    /// <summary>
    /// Constructs a PLS1CrossValidation instance using the specified subset 
    /// generator.
    /// </summary>
    /// <param name="subsetGenerator">
    /// The PLS1 calculation subset generator, which specifies rows of X and y 
    /// to be excluded from the PLS1 model used to calculate the prediction error.
    /// </param>
    public PLS1CrossValidation( ICrossValidationSubsets subsetGenerator )
      : this( (IPLS1Calc)new PLS1NipalsAlgorithm(), subsetGenerator )
    {}

    /// <summary>
    /// Constructs a PLS1CrossValidation instance using the inputted
    /// subset generator and PLS1 calculator.
    /// </summary>
    /// <param name="calculator">
    /// The <see cref="IPLS1Calc">IPLS1Calc</see> algorithm used to generate
    /// a PLS1 model and predict a response vector, given a predictor matrix,
    /// response vector and number of PLS components.
    /// </param>
    /// <param name="subsetGenerator">
    /// The PLS1 calculation subset generator, which specifies rows of X and y 
    /// to be excluded from the PLS1 model used to calculate the prediction error.
    /// </param>
    public PLS1CrossValidation( IPLS1Calc calculator,
      ICrossValidationSubsets subsetGenerator )
    {
      calculator_ = calculator;
      subsetGenerator_ = subsetGenerator;
    }
    #endregion // Constructors

    #region Properties

    /// <summary>
    /// A <see cref="PLS1CrossValidationResult">PLS1CrossValidationResult</see> 
    /// instance for each cross-validation subset.
    /// </summary>
    /// <remarks>
    /// This array is the same size as the
    /// <see cref="TestingSubsets">TestingSubsets</see> array, and its 
    /// i<sup>th</sup> element specifies the cross-validation results computed
    /// with the i<sup>th</sup> testing subset.
    /// </remarks>
    public PLS1CrossValidationResult[] Results
    {
      get { return results_; }
    }

    /// <summary>
    /// The average mean square error.
    /// </summary>
    public double AverageMeanSqrError
    {
      get { return averageMeanSqrError_; }
    }
    
    /// <summary>
    /// Property to access the calculator.
    /// </summary>
    public IPLS1Calc Calculator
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
    /// Indicates whether PLS1 cross validation calculation succeeded.
    /// </summary>
    /// <remarks>
    /// Cross-validation is not aborted unless an exception is thrown. This flag 
    /// tells whether all testing subsets produced good (as defined by the
    /// <see cref="IPLS1Calc.IsGood">PLS1 calculator's IsGood</see> property)
    /// PLS calculations or not.
    /// </remarks>
    public bool IsGood
    {
      get
      {
        // Before any run, or with no subsets, the result counts as not good.
        if ( results_ == null || results_.Length == 0 )
          return false;
        foreach( PLS1CrossValidationResult result in results_ )
          if( !result.IsGood )
            return false;
        return true;
      }
    }
    #endregion // Properties

    #region ICloneable Members
    /// <summary>
    /// Returns a deep copy.
    /// </summary>
    /// <returns>A deep copy.</returns>
    public object Clone()
    {
      PLS1CrossValidation fit = new PLS1CrossValidation();
      fit.subsetGenerator_ = (ICrossValidationSubsets)subsetGenerator_.Clone();
      fit.calculator_ = (IPLS1Calc)calculator_.Clone();
      if ( testingSubsets_ != null )
      {
        fit.testingSubsets_ = new Subset[ testingSubsets_.Length ];
        for( int i = 0; i < fit.testingSubsets_.Length; ++i )
          fit.testingSubsets_[i] = (Subset)( testingSubsets_[i].Clone() );
      }
      if( results_ != null )
      {
        fit.results_ = new PLS1CrossValidationResult[ results_.Length ];
        for( int i = 0; i < fit.results_.Length; ++i )
          fit.results_[i] =
            (PLS1CrossValidationResult)( results_[i].Clone() );
      }
      fit.averageMeanSqrError_ = averageMeanSqrError_;
      return fit;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Performs cross-validation calculations.
    /// </summary>
    /// <param name="X">The predictor matrix. It's assumed that X has been centered.</param>
    /// <param name="y">The response vector. It's assumed that y has been centered.</param>
    /// <param name="numComponents">The number PLS components used to fit the PLS models.</param>
    public void DoCrossValidation( DoubleMatrix X, DoubleVector y,
      int numComponents )
    {
      DoCrossValidationPls1( X, y, calculator_, numComponents );
    }

    /// <summary>
    /// Performs cross-validation calculations using the specified PLS calculator.
    /// </summary>
    /// <param name="X">The predictor matrix. It's assumed that X has been 
    /// centered.</param>
    /// <param name="y">The response vector. It's assumed that y has been 
    /// centered.</param>
    /// <param name="calculator">The calculator to use for computing the 
    /// PLS fit.</param>
    /// <param name="numComponents">The number PLS components used to fit the 
    /// PLS models.</param>
    public void DoCrossValidationPls1( DoubleMatrix X, DoubleVector y,
      IPLS1Calc calculator, int numComponents )
    {
      //  dummy test matrix just for final results computation
      DoubleMatrix testMatrix = new DoubleMatrix( y.Length, 1 );
      // The response vector is wrapped as a single-column matrix because the subset generator
      // takes a response matrix.
      testMatrix.Col(0)[ Slice.All ] = y;
      testingSubsets_ = subsetGenerator_.GetTestingSubsets( X, testMatrix );
      results_ = new PLS1CrossValidationResult[ testingSubsets_.Length ];
      
      PLS1CrossValidationData pls1XvalData = new PLS1CrossValidationData();

      // The sentinel is reset to zero here so it can serve as the running sum.
      averageMeanSqrError_ = 0.0;
      for( int i = 0; i < testingSubsets_.Length; ++i )
      {
        pls1XvalData.SetData( X, y, testingSubsets_[i] );
        results_[i] = new PLS1CrossValidationResult( pls1XvalData, calculator,
          numComponents );
        // Every subset adds its error, including subsets whose IsGood is false.
        averageMeanSqrError_ += results_[i].MeanSqrError;
      }
      // With zero subsets this is 0/0, which is NaN.
      averageMeanSqrError_ /= testingSubsets_.Length;
    }
    #endregion // Methods
  }
}
