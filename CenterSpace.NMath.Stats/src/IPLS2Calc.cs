using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// An interface to a library of classes that do a certain type of PLS2 calculation.
  /// </summary>
  public interface IPLS2Calc : ICloneable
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
    /// <param name="X">The input (predictor variable) matrix.</param>
    /// <param name="Y">The output (response variable) matrix.</param>
    /// <param name="numComponents">The number of components to calculate.</param>
    void Calculate( DoubleMatrix X, DoubleMatrix Y, int numComponents );

    /// <summary>
    /// Predicts a response value for the given observation.
    /// </summary>
    /// <param name="z">The predictor values of the observation.</param>
    /// <returns>A response value.</returns>
    DoubleVector Predict( DoubleVector z );

    /// <summary>
    /// Predicts response values for the observations given in the rows of <c>X</c>
    /// </summary>
    /// <param name="X">The rows of this matrix are the predictor values of observations.</param>
    /// <returns>A matrix of response values.</returns>
    DoubleMatrix Predict( DoubleMatrix X );
  }
}
