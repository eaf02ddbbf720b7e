using System;
using System.Runtime.Serialization.Formatters.Binary;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Holder for training, testing, predictor and reponse data used for 
  /// cross-validation using the PLS2Regressor.
  /// </summary>
  /// 
  /// <remarks>
  /// For instruction on how to create a serializable (binary or .NET XML) 
  /// or cloneable object, see the Serialization and Cloning sections in the step-by-step guide.
  /// </remarks>
  /// 
  /// <threadsafety static="true" />
  /// 
  /// <seealso cref="CenterSpace.NMath.Stats.PLS2Regressor" />
  /// 
  [Serializable]
  public class PLS2CrossValidationData : ICloneable
  {
    // Property default values
    private const string predictorTrainingSetName_ = "predictorTrainingSet";
    private const string responseTrainingSetName_ = "responseTrainingSet";
    private const string predictorTestingSetName_ = "predictorTestingSet";
    private const string responseTestingSetName_ = "responseTestingSet";
    private const string numTrainingDataRowsName_ = "numTrainingDataRows";
    private const string numTestingDataRowsName_ = "numTestingDataRows";

    // ivars
    private DoubleMatrix predictorTrainingSet_;
    private DoubleMatrix responseTrainingSet_;
    private DoubleMatrix predictorTestingSet_;
    private DoubleMatrix responseTestingSet_;
    int numTrainingDataRows_;
    int numTestingDataRows_;

    /// <summary>
    /// Constructs a new PLS2CrossValidationData object.
    /// </summary>
    /// 
    public PLS2CrossValidationData()
    {
    }

    /// <summary>
    /// Sets the data using predictor and response data.
    /// </summary>
    /// <param name="predictorData">The predictor data as a matrix, 
    /// rows corespond to samples, columns corespond to wavelengths (or
    /// predictor variables).</param>
    /// <param name="responseData">The response data as a matrix, rows
    /// corespond to samples, columns corespond to observed response
    /// variables (or analytes).</param>
    /// <param name="testingSubset">The testing subset of the predictor and
    /// response data.</param>
    /// <exception cref="MismatchedSizeException">Thrown if 
    /// <paramref name="responseData"/> does not have the same number of rows
    /// as <paramref name="predictorData"/>.</exception>
    public PLS2CrossValidationData(DoubleMatrix predictorData,
      DoubleMatrix responseData, Subset testingSubset)
    {
      SetData(predictorData, responseData, testingSubset);
    }

    /// <summary>
    /// Gets the number of samples comprising the testing set.
    /// </summary>
    /// <value>The number of samples comprising the testing set.</value>
    /// 
    public int NumTestingSamples
    {
      get
      {
        return numTestingDataRows_;
      }
    }

    /// <summary>
    /// Gets the number of samples comprising the training set.
    /// </summary>
    /// <value>The number of samples comprising the training set.</value>
    /// 
    public int NumTrainingSamples
    {
      get
      {
        return numTrainingDataRows_;
      }
    }

    /// <summary>
    /// Gets or sets the training set of response data.
    /// </summary>
    public DoubleMatrix ResponseTrainingSet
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
    /// Gets or sets the training set of predictor data.
    /// </summary>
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
    /// Gets or sets the testing set of response data.
    /// </summary>
    public DoubleMatrix ResponseTestingSet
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
    /// Gets or sets the testing set of predictor data.
    /// </summary>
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
    /// Create a copy of this PLS2CrossValidationData.
    /// </summary>
    /// 
    /// <returns>A duplicate copy of this object. You must cast the return value to 
    /// <see cref="PLS2CrossValidationData" />.</returns>
    public object Clone()
    {
      PLS2CrossValidationData p = new PLS2CrossValidationData();
      // Every matrix is cloned, so Clone throws if data was never set and a matrix is still null.
      p.predictorTrainingSet_ = (DoubleMatrix)(predictorTrainingSet_.Clone());
      p.responseTrainingSet_ = (DoubleMatrix)(responseTrainingSet_.Clone());
      p.predictorTestingSet_ = (DoubleMatrix)(predictorTestingSet_.Clone());
      p.responseTestingSet_ = (DoubleMatrix)(responseTestingSet_.Clone());
      p.numTrainingDataRows_ = numTrainingDataRows_;
      p.numTestingDataRows_ = numTestingDataRows_;
      return p;
    }

    /// <summary>
    /// Sets the data and testing subset.
    /// </summary>
    /// <param name="predictorData">The predictor data as a matrix, 
    /// rows corespond to samples, columns corespond to wavelengths (or
    /// predictor variables).</param>
    /// <param name="responseData">The response data as a matrix, rows
    /// corespond to samples, columns corespond to observed response
    /// variables (or analytes).</param>
    /// <param name="testingSubset">The testing subset of the predictor and
    /// response data.</param>
    /// <exception cref="MismatchedSizeException">Thrown if 
    /// <paramref name="responseData"/> does not have the same number of rows
    /// as <paramref name="predictorData"/>.</exception>
    public void SetData(DoubleMatrix predictorData,
      DoubleMatrix responseData, Subset testingSubset)
    {
      if (responseData.Rows != predictorData.Rows)
      {
        throw new MismatchedSizeException(
          "Response and predictor data matrices must have same number of rows",
          responseData.Rows, predictorData.Rows);
      }

      // Assumes the subset indexes are distinct and within the rows; otherwise the row counts here
      // disagree with the rows the loop below copies.
      numTestingDataRows_ = testingSubset.Length;
      numTrainingDataRows_ = predictorData.Rows - testingSubset.Length;

      // Reuses the existing matrices when their shapes already fit, so repeated folds of equal
      // size avoid new allocations; callers holding them will see values overwritten.
      this.CheckMatrixSizes(responseData, predictorData);

      int testingMatrixRow = 0;
      int trainingMatrixRow = 0;
      Slice sAll = Slice.All;
      // Rows keep their original order within both the testing and the training matrix.
      for (int row = 0; row < predictorData.Rows; row++)
      {
        // A linear scan per row makes the split cost rows times subset length.
        if (SubsetContainsIndex(testingSubset, row))
        {
          // add range to testing matrix
          predictorTestingSet_[testingMatrixRow, sAll] =
            predictorData[row, sAll];
          responseTestingSet_[testingMatrixRow, sAll] =
            responseData[row, sAll];
          testingMatrixRow++;
        }
        else
        {
          // add range to training matrix
          predictorTrainingSet_[trainingMatrixRow, sAll] =
            predictorData[row, sAll];
          responseTrainingSet_[trainingMatrixRow, sAll] =
            responseData[row, sAll];
          trainingMatrixRow++;
        }
      }
    }

    /// <summary>
    /// Matrices are reallocated only when missing or when their shape differs from the rows and
    /// columns required.
    /// </summary>
    void CheckMatrixSizes(DoubleMatrix yData, DoubleMatrix xData)
    {
      if (predictorTrainingSet_ == null ||
        predictorTrainingSet_.Rows != numTrainingDataRows_ ||
        predictorTrainingSet_.Cols != xData.Cols)
      {
        predictorTrainingSet_ = new DoubleMatrix(
          numTrainingDataRows_, xData.Cols);
      }

      if (responseTrainingSet_ == null ||
        responseTrainingSet_.Rows != numTrainingDataRows_ ||
        responseTrainingSet_.Cols != yData.Cols)
      {
        responseTrainingSet_ = new DoubleMatrix(
          numTrainingDataRows_, yData.Cols);
      }

      if (predictorTestingSet_ == null ||
        predictorTestingSet_.Rows != numTestingDataRows_ ||
        predictorTestingSet_.Cols != xData.Cols)
      {
        predictorTestingSet_ = new DoubleMatrix(
          numTestingDataRows_, xData.Cols);
      }

      if (responseTestingSet_ == null ||
        responseTestingSet_.Rows != numTestingDataRows_ ||
        responseTestingSet_.Cols != yData.Cols)
      {
        responseTestingSet_ = new DoubleMatrix(
          numTestingDataRows_, yData.Cols);
      }
    }

    /// <summary>
    /// Linear search, since the Subset is not assumed to be sorted.
    /// </summary>
    internal static bool SubsetContainsIndex(Subset s, int index)
    {
      for (int i = 0; i < s.Length; ++i)
      {
        if (s[i] == index)
        {
          return true;
        }
      }
      return false;
    }
  }
}
