using System;

namespace CenterSpace.NMath.Core {
  /// <summary>
  /// The base class for cubic splines.
  /// </summary>
  /// <remarks>
  /// This abstract class defines an interpolation between data points
  /// with a continuous first and second derivative.
  /// </remarks>
  [Serializable]
  public abstract class CubicSpline : TabulatedFunction {
    #region PUBLIC METHODS
    /// <summary>
    /// Constructs a spline.
    /// </summary>
    /// <remarks>
    /// <pararm name="x">
    /// A vector containing x components of the arguments you pass in for computing your
    /// results.
    /// </pararm>
    /// <pararm name="y">
    /// A vector containing y components of the arguemtns you pass in for computing your
    /// results.
    /// </pararm>
    /// </remarks>
    public CubicSpline( DoubleVector x, DoubleVector y )
      : base(x, y) {
      // Set the wrapper function to the special spline evaluator.
      function_ = new NMathFunctions.DoubleUnaryFunction(EvaluateWithCubicSpline);
    }
    #endregion

    #region PROTECTED

    // Serialization Names
    const String yDoublePrimeName = "yDoublePrime";
    const String lowerIndexName = "lowerIndex";
    const String upperIndexName = "upperIndex";

    // The information needed to implement cubic splines.  This is the
    // second derivative of y with respect to x.
    protected DoubleVector yDoublePrime_;
    /// <summary>
    /// Starting at 0 and int.MaxValue makes the indices differ by more than 1, so the first
    /// CoreEvaluate call always searches.
    /// </summary>
    private int lowerIndex_;
    // force an initialization
    private int upperIndex_ = int.MaxValue;

    // A linear interpolation to the data points provided.
    protected abstract double LinearInterpolation( double x );
    // A parabolic interpolation to the data points provided.
    protected abstract double ParabolicInterpolation( double x );

    protected CubicSpline() {
      // Set the wrapper function to the special spline evaluator.
      function_ = new NMathFunctions.DoubleUnaryFunction(EvaluateWithCubicSpline);
    }

    // This function is used to perform the cubic spline interpolation.
    protected virtual double EvaluateWithCubicSpline( double x ) {
      // If there is only two data points, it is just linear
      // interpolation.
      if( xi_.Length == 2 ) {
        return LinearInterpolation(x);
      }

      // If there are only three data points, then we can appeal
      // to straight parabolic interpolation, since there is not
      // enough data to do a cubic approximation.
      if( xi_.Length == 3 ) {
        return ParabolicInterpolation(x);
      }

      // If we made it this far, we must have four or more data
      // points.  Let's perform a cubic spline evaluation.
      return CoreEvaluate(x);
    }

    // The cubic evaluation function is defined as a separate
    // function so that the logarithmic spline can call it
    // base function.
    protected virtual double CoreEvaluate( double x ) {
      // If we don't already know our range, we must find it.
      if( (upperIndex_ - lowerIndex_ != 1) || (x < xi_[lowerIndex_]) ||
        x > xi_[upperIndex_] ) {
        // bisection search, straight out of NRC.
        upperIndex_ = xi_.Length - 1;
        // The search restarts over the whole table when the cached pair is not adjacent or x lies
        // outside it. Otherwise the previous interval is reused.
        lowerIndex_ = 0;

        int k;
        // The bisection needs xi_ in ascending order and stops with the indices one apart. An x
        // outside the table lands in the first or last interval and is extrapolated. For xi = [0,
        // 1, 2, 3] and x = 1.5, k = 1 moves lower to 1, then k = 2 moves upper to 2.
        while( upperIndex_ - lowerIndex_ > 1 ) {
          k = (upperIndex_ + lowerIndex_) >> 1;
          if( xi_[k] > x )
            upperIndex_ = k;
          else
            lowerIndex_ = k;
        }
      }

      // diff is zero, and the divisions below fail, if two neighbouring xi_ are equal.
      double diff = xi_[upperIndex_] - xi_[lowerIndex_];
      double lowerWeight, upperWeight;

      // The two weights sum to 1. At x = xi_[lowerIndex_] they are 1 and 0, so the result is
      // exactly yi_[lowerIndex_].
      lowerWeight = (xi_[upperIndex_] - x) / diff;
      upperWeight = (x - xi_[lowerIndex_]) / diff;

      // The cubic term t^3 - t is zero at t = 0 and t = 1, so the second-derivative correction
      // vanishes at both knots and the curve passes through the data.
      return lowerWeight * yi_[lowerIndex_] + upperWeight * yi_[upperIndex_] +
        ((lowerWeight * lowerWeight * lowerWeight - lowerWeight) * yDoublePrime_[lowerIndex_] +
         (upperWeight * upperWeight * upperWeight - upperWeight) * yDoublePrime_[upperIndex_]) *
        (diff * diff) / 6.0;
    }
    #endregion PROTECTED
  }
}
