using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// An interface to a library of classes that do a certain type of PLS1 calculation.
  /// </summary>
  public interface IPLS1Calc : ICloneable
  {
    /// <summary>
    /// Returns <c>true</c> if factory successfully doing the calculation.
    /// </summary>
    bool IsGood { get; }

    /// <summary>
    /// Current status message.
    /// </summary>
    string Message { get; }

    /// <summary>
    /// Uses the factory to calculate the parameters of the exploratory and
    /// explanatory models.
    /// </summary>
    /// <param name="predictorMatrix">The predictor matrix, X.</param>
    /// <param name="responseVector">The response vector, y.</param>
    /// <param name="numComponents">The number of components in the decomposition.</param>
    void Calculate( DoubleMatrix predictorMatrix, DoubleVector responseVector,
      int numComponents );

    /// <summary>
    /// Predicts a response value for the given observation.
    /// </summary>
    /// <param name="z">The predictor values of the observation.</param>
    /// <returns>A response value.</returns>
    double Predict( DoubleVector z );

    /// <summary>
    /// Predicts response values for the observations given in the rows of <c>Z</c>
    /// </summary>
    /// <param name="Z">The rows of this matrix are the predictor values of observations.</param>
    /// <returns>A matrix of response values.</returns>
    DoubleVector Predict( DoubleMatrix Z );
  }
}
