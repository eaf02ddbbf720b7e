using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// An interface to a library of classes that do a specific type of regression calculation.
  /// </summary>
  /// <seealso cref="MultipleLinearRegressionFactory"/>
  public interface IRegressionCalculation : ICloneable
  {
    /// <summary>
    /// Returns true if an estimate of the rank of the predictor matrix given
    /// to <c>CalulateParameters</c> is available.
    /// </summary>
    bool RankAvailable { get; }
    /// <summary>
    /// An estimate of the rank of predictor matrix.
    /// See <c>CalculateParameters( DoubleMatrix, DoubleVector]</c>.
    /// </summary>
    int Rank { get; }

    /// <summary>
    /// Returns true if the inverse of the matrix composed of the inner products of the columns
    /// of the predictor matrix given when building the model is available.
    /// </summary>
    bool XTXInvAvailable { get; }
    /// <summary>
    /// The inverse of the matrix composed of the inner products of the columns
    /// of the predictor matrix given when building the model.
    /// </summary>
    DoubleMatrix XTXInv { get; }

    /// <summary>
    /// Perform the calculation of the regression coefficients using the given predictor
    /// matrix and vector of observations.
    /// </summary>
    /// <param name="predictorMatrix">The matrix of predictor values.</param>
    /// <param name="observations">The vector of observed values.</param>
    /// <returns>The calculated vector of estimated parameters.</returns>
    DoubleVector CalculateParameters( DoubleMatrix predictorMatrix, DoubleVector observations );
  }
}
