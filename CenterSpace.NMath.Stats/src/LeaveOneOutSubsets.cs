/*
 * Produces leave-one-out cross-validation testing subsets. Both overloads first require predictor
 * and response data to have the same number of rows and throw otherwise. They then delegate to
 * GetSubsets, which makes one subset per row that holds only that row's index.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Cross-validation subsets in which each testing subset holds a single row.
  /// </summary>

  [Serializable]
  public class LeaveOneOutSubsets : ICrossValidationSubsets, ICloneable
  {
    public LeaveOneOutSubsets() { }

    #region Clone
    public object Clone()
    {
      return new LeaveOneOutSubsets();
    }
    #endregion Clone

    public Subset[] GetTestingSubsets(DoubleMatrix predictorData,
                                      DoubleMatrix responseData)
    {
      if (predictorData.Rows != responseData.Rows)
      {
        throw new InvalidArgumentException(
          "Independent data and matrix and dependent data " +
          "matrix must have the same number of rows");
      }
      return GetSubsets(predictorData.Rows);
    }

    public Subset[] GetTestingSubsets(DataFrame responseData,
                                      DataFrame predictorData)
    {
      if (predictorData.Rows != responseData.Rows)
      {
        throw new InvalidArgumentException(
          "Training data and matrix and testing data " +
          "matrix must have the same number of rows");
      }
      return GetSubsets(predictorData.Rows);
    }
    /// <summary>
    /// With 3 rows this returns subsets {0}, {1} and {2}, in row order; zero rows give an empty
    /// array. Each subset's single entry is written at position 0.
    /// </summary>
    private Subset[] GetSubsets(int numIndicies)
    {
      Subset[] subsets = new Subset[numIndicies];
      for (int i=0; i<numIndicies; i++)
      {
        subsets[i] = new Subset(1);
        subsets[i][0] = i;
      }
      return subsets;
    }
  
  }
}
