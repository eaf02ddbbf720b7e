using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// RanovaTable provides ANOVA results for a randomized block design.  This is
  /// an specialization of TwoWayAnovaTable.
  /// </summary>
  [Serializable]
  public class TwoWayRanovaTable : TwoWayAnovaTable, ICloneable
  {
    internal TwoWayRanovaTable()
    {
    }

    /// <summary>
    /// Rows are added in display order: repeated factor, Subjects, non-repeated factor,
    /// interaction, error, total.
    /// </summary>
    internal TwoWayRanovaTable( Factor repeatedFactor, Factor nonRepeatedFactor,
      DoubleVector subjectParamSumsOfSquares, DoubleVector factorParamSumsOfSquares,
      LinearRegressionAnova lrAnova )
    {
      // Compute the ANOVA for the blocking factor
      DoubleVector slice =
        factorParamSumsOfSquares[new Slice( 0, repeatedFactor.NumberOfLevels - 1 )];

      AddAnovaRowForFactor( slice, lrAnova, repeatedFactor.Name );

      // Compute the ANOVA for the Subjects variation within blocks
      int numerator = subjectParamSumsOfSquares.Length;
      double ss = NMathFunctions.Sum( subjectParamSumsOfSquares );
      double ms = ss / numerator;
      AddRow( SubjectsRowKey, numerator, ss, ms, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue );

      // Compute the ANOVA for the non-repeated factor, tested against Subjects
      int denominator = numerator;
      double subjectsMs = ms;
      slice = factorParamSumsOfSquares[
        new Slice( repeatedFactor.NumberOfLevels - 1, nonRepeatedFactor.NumberOfLevels - 1 )];
      numerator = slice.Length;
      ss = NMathFunctions.Sum( slice );
      ms = ss / numerator;
      // Between-subject factor is tested against the Subjects mean square rather than the residual
      // error.
      double F = ms / subjectsMs;
      FDistribution fDistribution = new FDistribution( numerator, denominator );
      AddRow( nonRepeatedFactor.Name, numerator, ss, ms, F, 1.0 - fDistribution.CDF( F ) );

      // Add Interaction
      slice = factorParamSumsOfSquares[
        new Slice( repeatedFactor.NumberOfLevels + nonRepeatedFactor.NumberOfLevels - 2,
          ( repeatedFactor.NumberOfLevels - 1 ) * ( nonRepeatedFactor.NumberOfLevels - 1 ) ) ];
      AddAnovaRowForFactor( slice, lrAnova, InteractionRowKey );

      // Add Error
      ss = lrAnova.ResidualSumOfSquares;
      denominator = lrAnova.ErrorDegreesOfFreedom;
      ms = ss / denominator;
      AddRow( ErrorRowKey, denominator, ss, ms, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue );

      // Add Total
      AddRow( TotalRowKey,
        lrAnova.ErrorDegreesOfFreedom + lrAnova.ModelDegreesOfFreedom,
        lrAnova.ResidualSumOfSquares + lrAnova.RegressionSumOfSquares,
        StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue );
    }

    /// <summary>
    /// SubjectsRowKey is a string literal ("Subjects") used for shared by the
    /// row key that Subjects sum of squares are stored against.
    /// </summary>
    public static readonly string SubjectsRowKey = "Subjects";

    /// <summary>
    /// SubjectsSumOfSquares is the sum of squares of the Subjects values.
    /// </summary>
    public double SubjectsSumOfSquares
    {
      get { return SumOfSquares( SubjectsRowKey ); }
    }

    /// <summary>
    /// SubjectsDegreesOfFreedom is the degrees of freedom of the subjects sum of squares.
    /// </summary>
    public int SubjectsDegreesOfFreedom
    {
      get { return DegreesOfFreedom( SubjectsRowKey ); }
    }

    /// <summary>
    /// SubjectsMeanSquare is the mean square of the Subjects values.
    /// </summary>
    public double SubjectsMeanSquare
    {
      get { return MeanSquare( SubjectsRowKey ); }
    }
  }
}
