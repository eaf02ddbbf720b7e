using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Interface to a collection of cross-validation subsets.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Cross-validation is a statistically rigorous method for assessing
  /// model fit. One reserves part of the data for testing the built model.
  /// The cross-validation <see cref="Subset"/> indicates which
  /// observations to use as <em>testing</em> data for each fold. Each implementor
  /// of the interface should document the specific cross-validation algorithm used.
  /// </para>
  /// <para>
  /// Each implementor of this interface represent a cross-validation algorithm.
  /// </para>
  /// <para>
  /// Since we want to allow implementors to generate different
  /// cross-validation sets based on the dependent variable or
  /// the sum of squared error associated with the given
  /// surrogate models, we allow the <see cref="DataMiningAlgorithm"/> classes
  /// to pass a copy of the building data to the class via
  /// the functions arguments.
  /// </para>
  /// </remarks>
  public interface ICrossValidationSubsets : ICloneable
  {
    /// <summary>
    /// Returns an array of cross-validation testing subsets.
    /// </summary>
    /// <remarks>
    /// <para>
    /// To insure two independent data sets it is highly recommended
    /// that a cross-validation algorithm change its results
    /// if either the dependent or independent data change
    /// (if this type of algorithm is possible).
    /// </para>
    /// <para>
    /// When possible an implementor should also not make its results
    /// dependent on the actual data but on its characteristics.
    /// </para>
    /// </remarks>
    /// <param name="independentData">The independent data given to the
    /// <see cref="DataMiningAlgorithm"/>.
    /// </param>
    /// <param name="dependentData">The dependent data given to the
    /// <see cref="DataMiningAlgorithm"/>.
    /// </param>
    /// <returns>An array of cross-validation subsets.</returns>
    /// <exception cref="DifferentRowCountsException">
    /// <c>independentData</c> and <c>dependentData</c> do not
    /// contain the same number of rows.
    /// </exception>
    Subset[] GetTestingSubsets( DoubleMatrix independentData, DoubleMatrix dependentData );

    /// <summary>
    /// Returns an array of cross-validation testing subsets.
    /// </summary>
    /// <remarks>
    /// <para>
    /// To insure two independent data sets it is highly recommended
    /// that a cross-validation algorithm change its results
    /// if either the dependent or independent data change
    /// (if this type of algorithm is possible).
    /// </para>
    /// <para>
    /// When possible an implementor should also not make its results
    /// dependent on the actual data but on its characteristics.
    /// </para>
    /// </remarks>
    /// <param name="independentData">The independent data given to the
    /// <see cref="DataMiningAlgorithm"/>.
    /// </param>
    /// <param name="dependentData">The dependent data given to the
    /// <see cref="DataMiningAlgorithm"/>.
    /// </param>
    /// <returns>An array of cross-validation subsets.</returns>
    /// <exception cref="DifferentRowCountsException">
    /// <c>independentData</c> and <c>dependentData</c> do not 
    /// contain the same number of rows.
    /// </exception>
    Subset[] GetTestingSubsets( DataFrame independentData, DataFrame dependentData );
  }
}
