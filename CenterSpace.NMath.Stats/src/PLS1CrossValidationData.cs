using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Contains the data for <see cref="PLS1CrossValidation">cross-validation of PLS1</see>.
  /// </summary>
  [ Serializable ]
  public class PLS1CrossValidationData : ICloneable
  {
    #region Constructors and Data Members

    /// <summary>
    /// Creates an instance of the PLS1CrossValidationData class. You will then need to call
    /// <see cref="SetData"/> to set the testing and training sets.
    /// </summary>
    public PLS1CrossValidationData()
    {}

    /// <summary>
    /// Creates an instance of the PLS1CrossValidationData class and sets the
    /// testing and training subsets.
    /// </summary>
    /// <param name="predictorData">Predictor data to split into train and test sets.</param>
    /// <param name="responseData">Response data to split into train and test sets.</param> 
    /// <param name="testingSubset">Indexes of points in the testing set.</param>
    public PLS1CrossValidationData( DoubleMatrix predictorData,
                                    DoubleVector responseData, Subset testingSubset)
    {
      SetData( predictorData, responseData, testingSubset );
    }

    #endregion

    #region Public Interface

    /// <summary>
    /// Returns the number of testing samples.
    /// </summary>
    public int NumTestingSamples
    {
      get
      {
        return numTestingDataRows_;
      }
    }

    /// <summary>
    /// Returns the number of training samples.
    /// </summary>
    public int NumTrainingSamples
    {
      get
      {
        return numTrainingDataRows_;
      }
    }

    /// <summary>
    /// The responses (dependent variable) in the training set.
    /// </summary>
    /// <remarks>
    /// This vector must be the same size as the number of rows in
    /// <see cref="PredictorTrainingSet"/>.
    /// </remarks>
    public DoubleVector ResponseTrainingSet
    {
      get
      {
        return responseTrainingSet_;
      }
      set
      {
        responseTrainingSet_ = value;
      }
    }

    /// <summary>
    /// The predictors (independent variables) in the training set.
    /// </summary>
    /// <remarks>
    /// This matrix must have the same number of rows as the size of the vector
    /// <see cref="ResponseTrainingSet"/>.
    /// </remarks>
    public DoubleMatrix PredictorTrainingSet
    {
      get
      {
        return predictorTrainingSet_;
      }
      set
      {
        predictorTrainingSet_ = value;
      }
    }

    /// <summary>
    /// The responses (dependent variable) in the testing set.
    /// </summary>
    /// <remarks>
    /// This vector must be the same size as the number of rows in
    /// <see cref="PredictorTestingSet"/>.
    /// </remarks>
    public DoubleVector ResponseTestingSet
    {
      get
      {
        return responseTestingSet_;
      }
      set
      {
        responseTestingSet_ = value;
      }
    }

    /// <summary>
    /// The predictors (independent variables) in the testing set.
    /// </summary>
    /// <remarks>
    /// This matrix must have the same number of rows as the size of the vector
    /// <see cref="ResponseTestingSet"/>.
    /// </remarks>
    public DoubleMatrix PredictorTestingSet
    {
      get
      {
        return predictorTestingSet_;
      }
      set
      {
        predictorTestingSet_ = value;
      }
    }

    /// <summary>
    /// Sets the predictor data and resopnse data, split into a training set and testing set
    /// based on the subset provided.
    /// </summary>
    /// <param name="predictorData">Design matrix of independent variables (predictors).</param>
    /// <param name="responseData">Response vector (dependent variable).</param> 
    /// <param name="testingSubset">Indexes of points in the testing set.</param>
    public void SetData( DoubleMatrix predictorData, DoubleVector responseData, Subset testingSubset)
    {
      // Row counts must match before the split sizes are worked out.
      if ( responseData.Length != predictorData.Rows )
        throw new MismatchedSizeException(
          "Predictor data matrix must have same number of rows as response values",
           responseData.Length, predictorData.Rows );

      numTestingDataRows_ = testingSubset.Length;
      // The training count is rows minus subset length. This assumes the subset indexes are
      // distinct and within range; duplicates or out-of-range indexes make the counts wrong, and
      // the copy loop then indexes out of bounds.
      numTrainingDataRows_ = predictorData.Rows - testingSubset.Length;

      // Reuses the existing buffers when their shapes already match, so repeated calls for the
      // same fold size do not reallocate. Sets obtained from earlier calls are overwritten in
      // place.
      CheckSizes( responseData, predictorData );

      int testSetRow = 0;
      int trainingSetRow = 0;

      Slice all = Slice.All;

      // The original row order is kept within both the testing and training sets.
      for ( int sampleNum = 0; sampleNum < predictorData.Rows; sampleNum++ )
      {
        // A linear search for each row makes the split O(rows × subset length).
        if ( SubsetContainsIndex( testingSubset, sampleNum ) )
        {
          predictorTestingSet_[ testSetRow, all ] = predictorData[ sampleNum, all];
          responseTestingSet_[ testSetRow ] = responseData [ sampleNum ];
          testSetRow ++;
        }
        else
        {
          predictorTrainingSet_[ trainingSetRow, all ] = predictorData[ sampleNum, all];
          responseTrainingSet_ [ trainingSetRow ] = responseData [ sampleNum ];
          trainingSetRow ++;
        }      
      }
    }

    /// <summary>
    /// Makes an exact copy of the PLS1CrossValidation data object.
    /// </summary>
    /// <returns> a deep copy of the object</returns>
    public object Clone()
    {
      PLS1CrossValidationData cvd = new PLS1CrossValidationData();
      cvd.predictorTrainingSet_ = (DoubleMatrix)predictorTrainingSet_.Clone();
      cvd.responseTrainingSet_ = (DoubleVector)responseTrainingSet_.Clone();
      cvd.predictorTestingSet_ = (DoubleMatrix)predictorTestingSet_.Clone();
      cvd.responseTestingSet_ = (DoubleVector)responseTestingSet_.Clone();
      cvd.numTrainingDataRows_ = this.numTrainingDataRows_;
      cvd.numTestingDataRows_ = this.numTestingDataRows_;
      return cvd;
    }

    #endregion

    #region Private Implementation
    private DoubleMatrix predictorTrainingSet_;

    private DoubleVector responseTrainingSet_;
    private DoubleMatrix predictorTestingSet_;

    private DoubleVector responseTestingSet_;
    private int numTrainingDataRows_;
    private int numTestingDataRows_;


    /// <summary>
    /// Returns true if the subset contains the index index.
    /// </summary>
    /// <param name="s">Subset to search.</param>
    /// <param name="index">Index to look for.</param>
    /// <returns>True if the index is in the subset.</returns>
    internal static bool SubsetContainsIndex( Subset s, int index )
    {
      // Linear scan that returns on the first match. An empty subset means every row goes to
      // training.
      for ( int i = 0; i < s.Length; i++ )
      {
        if ( s[ i ] == index )
        {
          return true;
        }
      }
      return false;
    }


    private void CheckSizes( DoubleVector yData, DoubleMatrix xData )
    {
      // The matrices are reallocated when their row or column count changes. The vectors only need
      // the right length.
      if ( predictorTrainingSet_ == null || predictorTrainingSet_.Rows != numTrainingDataRows_
           || predictorTrainingSet_.Cols != xData.Cols )
      {
        predictorTrainingSet_ = new DoubleMatrix( numTrainingDataRows_, xData.Cols );
      }

      if ( responseTrainingSet_ == null || responseTrainingSet_.Length
           != numTrainingDataRows_ )
      {
        responseTrainingSet_ = new DoubleVector( numTrainingDataRows_ );
      }

      if ( predictorTestingSet_ == null || predictorTestingSet_.Rows != numTestingDataRows_
           || predictorTestingSet_.Cols != xData.Cols )
      {
        predictorTestingSet_ = new DoubleMatrix( numTestingDataRows_, xData.Cols );
      }

      if ( responseTestingSet_ == null || responseTestingSet_.Length
           != numTestingDataRows_ )
      {
        responseTestingSet_ = new DoubleVector( numTestingDataRows_ );
      }

    }

    // Class data members for serialization
    private const string predictorTrainingSetName_ = "predictorTrainingSet";
    private const string responseTrainingSetName_ = "responseTrainingSet";
    private const string predictorTestingSetName_ = "predictorTestingSet";
    private const string responseTestingSetName_ = "responseTestingSet";
    private const string numTrainingDataRowsName_ = "numTrainingDataRows";
    private const string numTestingDataRowsName_ = "numTestingDataRows";
    #endregion
  }
}
