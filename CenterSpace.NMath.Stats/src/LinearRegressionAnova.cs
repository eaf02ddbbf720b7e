using System;
using Microsoft.Win32;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Performs analysis of variance on a <see cref="LinearRegression" />.
  /// </summary>
  /// 
  /// <remarks>
  /// <para>The <see cref="LinearRegressionAnova" /> computes the analysis of 
  /// variance statistics for the 
  /// <see cref="CenterSpace.NMath.Stats.LinearRegression"/> passed in its 
  /// constructor.</para>
  /// 
  /// <para>For instruction on how to create a serializable (binary or .NET XML) or 
  /// cloneable object, see the Serialization and Cloning sections in the programmer's guide.</para>
  /// </remarks>
  /// 
  /// <threadsafety static="true" />
  /// 
  [Serializable]
  public class LinearRegressionAnova : ICloneable
  {
    // Property default values
    private const string regressionSumOfSquaresName_ = "regressionSumOfSquares";
    private const string residualSumOfSquaresName_ = "residualSumOfSquares";
    private const string modelDegreesOfFreedomName_ = "modelDegreesOfFreedom";
    private const string errorDegreesOfFreedomName_ = "errorDegreesOfFreedom";
    private const string rSqrName_ = "rSqr";
    private const string adjRsqrName_ = "adjRsqr";
    private const string meanSquaredResidualName_ = "meanSquaredResidual";
    private const string meanSquaredRegressionName_ = "meanSquaredRegression";
    private const string fStatisticName_ = "fStatistic";

    // ivars
    private double regressionSumOfSquares_;
    private double residualSumOfSquares_;
    private int modelDegreesOfFreedom_;
    private int errorDegreesOfFreedom_;
    private double rSqr_;
    private double adjRsqr_;
    private double meanSquaredResidual_;
    private double meanSquaredRegression_;
    private double fStatistic_;


    // ------------------------------------------------------ 
    //  Constructors
    // ------------------------------------------------------ 
    // 

    /// <summary>
    /// Computes a <see cref="LinearRegressionAnova" /> object.
    /// </summary>
    /// 
    /// <param name="lr">The <see cref="LinearRegression" /> object to conduct
    /// the analysis of variance for.</param>
    public LinearRegressionAnova(LinearRegression lr)
    {
      // Sums of squares must be computed first, because every ratio below uses them.
      ComputeSSReg(lr);
      ComputeSSRes(lr);
      // With an intercept, one parameter is the mean level and is not counted as a model degree of
      // freedom.
      if (lr.HasInterceptParameter)
      {
        modelDegreesOfFreedom_ = lr.NumberOfParameters - 1;
      }
      else
      {
        modelDegreesOfFreedom_ = lr.NumberOfParameters;
      }

      errorDegreesOfFreedom_ = lr.NumberOfObservations - lr.NumberOfParameters;

      // Total here is regression + residual, not recomputed from the observations; e.g. SSReg 8
      // and SSRes 2 give R² 0.8.
      double sum = regressionSumOfSquares_ + residualSumOfSquares_;
      rSqr_ = regressionSumOfSquares_ / sum;
      // Adjusted R² = 1 - (SSRes/SST)·(n-1)/(n-p). With n=10, p=2 and SSRes/SST 0.2 it is 1 -
      // 0.2·9/8 = 0.775.
      double factor = (double)(lr.NumberOfObservations - 1) / (double)(errorDegreesOfFreedom_);
      adjRsqr_ = 1.0 - residualSumOfSquares_ / sum * factor;
      // With zero degrees of freedom these divisions give infinity or NaN rather than throwing.
      meanSquaredResidual_ = residualSumOfSquares_ / errorDegreesOfFreedom_;
      meanSquaredRegression_ = regressionSumOfSquares_ / modelDegreesOfFreedom_;
      fStatistic_ = meanSquaredRegression_ / meanSquaredResidual_;
    }

    private LinearRegressionAnova()
    {
    }

    // ------------------------------------------------------ 
    //  Public Methods [Properties]
    // ------------------------------------------------------ 
    // 

    /// <summary>
    /// Returns the regression sum of squares. (The "between group" variability.)
    /// </summary>
    public double RegressionSumOfSquares
    {
      get
      {
        return regressionSumOfSquares_;
      }
    }

    /// <summary>
    /// Returns the residual sum of squares. (The "within group" variability.)
    /// </summary>
    public double ResidualSumOfSquares
    {
      get
      {
        return residualSumOfSquares_;
      }
    }

    /// <summary>
    /// Returns the model degrees of freedom.
    /// </summary>
    public int ModelDegreesOfFreedom
    {
      get
      {
        return modelDegreesOfFreedom_;
      }
    }

    /// <summary>
    /// Returns the residual degrees of freedom.
    /// </summary>
    public int ErrorDegreesOfFreedom
    {
      get
      {
        return errorDegreesOfFreedom_;
      }
    }

    /// <summary>
    /// Returns coefficient of determination (r-squared) statistic.
    /// </summary>
    public double RSquared
    {
      get
      {
        return rSqr_;
      }
    }

    /// <summary>
    /// Returns the ajusted coefficient of determination (r-squared) 
    /// statistic.
    /// </summary>
    public double AdjustedRsquared
    {
      get
      {
        return adjRsqr_;
      }
    }

    /// <summary>
    /// Returns the mean squared residual.
    /// </summary>
    public double MeanSquaredResidual
    {
      get
      {
        return meanSquaredResidual_;
      }
    }

    /// <summary>
    /// Returns the mean squared regression.
    /// </summary>
    public double MeanSquaredRegression
    {
      get
      {
        return meanSquaredRegression_;
      }
    }

    /// <summary>
    /// Returns the F statistic.
    /// </summary>
    public double FStatistic
    {
      get
      {
        return fStatistic_;
      }
    }

    /// <summary>
    /// Returns the P value of the F statistic.
    /// </summary>
    public double FStatisticPValue
    {
      get
      {
        // The F distribution needs positive degrees of freedom, so NaN is returned when either is
        // zero.
        if (modelDegreesOfFreedom_ == 0 || errorDegreesOfFreedom_ == 0)
        {
          return Double.NaN;
        }

        FDistribution fDist = new FDistribution(modelDegreesOfFreedom_, errorDegreesOfFreedom_);
        // Upper-tail probability: the chance of an F at least this large.
        return 1.0 - fDist.CDF(fStatistic_);
      }
    }

    /// <summary>
    /// Returns the value for the critical F statistic for the specified 
    /// alpha.
    /// </summary>
    public double FStatisticCriticalValue(double alpha)
    {
      FDistribution fDist = new FDistribution(modelDegreesOfFreedom_, errorDegreesOfFreedom_);
      // alpha is the upper-tail area, so alpha 0.05 gives the 95th percentile.
      return fDist.InverseCDF(1.0 - alpha);
    }

    /// <summary>
    /// Create a copy of this LinearRegressionAnova.
    /// </summary>
    /// 
    /// <returns>A duplicate copy of this object. You must cast the return value to 
    /// <see cref="LinearRegressionAnova" />.</returns>
    public object Clone()
    {
      LinearRegressionAnova l = new LinearRegressionAnova();
			l.regressionSumOfSquares_ = regressionSumOfSquares_;
			l.residualSumOfSquares_ = residualSumOfSquares_;
			l.modelDegreesOfFreedom_ = modelDegreesOfFreedom_;
			l.errorDegreesOfFreedom_ = errorDegreesOfFreedom_;
			l.rSqr_ = rSqr_;
			l.adjRsqr_ = adjRsqr_;
			l.meanSquaredResidual_ = meanSquaredResidual_;
			l.meanSquaredRegression_ = meanSquaredRegression_;
			l.fStatistic_ = fStatistic_;
      return l;
    }

    // ------------------------------------------------------ 
    //  Private Methods
    // ------------------------------------------------------ 

    private void ComputeSSReg(LinearRegression lr)
    {
      // Predictions are made for the same predictor matrix the model was fitted to.
      DoubleVector predObs = lr.PredictedObservations(lr.PredictorMatrix);
      if (lr.HasInterceptParameter)
      {
        // With an intercept the variation is measured about the mean of the observations.
        regressionSumOfSquares_ = NMathFunctions.SumOfSquares(predObs - NMathFunctions.Mean(lr.Observations));
      }
      else
      {
        // Without an intercept the regression sum of squares is measured about zero (uncentered).
        regressionSumOfSquares_ = NMathFunctions.Sum(predObs * predObs);
      }
    }

    private void ComputeSSRes(LinearRegression lr)
    {
      DoubleVector residuals = lr.Residuals;
      residualSumOfSquares_ = 0.0;
      for (int i = 0; i < residuals.Length; ++i)
      {
        residualSumOfSquares_ += residuals[i] * residuals[i];
      }
    }
  }
}
