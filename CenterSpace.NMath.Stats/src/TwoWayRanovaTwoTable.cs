using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// TwoWayRanovaTwoTable.
  /// </summary>
  [Serializable]
  public class TwoWayRanovaTwoTable : TwoWayAnovaTable, ICloneable
  {
    #region Constructors (2) 

    internal TwoWayRanovaTwoTable()
      : base()
    {
    }

    // Anova tables should only be created by an Anova object.
    internal TwoWayRanovaTwoTable( Factor factorA, Factor factorB,
      DoubleVector factorASumsOfSquares, DoubleVector factorBSumsOfSquares,
      DoubleVector factorInterationSumsOfSquares,
      DoubleVector factorAsubjSumsOfSquares,
      DoubleVector factorBsubjSumsOfSquares,
      LinearRegressionAnova lrAnova )
    {
      // sos for factor A and it's subject interaction
      int aRowsFdf = factorAsubjSumsOfSquares.Length;
      // The implicit base() call has already added the columns. Each subject-interaction vector's
      // length is its degrees of freedom, and its mean square is the error term for the matching
      // main effect.
      double aRowsSos = NMathFunctions.Sum( factorAsubjSumsOfSquares );
      double aRowsSoms = aRowsSos / aRowsFdf;

      // sos for factor B and it's subject interaction
      int bRowsFdf = factorBsubjSumsOfSquares.Length;
      double bRowsSos = NMathFunctions.Sum( factorBsubjSumsOfSquares );
      double bRowsSoms = bRowsSos / bRowsFdf;

      // Rows
      // Factor A
      // Sum of Squares Column
      // sum squares due to factor A
      double fSos = NMathFunctions.Sum( factorASumsOfSquares );

      // Degrees of Freedom Column
      // # columns - 1 for factor A
      int fdf = factorASumsOfSquares.Length;

      // Mean Square Column
      // sos/df for factor A
      double fMs = fSos / fdf;

      // F-Statistic
      // mean square / subject interaction mean square
      double fStat = fMs / aRowsSoms;

      // p-value of F-Statistic
      var f = new FDistribution( fdf, aRowsFdf );
      // Factor A is tested against the A-by-subject mean square and its degrees of freedom, not
      // against the residual. For example, a mean square of 12 over 3 gives F = 4.
      double pValue = 1.0 - f.CDF( fStat );

      // local anova table
      AddRow( factorA.Name, fdf, fSos, fMs, fStat, pValue );

      // Factor B
      // Sum of Squares Column
      // sum squares due to factor B
      fSos = NMathFunctions.Sum( factorBSumsOfSquares );

      // Degrees of Freedom Column
      // # columns - 1 for factor B
      fdf = factorBSumsOfSquares.Length;

      // Mean Square Column
      // sos/df for factor B
      fMs = fSos / fdf;

      // F-Statistic
      // mean square / subject interaction mean square
      fStat = fMs / bRowsSoms;

      // p-value of F-Statistic
      f = new FDistribution( fdf, bRowsFdf );
      // Factor B is tested against the B-by-subject term. Only the interaction row below is tested
      // against the regression residual.
      pValue = 1.0 - f.CDF( fStat );

      // local anova table
      AddRow( factorB.Name, fdf, fSos, fMs, fStat, pValue );

      // Factor AB
      AddAnovaRowForFactor( factorInterationSumsOfSquares, lrAnova, InteractionRowKey );

      // Factor B error
      AddRow( factorB.Name + subjectInteractionText, bRowsFdf, bRowsSos, bRowsSoms, double.NaN, double.NaN );

      // Factor A error
      AddRow( factorA.Name + subjectInteractionText, aRowsFdf, aRowsSos, aRowsSoms, double.NaN, double.NaN );

      // Residual error 
      int errorDegreesOfFreedom = lrAnova.ErrorDegreesOfFreedom;
      double residualSumOfSquares = lrAnova.ResidualSumOfSquares,
        residualMeanSquare = residualSumOfSquares / errorDegreesOfFreedom;

      // The error-term rows carry NaN for F and P, while the base table puts the missing-value
      // setting there.
      AddRow( ErrorRowKey, errorDegreesOfFreedom, residualSumOfSquares, residualMeanSquare, double.NaN, double.NaN );

      AddRow( TotalRowKey, lrAnova.ErrorDegreesOfFreedom + lrAnova.ModelDegreesOfFreedom,
        lrAnova.ResidualSumOfSquares + lrAnova.RegressionSumOfSquares,
        double.NaN, double.NaN, double.NaN );
    }
    #endregion Constructors 

    #region Methods (6) 

    // Public Methods (6) 

    /// <summary>
    /// Sum of squares due to subject interaction.
    /// </summary>
    /// <param name="factorName">name of the factor</param>
    public double SubjectInteractionSumOfSquares( string factorName )
    {
      // This key must match the one built in the constructor: the factor name plus the suffix
      // below.
      string key = factorName + subjectInteractionText;
      return SumOfSquares( key );
    }

    /// <summary>
    /// Degrees of freedom for subject interaction.
    /// </summary>
    /// <param name="factorName">name of the factor</param>
    public double SubjectInteractionDegreesOfFreedom( string factorName )
    {
      string key = factorName + subjectInteractionText;
      return DegreesOfFreedom( key );
    }

    /// <summary>
    /// Mean square of subject interaction.
    /// </summary>
    /// <param name="factorName">name of the factor</param>
    public double SubjectInteractionMeanSquare( string factorName )
    {
      string key = factorName + subjectInteractionText;
      return MeanSquare( key );
    }

    #endregion Methods 

    /// <summary>
    /// Changing this text changes both the row keys and these lookups.
    /// </summary>
    private static readonly string subjectInteractionText = ", Subject Interaction";
  }
}
