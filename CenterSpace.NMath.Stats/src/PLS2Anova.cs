using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Provides analysis of variance information for the univariate and 
  /// multivariate PLS2 models.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Note that the reported SS values will be the same for each component as
  /// the canonical loading on each components is 1.  A more involved calculation
  /// needs to be performed if the canonical loadings are not 1.
  /// </para>
  /// <para>
  /// The method <see 
  /// cref="PLS2.GetResponseAnova(DoubleMatrix,DoubleMatrix,int,PLSRegressionMode)">
  /// <c>PLS2.GetResponseAnova</c></see> provides a way to evaluate the number of
  /// components in the multivariate case. At the moment this only holds for the
  /// general multivariate case.
  /// </para>
  /// </remarks>
  public class PLS2Anova : ICloneable
  {
    /// <summary>
    /// Xml tag for <see cref="Residuals"/> (used for serialization).
    /// </summary>
    private const string residualsName_ = "residuals";
    /// <summary>
    /// Xml tag for <see cref="SumOfSquaresTotal"/> (used for serialization).
    /// </summary>
    private const string ssTotalName_ = "ssTotal";
    /// <summary>
    /// Xml tag for <see cref="SumOfSquaresResiduals"/> (used for serialization).
    /// </summary>
    private const string ssResidualName_ = "ssResidual";
    /// <summary>
    /// Xml tag for <see cref="CoefficientOfDetermination"/> (used for serialization).
    /// </summary>
    private const string rSquaredName_ = "rSquared";
    /// <summary>
    /// Xml tag for <see cref="NumSamples"/> (used for serialization).
    /// </summary>
    private const string numSamplesName_ = "numSamples";
    /// <summary>
    /// Xml tag for <see cref="NumComponents"/> (used for serialization).
    /// </summary>
    private const string numComponentsName_ = "numComponents";
    /// <summary>
    /// Xml tag for <see cref="MeanSqrErrorPrediction"/> (used for serialization).
    /// </summary>
    private const string meanSqrErrorPredictionName_ = "meanSqrErrorPrediction";

    //--------------------------------------------------------------
    #region Fields

    DoubleMatrix residuals_;
    DoubleVector ssTotal_;
    DoubleVector ssResidual_;
    DoubleVector rSquared_;

    int numSamples_;
    int numComponents_;
    DoubleVector meanSqrErrorPrediction_;

    #endregion // Fields

    // ---------------------------------------------------------------

    #region Construction

    /// <summary>
    /// Constructs a <see cref="PLS2Anova"/> object for the specified 
    /// <see cref="PLS2"/> object.
    /// </summary>
    /// <remarks>
    /// <paramref name="pls"/> should be trained with the data used for the ANOVA.
    /// </remarks>
    public PLS2Anova(PLS2 pls)
    {
      Initialize(pls);
    }

    private PLS2Anova()
    {
    }

    #endregion

    // ---------------------------------------------------------------

    #region Public methods

    /// <summary>
    /// The total sum of squares of the dependent variables.
    /// </summary>
    public DoubleVector SumOfSquaresTotal
    {
      get
      {
        return ssTotal_;
      }
    }

    /// <summary>
    /// The sum of squares of the residuals.
    /// </summary>
    public DoubleVector SumOfSquaresResiduals
    {
      get
      {
        return ssResidual_;
      }
    }

    /// <summary>
    /// The matrix of residuals.
    /// </summary>
    public DoubleMatrix Residuals
    {
      get { return residuals_; }
    }

    /// <summary>
    /// Mean squared error of prediction.
    /// </summary>
    public DoubleVector MeanSqrErrorPrediction
    {
      get
      {
        if (meanSqrErrorPrediction_ == null)
        {
          // Computed on first use and cached. The value is per response column: the residual SS
          // divided by the number of samples. For example, an SS of 8 over 20 samples gives 0.4.
          meanSqrErrorPrediction_ = ssResidual_ / numSamples_;
        }
        return meanSqrErrorPrediction_;
      }
    }

    /// <summary>
    /// Root of the mean squared error of prediction.
    /// </summary>
    public DoubleVector RootMeanSqrErrorPrediction
    {
      get
      {
        // A fresh vector is returned on every call, so changing it does not affect the cached mean
        // squared error.
        DoubleVector mean = MeanSqrErrorPrediction;
        DoubleVector root = new DoubleVector(mean.Length);
        for (int i = 0; i < mean.Length; i++)
        {
          root[i] = Math.Sqrt(mean[i]);
        }
        return root;
      }
    }

    /// <summary>
    /// Degrees of Freedom
    /// </summary>
    public int DegreesOfFreedom
    {
      get
      {
        // For example, 20 samples and 3 components give 20 - 3 - 1 = 16.
        return numSamples_ - numComponents_ - 1;
      }
    }

    /// <summary>
    /// The standard error vector.
    /// </summary>
    public DoubleVector StandardError
    {
      get
      {
        // This is sqrt(SS residual / df) for each response column. A df of zero or less makes the
        // value infinite or NaN.
        DoubleVector se = ssResidual_ / DegreesOfFreedom;
        for (int i = 0; i < se.Length; i++)
        {
          se[i] = Math.Sqrt(se[i]);
        }
        return se;
      }
    }

    /// <summary>
    /// Returns a vector of coefficient of determination values for each
    /// dependent variable.
    /// </summary>
    public DoubleVector CoefficientOfDetermination
    {
      get
      {
        return rSquared_;
      }
    }

    #endregion // Public methods

    #region ICloneable Members

    /// <summary>
    /// Creates a deep copy of a <see cref="PLS2Anova"/>.
    /// </summary>
    /// <returns>A deep copy of this <see cref="PLS2Anova"/>.</returns>
    public object Clone()
    {
      PLS2Anova clone = new PLS2Anova();
      clone.residuals_ = (DoubleMatrix)residuals_.Clone();

      clone.ssTotal_ = (DoubleVector)ssTotal_.Clone();
      clone.ssResidual_ = (DoubleVector)ssResidual_.Clone();
      clone.rSquared_ = (DoubleVector)rSquared_.Clone();

      clone.numSamples_ = numSamples_;
      clone.numComponents_ = numComponents_;
      // The cache is copied only if it has been filled; otherwise the clone fills it on first use.
      clone.meanSqrErrorPrediction_ = meanSqrErrorPrediction_ == null
        ? null : (DoubleVector)meanSqrErrorPrediction_.Clone();
      return clone;
    }

    #endregion // ICloneable Members
    
    // --------------------------------------------------------------

    #region Private methods

    private void Initialize(PLS2 pls)
    {
      // The sample count comes from the training responses, so it matches the rows used for
      // residuals.
      numSamples_ = pls.Y.Rows;
      numComponents_ = pls.NumComponents;

      // calcualte total sum of squares
      ssTotal_ = NMathFunctions.SumOfSquares(pls.Y);

      // calculate residuals and sum of squared residuals
      residuals_ = GetResiduals(pls.X, pls.Y, pls.Calculator);
      // All vectors here have one entry per column of Y.
      ssResidual_ = GetSumOfSquaresResiduals(residuals_);

      // calcualte r-squared
      rSquared_ = 1 - ssResidual_ / ssTotal_;
    } // end Initialize

    internal static DoubleMatrix GetResiduals(DoubleMatrix X,
      DoubleMatrix Y, IPLS2Calc calculator)
    {
      DoubleMatrix residuals = new DoubleMatrix(X.Rows, Y.Cols);
      for (int i = 0; i < X.Rows; i++)
      {
        // Residual = observed minus predicted, one training row at a time. The residual matrix has
        // one row per sample and one column per response.
        DoubleVector prediction = calculator.Predict(X.Row(i));
        residuals.Row(i)[Slice.All] = (Y.Row(i) - prediction);
      }
      return residuals;
    }

    internal static DoubleVector GetSumOfSquaresResiduals(
      DoubleMatrix residuals)
    {
      // Sums squared residuals down each column, giving one value per response variable.
      DoubleVector ssResidual = new DoubleVector(residuals.Cols);
      for(int j = 0; j < residuals.Cols; j++)
      {
        double sum = 0;
        for(int i = 0; i < residuals.Rows; i++)
        {
          double squared = residuals[i,j] * residuals[i,j];
          sum += squared;
        }
        ssResidual[j] = sum;
      }
      return ssResidual;
    }

    #endregion // Private methods
  }
}
