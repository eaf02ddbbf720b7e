using System;
using System.Collections;
using System.Collections.Generic;
using CenterSpace.NMath.Kernel;
using D = CenterSpace.NMath.Core.DoubleDataBlock;
using F = CenterSpace.NMath.Core.FloatDataBlock;



namespace CenterSpace.NMath.Core {
  //---------------------------------------------------------------------------
  /// <summary>General math functions and static functions.</summary>
  /// <remarks>
  /// <para>
  /// <see cref="NMathFunctions"/> provides basic scalar math functions, such as
  /// <see cref="Sin(float)"/> and <see cref="Sinh(float)"/>, as well as
  /// vector functions such as <see cref="Sin(FloatVector)"/> and 
  /// <see cref="Sinh(FloatVector)"/>. It also includes any matrix or
  /// vector functions that are not methods on the relevant class.
  /// For example, <see cref="Transpose(DoubleMatrix)"/> is not implemented as 
  /// <see cref="DoubleMatrix.Transpose"/> method.
  /// </para>
  /// </remarks>
  //---------------------------------------------------------------------------
  public class NMathFunctions {

    //---------------------------------------------------------------------------
    /// <summary>A unary function on floats.</summary>
    //---------------------------------------------------------------------------
    public delegate float FloatUnaryFunction(float x);

    /// <summary>
    /// These are public static fields, not readonly. Assigning a different delegate here changes
    /// every vector and matrix wrapper that applies it, for example both Abs(FloatVector) and
    /// Abs(FloatMatrix). The delegate type selects the float overload of each method.
    /// </summary>
    public static FloatUnaryFunction FloatAbsFunction = new FloatUnaryFunction(Abs);
    public static FloatUnaryFunction FloatAcosFunction = new FloatUnaryFunction(Acos);
    public static FloatUnaryFunction FloatAsinFunction = new FloatUnaryFunction(Asin);
    public static FloatUnaryFunction FloatAtanFunction = new FloatUnaryFunction(Atan);
    /// <summary>
    /// Ceil, Floor, Sqrt and Tanh are overloaded for many types in this class. The
    /// FloatUnaryFunction signature picks the float ones.
    /// </summary>
    public static FloatUnaryFunction FloatCeilingFunction = new FloatUnaryFunction(NMathFunctions.Ceil);
    public static FloatUnaryFunction FloatCosFunction = new FloatUnaryFunction(Cos);
    public static FloatUnaryFunction FloatCoshFunction = new FloatUnaryFunction(Cosh);
    public static FloatUnaryFunction FloatExpFunction = new FloatUnaryFunction(Exp);
    public static FloatUnaryFunction FloatFloorFunction = new FloatUnaryFunction(NMathFunctions.Floor);
    public static FloatUnaryFunction FloatLogFunction = new FloatUnaryFunction(Log);
    public static FloatUnaryFunction FloatLog10Function = new FloatUnaryFunction(Log10);
    public static FloatUnaryFunction FloatSinFunction = new FloatUnaryFunction(Sin);
    public static FloatUnaryFunction FloatSinhFunction = new FloatUnaryFunction(Sinh);
    public static FloatUnaryFunction FloatSqrtFunction = new FloatUnaryFunction(NMathFunctions.Sqrt);
    public static FloatUnaryFunction FloatTanFunction = new FloatUnaryFunction(Tan);
    public static FloatUnaryFunction FloatTanhFunction = new FloatUnaryFunction(NMathFunctions.Tanh);

    //---------------------------------------------------------------------------
    /// <summary>A float function with two arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate float FloatBinaryFunction(float x, float y);

    /// <summary>
    /// Atan2 takes y first and x second, as Math.Atan2 does.
    /// </summary>
    public static FloatBinaryFunction FloatPowFunction = new FloatBinaryFunction(Pow);
    public static FloatBinaryFunction FloatAtan2Function = new FloatBinaryFunction(Atan2);

    //---------------------------------------------------------------------------
    /// <summary>A float function with an int argument.</summary>
    //---------------------------------------------------------------------------
    public delegate float FloatIntFunction(float x, int y);

    /// <summary>
    /// Used by Round(FloatVector, int) and Round(FloatMatrix, int), which pass one digit count to
    /// every element.
    /// </summary>
    public static FloatIntFunction FloatRoundFunction = new FloatIntFunction(Round);

    //---------------------------------------------------------------------------
    /// <summary>A float function on a FloatVector.</summary>
    //---------------------------------------------------------------------------
    public delegate float FloatVectorFloatFunction(FloatVector v);

    /// <summary>
    /// Per-column statistics: ApplyColumns calls one of these on each column, so every per-column
    /// matrix function follows the vector function's empty-input and NaN rules.
    /// </summary>
    public static FloatVectorFloatFunction FloatNaNMedianFunction = new FloatVectorFloatFunction(NaNMedian);
    public static FloatVectorFloatFunction FloatMedianFunction = new FloatVectorFloatFunction(Median);
    public static FloatVectorFloatFunction FloatNaNMeanFunction = new FloatVectorFloatFunction(NaNMean);
    public static FloatVectorFloatFunction FloatMeanFunction = new FloatVectorFloatFunction(Mean);
    /// <summary>
    /// NaNCount returns its count as float, so that it fits this delegate type.
    /// </summary>
    public static FloatVectorFloatFunction FloatNaNCountFunction = new FloatVectorFloatFunction(NaNCount);
    public static FloatVectorFloatFunction FloatNaNSumFunction = new FloatVectorFloatFunction(NaNSum);
    public static FloatVectorFloatFunction FloatSumFunction = new FloatVectorFloatFunction(Sum);
    public static FloatVectorFloatFunction FloatNaNSumOfSquaresFunction = new FloatVectorFloatFunction(NaNSumOfSquares);
    public static FloatVectorFloatFunction FloatSumOfSquaresFunction = new FloatVectorFloatFunction(SumOfSquares);
    public static FloatVectorFloatFunction FloatNaNVarianceFunction = new FloatVectorFloatFunction(NaNVariance);
    public static FloatVectorFloatFunction FloatVarianceFunction = new FloatVectorFloatFunction(Variance);
    public static FloatVectorFloatFunction FloatMinValueFunction = new FloatVectorFloatFunction(MinValue);
    public static FloatVectorFloatFunction FloatMaxValueFunction = new FloatVectorFloatFunction(MaxValue);
    public static FloatVectorFloatFunction FloatNaNMinValueFunction = new FloatVectorFloatFunction(NaNMinValue);
    public static FloatVectorFloatFunction FloatNaNMaxValueFunction = new FloatVectorFloatFunction(NaNMaxValue);

    //---------------------------------------------------------------------------
    /// <summary>A float function that takes no arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate float FloatFunction();

    //---------------------------------------------------------------------------
    /// <summary>An integer function with a single argument.</summary>
    //---------------------------------------------------------------------------
    public delegate int IntUnaryFunction(int x);

    //---------------------------------------------------------------------------
    /// <summary>An integer function with two arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate int IntBinaryFunction(int x, int y);

    //---------------------------------------------------------------------------
    /// <summary>An integer function that takes no arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate int IntFunction();

    //---------------------------------------------------------------------------
    /// <summary>A unary function for objects.</summary>
    //---------------------------------------------------------------------------
    public delegate object ObjectUnaryFunction(object o);

    //---------------------------------------------------------------------------
    /// <summary>An object function with two arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate object ObjectBinaryFunction(object obj1, object obj2);

    //---------------------------------------------------------------------------
    /// <summary>An object function that takes no arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate object ObjectFunction();

    //---------------------------------------------------------------------------
    /// <summary>A unary function for strings.</summary>
    //---------------------------------------------------------------------------
    public delegate string StringUnaryFunction(string s);

    //---------------------------------------------------------------------------
    /// <summary>A function of strings that takes on two arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate string StringBinaryFunction(string s1, string s2);

    //---------------------------------------------------------------------------
    /// <summary>A function of strings that takes on zero arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate string StringFunction();

    //---------------------------------------------------------------------------
    /// <summary>A unary function for dates.</summary>
    //---------------------------------------------------------------------------
    public delegate DateTime DateTimeUnaryFunction(DateTime s);
  
    //---------------------------------------------------------------------------
    /// <summary>A function of dates that takes on two arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate DateTime DateTimeBinaryFunction(DateTime date1, DateTime date2);

    //---------------------------------------------------------------------------
    /// <summary>A function of dates that takes on zero arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate DateTime DateTimeFunction();

    //---------------------------------------------------------------------------
    /// <summary>A unary function of doubles.</summary>
    //---------------------------------------------------------------------------
    public delegate double DoubleUnaryFunction(double x);

    /// <summary>
    /// Bound directly to System.Math, with the delegate type selecting the double overloads. These
    /// fields are writable too, and shared by every wrapper that uses them.
    /// </summary>
    public static DoubleUnaryFunction AbsFunction = new DoubleUnaryFunction(Math.Abs);
    public static DoubleUnaryFunction AcosFunction = new DoubleUnaryFunction(Math.Acos);
    public static DoubleUnaryFunction AsinFunction = new DoubleUnaryFunction(Math.Asin);
    public static DoubleUnaryFunction AtanFunction = new DoubleUnaryFunction(Math.Atan);
    public static DoubleUnaryFunction CeilFunction = new DoubleUnaryFunction(Math.Ceiling);
    public static DoubleUnaryFunction CosFunction = new DoubleUnaryFunction(Math.Cos);
    public static DoubleUnaryFunction CoshFunction = new DoubleUnaryFunction(Math.Cosh);
    public static DoubleUnaryFunction ExpFunction = new DoubleUnaryFunction(Math.Exp);
    public static DoubleUnaryFunction FloorFunction = new DoubleUnaryFunction(Math.Floor);
    public static DoubleUnaryFunction LogFunction = new DoubleUnaryFunction(Math.Log);
    public static DoubleUnaryFunction Log10Function = new DoubleUnaryFunction(Math.Log10);
    public static DoubleUnaryFunction SinFunction = new DoubleUnaryFunction(Math.Sin);
    public static DoubleUnaryFunction SinhFunction = new DoubleUnaryFunction(Math.Sinh);
    public static DoubleUnaryFunction SqrtFunction = new DoubleUnaryFunction(Math.Sqrt);
    public static DoubleUnaryFunction TanFunction = new DoubleUnaryFunction(Math.Tan);
    public static DoubleUnaryFunction TanhFunction = new DoubleUnaryFunction(Math.Tanh);

    //---------------------------------------------------------------------------
    /// <summary>A double function of two arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate double DoubleBinaryFunction(double x, double y);

    /// <summary>
    /// Pow(v, x) and Pow(A, x) pass x as the second argument for every element.
    /// </summary>
    public static DoubleBinaryFunction PowFunction = new DoubleBinaryFunction(Math.Pow);
    public static DoubleBinaryFunction Atan2Function = new DoubleBinaryFunction(Math.Atan2);

    //---------------------------------------------------------------------------
    /// <summary>A double function with one double and one int argument.</summary>
    //---------------------------------------------------------------------------
    public delegate double DoubleIntFunction(double x, int y);

    /// <summary>
    /// Math.Round(double, int) rounds halves to even, so 0.125 to 2 digits gives 0.12. A digit
    /// count outside 0 to 15 throws ArgumentOutOfRangeException.
    /// </summary>
    public static DoubleIntFunction RoundFunction = new DoubleIntFunction(Math.Round);

    //---------------------------------------------------------------------------
    /// <summary>A double function on a DoubleVector.</summary>
    //---------------------------------------------------------------------------
    public delegate double DoubleVectorDoubleFunction(DoubleVector v);

    /// <summary>
    /// Same per-column role as the float fields. The NaN variants skip NaNs, and the plain ones let
    /// a NaN spread into the result.
    /// </summary>
    public static DoubleVectorDoubleFunction DoubleNaNMedianFunction = new DoubleVectorDoubleFunction(NaNMedian);
    public static DoubleVectorDoubleFunction DoubleMedianFunction = new DoubleVectorDoubleFunction(Median);
    public static DoubleVectorDoubleFunction DoubleNaNMeanFunction = new DoubleVectorDoubleFunction(NaNMean);
    public static DoubleVectorDoubleFunction DoubleMeanFunction = new DoubleVectorDoubleFunction(Mean);
    public static DoubleVectorDoubleFunction DoubleNaNCountFunction = new DoubleVectorDoubleFunction(NaNCount);
    public static DoubleVectorDoubleFunction DoubleNaNSumFunction = new DoubleVectorDoubleFunction(NaNSum);
    public static DoubleVectorDoubleFunction DoubleSumFunction = new DoubleVectorDoubleFunction(Sum);
    public static DoubleVectorDoubleFunction DoubleNaNSumOfSquaresFunction = new DoubleVectorDoubleFunction(NaNSumOfSquares);
    public static DoubleVectorDoubleFunction DoubleSumOfSquaresFunction = new DoubleVectorDoubleFunction(SumOfSquares);
    public static DoubleVectorDoubleFunction DoubleNaNVarianceFunction = new DoubleVectorDoubleFunction(NaNVariance);
    public static DoubleVectorDoubleFunction DoubleVarianceFunction = new DoubleVectorDoubleFunction(Variance);
    public static DoubleVectorDoubleFunction DoubleMinValueFunction = new DoubleVectorDoubleFunction(MinValue);
    public static DoubleVectorDoubleFunction DoubleMaxValueFunction = new DoubleVectorDoubleFunction(MaxValue);
    public static DoubleVectorDoubleFunction DoubleNaNMinValueFunction = new DoubleVectorDoubleFunction(NaNMinValue);
    public static DoubleVectorDoubleFunction DoubleNaNMaxValueFunction = new DoubleVectorDoubleFunction(NaNMaxValue);

    //---------------------------------------------------------------------------
    /// <summary>A DoubleVector function on a DoubleVector.</summary>
    //---------------------------------------------------------------------------
    public delegate DoubleVector DoubleVectorDoubleVectorFunction(DoubleVector x);

    //---------------------------------------------------------------------------
    /// <summary>A parameterized unary function of doubles.</summary>
    //---------------------------------------------------------------------------
    public delegate double GeneralizedDoubleUnaryFunction(DoubleVector parameters, double x);

    //---------------------------------------------------------------------------
    /// <summary>A parameterized double function on a DoubleVector.</summary>
    //---------------------------------------------------------------------------
    public delegate double GeneralizedDoubleVectorDoubleFunction(DoubleVector parameters, DoubleVector x);

    //---------------------------------------------------------------------------
    /// <summary>A double function with no arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate double DoubleFunction();

    //---------------------------------------------------------------------------
    /// <summary>A unary function of FloatComplex arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate FloatComplex FloatComplexUnaryFunction(FloatComplex x);
   
    //---------------------------------------------------------------------------
    /// <summary>A unary function of FloatComplex arguments that returns a float.</summary>
    //---------------------------------------------------------------------------
    public delegate float FloatComplexUnaryFunction2(FloatComplex x);

    /// <summary>
    /// The delegate's FloatComplex parameter selects the complex overloads of Cos, Exp and the
    /// rest.
    /// </summary>
    public static FloatComplexUnaryFunction FloatComplexCosFunction = new FloatComplexUnaryFunction(Cos);
    public static FloatComplexUnaryFunction FloatComplexCoshFunction = new FloatComplexUnaryFunction(Cosh);
    public static FloatComplexUnaryFunction FloatComplexExpFunction = new FloatComplexUnaryFunction(Exp);
    public static FloatComplexUnaryFunction FloatComplexLogFunction = new FloatComplexUnaryFunction(Log);
    public static FloatComplexUnaryFunction FloatComplexSinFunction = new FloatComplexUnaryFunction(Sin);
    public static FloatComplexUnaryFunction FloatComplexSinhFunction = new FloatComplexUnaryFunction(Sinh);
    public static FloatComplexUnaryFunction FloatComplexTanFunction = new FloatComplexUnaryFunction(Tan);
    public static FloatComplexUnaryFunction FloatComplexTanhFunction = new FloatComplexUnaryFunction(Tanh);
    public static FloatComplexUnaryFunction FloatComplexSqrtFunction = new FloatComplexUnaryFunction(Sqrt);
    /// <summary>
    /// FloatComplexUnaryFunction2 returns a float, so Abs, Arg, Real and Imag of a complex vector
    /// or matrix give real vectors and matrices.
    /// </summary>
    public static FloatComplexUnaryFunction2 FloatComplexAbsFunction = new FloatComplexUnaryFunction2(Abs);
    public static FloatComplexUnaryFunction2 FloatComplexArgFunction = new FloatComplexUnaryFunction2(Arg);
    public static FloatComplexUnaryFunction2 FloatComplexRealFunction = new FloatComplexUnaryFunction2(Real);
    public static FloatComplexUnaryFunction2 FloatComplexImagFunction = new FloatComplexUnaryFunction2(Imag);
    public static FloatComplexUnaryFunction FloatComplexConjFunction = new FloatComplexUnaryFunction(Conj);

    //---------------------------------------------------------------------------
    /// <summary>A function of two FloatComplex arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate FloatComplex FloatComplexBinaryFunction(FloatComplex x, FloatComplex y);

    /// <summary>
    /// Complex exponent, computed as exp(y * log x).
    /// </summary>
    public static FloatComplexBinaryFunction FloatComplexPowFunction = new FloatComplexBinaryFunction(Pow);

    //---------------------------------------------------------------------------
    /// <summary>A float function with one FloatComplex and one int argument.</summary>
    //---------------------------------------------------------------------------
    public delegate FloatComplex FloatComplexIntFunction(FloatComplex x, int y);
   
    /// <summary>
    /// Integer exponent by repeated multiplication, with no exp or log.
    /// </summary>
    public static FloatComplexIntFunction FloatComplexPow2Function = new FloatComplexIntFunction(Pow);

    //---------------------------------------------------------------------------
    /// <summary>A float function on a FloatComplexVector.</summary>
    //---------------------------------------------------------------------------
    public delegate FloatComplex FloatComplexVectorFunction(FloatComplexVector v);

    /// <summary>
    /// Column statistics for complex matrices, applied through ApplyColumns.
    /// </summary>
    public static FloatComplexVectorFunction FloatComplexMeanFunction = new FloatComplexVectorFunction(Mean);
    public static FloatComplexVectorFunction FloatComplexSumFunction = new FloatComplexVectorFunction(Sum);
    public static FloatComplexVectorFunction FloatComplexSumOfSquaresFunction = new FloatComplexVectorFunction(SumOfSquares);
    public static FloatComplexVectorFunction FloatComplexVarianceFunction = new FloatComplexVectorFunction(Variance);

    //---------------------------------------------------------------------------
    /// <summary>A float function that takes no arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate FloatComplex FloatComplexFunction();

    //---------------------------------------------------------------------------
    /// <summary>A unary function of DoubleComplex arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate DoubleComplex DoubleComplexUnaryFunction(DoubleComplex x);

    //---------------------------------------------------------------------------
    /// <summary>A unary function of DoubleComplex arguments that returns a double.</summary>
    //---------------------------------------------------------------------------
    public delegate double DoubleComplexUnaryFunction2(DoubleComplex x);

    /// <summary>
    /// Bound to the DoubleComplex overloads by the delegate's parameter type.
    /// </summary>
    public static DoubleComplexUnaryFunction DoubleComplexCosFunction = new DoubleComplexUnaryFunction(Cos);
    public static DoubleComplexUnaryFunction DoubleComplexCoshFunction = new DoubleComplexUnaryFunction(Cosh);
    public static DoubleComplexUnaryFunction DoubleComplexExpFunction = new DoubleComplexUnaryFunction(Exp);
    public static DoubleComplexUnaryFunction DoubleComplexLogFunction = new DoubleComplexUnaryFunction(Log);
    public static DoubleComplexUnaryFunction DoubleComplexSinFunction = new DoubleComplexUnaryFunction(Sin);
    public static DoubleComplexUnaryFunction DoubleComplexSinhFunction = new DoubleComplexUnaryFunction(Sinh);
    public static DoubleComplexUnaryFunction DoubleComplexTanFunction = new DoubleComplexUnaryFunction(Tan);
    public static DoubleComplexUnaryFunction DoubleComplexTanhFunction = new DoubleComplexUnaryFunction(Tanh);
    public static DoubleComplexUnaryFunction DoubleComplexSqrtFunction = new DoubleComplexUnaryFunction(Sqrt);
    /// <summary>
    /// These return double, so the complex vector and matrix forms produce real results.
    /// </summary>
    public static DoubleComplexUnaryFunction2 DoubleComplexAbsFunction = new DoubleComplexUnaryFunction2(Abs);
    public static DoubleComplexUnaryFunction2 DoubleComplexArgFunction = new DoubleComplexUnaryFunction2(Arg);
    public static DoubleComplexUnaryFunction2 DoubleComplexRealFunction = new DoubleComplexUnaryFunction2(Real);
    public static DoubleComplexUnaryFunction2 DoubleComplexImagFunction = new DoubleComplexUnaryFunction2(Imag);
    public static DoubleComplexUnaryFunction DoubleComplexConjFunction = new DoubleComplexUnaryFunction(Conj);

    //---------------------------------------------------------------------------
    /// <summary>A function of two DoubleComplex arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate DoubleComplex DoubleComplexBinaryFunction(DoubleComplex x, DoubleComplex y);

    /// <summary>
    /// Complex exponent through Exp and Log.
    /// </summary>
    public static DoubleComplexBinaryFunction DoubleComplexPowFunction = new DoubleComplexBinaryFunction(Pow);

    //---------------------------------------------------------------------------
    /// <summary>A double function with one DoubleComplex and one int argument.</summary>
    //---------------------------------------------------------------------------
    public delegate DoubleComplex DoubleComplexIntFunction(DoubleComplex x, int y);

    /// <summary>
    /// Integer exponent by repeated multiplication.
    /// </summary>
    public static DoubleComplexIntFunction DoubleComplexPow2Function = new DoubleComplexIntFunction(Pow);

    //---------------------------------------------------------------------------
    /// <summary>A double function on a DoubleComplexVector.</summary>
    //---------------------------------------------------------------------------
    public delegate DoubleComplex DoubleComplexVectorFunction(DoubleComplexVector v);

    /// <summary>
    /// Per-column statistics for DoubleComplexMatrix.
    /// </summary>
    public static DoubleComplexVectorFunction DoubleComplexMeanFunction = new DoubleComplexVectorFunction(Mean);
    public static DoubleComplexVectorFunction DoubleComplexSumFunction = new DoubleComplexVectorFunction(Sum);
    public static DoubleComplexVectorFunction DoubleComplexSumOfSquaresFunction = new DoubleComplexVectorFunction(SumOfSquares);
    public static DoubleComplexVectorFunction DoubleComplexVarianceFunction = new DoubleComplexVectorFunction(Variance);

    //---------------------------------------------------------------------------
    /// <summary>A double function that takes no arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate DoubleComplex DoubleComplexFunction();

    //---------------------------------------------------------------------------
    /// <summary>A unary function of logicals/boolean.</summary>
    //---------------------------------------------------------------------------
    public delegate bool BooleanUnaryFunction(bool b);

    public static BooleanUnaryFunction BooleanNotFunction = new BooleanUnaryFunction(Not);

    //---------------------------------------------------------------------------
    /// <summary>A function of two logicals/boolean.</summary>
    //---------------------------------------------------------------------------
    public delegate bool BooleanBinaryFunction(bool b1, bool b2);

    public static BooleanBinaryFunction BooleanOrFunction = new BooleanBinaryFunction(Or);
    public static BooleanBinaryFunction BooleanAndFunction = new BooleanBinaryFunction(And);
    public static BooleanBinaryFunction BooleanXorFunction = new BooleanBinaryFunction(Xor);

    //---------------------------------------------------------------------------
    /// <summary>A function of logicals/boolean that takes on no arguments.</summary>
    //---------------------------------------------------------------------------
    public delegate bool BooleanFunction();

    //---------------------------------------------------------------------------
    /// <summary>A unary function of double arrays.</summary>
    //---------------------------------------------------------------------------
    public delegate double[] DoubleArrayDoubleArrayFunction(double[] x);

    // Constant vector of Gamma function. See Numerical Recipes in C, second edition, 
    // Section 6.1 "Gamma Function, Beta Function, Factorials".
    static readonly double[] gammaLogCof = new double[6] { 
      76.18009172947146,
      -86.50532032941678,
      24.01409824083091,
      -1.231739572450155,
      .1208650973866179e-2,
      -.5395239384953e-5 
    };

    #region Private methods

    /// <summary>
    /// Log of the gamma function from a six-term series. Meant for x &gt; 0. At x = 0 the last line
    /// divides by zero, and a negative x can pass a negative value to Math.Log. Worked through, x =
    /// 1 returns 0 to within rounding, matching Gamma(1) = 1.
    /// </summary>
    internal static double GammaLn(double x) {
      // Reference: Numerical Recipes in C (2nd edition) by Press, Teukolsky, et al. 6.1 "Gamma 
      // Function, Beta Function, Factorials.
      double xcopy, tmp, ser;
      // j indexes the six coefficients in gammaLogCof.
      int j;

      // xcopy is the copy that gets stepped in the loop. x itself stays untouched for the final
      // division.
      xcopy = x;
      // tmp is x + 5.5 here, before the log term is taken off. For x = 1 it is 6.5.
      tmp = xcopy + 5.5;
      // tmp becomes (x + 5.5) - (x + 0.5) * ln(x + 5.5) and is subtracted at the end. For x = 1:
      // 6.5 - 1.5 * ln 6.5, about 3.6923.
      tmp -= (xcopy + 0.5) * Math.Log(tmp);
      // The series starts from a constant just above 1, and each coefficient term is added to it.
      ser = 1.000000000190015;
      // Pre-increment makes the divisors x+1 through x+6, one for each coefficient. For x = 1, ser
      // comes to about 16.0123.
      for (j = 0; j <= 5; j++) ser += gammaLogCof[j] / ++xcopy;
      // For x = 1 the log term is ln(2.50663 * 16.0123 / 1) = ln(40.137), about 3.6923, which
      // cancels tmp and leaves about 0.
      return -tmp + Math.Log(2.5066282746310007 * ser / x);
    }

    /// <summary>
    /// Error bound for the degree-q diagonal approximant used by every Expm overload: 2^(3-2q) /
    /// ((2q+1) * product over k = 1..q of (q+k)^2). It falls very fast as q grows, which keeps the
    /// degree loops in Expm short.
    /// </summary>
    private static double Eps(int q) {
      // Starts from the (2q+1) factor. For q = 2 the loop multiplies in 3^2 and 4^2, so sum =
      // 5*9*16 = 720 and the result is 2^(-1)/720, about 6.9e-4.
      double sum = 2 * q + 1;
      for(int k=1; k<=q; k++) {
        // (q+k)*(q+k) is computed in int before it joins the double, so it stays exact only while
        // 2q is at most 46340.
        sum *= (q+k) * (q+k);
      }
      // Worked values: q = 1 gives 2/12, about 0.167. q = 3 gives 0.125/100800, about 1.24e-6. q =
      // 5 gives about 7.8e-13, and q = 6 about 3.4e-16.
      return Math.Pow(2, 3-2*q) / sum;
    }

    #endregion

    #region Double scalar functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// The absolute value of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Abs(double d) {
      return Math.Abs(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The arc cosine of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Acos(double d) {
      return Math.Acos(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The arc sine of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Asin(double d) {
      return Math.Asin(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The arc tangent of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Atan(double d) {
      return Math.Atan(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The arc tangent of <c>d/e</c>, taking into account the signs of 
    /// <c>d</c> and <c>e</c>, to detremine the correct quadrant.
    /// </summary>
    /// <remarks>
    /// <see cref="Atan2"/> is a quadrant correct version of the single argument
    /// <see cref="Atan"/>. The angle returned is measured from the positive x-axis. 
    /// and is positive for counterclockwise rotation and negative for clockwise
    /// rotation. The value <paramref name="d"/> is considered the "y" value and
    /// <paramref name="e"/> considered the "x" value in polar coordinates.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static double Atan2(double d, double e) {
      return Math.Atan2(d, e);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The ceiling of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Ceil(double d) {
      return Math.Ceiling(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The cosine of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Cos(double d) {
      return Math.Cos(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The hyperbolic cosine of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Cosh(double d) {
      return Math.Cosh(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises <b>e</b>, the natural logarithm base, to a specified double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Exp(double d) {
      return Math.Exp(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The floor of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Floor(double d) {
      return Math.Floor(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the natural logarithm of a number.
    /// </summary>
    /// <remarks>
    /// The natural logarithm is defined as the power to which the base
    /// <see cref="Math.E"/> must be raised to get the specified number.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static double Log(double d) {
      // Zero gives negative infinity and a negative argument NaN.
      return Math.Log(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the base 10 logarithm of a number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Log10(double d) {
      return Math.Log10(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a specified number to a specified exponent.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Pow(double d, double e) {
      // A negative d with a fractional e gives NaN.
      return Math.Pow(d, e);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Rounds a double to the specified number of digits.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Round(double d, int i) {
      // Halves go to the even neighbour: Round(2.5, 0) is 2. Digits must be 0 to 15.
      return Math.Round(d, i);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the sine of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Sin(double d) {
      return Math.Sin(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic sine of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Sinh(double d) {
      return Math.Sinh(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the square root of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Sqrt(double d) {
      // Negative input gives NaN. The complex Sqrt covers negative reals.
      return Math.Sqrt(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the tangent of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Tan(double d) {
      return Math.Tan(d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic tangent of a double.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Tanh(double d) {
      return Math.Tanh(d);
    }

    #endregion

    #region Float scalar functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// The absolute value of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Abs(float f) {
      // Math.Abs has a float overload, so no widening happens here.
      return (float)Math.Abs(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The arc cosine of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Acos(float f) {
      // Computed in double and narrowed back. Values outside [-1, 1] give NaN.
      return (float)Math.Acos(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The arc sine of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Asin(float f) {
      // Values outside [-1, 1] give NaN.
      return (float)Math.Asin(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The arc tangent of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Atan(float f) {
      return (float)Math.Atan(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The arc tangent of <c>f/g</c>, taking into account the signs of 
    /// <c>f</c> and <c>g</c>, to determine the correct quadrant.
    /// </summary>
    /// <remarks>
    /// <see cref="Atan2"/> is a quadrant correct version of the single argument
    /// <see cref="Atan"/>. The angle returned is measured from the positive x-axis. 
    /// and is positive for counterclockwise rotation and negative for clockwise
    /// rotation. The value <paramref name="f"/> is considered the "y" value and
    /// <paramref name="g"/> considered the "x" value in polar coordinates.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static float Atan2(float f, float g) {
      return (float)Math.Atan2(f, g);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The ceiling of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Ceil(float f) {
      // Math.Ceiling has no float overload, so f widens to double. The whole-number result always
      // fits back into float exactly.
      return (float)Math.Ceiling(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The cosine of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Cos(float f) {
      return (float)Math.Cos(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The hyperbolic cosine of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Cosh(float f) {
      return (float)Math.Cosh(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises <b>e</b>, the natural logarithm, to a specified float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Exp(float f) {
      return (float)Math.Exp(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The floor of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Floor(float f) {
      // Widened to double for Math.Floor. The integral result narrows back to float exactly.
      return (float)Math.Floor(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the natural logarithm of a number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Log(float f) {
      // Zero gives negative infinity and negative values give NaN, as Math.Log does.
      return (float)Math.Log(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the base 10 logarithm of a number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Log10(float f) {
      // Zero gives negative infinity and negative values NaN.
      return (float)Math.Log10(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a specified number to a specified power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Pow(float f, float g) {
      // A negative base with a non-integer exponent gives NaN. The complex Pow overloads handle
      // that case.
      return (float)Math.Pow(f, g);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Rounds a float to the specified number of digits.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Round(float f, int d) {
      // Rounding is done on the double value of f and then narrowed, giving the float nearest the
      // rounded double. Round(0.125f, 2) gives 0.12f. A digit count outside 0 to 15 throws.
      return (float)Math.Round(f, d);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the sine of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Sin(float f) {
      return (float)Math.Sin(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic sine of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Sinh(float f) {
      return (float)Math.Sinh(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the square root of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Sqrt(float f) {
      // Negative input gives NaN. Sqrt(FloatComplex) returns an imaginary root instead.
      return (float)Math.Sqrt(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the tangent of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Tan(float f) {
      return (float)Math.Tan(f);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic tangent of a float.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Tanh(float f) {
      return (float)Math.Tanh(f);
    }

    #endregion

    #region FloatComplex scalar functions
 
    //---------------------------------------------------------------------------
    /// <summary>
    /// The complex modulus of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Abs(FloatComplex c) {
      // The modulus sqrt(re^2 + im^2): 3 + 4i gives 5.
      return FloatComplex.Norm(c);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the cosine of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Cos(FloatComplex c) {
      // cos(a+ib) = cos a * cosh b - i * sin a * sinh b. With b = 0 this is the real cosine with a
      // zero imaginary part.
      float re = (float)(Math.Cos(c.Real) * Math.Cosh(c.Imag));
      // The -1 factor gives the minus sign of the imaginary term. At b = 0 that part can be -0.
      float im = (float)(-1*Math.Sin(c.Real) * Math.Sinh(c.Imag));
      return new FloatComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic cosine of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Cosh(FloatComplex c) {
      // cosh(a+ib) = cosh a * cos b + i * sinh a * sin b.
      float re = (float)(Math.Cosh(c.Real) * Math.Cos(c.Imag));
      float im = (float)(Math.Sinh(c.Real) * Math.Sin(c.Imag));
      return new FloatComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises <b>e</b>, the natural logarithm, to a specified complex number. 
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Exp(FloatComplex c) {
      // e^(a+ib) = e^a * (cos b + i sin b). Both parts are computed in double and rounded to float
      // separately. For c = i*pi the result is about -1, with a tiny non-zero imaginary part from
      // rounding.
      float re = (float)(Math.Exp(c.Real) * Math.Cos(c.Imag));
      float im = (float)(Math.Exp(c.Real) * Math.Sin(c.Imag));
      return new FloatComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the natural logarithm of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Log(FloatComplex c) {
      // ln|c| + i*Arg(c). At c = 0, Math.Log(0) makes the real part negative infinity.
      return new FloatComplex((float)Math.Log(Abs(c)), FloatComplex.Arg(c));
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a complex number to an integer power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Pow(FloatComplex c, int n) {
      // n = 0 returns 1 without looking at c, so Pow(0, 0) is 1.
      if (n == 0) return new FloatComplex(1.0f);
      // r starts at c^1, and the loop multiplies in the remaining factors.
      FloatComplex r = c;
      // Multiplies |n| - 1 more times, so n = 3 gives c*c*c. Cost grows linearly with |n|.
      // Math.Abs throws OverflowException for int.MinValue.
      for (int i = Math.Abs(n); i > 1; i--)
        r *= c;
      // A negative exponent inverts the positive power: n = -2 returns 1 / (c*c).
      if (n < 0)
        return 1 / r;
      // A positive n returns the product unchanged.
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a real number to a complex power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Pow(float x, FloatComplex n) {
      // Computed as exp(n * log x), with x turned into a complex number. A negative x therefore
      // takes Log's principal branch, where Math.Pow would give NaN for a negative base with a
      // fractional exponent.
      return Exp(n*Log(new FloatComplex(x)));
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a complex number to a real power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Pow(FloatComplex c, float n) {
      // Principal value exp(n * log c). The imaginary part of Log comes from Arg(c), so the result
      // follows Arg's branch cut.
      return Exp(n*Log(c));
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a complex number to a complex power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Pow(FloatComplex c, FloatComplex n) {
      // Principal value exp(n * log c), with a complex exponent. An integer power through this
      // path is not exact repeated multiplication.
      return Exp(n*Log(c));
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the sine of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Sin(FloatComplex c) {
      // sin(a+ib) = sin a * cosh b + i * cos a * sinh b.
      float re = (float)(Math.Sin(c.Real) * Math.Cosh(c.Imag));
      float im = (float)(Math.Cos(c.Real) * Math.Sinh(c.Imag));
      return new FloatComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic sine of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Sinh(FloatComplex c) {
      // sinh(a+ib) = sinh a * cos b + i * cosh a * sin b.
      float re = (float)(Math.Sinh(c.Real) * Math.Cos(c.Imag));
      float im = (float)(Math.Cosh(c.Real) * Math.Sin(c.Imag));
      return new FloatComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the tangent of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Tan(FloatComplex c) {
      // tan is sin/cos built from the formulas above. The quotient grows without bound as Cos(c)
      // approaches zero.
      FloatComplex r = Sin(c) / Cos(c);
      return new FloatComplex(r.Real, r.Imag);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic tangent of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Tanh(FloatComplex c) {
      // tanh is sinh/cosh from the formulas above. It is large where Cosh(c) approaches zero.
      FloatComplex r = Sinh(c) / Cosh(c);
      return new FloatComplex(r.Real, r.Imag);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the square root of a complex number using the standard branch cut.
    /// </summary>
    /// <remarks>
    /// The square root of a complex number has two values, one being the negative of the other. 
    /// This method always returns the value with positive real part. If the real part of the result 
    /// would be zero, then the value with positive imaginary part will be returned.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatComplex Sqrt(FloatComplex c) {
      // The following code is based on the implementation of std::sqrt<complex<double>> 
      // in gcc 3.4.1: libstdc++-v3/include/std/std_complex.h 

      double im = c.Imag;
      // The arithmetic runs in double even for the float type. Values are rounded to float only
      // when the result is built.
      double re = c.Real;
      // A zero imaginary part takes the real shortcut. -0.0 also compares equal to 0.0, so it
      // takes this path too and its sign is dropped.
      if (im == 0.0) {
        // The number is real
        float f = (float)Math.Sqrt(Math.Abs(re));
        // Negative reals map to the positive imaginary axis: -4 gives 0 + 2i, never -2i. This is
        // the rule in the remark for a zero real part.
        if (re < 0.0) return new FloatComplex(0.0f, f);
        // Non-negative reals give the ordinary real root: 4 gives 2 + 0i.
        return new FloatComplex(f, 0.0f);
      }

      // For float inputs, squares taken in double cannot overflow or underflow. The test below can
      // still fire when one part is vastly larger than the other.
      double im2 = im*im;
      double re2 = re*re;
      // sum is |c|^2. The next test compares it with each square.
      double sum = re2 + im2;
      // tmp will hold |c| once the over/underflow test has passed.
      double tmp;

      // Test for over/underflow
      if (sum == re2 || sum == im2) {
        // Adding one square left the other unchanged, so one part is negligible next to the other;
        // for example re = 1e20 and im = 1. The half-angle polar form sqrt(|c|) * e^(i*arg/2) is
        // used instead of sum.
        return FloatComplex.FromPolar((float)Math.Sqrt(FloatComplex.Norm(c)), FloatComplex.Arg(c)/2);
      }

      // tmp is the modulus |c|. For c = 3 + 4i it is 5.
      tmp = Math.Sqrt(sum);
      // The real part sqrt((|c| + re) / 2) is never negative, because |c| >= re. For 3 + 4i it is
      // sqrt(4) = 2.
      float r = (float)Math.Sqrt((tmp + re) / 2.0f);
      // This is the magnitude of the imaginary part, sqrt((|c| - re) / 2); its sign comes from im
      // below. For 3 + 4i it is sqrt(1) = 1, giving 2 + i, and (2 + i)^2 = 3 + 4i.
      float i = (float)Math.Sqrt((tmp - re) / 2.0f);
      
      // The root's imaginary part takes the sign of im, so 3 - 4i gives 2 - i. Conjugate inputs
      // give conjugate roots.
      if (im > 0.0) return new FloatComplex(r, i); // R > 0
      // im is non-zero and not positive here, so the imaginary part is negated.
      return new FloatComplex(r, -i); // R >= 0
    }      

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the argument of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Arg(FloatComplex c) {
      return FloatComplex.Arg(c);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the conjugate of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Conj(FloatComplex c) {
      return FloatComplex.Conj(c);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the real part of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Real(FloatComplex c) {
      return c.Real;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the imaginary part of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Imag(FloatComplex c) {
      return c.Imag;
    }
    #endregion

    #region DoubleComplex scalar functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// The complex modulus of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Abs(DoubleComplex c) {
      // Modulus of c: 5 for 3 + 4i.
      return DoubleComplex.Norm(c);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the cosine of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Cos(DoubleComplex c) {
      // cos(a+ib) = cos a * cosh b - i * sin a * sinh b, in double throughout.
      double re = (double)(Math.Cos(c.Real) * Math.Cosh(c.Imag));
      double im = (double)(-1d * Math.Sin(c.Real) * Math.Sinh(c.Imag));
      return new DoubleComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic cosine of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Cosh(DoubleComplex c) {
      // cosh(a+ib) = cosh a * cos b + i * sinh a * sin b.
      double re = (double)(Math.Cosh(c.Real) * Math.Cos(c.Imag));
      double im = (double)(Math.Sinh(c.Real) * Math.Sin(c.Imag));
      return new DoubleComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises <b>e</b>, the natural logarithm, to a specified complex number. 
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Exp(DoubleComplex c) {
      // e^(a+ib) = e^a * (cos b + i sin b). A large a overflows e^a to infinity before the
      // trigonometric factors are applied.
      double re = (double)(Math.Exp(c.Real) * Math.Cos(c.Imag));
      double im = (double)(Math.Exp(c.Real) * Math.Sin(c.Imag));
      return new DoubleComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the natural logarithm of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Log(DoubleComplex c) {
      // ln|c| + i*Arg(c). c = 0 gives a real part of negative infinity.
      return new DoubleComplex((double)Math.Log(Abs(c)), DoubleComplex.Arg(c));
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a complex number to an integer power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Pow(DoubleComplex c, int n) {
      // n = 0 returns 1 whatever c is, including c = 0.
      if (n == 0) return new DoubleComplex(1.0f);
      DoubleComplex r = c;
      // |n| - 1 multiplications, linear in |n|. Math.Abs throws OverflowException for
      // int.MinValue.
      for (int i = Math.Abs(n); i > 1; i--)
        r *= c;
      // A negative n returns the reciprocal of the positive power: n = -1 returns 1 / c.
      if (n < 0)
        return 1 / r;
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a real number to a complex power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Pow(double x, DoubleComplex n) {
      // Principal value exp(n * log x). A negative real x gives a defined complex result instead
      // of NaN.
      return Exp(n * Log(new DoubleComplex(x)));
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a complex number to a real power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Pow(DoubleComplex c, double n) {
      // exp(n * log c) with a real exponent. Even a whole-number n goes through Log and Exp, not
      // repeated multiplication.
      return Exp(n * Log(c));
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises a complex number to a complex power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Pow(DoubleComplex c, DoubleComplex n) {
      // exp(n * log c), taking the principal branch of Log.
      return Exp(n * Log(c));
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the sine of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Sin(DoubleComplex c) {
      // sin(a+ib) = sin a * cosh b + i * cos a * sinh b.
      double re = (double)(Math.Sin(c.Real) * Math.Cosh(c.Imag));
      double im = (double)(Math.Cos(c.Real) * Math.Sinh(c.Imag));
      return new DoubleComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic sine of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Sinh(DoubleComplex c) {
      // sinh(a+ib) = sinh a * cos b + i * cosh a * sin b.
      double re = (double)(Math.Sinh(c.Real) * Math.Cos(c.Imag));
      double im = (double)(Math.Cosh(c.Real) * Math.Sin(c.Imag));
      return new DoubleComplex(re, im);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the tangent of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Tan(DoubleComplex c) {
      // Quotient Sin(c) / Cos(c). It grows without bound as Cos(c) approaches zero.
      DoubleComplex r = Sin(c) / Cos(c);
      return new DoubleComplex(r.Real, r.Imag);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the hyperbolic tangent of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Tanh(DoubleComplex c) {
      // Quotient Sinh(c) / Cosh(c).
      DoubleComplex r = Sinh(c) / Cosh(c);
      return new DoubleComplex(r.Real, r.Imag);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the square root of a complex number using the standard branch cut.
    /// </summary>
    /// <remarks>
    /// The square root of a complex number has two values, one being the negative of the other. 
    /// This method always returns the value with positive real part. If the real part of the result 
    /// would be zero, then the value with positive imaginary part will be returned.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleComplex Sqrt(DoubleComplex c) {
      // The following code is based on the implementation of std::sqrt<complex<double>> 
      // in gcc 3.4.1: libstdc++-v3/include/std/std_complex.h 

      double im = c.Imag;
      double re = c.Real;
      // Same real shortcut as the float overload. -0.0 also takes it, and a negative real gives a
      // root on the positive imaginary axis.
      if (im == 0.0) {
        // The number is real
        double f = (double)Math.Sqrt(Math.Abs(re));
        // -9 gives 0 + 3i.
        if (re < 0.0) return new DoubleComplex(0.0, f);
        // 9 gives 3 + 0i.
        return new DoubleComplex(f, 0.0);
      }

      // With double inputs these squares can overflow to infinity or underflow to zero. Either
      // case makes sum equal one of the squares, and the polar path is taken.
      double im2 = im * im;
      double re2 = re * re;
      // sum is |c|^2, and is only used when both squares contribute to it.
      double sum = re2 + im2;
      double tmp;

      // Test for over/underflow
      if (sum == re2 || sum == im2) {
        // Polar half-angle form: modulus sqrt(|c|) and angle Arg(c)/2. This path never forms
        // |c|^2.
        return DoubleComplex.FromPolar(Math.Sqrt(DoubleComplex.Norm(c)), DoubleComplex.Arg(c) / 2);
      }

      // tmp is |c|. For c = -3 + 4i it is 5.
      tmp = Math.Sqrt(sum);
      // sqrt((|c| + re) / 2) is never negative. For -3 + 4i it is sqrt(1) = 1.
      double r = Math.Sqrt((tmp + re) / 2.0);
      // For -3 + 4i this is sqrt(4) = 2, so the root is 1 + 2i, and (1 + 2i)^2 = -3 + 4i.
      double i = Math.Sqrt((tmp - re) / 2.0);

      // The imaginary part follows the sign of im, so -3 - 4i gives 1 - 2i.
      if (im > 0.0) return new DoubleComplex(r, i); // R > 0
      return new DoubleComplex(r, -i); // R >= 0
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the argument of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Arg(DoubleComplex c) {
      return DoubleComplex.Arg(c);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the conjugate of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Conj(DoubleComplex c) {
      return DoubleComplex.Conj(c);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the real part of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Real(DoubleComplex c) {
      return c.Real;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the imaginary part of a complex number.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Imag(DoubleComplex c) {
      return c.Imag;
    }
    #endregion

    #region Float Vector Element-Wise Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Absolute values of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Abs(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatAbsFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc cosine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Acos(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatAcosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Gives the angle of the polar form of a complex vector.
    /// </summary>
    /// <remarks>
    /// <see cref="FloatVector"/>s have no imaginary part, hence the angle of the polar
    /// form is always zero.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatVector Arg(FloatVector v) {
      // A new vector of v's length, separate from v.
      return new FloatVector(v.Length);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc sine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Asin(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatAsinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Atan(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatAtanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Ceiling of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Ceil(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatCeilingFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Conj(FloatVector v) {
      // Returns v itself, not a copy, so writing to the result changes v.
      return v;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cosine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Cos(FloatVector v) {
      return v.Apply(NMathFunctions.FloatCosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic cosine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Cosh(FloatVector v) {
      return v.Apply(NMathFunctions.FloatCoshFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// e, the natural logarithm base, raised to the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Exp(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatExpFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Floor of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Floor(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatFloorFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Imaginary part of a vector.
    /// </summary>
    /// <remarks>
    /// Imaginary part of a <see cref="FloatVector"/> is always zero.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatVector Imag(FloatVector v) {
      // A new vector of v's length, not tied to v.
      return new FloatVector(v.Length);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Natural logarithm of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Log(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatLogFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Base 10 logarithm of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Log10(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatLog10Function);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Outer product of <b>vector</b>s <paramref name="v"/> and 
    /// <paramref name="w"/> of the form <c>v*w'</c>, resulting in a
    /// <see cref="FloatMatrix"/>. 
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix OuterProduct(FloatVector v, FloatVector w) {
      // The result is v.Length x w.Length, with m[i, j] = v[i]*w[j]. For v = [1, 2] and w = [3, 4,
      // 5] the rows are [3, 4, 5] and [6, 8, 10].
      FloatMatrix m = new FloatMatrix(v.Length, w.Length);
      for (int i = 0; i < m.Rows; i++) {
        for (int j = 0; j < m.Cols; j++) {
          m[i, j] = v[i]*w[j];
        }
      }
      return m;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Outer Product of <see cref="FloatVector"/>s <paramref name="v"/> and
    /// <paramref name="w"/> where the matrix is put in <paramref name="M"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void OuterProduct(FloatVector v, FloatVector w, FloatMatrix M) {
      // M must already be v.Length x w.Length. Every element of it is overwritten.
      if(M.Rows != v.Length || M.Cols != w.Length) {
        throw new MismatchedSizeException("The result matrix is not a " 
          + v.Length + " x " + w.Length + " matrix.");
      }
      for(int i=0; i<M.Rows; i++) {
        for(int j=0; j<M.Cols; j++) {
          M[i,j] = v[i]*w[j];
        }
      }
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Real part of a vector.
    /// </summary>
    /// <remarks>
    /// Real part of a <see cref="FloatVector"/> is the same as the vector itself.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatVector Real(FloatVector v) {
      // Returns v itself. Changes through the result show up in v.
      return v;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Elements of <paramref name="v"/> rounded to <paramref name="digits"/> decimal places.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Round(FloatVector v, int digits) {
      // digits is passed to the rounding delegate for every element.
      return (FloatVector)v.Apply(NMathFunctions.FloatRoundFunction, digits);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Sin(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatSinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic sine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Sinh(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatSinhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Square root of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Sqrt(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatSqrtFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Tan(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatTanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Tanh(FloatVector v) {
      return (FloatVector)v.Apply(NMathFunctions.FloatTanhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Elements of a vector raised to a power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Pow(FloatVector v, float x) {
      // Each element goes through Math.Pow, so negative elements with a fractional x become NaN.
      return v.Apply(NMathFunctions.FloatPowFunction, x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc tangent of <paramref name="v"/>,<paramref name="w"/> taking into account 
    /// the signs of <paramref name="v"/> and <paramref name="w"/> to determine the 
    /// correct quadrant.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Atan2(FloatVector v, FloatVector w) {
      // v supplies the y values and w the x values, element by element.
      return v.Apply(NMathFunctions.FloatAtan2Function, w);
    }

    #endregion

    #region Float Vector Scalar Functions

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Dot product of <see cref="FloatVector"/>s <paramref name="v"/> and
    /// <paramref name="w"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Dot(FloatVector v, FloatVector w) {
      // Empty vectors are rejected before the lengths are compared, so two empty vectors throw
      // instead of giving 0.
      if (v.Length <= 0 || w.Length <= 0) {
        throw new InvalidArgumentException("Vectors must have non-zero length.");
      }
      if (v.Length != w.Length) {
        throw new MismatchedSizeException("dot", v.Length, w.Length);
      }
      // Each vector's stride is passed, so views with any stride can be used.
      return DotNetBlas.dot(v.Length, v.DataBlock, v.Stride, w.DataBlock, w.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Summation of non-NaN values in a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float NaNCount(FloatVector v) {
      // The count comes back as a float so that the method fits FloatVectorFloatFunction and can
      // run per column through ApplyColumns.
      return DotNetBlas.NaNCount(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Summation of the values in a <see cref="FloatVector"/>, unless a NaN is 
    /// encountered, in which case NaN is returned.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float NaNSum(FloatVector v) {
      return DotNetBlas.NaNSum(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Summation of the values in a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Sum(FloatVector v) {
      return DotNetBlas.Sum(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Absolute summation of values in a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float AbsSum(FloatVector v) {
      return DotNetBlas.asum(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cumulative summation of values in a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector CumulativeSum(FloatVector v) {
      // The clone gives the result v's length. Only r's data block is written, so v is unchanged.
      FloatVector r = (FloatVector)v.Clone();
      DotNetBlas.CumulativeSum(v.Length, v.DataBlock, v.Stride, r.DataBlock);
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    ///  <c>r[i] = v[i] - v[i-1] </c> starting at <c>i = 1</c>, the
    /// first element of the return vector is always <c>0</c>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Delta(FloatVector v) {
      // Per the summary, r[0] is 0 and r[i] = v[i] - v[i-1], so [1, 4, 9] gives [0, 3, 5].
      FloatVector r = (FloatVector)v.Clone();
      DotNetBlas.Delta(v.Length, v.DataBlock, v.Stride, r.DataBlock);
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the maximum absolute value.
    /// </summary>
    /// <param name="v">Input values.</param>
    //---------------------------------------------------------------------------
    /// <returns>Index of the maximum absolute value.</returns>
    public static int MaxAbsIndex(FloatVector v) {
      return DotNetBlas.amax(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the maximum value encountered.
    /// </summary>
    /// <param name="v">Input values.</param>
    /// <returns>Index of the maximum value.</returns>
    /// <remarks>If a NaN is encountered, the index of the NaN is returned.</remarks>
    //---------------------------------------------------------------------------
    public static int NaNMaxIndex(FloatVector v) {
      return DotNetBlas.NaNMaxIndex(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the maximumvalue.
    /// </summary>
    /// <param name="v">Input values.</param>
    /// <returns>Index of the maximum value.</returns>
    /// <remarks>NaNs are ignored.</remarks>
    //---------------------------------------------------------------------------
    public static int MaxIndex(FloatVector v) {
      return DotNetBlas.MaxIndex(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the minimum absolute value.
    /// </summary>
    /// <param name="v">Input values.</param>
    //---------------------------------------------------------------------------
    /// <returns>Index of the minimum absolute value.</returns>
    public static int MinAbsIndex(FloatVector v) {
      return DotNetBlas.amin(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the minimum value encountered.
    /// </summary>
    /// <param name="v">Input values.</param>
    /// <returns>Index of the minimum value.</returns>
    /// <remarks>If a NaN is encountered, the index of the NaN is returned.</remarks>
    //---------------------------------------------------------------------------
    public static int NaNMinIndex(FloatVector v) {
      return DotNetBlas.NaNMinIndex(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the minimum value.
    /// </summary>
    /// <param name="v">Input values.</param>
    /// <returns>Index of the minimum value.</returns>
    /// <remarks>NaNs are ignored.</remarks>
    //---------------------------------------------------------------------------
    public static int MinIndex(FloatVector v) {
      return DotNetBlas.MinIndex(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Maximum absolute value of a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float MaxAbsValue(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // amax gives the index of the element with the largest magnitude. The value returned is that
      // element's absolute value, so [-5, 3] gives 5.
      return NMathFunctions.Abs(v[DotNetBlas.amax(v.Length, v.DataBlock, v.Stride)]);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Maximum value of a <see cref="FloatVector"/>.
    /// </summary>
    /// <remarks>If a NaN is encountered, NaN is returned.</remarks>
    //---------------------------------------------------------------------------
    public static float NaNMaxValue(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.NaNMaxValue(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Maximum value of a <see cref="FloatVector"/>.
    /// </summary>
    /// <remarks>NaNs are ignored.</remarks>
    //---------------------------------------------------------------------------
    public static float MaxValue(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.MaxValue(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Minimum absolute value of a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float MinAbsValue(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // Absolute value of the element amin picks, so [-5, 3] gives 3.
      return NMathFunctions.Abs(v[DotNetBlas.amin(v.Length, v.DataBlock, v.Stride)]);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Minimum value of a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float NaNMinValue(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.NaNMinValue(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Minimum value of a <see cref="FloatVector"/>.
    /// </summary>
    /// <remarks>NaNs are ignored.</remarks>
    //---------------------------------------------------------------------------
    public static float MinValue(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.MinValue(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Median value of a <see cref="FloatVector"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float NaNMedian(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // Non-NaN values are packed to the front of a copy in their original order, and j counts
      // them.
      FloatVector vCopy = (FloatVector)v.Clone();
      int j = 0;
      for(int i=0; i < v.Length; i++) {
        if(!float.IsNaN(v[i])) {
          // j never gets ahead of i, so packing can never overrun the copy. Reads always come from
          // v.
          vCopy[j] = v[i];
          j++;
        }
      }
      // Drops the leftover tail. [1, NaN, 3] becomes [1, 3, 3] after packing and [1, 3] after the
      // resize, with median 2. If every value is NaN, j is 0 and Median throws on the empty
      // vector.
      vCopy.Resize(j);
      return Median(vCopy);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Median value of a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Median(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      float med = 0.0f;
      // NaNs sort to the end and still count toward the length here. NaNMedian strips them first.
      FloatVector sort = Sort(v);
      // An even length averages the two middle values: [3, 1, 4, 2] sorts to [1, 2, 3, 4] and
      // gives (2 + 3) / 2 = 2.5. An odd length takes the middle value: [5, 1, 3] gives 3.
      if ((v.Length%2) == 0) med = (sort[(sort.Length/2)-1]+sort[sort.Length/2])/2.0f;
      else med = sort[sort.Length/2];
      return med;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Mean value of a <see cref="FloatVector"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float NaNMean(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.NaNMean(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Mean value of a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Mean(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // Sum divided by the count. A NaN anywhere makes the result NaN. [1, 2, 6] gives 3.
      return Sum(v)/(v.Length);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// The product of all the values in the <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Product(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.Product(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Sorted <see cref="FloatVector"/> in increasing order;.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Sort(FloatVector v) {
      // Works on a clone so v keeps its order. Array.Sort reorders the whole Data array of the
      // clone, so the result is the sorted vector only while that array holds exactly the vector's
      // elements.
      FloatVector copyVector = (FloatVector)v.Clone();
      // With the default ordering of float, NaN sorts before every number. This comparer sends
      // NaNs to the end instead.
      Array.Sort(copyVector.DataBlock.Data, new FloatCompareWithNaNs());
      return copyVector;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Sum the squares of the elements of a <see cref="FloatVector"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float NaNSumOfSquares(FloatVector v) {
      return DotNetBlas.NaNSumOfSquares(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Sum the squares of the elements of a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float SumOfSquares(FloatVector v) {
      return DotNetBlas.SumOfSquares(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Unbiased estimate of the variance of a <see cref="FloatVector"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float NaNVariance(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.NaNVariance(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Unbiased estimate of the variance of a <see cref="FloatVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Variance(FloatVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.Variance(v.Length, v.DataBlock, v.Stride);
    }
    #endregion

    #region Double Vector Element-Wise Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Absolute values of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Abs(DoubleVector v) {
      return v.Apply(NMathFunctions.AbsFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc cosine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Acos(DoubleVector v) {
      return v.Apply(NMathFunctions.AcosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Gives the angle of the polar form of a complex vector.
    /// </summary>
    /// <remarks>
    /// <see cref="DoubleVector"/>s have no imaginary part, hence the angle of the polar
    /// form is always zero.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleVector Arg(DoubleVector v) {
      return new DoubleVector(v.Length);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc sine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Asin(DoubleVector v) {
      return v.Apply(NMathFunctions.AsinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Atan(DoubleVector v) {
      return v.Apply(NMathFunctions.AtanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Ceiling of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Ceil(DoubleVector v) {
      return v.Apply(NMathFunctions.CeilFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Conj(DoubleVector v) {
      // Returns v itself, not a copy.
      return v;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cosine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Cos(DoubleVector v) {
      return v.Apply(NMathFunctions.CosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic cosine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Cosh(DoubleVector v) {
      return v.Apply(NMathFunctions.CoshFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// e, the natural logarithm base, raised to the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Exp(DoubleVector v) {
      return v.Apply(NMathFunctions.ExpFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Floor of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Floor(DoubleVector v) {
      return v.Apply(NMathFunctions.FloorFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Imaginary part of a vector.
    /// </summary>
    /// <remarks>
    /// Imaginary part of a <see cref="DoubleVector"/> is always zero.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleVector Imag(DoubleVector v) {
      // A new vector of v's length. Writing to it does not touch v.
      return new DoubleVector(v.Length);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Natural logarithm of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Log(DoubleVector v) {
      return v.Apply(NMathFunctions.LogFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Base 10 logarithm of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Log10(DoubleVector v) {
      return v.Apply(NMathFunctions.Log10Function);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Outer product of <b>vector</b>s <paramref name="v"/> and 
    /// <paramref name="w"/> of the form <c>v*w'</c>, resulting in a
    /// <see cref="DoubleMatrix"/>. 
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix OuterProduct(DoubleVector v, DoubleVector w) {
      // Each row i is v[i] times w. For v = [2] and w = [1, 3] the result is [[2, 6]].
      DoubleMatrix m = new DoubleMatrix(v.Length, w.Length);
      for(int i=0; i<m.Rows; i++) {
        for(int j=0; j<m.Cols; j++) {
          m[i,j] = v[i]*w[j];
        }
      }
      return m;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Outer Product of <see cref="DoubleVector"/>s <paramref name="v"/> and
    /// <paramref name="w"/> where the matrix is put in <paramref name="M"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void OuterProduct(DoubleVector v, DoubleVector w, DoubleMatrix M) {
      // M's shape is checked before anything is written, so a mismatch leaves it untouched.
      if(M.Rows != v.Length || M.Cols != w.Length) {
        throw new MismatchedSizeException("The result matrix is not a " 
          + v.Length + " x " + w.Length + " matrix.");
      }
      for(int i=0; i<M.Rows; i++) {
        for(int j=0; j<M.Cols; j++) {
          M[i,j] = v[i]*w[j];
        }
      }
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Real part of a vector.
    /// </summary>
    /// <remarks>
    /// Real part of a <see cref="DoubleVector"/> is the same as the vector itself.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleVector Real(DoubleVector v) {
      // Returns v itself, so the result and v are the same object.
      return v;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Elements of <paramref name="v"/> rounded to <paramref name="digits"/> decimal places.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Round(DoubleVector v, int digits) {
      // Halves round to even in each element, and digits must be 0 to 15.
      return v.Apply(NMathFunctions.RoundFunction, digits);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Sin(DoubleVector v) {
      return v.Apply(NMathFunctions.SinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic sine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Sinh(DoubleVector v) {
      return v.Apply(NMathFunctions.SinhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Square root of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Sqrt(DoubleVector v) {
      return v.Apply(NMathFunctions.SqrtFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Tan(DoubleVector v) {
      return v.Apply(NMathFunctions.TanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Tanh(DoubleVector v) {
      return v.Apply(NMathFunctions.TanhFunction);
    }
    
    //---------------------------------------------------------------------------
    /// <summary>
    /// Elements of a vector raised to a power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Pow(DoubleVector v, double x) {
      // Negative elements with a fractional x become NaN.
      return v.Apply(NMathFunctions.PowFunction, x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc tangent of <paramref name="v"/>,<paramref name="w"/> taking into account 
    /// the signs of <paramref name="v"/> and <paramref name="w"/> to determine the 
    /// correct quadrant.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Atan2(DoubleVector v, DoubleVector w) {
      // Elements of v are the y values and elements of w the x values.
      return v.Apply(NMathFunctions.Atan2Function, w);
    }

    #endregion

    #region Double Vector Scalar Functions

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Dot product of <see cref="DoubleVector"/>s <paramref name="v"/> and
    /// <paramref name="w"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Dot(DoubleVector v, DoubleVector w) {
      // Empty vectors throw before the length comparison, rather than giving a dot product of 0.
      if (v.Length <= 0 || w.Length <= 0) {
        throw new InvalidArgumentException("Vectors must have non-zero length.");
      }
      if (v.Length != w.Length) {
        throw new MismatchedSizeException("dot", v.Length, w.Length);
      }
      return DotNetBlas.dot(v.Length, v.DataBlock, v.Stride, w.DataBlock, w.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Summation of non-NaN values in a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double NaNCount(DoubleVector v) {
      // Returned as double so that it fits DoubleVectorDoubleFunction for use per column.
      return DotNetBlas.NaNCount(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Summation of the values in a <see cref="DoubleVector"/>, unless a NaN is 
    /// encountered, in which case NaN is returned.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double NaNSum(DoubleVector v) {
      return DotNetBlas.NaNSum(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Summation of the values in a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Sum(DoubleVector v) {
      return DotNetBlas.Sum(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Absolute summation of values in a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double AbsSum(DoubleVector v) {
      return DotNetBlas.asum(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cumulative summation of values in a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector CumulativeSum(DoubleVector v) {
      DoubleVector r = (DoubleVector)v.Clone();
      DotNetBlas.CumulativeSum(v.Length, v.DataBlock, v.Stride, r.DataBlock);
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// r[i] = v[i] - v[i-1] starting at i = 1, the first element
    /// of the return vector is always Zero.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Delta(DoubleVector v) {
      // [2, 5, 5] gives [0, 3, 0]. v is left unchanged.
      DoubleVector r = (DoubleVector)v.Clone();
      DotNetBlas.Delta(v.Length, v.DataBlock, v.Stride, r.DataBlock);
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the maximum absolute value.
    /// </summary>
    /// <param name="v">Input values.</param>
    //---------------------------------------------------------------------------
    /// <returns>Index of the maximum absolute value.</returns>
    public static int MaxAbsIndex(DoubleVector v) {
      return DotNetBlas.amax(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the maximum value encountered.
    /// </summary>
    /// <param name="v">Input values.</param>
    /// <returns>Index of the maximum value.</returns>
    /// <remarks>If a NaN is encountered, the index of the NaN is returned.</remarks>
    //---------------------------------------------------------------------------
    public static int NaNMaxIndex(DoubleVector v) {
      return DotNetBlas.NaNMaxIndex(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the maximumvalue.
    /// </summary>
    /// <param name="v">Input values.</param>
    /// <returns>Index of the maximum value.</returns>
    /// <remarks>NaNs are ignored.</remarks>
    //---------------------------------------------------------------------------
    public static int MaxIndex(DoubleVector v) {
      return DotNetBlas.MaxIndex(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the minimum absolute value.
    /// </summary>
    /// <param name="v">Input values.</param>
    //---------------------------------------------------------------------------
    /// <returns>Index of the minimum absolute value.</returns>
    public static int MinAbsIndex(DoubleVector v) {
      return DotNetBlas.amin(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the minimum value encountered.
    /// </summary>
    /// <param name="v">Input values.</param>
    /// <returns>Index of the minimum value.</returns>
    /// <remarks>If a NaN is encountered, the index of the NaN is returned.</remarks>
    //---------------------------------------------------------------------------
    public static int NaNMinIndex(DoubleVector v) {
      return DotNetBlas.NaNMinIndex(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Index of the minimum value.
    /// </summary>
    /// <param name="v">Input values.</param>
    /// <returns>Index of the minimum value.</returns>
    /// <remarks>NaNs are ignored.</remarks>
    //---------------------------------------------------------------------------
    public static int MinIndex(DoubleVector v) {
      return DotNetBlas.MinIndex(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Maximum absolute value of a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double MaxAbsValue(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // [-7, 2] gives 7: the magnitude at amax's index, not the signed entry.
      return Math.Abs(v[DotNetBlas.amax(v.Length, v.DataBlock, v.Stride)]);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Maximum value of a <see cref="DoubleVector"/>.
    /// </summary>
    /// <remarks>If a NaN is encountered, NaN is returned.</remarks>
    //---------------------------------------------------------------------------
    public static double NaNMaxValue(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.NaNMaxValue(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Maximum value of a <see cref="DoubleVector"/>.
    /// </summary>
    /// <remarks>NaNs are ignored.</remarks>
    //---------------------------------------------------------------------------
    public static double MaxValue(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.MaxValue(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Minimum absolute value of a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double MinAbsValue(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // [-7, 2] gives 2.
      return Math.Abs(v[DotNetBlas.amin(v.Length, v.DataBlock, v.Stride)]);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Minimum value of a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double NaNMinValue(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.NaNMinValue(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Minimum value of a <see cref="DoubleVector"/>.
    /// </summary>
    /// <remarks>NaNs are ignored.</remarks>
    //---------------------------------------------------------------------------
    public static double MinValue(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.MinValue(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Median value of a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double NaNMedian(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // The non-NaN values are packed to the front of this copy, and j counts them.
      DoubleVector vCopy = (DoubleVector)v.Clone();
      int j = 0;
      for (int i = 0; i < v.Length; i++) {
        if (!double.IsNaN(v[i])) {
          // j <= i, so each write goes to a slot already copied or passed.
          vCopy[j] = v[i];
          j++;
        }
      }
      // Cuts the copy to the j packed values. An all-NaN input leaves 0 values, and Median then
      // throws.
      vCopy.Resize(j);
      return Median(vCopy);      
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Median value of a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Median(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      double med = 0.0;
      // Sorted copy with NaNs at the end. They count toward the length, unlike in NaNMedian.
      DoubleVector sort = Sort(v);
      // Even length: mean of the two middle values, so [4, 1, 3, 2] gives 2.5. Odd length: the
      // single middle value.
      if ((v.Length%2) == 0) med = (sort[(sort.Length/2)-1]+sort[sort.Length/2])/2.0;
      else med = sort[sort.Length/2];
      return med;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Mean value of a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double NaNMean(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.NaNMean(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Mean value of a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Mean(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // Sum over Length. [2, 4] gives 3, and a single NaN makes it NaN.
      return Sum(v)/(v.Length);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// The product of all the values in the <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Product(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.Product(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Sorted <see cref="DoubleVector"/> in increasing order;.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Sort(DoubleVector v) {
      // Works on a clone, so v is left in its original order.
      DoubleVector copyVector = (DoubleVector)v.Clone();
      // Sorts the clone's raw array ascending with NaNs at the end. Default double ordering would
      // put them first.
      Array.Sort(copyVector.DataBlock.Data, new DoubleCompareWithNaNs());
      return copyVector;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Sum the squares of the elements of a <see cref="DoubleVector"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double NaNSumOfSquares(DoubleVector v) {
      return DotNetBlas.NaNSumOfSquares(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Sum the squares of the elements of a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double SumOfSquares(DoubleVector v) {
      return DotNetBlas.SumOfSquares(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Unbiased estimate of the variance of a <see cref="DoubleVector"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double NaNVariance(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.NaNVariance(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Unbiased estimate of the variance of a <see cref="DoubleVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Variance(DoubleVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.Variance(v.Length, v.DataBlock, v.Stride);
    }

    #endregion

    #region FloatComplex Vector Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Absolute values of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Abs(FloatComplexVector v) {
      return v.Apply(FloatComplexAbsFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Angles of the polar form of a complex vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Arg(FloatComplexVector v) {
      return v.Apply(FloatComplexArgFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Conj(FloatComplexVector v) {
      return v.Apply(FloatComplexConjFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cosine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Cos(FloatComplexVector v) {
      return v.Apply(FloatComplexCosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic cosine of a complex vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Cosh(FloatComplexVector v) {
      return v.Apply(FloatComplexCoshFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Computes the difference of the next element and the previous element.
    /// </summary>
    /// <remarks>
    /// r[i] = v[i] - v[i-1] starting at i=1 and the first element
    /// of the return vector is always FloatComplex(0,0)
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Delta(FloatComplexVector v) {
      // r[0] is zero. Each later element is the complex difference from its predecessor.
      FloatComplexVector r = (FloatComplexVector)v.Clone();
      DotNetBlas.Delta(v.Length, v.DataBlock, v.Stride, r.DataBlock);
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// e, the natural logarithm base, raised to the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Exp(FloatComplexVector v) {
      return v.Apply(FloatComplexExpFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Imaginary part of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Imag(FloatComplexVector v) {
      return v.Apply(FloatComplexImagFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Natural logarithm of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Log(FloatComplexVector v) {
      return v.Apply(FloatComplexLogFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Outer product of <b>vector</b>s <paramref name="v"/> and 
    /// <paramref name="w"/> of the form <c>v*w'</c>, resulting in a
    /// <see cref="FloatComplexMatrix"/>. 
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix OuterProduct(FloatComplexVector v, FloatComplexVector w) {
      // Neither vector is conjugated: m[i, j] = v[i]*w[j], not v[i]*conj(w[j]).
      FloatComplexMatrix m = new FloatComplexMatrix(v.Length, w.Length);
      for (int i = 0; i < m.Rows; i++) {
        for (int j = 0; j < m.Cols; j++) {
          m[i, j] = v[i] * w[j];
        }
      }
      return m;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Outer Product of <see cref="FloatComplexVector"/>s <paramref name="v"/> and
    /// <paramref name="w"/> where the matrix is put in <paramref name="M"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void OuterProduct(FloatComplexVector v, FloatComplexVector w, FloatComplexMatrix M) {
      // M must match v.Length x w.Length before any element is written.
      if (M.Rows != v.Length || M.Cols != w.Length) {
        throw new MismatchedSizeException("The result matrix is not a "
          + v.Length + " x " + w.Length + " matrix.");
      }
      for (int i = 0; i < M.Rows; i++) {
        for (int j = 0; j < M.Cols; j++) {
          M[i, j] = v[i] * w[j];
        }
      }
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Real part of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Real(FloatComplexVector v) {
      return v.Apply(FloatComplexRealFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Sin(FloatComplexVector v) {
      return v.Apply(FloatComplexSinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic sine of a complex vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Sinh(FloatComplexVector v) {
      return v.Apply(FloatComplexSinhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Tan(FloatComplexVector v) {
      return v.Apply(FloatComplexTanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Tanh(FloatComplexVector v) {
      return v.Apply(FloatComplexTanhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Square root of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Sqrt(FloatComplexVector v) {
      return v.Apply(FloatComplexSqrtFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Vector elements raised to a power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Pow(FloatComplexVector v, float x) {
      // x becomes a complex number, so every element goes through Exp(x * Log(c)) even when x is
      // whole. Pow(v, int) takes the repeated-multiplication path instead.
      return v.Apply(FloatComplexPowFunction, (FloatComplex)x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Vector elements raised to a power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Pow(FloatComplexVector v, int x) {
      // An int exponent ends up here and multiplies each element |x| - 1 times, with no logarithm.
      return v.Apply(FloatComplexPow2Function, x);
    }

    #endregion

    #region FloatComplex Vector Scalar Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Index of the maximum absolute value of FloatComplexVector <paramref name="v"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    /// <returns>The index of the maximum value of <see cref="NMathFunctions.Abs"/>.</returns>
    public static int MaxAbsIndex(FloatComplexVector v) {
      return DotNetBlas.amax(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Index of the minimum absolute value of  FloatComplexVector <paramref name="v"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    /// <returns>The index of the minimum absolute value.</returns>
    public static int MinAbsIndex(FloatComplexVector v) {
      return DotNetBlas.amin(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Maximum absolute value of a <see cref="FloatComplexVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float MaxAbsValue(FloatComplexVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // Modulus of the element that MaxAbsIndex selects.
      return Abs(v[MaxAbsIndex(v)]);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Minimum absolute value of a <see cref="FloatComplexVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float MinAbsValue(FloatComplexVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // Modulus of the element that MinAbsIndex selects.
      return Abs(v[MinAbsIndex(v)]);
    }
    
    //---------------------------------------------------------------------------
    /// <summary>
    /// Mean value of a <see cref="FloatComplexVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Mean(FloatComplexVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // The length is cast to float so that the division is complex by real.
      return Sum(v) / (float)v.Length;
    }
   
    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the product of elements of a FloatComplexVector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Product(FloatComplexVector v) {
      if(v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.Product(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sums elements of a FloatComplexVector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Sum(FloatComplexVector v) {
      return (FloatComplex)DotNetBlas.Sum(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sum the squares of the elements of a FloatComplexVector
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex SumOfSquares(FloatComplexVector v) {
      return (FloatComplex)DotNetBlas.SumOfSquares(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Unbiased estimate of the variance of a FloatComplexVector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Variance(FloatComplexVector v) {
      if(v.Length<=0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return (FloatComplex)DotNetBlas.Variance(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Absolute summation of values in a <see cref="FloatComplexVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float AbsSum(FloatComplexVector v) {
      return (float)DotNetBlas.asum(v.Length, v.DataBlock, v.Stride);
    }
    
    //---------------------------------------------------------------------------
    /// <summary> 
    /// Dot product of <see cref="FloatComplexVector"/>s <paramref name="v"/> and
    /// <paramref name="w"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Dot(FloatComplexVector v, FloatComplexVector w) {
      if (v.Length <= 0 || w.Length <= 0) {
        throw new InvalidArgumentException("Vectors must have non-zero length.");
      }
      if (v.Length != w.Length) {
        throw new MismatchedSizeException("dot", v.Length, w.Length);
      }
      // No conjugation: for v = w = [i] this gives i*i = -1, where ConjDot gives 1.
      return DotNetBlas.dot(v.Length, v.DataBlock, v.Stride, w.DataBlock, w.Stride);
    }

    //---------------------------------------------------------------------------    
    /// <summary> 
    /// Dot product of  <see cref="FloatComplexVector"/>s <paramref name="v"/>
    /// and <paramref name="w"/>, conjugating the elements of <paramref name="v"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex ConjDot(FloatComplexVector v, FloatComplexVector w) {
      if (v.Length <= 0 || w.Length <= 0) {
        throw new InvalidArgumentException("Vectors must have non-zero length.");
      }
      if (v.Length != w.Length) {
        throw new MismatchedSizeException("dot", v.Length, w.Length);
      }
      // v is conjugated, not w, so ConjDot(v, v) is the squared two-norm with a zero imaginary
      // part. For v = [3 + 4i] that is 25.
      return DotNetBlas.conjdot(v.Length, v.DataBlock, v.Stride, w.DataBlock, w.Stride);
    }

    #endregion

    #region DoubleComplex Vector Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Absolute values of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Abs(DoubleComplexVector v) {
      return v.Apply(DoubleComplexAbsFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Angles of the polar form of a complex vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Arg(DoubleComplexVector v) {
      return v.Apply(DoubleComplexArgFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Conj(DoubleComplexVector v) {
      return v.Apply(DoubleComplexConjFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cosine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Cos(DoubleComplexVector v) {
      return v.Apply(DoubleComplexCosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic cosine of a complex vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Cosh(DoubleComplexVector v) {
      return v.Apply(DoubleComplexCoshFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Computes the difference of the next element and the previous element.
    /// </summary>
    /// <remarks>
    /// r[i] = v[i] - v[i-1] starting at i=1 and the first element
    /// of the return vector is always DoubleComplex(0,0)
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Delta(DoubleComplexVector v) {
      // Works on a clone, so v is not modified.
      DoubleComplexVector r = (DoubleComplexVector)v.Clone();
      DotNetBlas.Delta(v.Length, v.DataBlock, v.Stride, r.DataBlock);
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// e, the natural logarithm base, raised to the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Exp(DoubleComplexVector v) {
      return v.Apply(DoubleComplexExpFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Imaginary part of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Imag(DoubleComplexVector v) {
      return v.Apply(DoubleComplexImagFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Natural logarithm of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Log(DoubleComplexVector v) {
      return v.Apply(DoubleComplexLogFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Outer product of <b>vector</b>s <paramref name="v"/> and 
    /// <paramref name="w"/> of the form <c>v*w'</c>, resulting in a
    /// <see cref="DoubleComplexMatrix"/>. 
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix OuterProduct(DoubleComplexVector v, DoubleComplexVector w) {
      // Plain products with no conjugation. v = [i] and w = [i] give [[-1]].
      DoubleComplexMatrix m = new DoubleComplexMatrix(v.Length, w.Length);
      for (int i = 0; i < m.Rows; i++) {
        for (int j = 0; j < m.Cols; j++) {
          m[i, j] = v[i] * w[j];
        }
      }
      return m;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Outer Product of <see cref="DoubleComplexVector"/>s <paramref name="v"/> and
    /// <paramref name="w"/> where the matrix is put in <paramref name="M"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void OuterProduct(DoubleComplexVector v, DoubleComplexVector w, DoubleComplexMatrix M) {
      // M's shape is checked before any element is written.
      if (M.Rows != v.Length || M.Cols != w.Length) {
        throw new MismatchedSizeException("The result matrix is not a "
          + v.Length + " x " + w.Length + " matrix.");
      }
      for (int i = 0; i < M.Rows; i++) {
        for (int j = 0; j < M.Cols; j++) {
          M[i, j] = v[i] * w[j];
        }
      }
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Real part of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Real(DoubleComplexVector v) {
      return v.Apply(DoubleComplexRealFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sine of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Sin(DoubleComplexVector v) {
      return v.Apply(DoubleComplexSinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic sine of a complex vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Sinh(DoubleComplexVector v) {
      return v.Apply(DoubleComplexSinhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Tan(DoubleComplexVector v) {
      return v.Apply(DoubleComplexTanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic tangent of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Tanh(DoubleComplexVector v) {
      return v.Apply(DoubleComplexTanhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Square root of the elements of a vector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Sqrt(DoubleComplexVector v) {
      return v.Apply(DoubleComplexSqrtFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Vector elements raised to a power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Pow(DoubleComplexVector v, double x) {
      // Converting x to DoubleComplex routes every element through Exp and Log.
      return v.Apply(DoubleComplexPowFunction, (DoubleComplex)x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Vector elements raised to a power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Pow(DoubleComplexVector v, int x) {
      // Integer powers by repeated multiplication, so Pow(v, 2) squares exactly.
      return v.Apply(DoubleComplexPow2Function, x);
    }

    #endregion

    #region DoubleComplexVector Scalar Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Index of the maximum absolute value of DoubleComplexVector <paramref name="v"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    /// <returns>The index of the maximum value of <see cref="NMathFunctions.Abs"/>.</returns>
    public static int MaxAbsIndex(DoubleComplexVector v) {
      return DotNetBlas.amax(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Index of the minimum absolute value of  DoubleComplexVector <paramref name="v"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    /// <returns>The index of the minimum absolute value.</returns>
    public static int MinAbsIndex(DoubleComplexVector v) {
      return DotNetBlas.amin(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Maximum absolute value of a <see cref="DoubleComplexVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double MaxAbsValue(DoubleComplexVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // Modulus of the element at MaxAbsIndex.
      return Abs(v[MaxAbsIndex(v)]);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Minimum absolute value of a <see cref="DoubleComplexVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double MinAbsValue(DoubleComplexVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // Modulus of the element at MinAbsIndex.
      return Abs(v[MinAbsIndex(v)]);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Mean value of a <see cref="DoubleComplexVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Mean(DoubleComplexVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      // Divides the complex sum by the length as a double.
      return Sum(v) / (double)v.Length;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// Dot product of <see cref="DoubleComplexVector"/>s <paramref name="v"/> and
    /// <paramref name="w"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Dot(DoubleComplexVector v, DoubleComplexVector w) {
      if (v.Length <= 0 || w.Length <= 0) {
        throw new InvalidArgumentException("Vectors must have non-zero length.");
      }
      if (v.Length != w.Length) {
        throw new MismatchedSizeException("dot", v.Length, w.Length);
      }
      // Unconjugated sum of v[i]*w[i]. For the Hermitian form, use ConjDot.
      return DotNetBlas.dot(v.Length, v.DataBlock, v.Stride, w.DataBlock, w.Stride);
    }

    //---------------------------------------------------------------------------    
    /// <summary> 
    /// Dot product of  <see cref="DoubleComplexVector"/>s <paramref name="v"/>
    /// and <paramref name="w"/>, conjugating the elements of <paramref name="v"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex ConjDot(DoubleComplexVector v, DoubleComplexVector w) {
      if (v.Length <= 0 || w.Length <= 0) {
        throw new InvalidArgumentException("Vectors must have non-zero length.");
      }
      if (v.Length != w.Length) {
        throw new MismatchedSizeException("dot", v.Length, w.Length);
      }
      // Conjugates v's elements: ConjDot(v, v) for v = [1 + i] is 2.
      return DotNetBlas.conjdot(v.Length, v.DataBlock, v.Stride, w.DataBlock, w.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Calculates the product of elements of a DoubleComplexVector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Product(DoubleComplexVector v) {
      if (v.Length <= 0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return DotNetBlas.Product(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sums elements of a DoubleComplexVector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Sum(DoubleComplexVector v) {
      return (DoubleComplex)DotNetBlas.Sum(v.Length, v.DataBlock, v.Stride);
    }
  
    //---------------------------------------------------------------------------
    /// <summary> 
    /// Absolute summation of values in a <see cref="DoubleComplexVector"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double AbsSum(DoubleComplexVector v) {
      return DotNetBlas.asum(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    // Sum the squares of the elements of a DoubleComplexVector
    //---------------------------------------------------------------------------
    public static DoubleComplex SumOfSquares(DoubleComplexVector v) {
      return (DoubleComplex)DotNetBlas.SumOfSquares(v.Length, v.DataBlock, v.Stride);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Unbiased estimate of the variance of a DoubleComplexVector.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Variance(DoubleComplexVector v) {
      if(v.Length<=0) {
        throw new InvalidArgumentException("Vector must have non-zero length.");
      }
      return (DoubleComplex)DotNetBlas.Variance(v.Length, v.DataBlock, v.Stride);
    }

    #endregion

    #region Float Matrix Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sorts a matrix by a column.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix SortByColumn(FloatMatrix A, int col) {
      // Rows are ordered by their value in column col, ascending, with NaN keys last.
      FloatCompareVectorsByColumn compareVectors = new FloatCompareVectorsByColumn(col);
      FloatVector[] vectors = new FloatVector[A.Rows];
      // Collects the rows, so Array.Sort can move whole rows by their key.
      for (int i = 0; i < A.Rows; i++) {
        vectors[i] = A.Row(i);
      }
      // Array.Sort is not stable: rows with equal keys, NaN keys included, may come out in any
      // order relative to each other.
      Array.Sort(vectors, compareVectors);
      // The sorted rows are copied into a new matrix. This method never writes to A.
      FloatMatrix m = new FloatMatrix(A.Rows, A.Cols);
      Slice all = Slice.All;
      for (int i = 0; i < A.Rows; i++) {
        // Copies the values of the i-th sorted row into row i of the result.
        m.Row(i)[all] = vectors[i];
      }
      return m;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Absolute values of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Abs(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatAbsFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc cosine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Acos(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatAcosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Gives the angle of the polar form of a complex matrix.
    /// </summary>
    /// <remarks>
    /// <see cref="FloatMatrix"/>s have no imaginary part, hence the angle of the polar
    /// form is always zero.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatMatrix Arg(FloatMatrix A) {
      return new FloatMatrix(A.Rows, A.Cols);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Asin(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatAsinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc tangent of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Atan(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatAtanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Ceiling of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Ceil(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatCeilingFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Conj(FloatMatrix A) {
      // Returns A itself, not a copy.
      return A;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cosine of the elements of a Matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Cos(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatCosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic cosine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Cosh(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatCoshFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Delta of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Delta(FloatMatrix A) {
      // Works column by column on a clone: row 0 of the result is zero, and row i holds row i
      // minus row i-1. The column [1, 4, 9] becomes [0, 3, 5].
      FloatMatrix r = (FloatMatrix)A.Clone();
      for (int i = 0; i < r.Cols; i++) {
        // Delta builds a new vector from the column before it is written back over that same
        // column.
        r.Col(i)[Range.All] = Delta(r.Col(i));
      }
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// e, the natural logarithm base, raised to the elements of the matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Exp(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatExpFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Floor of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Floor(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatFloorFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Imaginary part of a matrix.
    /// </summary>
    /// <remarks>
    /// Imaginary part of a <see cref="FloatMatrix"/> is always zero.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatMatrix Imag(FloatMatrix A) {
      // A new matrix of A's shape, independent of A.
      return new FloatMatrix(A.Rows, A.Cols);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Natural logarithm of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Log(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatLogFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Base 10 logarithm of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Log10(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatLog10Function);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The Pseudo inverse of a <see cref="FloatMatrix"/>.
    /// </summary>
    /// <remarks>
    /// Monroe-Penrose pseudo inverse for an m x n matrix A with m >= n.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatMatrix Pseudoinverse(FloatMatrix A) {
      // inv(A'A)*A' needs at least as many rows as columns. A 3 x 2 A gives a 2 x 2 A'A and a 2 x
      // 3 result.
      if (A.Cols > A.Rows) {
        throw new InvalidArgumentException(
          "Must have more columns than rows. Consider using MatrixFunctions.Pseudoinverse()");
      }
      // A'A must be invertible, so A also needs linearly independent columns.
      return Product(Inverse(TransposeProduct(A, A)), A.Transpose());
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Real part of a matrix.
    /// </summary>
    /// <remarks>
    /// Real part of a <see cref="FloatMatrix"/> is the same as the matrix itself.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatMatrix Real(FloatMatrix A) {
      // Returns A itself, so writes through the result reach A.
      return A;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Elements of <paramref name="A"/> rounded to <paramref name="digits"/> decimal places.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Round(FloatMatrix A, int digits) {
      // Every element is rounded to the same number of digits.
      return A.Apply(NMathFunctions.FloatRoundFunction, digits);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Sin(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatSinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Sinh(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatSinhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Square root of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Sqrt(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatSqrtFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Tangent of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Tan(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatTanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic tangent of the elements of matrix <paramref name="A"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Tanh(FloatMatrix A) {
      return A.Apply(NMathFunctions.FloatTanhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Elements of <paramref name="A"/> raised to a <paramref name="x"/> power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Pow(FloatMatrix A, float x) {
      // Negative elements with a fractional x give NaN.
      return A.Apply(NMathFunctions.FloatPowFunction, x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc tangent of <paramref name="A"/>, <paramref name="B"/> taking into account 
    /// the signs of <paramref name="A"/> and <paramref name="B"/> to determine the 
    /// correct quadrant.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Atan2(FloatMatrix A, FloatMatrix B) {
      // A gives the y values and B the x values, element by element.
      return A.Apply(NMathFunctions.FloatAtan2Function, B);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Mean value of the values in each column of a <see cref="FloatMatrix"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector NaNMean(FloatMatrix A) {
      // One NaN-skipping mean per column. A column of only NaNs yields whatever NaNMean returns
      // for it.
      return A.ApplyColumns(NMathFunctions.FloatNaNMeanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Mean value of the values in each column of a <see cref="FloatMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Mean(FloatMatrix A) {
      // No row check here, unlike the double overload. A zero-row matrix with at least one column
      // makes Mean throw for its first column instead.
      return A.ApplyColumns(NMathFunctions.FloatMeanFunction);
    }

    #endregion

    #region Float Matrix Scalar Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Transpose of the <see cref="FloatMatrix"/> <paramref name="A"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Transpose(FloatMatrix A) {
      return A.Transpose();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Compute the matrix product of <see cref="FloatMatrix"/>s <paramref name="A"/> 
    /// and <paramref name="B"/>. <paramref name="B"/> is not transposed.
    /// </summary>
    //---------------------------------------------------------------------------
    /// <param name="A">An m-by-k <see cref="FloatMatrix"/></param>
    /// <param name="B">A k-by-n <see cref="FloatMatrix"/></param>
    /// <returns>
    /// The m-by-n matrix result of A times B.
    /// </returns>
    public static FloatMatrix Product(FloatMatrix A, FloatMatrix B) {

      // A is m x k and B is k x n, so A.Cols must equal B.Rows.
      if (A.Cols != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }

      // The result is m x n, for example 2 x 3 times 3 x 4 gives 2 x 4.
      FloatMatrix P = new FloatMatrix(A.Rows, B.Cols);

      // Dimensions go in as m = A.Rows, n = B.Cols, k = B.Rows, then each operand's data block
      // with its row and column strides, so views with any strides can be passed.
      DotNetBlas.Product(A.Rows, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
      B.RowStride, B.ColStride, P.DataBlock, P.RowStride, P.ColStride);

      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="FloatMatrix"/> Multiply
    /// by <paramref name="B"/>, putting the results in <paramref name="C"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void Product(FloatMatrix A, FloatMatrix B, FloatMatrix C) {

      // The inner sizes are checked first, then C's shape against A's rows and B's columns.
      if (A.Cols != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }
      if (C.Rows != A.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, C.Rows, C.Cols);
      }
      if (C.Cols != B.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", B.Rows, B.Cols, C.Rows, C.Cols);
      }
      // The call matches the allocating overload except that the output is the caller's C, with
      // its own strides.
      DotNetBlas.Product(A.Rows, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
        B.RowStride, B.ColStride, C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="FloatMatrix"/> multiply 
    /// <paramref name="A"/> transpose by <paramref name="B"/>.
    /// Note that <paramref name="A"/> is transposed, not <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix TransposeProduct(FloatMatrix A, FloatMatrix B) {

      // A'B needs equal row counts. The result is A.Cols x B.Cols, so a 5 x 3 A with a 5 x 2 B
      // gives 3 x 2.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      FloatMatrix P = new FloatMatrix(A.Cols, B.Cols);
      // Argument order is result rows, result columns, then the shared length B.Rows.
      DotNetBlas.TransposeProduct(A.Cols, B.Cols,
          B.Rows, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        P.DataBlock, P.RowStride, P.ColStride);
      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="FloatMatrix"/> multiply 
    /// <paramref name="A"/> transpose by <paramref name="B"/>, putting the 
    /// results in <paramref name="C"/>.
    /// Note that <paramref name="A"/> is transposed, not <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void TransposeProduct(FloatMatrix A, FloatMatrix B, FloatMatrix C) {

      // Row counts must match. C must then be A.Cols x B.Cols.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      if (A.Cols != C.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, C.Rows);
      }
      if (B.Cols != C.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, B.Cols);
      }
      DotNetBlas.TransposeProduct(A.Cols, B.Cols,
        B.Rows, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="FloatMatrix"/> multiply 
    /// <see cref="FloatVector"/> <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------    
    public static FloatVector Product(FloatMatrix A, FloatVector x) {

      // x.Length must equal A.Cols. The result has A.Rows entries.
      if (A.Cols != x.Length) {
        throw new MismatchedSizeException("Matrix/Vector multiply", A.Cols, x.Length);
      }
      FloatVector y = new FloatVector(A.Rows);
          
      DotNetBlas.Product(A.Rows, A.Cols,
        A.DataBlock, A.RowStride, A.ColStride, x.DataBlock, x.Stride,
        y.DataBlock, y.Stride);

      return y;
    }

    //---------------------------------------------------------------------------
    // Summation of the number of non-NaN values in each column of a 
    // <see cref="FloatMatrix"/>.
    //---------------------------------------------------------------------------
    public static FloatVector NaNCount(FloatMatrix A) {
      // The result holds one count per column, stored as float.
      return A.ApplyColumns(NMathFunctions.FloatNaNCountFunction);
    }

    //---------------------------------------------------------------------------
    // Summation of the values in each column of a <see cref="FloatMatrix"/> unless
    // a NaN encountered, in which case NaN is returned.
    //---------------------------------------------------------------------------
    public static FloatVector NaNSum(FloatMatrix A) {
      // A column containing any NaN sums to NaN.
      return A.ApplyColumns(NMathFunctions.FloatNaNSumFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    ///    Summation of the values in each column of a <see cref="FloatMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Sum(FloatMatrix A) {
      return A.ApplyColumns(NMathFunctions.FloatSumFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    ///  Multiplies the transpose of <paramref name="A"/> by <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector TransposeProduct(FloatMatrix A, FloatVector x) {
      // Builds the transposed matrix first, then multiplies it by x, so x.Length must equal
      // A.Rows.
      return Product(Transpose(A), x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Solves a system of linear equations A * x = b, 
    /// where A is n x n and b is n x 1.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Solve(FloatMatrix A, FloatVector b) {
      // Factors A on every call. Solving many right-hand sides for one A through this overload
      // repeats that work, while the matrix overload solves all columns of B from one
      // factorization.
      FloatLUFact lu = new FloatLUFact(A, false);
      return lu.Solve(b);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sum the squares of the elements of a <see cref="FloatMatrix"/> by each column, 
    /// ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector NaNSumOfSquares(FloatMatrix A) {
      return A.ApplyColumns(NMathFunctions.FloatNaNSumOfSquaresFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sum the squares of the elements of a <see cref="FloatMatrix"/> by each column.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector SumOfSquares(FloatMatrix A) {
      return A.ApplyColumns(NMathFunctions.FloatSumOfSquaresFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Unbiased estimate of the variance of the values in each column of a 
    /// <see cref="FloatMatrix"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector NaNVariance(FloatMatrix A) {
      // The row check gives one matrix-level message before any column is processed.
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // One value per column, so the result length is A.Cols.
      return A.ApplyColumns(NMathFunctions.FloatNaNVarianceFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Unbiased estimate of the variances of the values of each column of a 
    /// <see cref="FloatMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Variance(FloatMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // Each column gets the unbiased variance of its values.
      return A.ApplyColumns(NMathFunctions.FloatVarianceFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Solves a system of linear equations A * X = B, 
    /// where A is n x n and X is n x m.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Solve(FloatMatrix A, FloatMatrix B) {
      // Each column of B is one right-hand side, so X has B's column count.
      FloatLUFact lu = new FloatLUFact(A, false);
      return lu.Solve(B);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Median value of the values in each column of a <see cref="FloatMatrix"/>.
    /// B, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector NaNMedian(FloatMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // Each column drops its NaNs before its median is taken. A column of only NaNs makes the
      // vector function throw.
      return A.ApplyColumns(NMathFunctions.FloatNaNMedianFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Median value of the values in each column of a <see cref="FloatMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector Median(FloatMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // NaNs in a column sort last and still count toward its median.
      return A.ApplyColumns(NMathFunctions.FloatMedianFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Minimum value of the values in each column of a <see cref="FloatMatrix"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector NaNMinValue(FloatMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // Each column's minimum, ignoring NaNs.
      return A.ApplyColumns(NMathFunctions.FloatNaNMinValueFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Minimum value of the values in each column of a <see cref="FloatMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector MinValue(FloatMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      return A.ApplyColumns(NMathFunctions.FloatMinValueFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Maximum value of the values in each column of a <see cref="FloatMatrix"/>, ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector NaNMaxValue(FloatMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      return A.ApplyColumns(NMathFunctions.FloatNaNMaxValueFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Maximum value of the values in each column of a <see cref="FloatMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatVector MaxValue(FloatMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // One maximum per column.
      return A.ApplyColumns(NMathFunctions.FloatMaxValueFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the inverse of a <see cref="FloatMatrix"/>.
    /// For the inverse of a two dimensional matrix, first try to use
    /// InverseSmall() static function.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Inverse(FloatMatrix A) {
      // Inverse taken from an LU factorization of A.
      FloatLUFact lu = new FloatLUFact(A, false);
      return lu.Inverse();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the determinate of a FloatMatrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float Determinant(FloatMatrix A) {
      // The determinant is read from the LU factors.
      FloatLUFact lu = new FloatLUFact(A, false);
      return lu.Determinant();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Estimates the condition number for a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float ConditionNumber(FloatMatrix A, NormType norm) {
      // Differs from EstimateConditionNumber only in the second argument passed to the
      // factorization's ConditionNumber.
      FloatLUFact lu = new FloatLUFact(A, true);
      return lu.ConditionNumber(norm, false);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Estimates the condition number for a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float EstimateConditionNumber(FloatMatrix A, NormType norm) {
      // Passes true where ConditionNumber passes false. The factorization is built the same way in
      // both.
      FloatLUFact lu = new FloatLUFact(A, true);
      return lu.ConditionNumber(norm, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Compute the matrix exponential using algorithm 3
    /// from "Nineteen Dubious Ways to Compute the Exponential of a Matrix, 
    ///  Twenty-Five Years Later," Moler and Van Loan, Aug 2003.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Expm(FloatMatrix A, double delta) {

      if (A.Rows != A.Cols) {
        throw new MatrixNotSquareException("Expm(A)", A.Rows, A.Cols);
      }

      // Step 1: Choose integer s=128*2^k, such that ||2^(-s)*A||=|2^(-7-k)*A||<1.
      double a = A.InfinityNorm();
      // k is floor(log2 a), where a is the infinity norm. With a = 10, log2 10 is about 3.32, so k
      // = 3. Any a below 1 gives a negative k.
      int k = (int)Math.Floor(Math.Log(a) / Math.Log(2));
      // A negative k would scale the matrix up, so s is held at 0 and the squaring loop at the end
      // does nothing. With a = 10, s = 3.
      int s = k > 0 ? k : 0;

      // Dividing by 2^s shrinks the matrix the rational approximant works on. With a = 10 and s =
      // 3 the scaled norm is 10 / 8 = 1.25. Step 5 undoes the scaling by squaring s times.
      FloatMatrix As_ = A / (float)Math.Pow(2, s);

      // Step 2:choose diagonal Pade approximant of degree m.  
      // Determine m and thereby p such that 
      // |2^(-s)*A|<=eps1/p and 0<=p<=pmax.

      double eps1 = delta;
      // q ends as the smallest degree whose Eps(q) falls below delta. Eps(3) is about 1.24e-6 and
      // Eps(4) about 1.23e-9, so a delta of 1.0e-8 gives q = 4.
      int q = 0; // We calculate the degree with respect to Eps
      // The loop stops only once Eps(q) drops below delta, so delta has to be positive. A larger
      // delta gives a smaller q, and so fewer matrix products in step 3.
      while (eps1 >= delta) {
        q++;
        eps1 = Eps(q);
      }

      // Step 3:evaluate R_pq(2^(-s)*A) by finding polynomials N and D such 
      // that R_pq(A) = N(A)\D(A)
      FloatMatrix D = new FloatMatrix(A.Rows, A.Cols);
      // D and N both start as the identity, the degree-0 term of each polynomial. X will hold the
      // successive powers of the scaled matrix.
      D.Diagonal().Set(Slice.All, 1.0f);
      FloatMatrix N = (FloatMatrix)D.Clone();
      FloatMatrix X = (FloatMatrix)D.Clone();
      // c is the coefficient of the current power. It starts at 1 for the identity term that N and
      // D already hold.
      float c = 1.0f;
      // f alternates -1, +1, -1, and so on. D therefore gets the same terms as N with the odd
      // powers negated, which gives D(X) = N(-X).
      int f = -1;
      for (int j = 1; j <= q; j++) {
        // Each coefficient comes from the previous one: c_j = c_(j-1) * (q-j+1) / ((2q-j+1) * j).
        // For q = 4 this gives c1 = 4/8 = 0.5, c2 = 0.5*3/(7*2), about 0.107, c3 about 0.0119 and
        // c4 about 0.000595. Keeping c on the left makes the division floating-point. The integer
        // factors divided on their own would truncate to 0.
        c = c * (q - j + 1) / ((2 * q - j + 1) * j);
        // X becomes the next power, As_^j. That is one matrix product per degree, so q products in
        // all.
        X = Product(As_, X);
        N += c * X;
        // D takes the same term as N, with the sign flipped for odd powers.
        D += f * c * X;
        // Flips the sign ready for the next power.
        f = -f;
      }

      // Step 4:
      // Return  R approx e^(2^(-s)*A) = D(2^-sA)^-1N(2^-sA)
      FloatMatrix R = Solve(D, N);

      // Step 5:
      // Repeated squaring to compute R = R = e^A = (e^(A*2^-s))^2^s
      for (int z = 1; z <= s; z++) {
        // Before this loop, R is inv(D)*N, obtained from Solve without forming the inverse of D.
        // Each squaring doubles the exponent, so after s passes R approximates exp(As_)^(2^s) =
        // exp(A). With s = 3 this is three products, a power of 8. With s = 0 it is none.
        R = Product(R, R);
      }

      // Return result.
      return R;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Computes the matrix exponential using algorithm 3
    /// from "Nineteen Dubious Ways to Compute the Exponential of a Matrix, 
    ///  Twenty-Five Years Later," Moler and Van Loan, Aug 2003; 
    /// using a default delta of 1.0e-8.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Expm(FloatMatrix A) {
      // The default 1.0e-8 gives degree q = 4, because Eps(4), about 1.23e-9, is the first value
      // below it.
      return Expm(A, 1.0e-8);
    }

    #endregion

    #region Double Matrix Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sorts a matrix by a column.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix SortByColumn(DoubleMatrix A, int col) {
      // Orders rows by column col, with NaN keys placed last.
      DoubleCompareVectorsByColumn compareVectors = new DoubleCompareVectorsByColumn(col);
      DoubleVector[] vectors = new DoubleVector[A.Rows];
      for (int i = 0; i < A.Rows; i++) {
        vectors[i] = A.Row(i);
      }
      // Unstable sort, so the relative order of rows with tied keys is not kept.
      Array.Sort(vectors, compareVectors);
      // The result is a new matrix. A is only read.
      DoubleMatrix m = new DoubleMatrix(A.Rows, A.Cols);
      Slice all = Slice.All;
      for (int i = 0; i < A.Rows; i++) {
        m.Row(i)[all] = vectors[i];
      }
      return m;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Absolute values of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Abs(DoubleMatrix A) {
      return A.Apply(NMathFunctions.AbsFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc cosine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Acos(DoubleMatrix A) {
      return A.Apply(NMathFunctions.AcosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Gives the angle of the polar form of a complex matrix.
    /// </summary>
    /// <remarks>
    /// <see cref="DoubleMatrix"/>s have no imaginary part, hence the angle of the polar
    /// form is always zero.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Arg(DoubleMatrix A) {
      return new DoubleMatrix(A.Rows, A.Cols);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Asin(DoubleMatrix A) {
      return A.Apply(NMathFunctions.AsinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc tangent of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Atan(DoubleMatrix A) {
      return A.Apply(NMathFunctions.AtanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Ceiling of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Ceil(DoubleMatrix A) {
      return A.Apply(NMathFunctions.CeilFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Conj(DoubleMatrix A) {
      // Returns A itself.
      return A;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cosine of the elements of a Matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Cos(DoubleMatrix A) {
      return A.Apply(NMathFunctions.CosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic cosine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Cosh(DoubleMatrix A) {
      return A.Apply(NMathFunctions.CoshFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Delta of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Delta(DoubleMatrix A) {
      // A is cloned, so its values are not touched. Each column is differenced down its rows.
      DoubleMatrix r = (DoubleMatrix)A.Clone();
      for (int i = 0; i < r.Cols; i++) {
        r.Col(i)[Range.All] = Delta(r.Col(i));
      }
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// e, the natural logarithm base, raised to the elements of the matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Exp(DoubleMatrix A) {
      return A.Apply(NMathFunctions.ExpFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Floor of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Floor(DoubleMatrix A) {
      return A.Apply(NMathFunctions.FloorFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Imaginary part of a matrix.
    /// </summary>
    /// <remarks>
    /// Imaginary part of a <see cref="DoubleMatrix"/> is always zero.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Imag(DoubleMatrix A) {
      // A new matrix of A's shape.
      return new DoubleMatrix(A.Rows, A.Cols);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Natural logarithm of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Log(DoubleMatrix A) {
      return A.Apply(NMathFunctions.LogFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Base 10 logarithm of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Log10(DoubleMatrix A) {
      return A.Apply(NMathFunctions.Log10Function);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The Pseudo inverse of a <see cref="DoubleMatrix"/>.
    /// </summary>
    /// <remarks>
    /// Monroe-Penrose pseudo inverse for an m x n matrix A with m >= n.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Pseudoinverse(DoubleMatrix A) {
      // A 4 x 2 A gives a 2 x 4 pseudoinverse. A wide matrix is rejected here.
      if(A.Cols > A.Rows) {
        throw new InvalidArgumentException(
          "Must have more columns than rows. Consider using MatrixFunctions.Pseudoinverse()");
      }
      // A'A has to be invertible, which needs full column rank.
      return Product(Inverse(TransposeProduct(A,A)),A.Transpose());
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Real part of a matrix.
    /// </summary>
    /// <remarks>
    /// Real part of a <see cref="DoubleMatrix"/> is the same as the matrix itself.
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Real(DoubleMatrix A) {
      // Returns A itself, not a copy.
      return A;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Elements of <paramref name="A"/> rounded to <paramref name="digits"/> decimal places.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Round(DoubleMatrix A, int digits) {
      return A.Apply(NMathFunctions.RoundFunction, digits);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Sin(DoubleMatrix A) {
      return A.Apply(NMathFunctions.SinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Sinh(DoubleMatrix A) {
      return A.Apply(NMathFunctions.SinhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Square root of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Sqrt(DoubleMatrix A) {
      return A.Apply(NMathFunctions.SqrtFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Tangent of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Tan(DoubleMatrix A) {
      return A.Apply(NMathFunctions.TanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic tangent of the elements of matrix <paramref name="A"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Tanh(DoubleMatrix A) {
      return A.Apply(NMathFunctions.TanhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Elements of <paramref name="A"/> raised to a <paramref name="x"/> power.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Pow(DoubleMatrix A, double x) {
      return A.Apply(NMathFunctions.PowFunction, x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arc tangent of <paramref name="A"/>, <paramref name="B"/> taking into account 
    /// the signs of <paramref name="A"/> and <paramref name="B"/> to determine the 
    /// correct quadrant.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Atan2(DoubleMatrix A, DoubleMatrix B) {
      // A supplies the y values and B the x values.
      return A.Apply(NMathFunctions.Atan2Function, B);
    }

    #endregion

    #region Double Matrix Scalar Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Transpose of the <see cref="DoubleMatrix"/> <paramref name="A"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Transpose(DoubleMatrix A) {
      return A.Transpose();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Compute the matrix product of <see cref="DoubleMatrix"/>s <paramref name="A"/> 
    /// and <paramref name="B"/>.<paramref name="B"/> is not transposed.
    /// </summary>
    //---------------------------------------------------------------------------
    /// <param name="A">An m-by-k <see cref="DoubleMatrix"/></param>
    /// <param name="B">A k-by-n <see cref="DoubleMatrix"/></param>
    /// <returns>
    /// The m-by-n matrix result of A times B.
    /// </returns>
    public static DoubleMatrix Product(DoubleMatrix A, DoubleMatrix B) {

      // Inner sizes must agree: a 2 x 3 A needs B to have 3 rows.
      if (A.Cols != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }

      DoubleMatrix P = new DoubleMatrix(A.Rows, B.Cols);

      // Passes m = A.Rows, n = B.Cols and k = B.Rows, with strides, so transposed views or
      // submatrix views work directly.
      DotNetBlas.Product(A.Rows, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
      B.RowStride, B.ColStride, P.DataBlock, P.RowStride, P.ColStride);

      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="DoubleMatrix"/> <paramref name="A"/> Multiply
    /// by <paramref name="B"/>, putting the results in <paramref name="C"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void Product(DoubleMatrix A, DoubleMatrix B, DoubleMatrix C) {

      // C is not resized, so it must already be A.Rows x B.Cols.
      if (A.Cols != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }
      if (C.Rows != A.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, C.Rows, C.Cols);
      }
      if (C.Cols != B.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", B.Rows, B.Cols, C.Rows, C.Cols);
      }
      DotNetBlas.Product(A.Rows, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
        B.RowStride, B.ColStride, C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="DoubleMatrix"/> multiply 
    /// <paramref name="A"/> transpose by <paramref name="B"/>.
    /// Note that <paramref name="A"/> is transposed, not <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix TransposeProduct(DoubleMatrix A, DoubleMatrix B) {

      // A'B pairs A's rows with B's rows. The result is A.Cols x B.Cols.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      DoubleMatrix P = new DoubleMatrix(A.Cols, B.Cols);
      // The shared length passed third is B.Rows.
      DotNetBlas.TransposeProduct(A.Cols, B.Cols,
          B.Rows, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        P.DataBlock, P.RowStride, P.ColStride);
      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="DoubleMatrix"/> <paramref name="A"/> multiply 
    /// <paramref name="B"/> transpose.
    /// Note that <paramref name="B"/> is transposed, not <paramref name="A"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix ProductTranspose(DoubleMatrix A, DoubleMatrix B) {

      // AB' pairs the columns of both. The result is A.Rows x B.Rows, so a 2 x 4 A with a 3 x 4 B
      // gives 2 x 3.
      if (A.Cols != B.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      DoubleMatrix P = new DoubleMatrix(A.Rows, B.Rows);
      // The shared length passed third is A.Cols.
      DotNetBlas.ProductTranspose(A.Rows, B.Rows,
        A.Cols, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        P.DataBlock, P.RowStride, P.ColStride, false);
      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="DoubleMatrix"/> multiply 
    /// <paramref name="A"/> transpose by <paramref name="B"/>, putting the 
    /// results in <paramref name="C"/>.
    /// Note that <paramref name="A"/> is transposed, not <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void TransposeProduct(DoubleMatrix A, DoubleMatrix B, DoubleMatrix C) {

      // Row counts must match, and C must be A.Cols x B.Cols.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      if (A.Cols != C.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, C.Rows);
      }
      if (B.Cols != C.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, B.Cols);
      }
      DotNetBlas.TransposeProduct(A.Cols, B.Cols,
        B.Rows, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="DoubleMatrix"/> <paramref name="A"/> multiply 
    /// <paramref name="B"/> transpose, putting the 
    /// results in <paramref name="C"/>.
    /// Note that <paramref name="B"/> is transposed, not <paramref name="A"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void ProductTranspose(DoubleMatrix A, DoubleMatrix B, DoubleMatrix C) {

      // Column counts must match, and C must be A.Rows x B.Rows.
      if (A.Cols != B.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      if (A.Rows != C.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, C.Rows);
      }
      if (B.Rows != C.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, B.Cols);
      }
      DotNetBlas.ProductTranspose(A.Rows, B.Rows,
        A.Cols, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Solves a system of linear equations A * X = B, 
    /// where A is n x n and X is n x m.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Solve(DoubleMatrix A, DoubleMatrix B) {
      // One factorization serves every column of B.
      DoubleLUFact lu = new DoubleLUFact(A, false);
      return lu.Solve(B);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the inverse of a double <see cref="DoubleMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Inverse(DoubleMatrix A) {
      DoubleLUFact lu = new DoubleLUFact(A, false);
      return lu.Inverse();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Median value of the values in each column of a <see cref="DoubleMatrix"/>, 
    /// ignoring <c>NaN</c>s.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector NaNMedian(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // A column with no non-NaN values makes NaNMedian throw.
      return A.ApplyColumns(NMathFunctions.DoubleNaNMedianFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Median value of the values in each column of a <see cref="DoubleMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Median(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // One median per column. The result has A.Cols entries.
      return A.ApplyColumns(NMathFunctions.DoubleMedianFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Minimum value of the values in each column of a <see cref="DoubleMatrix"/>,
    /// ignoring <c>NaN</c>s.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector NaNMinValue(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      return A.ApplyColumns(NMathFunctions.DoubleNaNMinValueFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Minimum value of the values in each column of a <see cref="DoubleMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector MinValue(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      return A.ApplyColumns(NMathFunctions.DoubleMinValueFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Maximum value of the values in each column of a <see cref="DoubleMatrix"/>,
    /// ignoring <c>NaN</c>s.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector NaNMaxValue(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      return A.ApplyColumns(NMathFunctions.DoubleNaNMaxValueFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Maximum value of the values in each column of a <see cref="DoubleMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector MaxValue(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      return A.ApplyColumns(NMathFunctions.DoubleMaxValueFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Mean value of the values in each column of a <see cref="DoubleMatrix"/>,
    /// ignoring <c>NaN</c>s.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector NaNMean(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // One NaN-skipping mean per column.
      return A.ApplyColumns(NMathFunctions.DoubleNaNMeanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Mean value of the values in each column of a <see cref="DoubleMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Mean(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // Rejected early for zero rows, which would otherwise fail in the vector Mean.
      return A.ApplyColumns(NMathFunctions.DoubleMeanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// <see cref="DoubleMatrix"/> multiply 
    /// <see cref="DoubleVector"/> <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------    
    public static DoubleVector Product(DoubleMatrix A, DoubleVector x) {

      // x pairs with A's columns. The result has A.Rows entries.
      if (A.Cols != x.Length) {
        throw new MismatchedSizeException("Matrix/Vector multiply", A.Cols, x.Length);
      }
      DoubleVector y = new DoubleVector(A.Rows);

      DotNetBlas.Product(A.Rows, A.Cols,
        A.DataBlock, A.RowStride, A.ColStride, x.DataBlock, x.Stride,
        y.DataBlock, y.Stride);

      return y;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Summation of the number of non-<c>NaN</c> values in 
    /// each column of a <see cref="DoubleMatrix"/>.
    /// </summary>
    //--------------------------------------------------------------------------- 
    public static DoubleVector NaNCount(DoubleMatrix A) {
      // One count per column, as doubles.
      return A.ApplyColumns(NMathFunctions.DoubleNaNCountFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Summation of the values in each column of a <see cref="DoubleMatrix"/> 
    /// unless a <c>NaN</c> encountered, in which case <c>NaN</c> is returned.
    /// </summary>
    //--------------------------------------------------------------------------- 
    public static DoubleVector NaNSum(DoubleMatrix A) {
      // Any NaN in a column makes that column's sum NaN.
      return A.ApplyColumns(NMathFunctions.DoubleNaNSumFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    ///    Summation of the values in each column of a <see cref="DoubleMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Sum(DoubleMatrix A) {
      return A.ApplyColumns(NMathFunctions.DoubleSumFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Multiplies the transpose of <paramref name="A"/> by <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector TransposeProduct(DoubleMatrix A, DoubleVector x) {
      // Forms the transpose first, so x.Length must equal A.Rows.
      return Product(Transpose(A), x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Solves a system of linear equations A * x = b, 
    /// where A is n x n and b is n x 1.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Solve(DoubleMatrix A, DoubleVector b) {
      // A fresh factorization on each call.
      DoubleLUFact lu = new DoubleLUFact(A, false);
      return lu.Solve(b);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sum the squares of the elements of a <see cref="DoubleMatrix"/> by each column,
    /// ignoring NaNs.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector NaNSumOfSquares(DoubleMatrix A) {
      return A.ApplyColumns(NMathFunctions.DoubleNaNSumOfSquaresFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sum the squares of the elements of a <see cref="DoubleMatrix"/> by each column.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector SumOfSquares(DoubleMatrix A) {
      return A.ApplyColumns(NMathFunctions.DoubleSumOfSquaresFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Unbiased estimate of the variance of the values in each column of a 
    /// <see cref="DoubleMatrix"/>, ignoring <c>NaN</c>s.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector NaNVariance(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      return A.ApplyColumns(NMathFunctions.DoubleNaNVarianceFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Unbiased estimate of the variances of the values of each column of a 
    /// <see cref="DoubleMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleVector Variance(DoubleMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      return A.ApplyColumns(NMathFunctions.DoubleVarianceFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the determinate of a DoubleMatrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double Determinant(DoubleMatrix A) {
      DoubleLUFact lu = new DoubleLUFact(A, false);
      return lu.Determinant();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Estimates the condition number for a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double ConditionNumber(DoubleMatrix A, NormType norm) {
      // Same factorization as EstimateConditionNumber. Only the flag passed to ConditionNumber
      // differs.
      DoubleLUFact lu = new DoubleLUFact(A, true);
      return lu.ConditionNumber(norm, false);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Estimates the condition number for a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double EstimateConditionNumber(DoubleMatrix A, NormType norm) {
      // The counterpart of ConditionNumber above, with true in place of false.
      DoubleLUFact lu = new DoubleLUFact(A, true);
      return lu.ConditionNumber(norm, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Compute the matrix exponential using algorithm 3
    /// from "Nineteen Dubious Ways to Compute the Exponential of a Matrix, 
    ///  Twenty-Five Years Later," Moler and Van Loan, Aug 2003.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Expm(DoubleMatrix A, double delta) {

      // Only a square matrix has an exponential. Non-square input is rejected before any work is
      // done.
      if (A.Rows != A.Cols) {
        throw new MatrixNotSquareException("Expm(A)", A.Rows, A.Cols);
      }

      // Step 1: Choose integer s=128*2^k, such that ||2^(-s)*A||=|2^(-7-k)*A||<1.
      double a = A.InfinityNorm();
      // k = floor(log2 a) for the infinity norm a. a = 10 gives k = 3, and a = 0.5 gives k = -1.
      int k = (int)Math.Floor(Math.Log(a) / Math.Log(2));
      // s is held at 0 when k is negative, so small matrices are neither scaled nor squared.
      int s = k > 0 ? k : 0;

      // Divides by 2^s. With a = 10 and s = 3 the scaled norm is 1.25.
      DoubleMatrix As_ = A / Math.Pow(2, s);

      // Step 2:choose diagonal Pade approximant of degree m.  
      // Determine m and thereby p such that 
      // |2^(-s)*A|<=eps1/p and 0<=p<=pmax.

      double eps1 = delta;
      // q is the first degree with Eps(q) below delta. The default delta of 1.0e-15 gives q = 6,
      // because Eps(5) is about 7.8e-13 and Eps(6) about 3.4e-16.
      int q = 0; // We calculate the degree with respect to Eps
      // The loop ends only when Eps(q) drops below delta, so delta must be positive.
      while (eps1 >= delta) {
        q++;
        eps1 = Eps(q);
      }

      // Step 3:evaluate R_pq(2^(-s)*A) by finding polynomials N and D such 
      // that R_pq(A) = N(A)\D(A)
      DoubleMatrix D = new DoubleMatrix(A.Rows, A.Cols);
      // D starts as the identity, the degree-0 term.
      D.Diagonal().Set(Slice.All, 1.0);
      // N and X start as copies of the identity and are later updated separately from D.
      DoubleMatrix N = (DoubleMatrix)D.Clone();
      DoubleMatrix X = (DoubleMatrix)D.Clone();
      // c is the coefficient of the current power, starting at 1.
      double c = 1.0;
      // The sign alternates so that D(X) = N(-X).
      double f = -1.0;
      for (int j = 1; j <= q; j++) {
        // c_j = c_(j-1) * (q-j+1) / ((2q-j+1) * j). For q = 6: c1 = 6/12 = 0.5, c2 = 0.5*5/22,
        // about 0.114, and c3 is about 0.0152.
        c = c * (q - j + 1) / ((2 * q - j + 1) * j);
        // X = As_^j after this line. There is one product per degree.
        X = Product(As_, X);
        N += c * X;
        // Odd powers enter D with a negative sign.
        D += f * c * X;
        f = -f;
      }

      // Step 4:
      // Return  R approx e^(2^(-s)*A) = D(2^-sA)^-1N(2^-sA)
      DoubleMatrix R = Solve(D, N);

      // Step 5:
      // Repeated squaring to compute R = R = e^A = (e^(A*2^-s))^2^s
      for (int z = 1; z <= s; z++) {
        // R begins as inv(D)*N from Solve. s squarings raise it to the power 2^s, undoing the
        // scaling by 2^s.
        R = Product(R, R);
      }
      // For s = 0 this is the approximant itself.
      return R;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Computes the matrix exponential using algorithm 3
    /// from "Nineteen Dubious Ways to Compute the Exponential of a Matrix, 
    ///  Twenty-Five Years Later," Moler and Van Loan, Aug 2003; 
    /// using a default delta of 1.0e-15.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Expm(DoubleMatrix A) {
      // The default 1.0e-15 gives degree q = 6: Eps(5), about 7.8e-13, is still above it, and
      // Eps(6), about 3.4e-16, is not.
      return Expm(A, 1.0e-15);
    }

    #endregion

    #region Forwarded common Matrix functions

    /// <summary>
    /// Throws unless A, B and R have one shape and all three share a dense column-major layout with
    /// no offset. Element (i, j) then sits at index i + j*rows in each data array. For a 3 x 2
    /// matrix, element (2, 1) is at 2 + 1*3 = 5. A caller that passes this check can loop over the
    /// three raw arrays with one index.
    /// </summary>
    internal static void CheckForFastElementWiseOp(DoubleMatrix A, DoubleMatrix B, DoubleMatrix R) {
      // A's shape is the reference that B and R are checked against.
      int rows = A.Rows;
      int cols = A.Cols;

      // Shapes are checked before layout, so a size mismatch is reported as such even when the
      // strides are also wrong.
      if (B.Rows != rows || B.Cols != cols) 
        throw new MismatchedSizeException("Fast Element-wise operation", A, B);

      // R must match too, because results are written at the same flat index.
      if (R.Rows != rows || R.Cols != cols) 
        throw new MismatchedSizeException("Fast Element-wise operation", A, R);

      // Only A's block is kept in a local. B's and R's offsets are read directly in the test
      // below.
      DoubleDataBlock DA = A.DataBlock;
      // A non-zero offset would shift every element away from index i + j*rows.
      if (DA.Offset != 0 || B.DataBlock.Offset != 0 || R.DataBlock.Offset != 0)
        throw new ArgumentException("Found non-zero offset in DataBlock.");

      // Row stride 1: consecutive rows of a column are adjacent in memory.
      if (A.RowStride != 1 || B.RowStride != 1 || R.RowStride != 1)
        throw new ArgumentException("Found non-unit row stride in matrix.");

      // Column stride equal to the row count: each column follows the previous one with no gap,
      // which the single flat index needs.
      if (A.ColStride != rows || B.ColStride != rows || R.ColStride != rows)
        throw new ArgumentException("Found invalid column stride in matrix.");
    }

    #endregion

    #region FloatComplex Matrix

    //---------------------------------------------------------------------------
    /// <summary>
    /// Absolute values of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Abs(FloatComplexMatrix A) {
      return A.Apply(FloatComplexAbsFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arguments of the polar form of a complex matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Arg(FloatComplexMatrix A) {
      return A.Apply(FloatComplexArgFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Conj(FloatComplexMatrix A) {
      return A.Apply(FloatComplexConjFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cosine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Cos(FloatComplexMatrix A) {
      return A.Apply(FloatComplexCosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic cosine of a complex matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Cosh(FloatComplexMatrix A) {
      return A.Apply(FloatComplexCoshFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Computes the difference of corresponding columns of the complex matrix.
    /// </summary>
    /// <remarks>
    /// r[i] = v[i] - v[i-1] starting at i=1 and the first row
    /// of the return matrix is always FloatComplex(0,0).
    /// </remarks>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Delta(FloatComplexMatrix A) {
      // Columns are differenced down their rows, so the first row of the result is zero.
      FloatComplexMatrix r = (FloatComplexMatrix)A.Clone();
      for (int i = 0; i < r.Cols; i++) {
        r.Col(i)[Range.All] = Delta(r.Col(i));
      }
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// e, the natural logarithm base, raised to the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Exp(FloatComplexMatrix A) {
      return A.Apply(FloatComplexExpFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Imaginary part of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Imag(FloatComplexMatrix A) {
      return A.Apply(FloatComplexImagFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Natural logarithm of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Log(FloatComplexMatrix A) {
      return A.Apply(FloatComplexLogFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Real part of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatMatrix Real(FloatComplexMatrix A) {
      return A.Apply(FloatComplexRealFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Sin(FloatComplexMatrix A) {
      return A.Apply(FloatComplexSinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Sinh(FloatComplexMatrix A) {
      return A.Apply(FloatComplexSinhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Tangent of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Tan(FloatComplexMatrix A) {
      return A.Apply(FloatComplexTanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic tangent of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Tanh(FloatComplexMatrix A) {
      return A.Apply(FloatComplexTanhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Square root of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Sqrt(FloatComplexMatrix A) {
      return A.Apply(FloatComplexSqrtFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Transpose of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Transpose(FloatComplexMatrix A) {
      return A.Transpose();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a matrix transpose.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix ConjTranspose(FloatComplexMatrix A) {
      return A.ConjTranspose();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Matrix product of two matrices A.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Product(FloatComplexMatrix A, FloatComplexMatrix B) {

      // A.Cols must equal B.Rows.
      if (A.Cols != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }

      FloatComplexMatrix P = new FloatComplexMatrix(A.Rows, B.Cols);

      DotNetBlas.Product(A.Rows, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
      B.RowStride, B.ColStride, P.DataBlock, P.RowStride, P.ColStride);

      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="FloatComplexMatrix"/> multiply 
    /// <paramref name="A"/> by <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void Product(FloatComplexMatrix A, FloatComplexMatrix B,
      FloatComplexMatrix C) {

      // Inner sizes first, then C must be A.Rows x B.Cols.
      if (A.Cols != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }
      if (C.Rows != A.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, C.Rows, C.Cols);
      }
      if (C.Cols != B.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", B.Rows, B.Cols, C.Rows, C.Cols);
      }

      DotNetBlas.Product(A.Rows, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
        B.RowStride, B.ColStride, C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Multiplies the transpose of <paramref name="A"/>
    /// by <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix TransposeProduct(FloatComplexMatrix A, FloatComplexMatrix B) {

      // The result is A.Cols x B.Cols. No conjugation is applied.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      FloatComplexMatrix P = new FloatComplexMatrix(A.Cols, B.Cols);
      DotNetBlas.TransposeProduct(A.Cols, B.Cols,
          B.Rows, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        P.DataBlock, P.RowStride, P.ColStride);
      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="FloatComplexMatrix"/> multiply 
    /// <paramref name="A"/> transpose by <paramref name="B"/>,
    /// putting the results in <paramref name="C"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void TransposeProduct(FloatComplexMatrix A, FloatComplexMatrix B, FloatComplexMatrix C) {

      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      if (A.Cols != C.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, C.Rows);
      }
      if (B.Cols != C.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, B.Cols);
      }
      DotNetBlas.TransposeProduct(A.Cols, B.Cols,
        B.Rows, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="FloatComplexMatrix"/> multiply
    /// <paramref name="A"/> Hermitian transpose by <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix ConjTransposeProduct(FloatComplexMatrix A, FloatComplexMatrix B) {
      // A^H * B: A is conjugated and transposed, so the row counts must match and the result is
      // A.Cols x B.Cols.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }
      FloatComplexMatrix P = new FloatComplexMatrix(A.Cols, B.Cols);

      DotNetBlas.ConjTransposeProduct(A.Cols, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
        B.RowStride, B.ColStride, P.DataBlock, P.RowStride, P.ColStride);

      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="FloatComplexMatrix"/> multiply 
    /// <paramref name="A"/> Hermitian transpose by <paramref name="B"/>,
    /// putting the results in <paramref name="C"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void ConjTransposeProduct(FloatComplexMatrix A, FloatComplexMatrix B, FloatComplexMatrix C) {
      // C must be A.Cols x B.Cols, checked before anything is written.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }
      if (C.Rows != A.Cols || C.Cols != B.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", C.Rows, C.Cols, A.Cols, B.Cols);
      }
      DotNetBlas.ConjTransposeProduct(A.Cols, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
        B.RowStride, B.ColStride, C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises the elements of <paramref name="A"/> to <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Pow(FloatComplexMatrix A, FloatComplex x) {
      return A.Apply(FloatComplexPowFunction, x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Raises the elements of <paramref name="A"/> to <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Pow(FloatComplexMatrix A, int x) {
      return A.Apply(FloatComplexPow2Function, x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Mean value of the values in each column of a <see cref="FloatComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Mean(FloatComplexMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // The length of each column is its row count, checked above to be positive.
      return A.ApplyColumns(FloatComplexMeanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Multiplies <paramref name="A"/> times the vector <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------    
    public static FloatComplexVector Product(FloatComplexMatrix A, FloatComplexVector x) {

      // x.Length must equal A.Cols. The result has A.Rows entries.
      if (A.Cols != x.Length) {
        throw new MismatchedSizeException("Matrix/Vector multiply", A.Cols, x.Length);
      }
      FloatComplexVector y = new FloatComplexVector(A.Rows);

      DotNetBlas.Product(A.Rows, A.Cols,
        A.DataBlock, A.RowStride, A.ColStride, x.DataBlock, x.Stride,
        y.DataBlock, y.Stride);

      return y;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The sums of the elements in each column of a <see cref="FloatComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Sum(FloatComplexMatrix A) {
      // One complex sum per column.
      return A.ApplyColumns(FloatComplexSumFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Multiplies the transpose of <paramref name="A"/> by <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector TransposeProduct(FloatComplexMatrix A, FloatComplexVector x) {
      // Plain transpose without conjugation, built before the product.
      return Product(Transpose(A), x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Multiplies conjugate transpose of <paramref name="A"/>
    /// and <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector ConjTransposeProduct(FloatComplexMatrix A, FloatComplexVector x) {
      // x pairs with A's rows, so x.Length must equal A.Rows and the result has A.Cols entries.
      if (A.Rows != x.Length) {
        throw new MismatchedSizeException("Conjugate Transpose Matrix/Vector multiply", A.Cols, x.Length);
      }
      FloatComplexVector y = new FloatComplexVector(A.Cols);

      // A's own rows and columns are passed. The conjugate transpose happens inside the call,
      // without building A^H.
      DotNetBlas.ConjTransposeProduct(A.Rows, A.Cols,
          A.DataBlock, A.RowStride, A.ColStride, x.DataBlock, x.Stride,
          y.DataBlock, y.Stride);
      return y;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Solves a system of linear equations A * x = b, 
    /// where A is n x n and b is n x 1.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Solve(FloatComplexMatrix A, FloatComplexVector b) {
      // Factors A for this one solve.
      FloatComplexLUFact lu = new FloatComplexLUFact(A, false);
      return lu.Solve(b);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Solves a system of linear equations A * X = B, 
    /// where A is n x n and X is n x m.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Solve(FloatComplexMatrix A, FloatComplexMatrix B) {
      // All columns of B share one factorization.
      FloatComplexLUFact lu = new FloatComplexLUFact(A, false);
      return lu.Solve(B);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the inverse of a <see cref="FloatComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Inverse(FloatComplexMatrix A) {
      FloatComplexLUFact lu = new FloatComplexLUFact(A, false);
      return lu.Inverse();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the determinate of a FloatComplexMatrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplex Determinant(FloatComplexMatrix A) {
      FloatComplexLUFact lu = new FloatComplexLUFact(A, false);
      return lu.Determinant();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The sum of the squares of the values of each column of a 
    /// <see cref="FloatComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector SumOfSquares(FloatComplexMatrix A) {
      return A.ApplyColumns(FloatComplexSumOfSquaresFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Unbiased estimate of the variances of the values of each column of a 
    /// <see cref="FloatComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexVector Variance(FloatComplexMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // One variance per column.
      return A.ApplyColumns(FloatComplexVarianceFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Estimates the condition number for a FloatComplexMatrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float ConditionNumber(FloatComplexMatrix A, NormType norm) {
      // Only the second ConditionNumber argument differs from the estimating overload.
      FloatComplexLUFact lu = new FloatComplexLUFact(A, true);
      return lu.ConditionNumber(norm, false);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Estimates the condition number for a FloatComplexMatrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static float EstimateConditionNumber(FloatComplexMatrix A, NormType norm) {
      // The same factorization, with true passed to ConditionNumber.
      FloatComplexLUFact lu = new FloatComplexLUFact(A, true);
      return lu.ConditionNumber(norm, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Compute the matrix exponential using algorithm 3
    /// from "Nineteen Dubious Ways to Compute the Exponential of a Matrix, 
    ///  Twenty-Five Years Later," Moler and Van Loan, Aug 2003.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Expm(FloatComplexMatrix A, float delta) {

      // Only square matrices are accepted.
      if (A.Rows != A.Cols) {
        throw new MatrixNotSquareException("Expm(A)", A.Rows, A.Cols);
      }

      // Step 1: Choose integer s=128*2^k, such that ||2^(-s)*A||=|2^(-7-k)*A||<1.
      double a = A.InfinityNorm();
      // k = floor(log2 a) of the infinity norm. a = 3 gives k = 1.
      int k = (int)Math.Floor(Math.Log(a) / Math.Log(2));
      // A negative k is held at 0, so there is no scaling and no squaring.
      int s = k > 0 ? k : 0;

      // The scaling divisor is 2^s given as the complex number 2^s + 0i.
      FloatComplexMatrix As_ = A / new FloatComplex(Math.Pow(2, s), 0);

      // Step 2:choose diagonal Pade approximant of degree m.  
      // Determine m and thereby p such that 
      // |2^(-s)*A|<=eps1/p and 0<=p<=pmax.

      double eps1 = delta;
      // The float default of 1.0e-8 gives q = 4: Eps(3) is about 1.24e-6 and Eps(4) about 1.23e-9.
      int q = 0; // We calculate the degree with respect to Eps
      // delta must be positive for this loop to end.
      while (eps1 >= delta) {
        q++;
        eps1 = Eps(q);
      }

      // Step 3:evaluate R_pq(2^(-s)*A) by finding polynomials N and D such 
      // that R_pq(A) = N(A)\D(A)
      FloatComplexMatrix D = new FloatComplexMatrix(A.Rows, A.Cols);
      // Identity start for D, which N and X then copy.
      D.Diagonal().Set(Slice.All, 1.0f);
      FloatComplexMatrix N = (FloatComplexMatrix)D.Clone();
      FloatComplexMatrix X = (FloatComplexMatrix)D.Clone();
      // c is the coefficient of the current power, starting at 1.
      float c = 1.0f;
      // f alternates sign, so that D(X) = N(-X).
      int f = -1;
      for (int j = 1; j <= q; j++) {
        // Same recurrence as the real overloads. c first keeps the arithmetic in float.
        c = c * (q - j + 1) / ((2 * q - j + 1) * j);
        // X steps to the next power of the scaled matrix.
        X = Product(As_, X);
        N += c * X;
        // Odd powers enter D negated.
        D += f * c * X;
        f = -f;
      }

      // Step 4:
      // Return  R approx e^(2^(-s)*A) = D(2^-sA)^-1N(2^-sA)
      FloatComplexMatrix R = Solve(D, N);

      // Step 5:
      // Repeated squaring to compute R = R = e^A = (e^(A*2^-s))^2^s
      for (int z = 1; z <= s; z++) {
        // s squarings of inv(D)*N undo the division by 2^s.
        R = Product(R, R);
      }

      // Return result.
      return R;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Computes the matrix exponential using algorithm 3
    /// from "Nineteen Dubious Ways to Compute the Exponential of a Matrix, 
    ///  Twenty-Five Years Later," Moler and Van Loan, Aug 2003; 
    /// using a default delta of 1.0e-8.
    /// </summary>
    //---------------------------------------------------------------------------
    public static FloatComplexMatrix Expm(FloatComplexMatrix A) {
      // 1.0e-8f gives q = 4, as for the FloatMatrix overload.
      return Expm(A, 1.0e-8f);
    }

    #endregion

    #region DoubleComplex Matrix

    //---------------------------------------------------------------------------
    /// <summary>
    /// Absolute values of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Abs(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexAbsFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Arguments of the polar form of a complex matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Arg(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexArgFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Conj(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexConjFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Cosine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Cos(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexCosFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic cosine of a complex matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Cosh(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexCoshFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Computes the difference of corresponding columns of the DoubleComplex matrix.
    /// </summary>
    /// <remarks>
    /// r[i] = v[i] - v[i-1] starting at i=1 and the first row
    /// of the return matrix is always DoubleComplex(0,0).
    /// </remarks>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Delta(DoubleComplexMatrix A) {
      // Differences run down each column of a clone. A is unchanged.
      DoubleComplexMatrix r = (DoubleComplexMatrix)A.Clone();
      for (int i = 0; i < r.Cols; i++) {
        r.Col(i)[Range.All] = Delta(r.Col(i));
      }
      return r;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// e, the natural logarithm base, raised to the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Exp(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexExpFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Imaginary part of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Imag(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexImagFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Natural logarithm of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Log(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexLogFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Real part of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix Real(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexRealFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Sin(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexSinFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic sine of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Sinh(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexSinhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Tangent of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Tan(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexTanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Hyperbolic tangent of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Tanh(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexTanhFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Square root of the elements of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Sqrt(DoubleComplexMatrix A) {
      return A.Apply(DoubleComplexSqrtFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Transpose of a matrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Transpose(DoubleComplexMatrix A) {
      return A.Transpose();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Conjugate of a matrix transpose.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix ConjTranspose(DoubleComplexMatrix A) {
      return A.ConjTranspose();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Matrix product of two matrices A.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Product(DoubleComplexMatrix A, DoubleComplexMatrix B) {

      // Inner sizes must agree before the result is allocated.
      if (A.Cols != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }

      DoubleComplexMatrix P = new DoubleComplexMatrix(A.Rows, B.Cols);

      DotNetBlas.Product(A.Rows, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
      B.RowStride, B.ColStride, P.DataBlock, P.RowStride, P.ColStride);

      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="DoubleComplexMatrix"/> multiply 
    /// <paramref name="A"/> by <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void Product(DoubleComplexMatrix A, DoubleComplexMatrix B,
      DoubleComplexMatrix C) {

      // C is not resized, so it must already be A.Rows x B.Cols.
      if (A.Cols != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }
      if (C.Rows != A.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, C.Rows, C.Cols);
      }
      if (C.Cols != B.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", B.Rows, B.Cols, C.Rows, C.Cols);
      }

      DotNetBlas.Product(A.Rows, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
        B.RowStride, B.ColStride, C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Multiplies the transpose of <paramref name="A"/>
    /// by <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix TransposeProduct(DoubleComplexMatrix A, DoubleComplexMatrix B) {

      // Transpose without conjugation. The result is A.Cols x B.Cols.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      DoubleComplexMatrix P = new DoubleComplexMatrix(A.Cols, B.Cols);
      DotNetBlas.TransposeProduct(A.Cols, B.Cols,
          B.Rows, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        P.DataBlock, P.RowStride, P.ColStride);
      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="DoubleComplexMatrix"/> multiply 
    /// <paramref name="A"/> transpose by <paramref name="B"/>,
    /// putting the results in <paramref name="C"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void TransposeProduct(DoubleComplexMatrix A, DoubleComplexMatrix B, DoubleComplexMatrix C) {

      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Rows, B.Rows);
      }
      if (A.Cols != C.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, C.Rows);
      }
      if (B.Cols != C.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix transpose multiply", A.Cols, B.Cols);
      }
      DotNetBlas.TransposeProduct(A.Cols, B.Cols,
        B.Rows, A.DataBlock, A.RowStride, A.ColStride,
        B.DataBlock, B.RowStride, B.ColStride,
        C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="DoubleComplexMatrix"/> multiply
    /// <paramref name="A"/> Hermitian transpose by <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix ConjTransposeProduct(DoubleComplexMatrix A, DoubleComplexMatrix B) {
      // A^H * B needs A.Rows equal to B.Rows.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }
      DoubleComplexMatrix P = new DoubleComplexMatrix(A.Cols, B.Cols);

      DotNetBlas.ConjTransposeProduct(A.Cols, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
        B.RowStride, B.ColStride, P.DataBlock, P.RowStride, P.ColStride);

      return P;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="DoubleComplexMatrix"/> multiply 
    /// <paramref name="A"/> Hermitian transpose by <paramref name="B"/>,
    /// putting the results in <paramref name="C"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void ConjTransposeProduct(DoubleComplexMatrix A, DoubleComplexMatrix B, DoubleComplexMatrix C) {
      // C must be A.Cols x B.Cols before the call.
      if (A.Rows != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }
      if (C.Rows != A.Cols || C.Cols != B.Cols) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", C.Rows, C.Cols, A.Cols, B.Cols);
      }
      DotNetBlas.ConjTransposeProduct(A.Cols, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
        B.RowStride, B.ColStride, C.DataBlock, C.RowStride, C.ColStride, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Mean value of the values in each column of a <see cref="DoubleComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Mean(DoubleComplexMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // Complex mean per column. The result has A.Cols entries.
      return A.ApplyColumns(DoubleComplexMeanFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Multiplies <paramref name="A"/> times the vector <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------    
    public static DoubleComplexVector Product(DoubleComplexMatrix A, DoubleComplexVector x) {

      // x must have A.Cols entries.
      if (A.Cols != x.Length) {
        throw new MismatchedSizeException("Matrix/Vector multiply", A.Cols, x.Length);
      }
      DoubleComplexVector y = new DoubleComplexVector(A.Rows);

      DotNetBlas.Product(A.Rows, A.Cols,
        A.DataBlock, A.RowStride, A.ColStride, x.DataBlock, x.Stride,
        y.DataBlock, y.Stride);

      return y;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The sums of the elements in each column of a <see cref="DoubleComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Sum(DoubleComplexMatrix A) {
      // Complex sum per column.
      return A.ApplyColumns(DoubleComplexSumFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Multiplies the transpose of <paramref name="A"/> by <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector TransposeProduct(DoubleComplexMatrix A, DoubleComplexVector x) {
      // Plain transpose, not conjugated. x must have A.Rows entries.
      return Product(Transpose(A), x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Multiplies conjugate transpose of <paramref name="A"/>
    /// and <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector ConjTransposeProduct(DoubleComplexMatrix A, DoubleComplexVector x) {
      // x must have A.Rows entries, and the result has A.Cols.
      if (A.Rows != x.Length) {
        throw new MismatchedSizeException("Conjugate Transpose Matrix/Vector multiply", A.Cols, x.Length);
      }
      DoubleComplexVector y = new DoubleComplexVector(A.Cols);

      // The conjugate transpose is applied inside the call. A^H is never built.
      DotNetBlas.ConjTransposeProduct(A.Rows, A.Cols,
          A.DataBlock, A.RowStride, A.ColStride, x.DataBlock, x.Stride,
          y.DataBlock, y.Stride);
      return y;
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="DoubleComplexMatrix"/>Raises the elements of <paramref name="A"/>
    /// to <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Pow(DoubleComplexMatrix A, DoubleComplex x) {
      return A.Apply(DoubleComplexPowFunction, x);
    }

    //---------------------------------------------------------------------------
    /// <summary> 
    /// <see cref="DoubleComplexMatrix"/>Raises the elements of <paramref name="A"/>
    /// to <paramref name="x"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Pow(DoubleComplexMatrix A, int x) {
      return A.Apply(DoubleComplexPow2Function, x);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Solves a system of linear equations A * x = b, 
    /// where A is n x n and b is n x 1.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Solve(DoubleComplexMatrix A, DoubleComplexVector b) {
      // Factors A for this one right-hand side.
      DoubleComplexLUFact lu = new DoubleComplexLUFact(A, false);
      return lu.Solve(b);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Solves a system of linear equations A * X = B, 
    /// where A is n x n and X is n x m.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Solve(DoubleComplexMatrix A, DoubleComplexMatrix B) {
      // All columns of B are solved from one factorization.
      DoubleComplexLUFact lu = new DoubleComplexLUFact(A, false);
      return lu.Solve(B);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the inverse of a <see cref="DoubleComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Inverse(DoubleComplexMatrix A) {
      DoubleComplexLUFact lu = new DoubleComplexLUFact(A, false);
      return lu.Inverse();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Returns the determinate of a DoubleComplexMatrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplex Determinant(DoubleComplexMatrix A) {
      DoubleComplexLUFact lu = new DoubleComplexLUFact(A, false);
      return lu.Determinant();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// The sum of the squares of the values of each column of a 
    /// <see cref="DoubleComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector SumOfSquares(DoubleComplexMatrix A) {
      return A.ApplyColumns(DoubleComplexSumOfSquaresFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Unbiased estimate of the variances of the values of each column of a 
    /// <see cref="DoubleComplexMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexVector Variance(DoubleComplexMatrix A) {
      if (A.Rows <= 0) {
        throw new InvalidArgumentException("Matrix must have positive number of rows.");
      }
      // Complex variance per column, after the row check.
      return A.ApplyColumns(DoubleComplexVarianceFunction);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Estimates the condition number for a DoubleComplexMatrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double ConditionNumber(DoubleComplexMatrix A, NormType norm) {
      // Only the second ConditionNumber argument differs from EstimateConditionNumber.
      DoubleComplexLUFact lu = new DoubleComplexLUFact(A, true);
      return lu.ConditionNumber(norm, false);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Estimates the condition number for a DoubleComplexMatrix.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double EstimateConditionNumber(DoubleComplexMatrix A, NormType norm) {
      // The same factorization as ConditionNumber, with true passed instead of false.
      DoubleComplexLUFact lu = new DoubleComplexLUFact(A, true);
      return lu.ConditionNumber(norm, true);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Compute the matrix exponential using algorithm 3
    /// from "Nineteen Dubious Ways to Compute the Exponential of a Matrix, 
    ///  Twenty-Five Years Later," Moler and Van Loan, Aug 2003.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Expm(DoubleComplexMatrix A, double delta) {

      // Only square matrices are accepted.
      if (A.Rows != A.Cols) {
        throw new MatrixNotSquareException("Expm(A)", A.Rows, A.Cols);
      }

      // Step 1: Choose integer s=128*2^k, such that ||2^(-s)*A||=|2^(-7-k)*A||<1.
      double a = A.InfinityNorm();
      // k = floor(log2 a) of the infinity norm.
      int k = (int)Math.Floor(Math.Log(a) / Math.Log(2));
      // s = max(k, 0). A small matrix is not rescaled.
      int s = k > 0 ? k : 0;

      // Divides every element by 2^s, given as a complex value.
      DoubleComplexMatrix As_ = A / (DoubleComplex)Math.Pow(2, s);

      // Step 2:choose diagonal Pade approximant of degree m.  
      // Determine m and thereby p such that 
      // |2^(-s)*A|<=eps1/p and 0<=p<=pmax.

      double eps1 = delta;
      // The default 1.0e-15 gives q = 6.
      int q = 0; // We calculate the degree with respect to Eps
      // delta must be positive for this loop to end.
      while (eps1 >= delta) {
        q++;
        eps1 = Eps(q);
      }

      // Step 3:evaluate R_pq(2^(-s)*A) by finding polynomials N and D such 
      // that R_pq(A) = N(A)\D(A)
      DoubleComplexMatrix D = new DoubleMatrix(A.Rows, A.Cols);
      // Sets the diagonal to 1, so D starts as the identity.
      D.Diagonal().Set(Slice.All, 1.0);
      DoubleComplexMatrix N = (DoubleComplexMatrix)D.Clone();
      DoubleComplexMatrix X = (DoubleComplexMatrix)D.Clone();
      // c is the coefficient of the current power, starting at 1.
      double c = 1.0;
      // f alternates sign, so odd powers enter D negated.
      double f = -1.0;
      for (int j = 1; j <= q; j++) {
        // Coefficient recurrence c_j = c_(j-1) * (q-j+1) / ((2q-j+1) * j), evaluated in double.
        c = c * (q - j + 1) / ((2 * q - j + 1) * j);
        // X steps to the next power of the scaled matrix.
        X = Product(As_, X);
        N += c * X;
        // Odd powers are negated in D.
        D += f * c * X;
        f = -f;
      }

      // Step 4:
      // Return  R approx e^(2^(-s)*A) = D(2^-sA)^-1N(2^-sA)
      DoubleComplexMatrix R = Solve(D, N);

      // Step 5:
      // Repeated squaring to compute R = R = e^A = (e^(A*2^-s))^2^s
      for (int z = 1; z <= s; z++) {
        // Repeated squaring raises the approximant to the power 2^s.
        R = Product(R, R);
      }

      // Return result.
      return R;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Computes the matrix exponential using algorithm 3
    /// from "Nineteen Dubious Ways to Compute the Exponential of a Matrix, 
    ///  Twenty-Five Years Later," Moler and Van Loan, Aug 2003; 
    /// using a default delta of 1.0e-15.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleComplexMatrix Expm(DoubleComplexMatrix A) {
      // 1.0e-15 gives q = 6, as for the DoubleMatrix overload.
      return Expm(A, 1.0e-15);
    }

    #endregion

    #region OneVariableFunction Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// <c>Pow</c> multiplies a <see cref="OneVariableFunction"/>'s answer
    /// against itself repeatedly.
    /// </summary>
    //---------------------------------------------------------------------------
    public static OneVariableFunction Pow(OneVariableFunction f, double s) {
      // s can be any real exponent, not just a repeat count. Each evaluation is Math.Pow(f(x), s),
      // so a negative f(x) with a fractional s gives NaN.
      OneVariableFunctionScalarPow p = new OneVariableFunctionScalarPow(f, s);
      // The helper's Evaluate method becomes the new function's delegate.
      return new OneVariableFunction(new DoubleUnaryFunction(p.Evaluate));
    }

    #endregion

    #region Boolean Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Logical negation of a boolean.
    /// </summary>
    //---------------------------------------------------------------------------
    public static bool Not(bool b) {
      return !b;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Logical or of two booleans.
    /// </summary>
    //---------------------------------------------------------------------------
    public static bool Or(bool b1, bool b2) {
      // Both values are already evaluated when this runs through a delegate, so || cannot skip any
      // work here.
      return b1 || b2;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Logical and of two booleans.
    /// </summary>
    //---------------------------------------------------------------------------
    public static bool And(bool b1, bool b2) {
      return b1 && b2;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Logical exclusive or of two booleans.
    /// </summary>
    //---------------------------------------------------------------------------
    public static bool Xor(bool b1, bool b2) {
      // For bools, != is true exactly when one operand is true: Xor(true, false) is true and
      // Xor(true, true) is false.
      return b1 != b2;
    }

    #endregion

    #region Miscellaneous Matrix Functions

    //---------------------------------------------------------------------------
    /// <summary>
    /// Projection matrix <c>A*inv(A'*A)*A'</c> onto the column space of
    /// <paramref name="A"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix GetProjectionMatrix(DoubleMatrix A) {
      // For an m x n A, A'A is n x n. It is invertible only when A's columns are linearly
      // independent.
      DoubleMatrix gram = TransposeProduct(A, A);
      DoubleMatrix gramInverse = Inverse(gram);
      // The result is m x m, symmetric, and satisfies P*P = P. For A = [1; 1], A'A = 2 and every
      // entry of P is 0.5.
      return Product(Product(A, gramInverse), A.Transpose());
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Frobenius norm of a <see cref="DoubleMatrix"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double FrobNorm(DoubleMatrix A) {
      return DotNetBlas.FrobNorm(A.Rows, A.Cols, A.Rows, A.DataBlock);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Square of the Frobenius norm of the difference of <paramref name="A"/>
    /// and <paramref name="B"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static double FrobNormDiffSqr(DoubleMatrix A, DoubleMatrix B) {
      if (A.Rows != B.Rows || A.Cols != B.Cols) {
        throw new MismatchedSizeException("FrobNormDiffSqr", A, B);
      }
      double sum = 0.0;
      // Sums squared element differences row by row, building one difference row at a time rather
      // than a whole matrix. A = [1, 2] and B = [0, 0] give 1 + 4 = 5.
      for (int i = 0; i < A.Rows; i++) {
        sum += (A.Row(i) - B.Row(i)).TwoNormSquared();
      }
      return sum;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Creates a matrix made of <paramref name="m"/> by <paramref name="n"/>
    /// copies of <paramref name="A"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix RepMat(DoubleMatrix A, int m, int n) {
      // The result has m times as many rows and n times as many columns: a 2 x 3 A with m = 2 and
      // n = 3 gives 4 x 9.
      DoubleMatrix result = new DoubleMatrix(A.Rows * m, A.Cols * n);
      // Fills the new matrix through the checked overload.
      RepMat(A, m, n, result);
      return result;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Fills <paramref name="Dest"/> with <paramref name="m"/> by <paramref name="n"/>
    /// copies of <paramref name="Src"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void RepMat(DoubleMatrix Src, int m, int n, DoubleMatrix Dest) {
      // Checked before the size test, so a zero or negative multiple gets its own message.
      if (m <= 0 || n <= 0) {
        throw new InvalidArgumentException("Multiples must be greater than or equal to one.");
      }
      // Dest must already have exactly the tiled size. It is filled, not resized.
      if (Dest.Rows != m * Src.Rows || Dest.Cols != Src.Cols * n) {
        throw new MismatchedSizeException("RepMat", Src, Dest);
      }
      // Row stride 1, column stride equal to Rows and a zero offset, in both Src and Dest, mean the
      // columns lie back to back from index 0, so whole columns can be block-copied. Any other
      // layout takes the slower slice path.
      if (Src.RowStride == 1 && Src.ColStride == Src.Rows && Src.DataBlock.Offset == 0 &&
        Dest.RowStride == 1 && Dest.ColStride == Dest.Rows && Dest.DataBlock.Offset == 0) {
        RepMatCompactStrides(Src, m, n, Dest);
        return;
      }
      // Block-by-block copy through slices, which works for any stride.
      RepMatHelper(Src, Dest);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Fills <paramref name="B"/> with copies of <paramref name="A"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void RepMat(DoubleMatrix A, DoubleMatrix B) {
      // B's sizes must be whole multiples of A's; the multiples are not passed in. If A has zero
      // rows or columns, % throws DivideByZeroException.
      if (B.Rows % A.Rows != 0 || B.Cols % A.Cols != 0) {
        throw new InvalidArgumentException("Destination matrix does not have a valid size.");
      }
      // B may hold any whole number of copies in each direction, including one.
      RepMatHelper(A, B);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Creates a matrix made of <paramref name="m"/> by <paramref name="n"/>
    /// copies of the row vector <paramref name="v"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix RepMat(DoubleVector v, int m, int n) {
      // The matrix built from v is transposed before tiling, so each copy lays v out as one row.
      return RepMat(new DoubleMatrix(v).Transpose(), m, n);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Fills <paramref name="A"/> with copies of the row vector <paramref name="v"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static void RepMat(DoubleVector v, DoubleMatrix A) {
      // Same transpose as above, then B's size decides how many copies fit.
      RepMat(new DoubleMatrix(v).Transpose(), A);
    }

    /// <summary>
    /// Assigns A into each A.Rows x A.Cols block of B, top to bottom, then left to right. Callers
    /// ensure B's sizes are whole multiples of A's, so every block fits exactly.
    /// </summary>
    private static void RepMatHelper(DoubleMatrix A, DoubleMatrix B) {
      // Two slice objects are reused for every block. Set moves the start each time and keeps the
      // count at A.Rows or A.Cols with step 1.
      Slice rows = new Slice(0, 1);
      Slice cols = new Slice(0, 1);
      // i steps by whole blocks, so it lands only on block boundaries.
      for (int i = 0; i < B.Rows; i += A.Rows) {
        rows.Set(i, A.Rows, 1);
        for (int j = 0; j < B.Cols; j += A.Cols) {
          cols.Set(j, A.Cols, 1);
          // Block assignment copies A's values into this view of B.
          B[rows, cols] = A;
        }
      }
    }

    /// <summary>
    /// Writes B's data array straight through in column-major order. Each output column is m
    /// stacked copies of one source column, and the block of all source columns repeats n times.
    /// For a 2 x 1 A = [a; b] with m = 2 and n = 2, B's data becomes [a, b, a, b, a, b, a, b], a 4
    /// x 2 matrix.
    /// </summary>
    private static void RepMatCompactStrides(DoubleMatrix A, int m, int n, DoubleMatrix B) {
      // Repeats the caller's size check, so this helper enforces its own precondition.
      if (B.Rows != m * A.Rows || B.Cols != A.Cols * n) {
        throw new MismatchedSizeException("RepMat", A, B);
      }
      // destIndex only moves forward, by A.Rows per copy, and ends at m*A.Rows * n*A.Cols, the
      // full size of B.
      int destIndex = 0;
      int srcIndex = 0;
      // Both arrays are indexed from 0 with columns laid end to end. That is the layout the
      // compact-stride test in the caller selects for the source.
      double[] src = A.DataBlock.Data;
      double[] dest = B.DataBlock.Data;
      // Outer loop: one pass over all source columns for each horizontal copy.
      for (int colCopy = 0; colCopy < n; colCopy++) {
        for (int col = 0; col < A.Cols; col++) {
          // Column col of A starts at col * A.Rows in the compact layout.
          srcIndex = col * A.Rows;
          for (int rowCopy = 0; rowCopy < m; rowCopy++) {
            // Each copy moves one whole source column. The m copies of it go one after another,
            // down a single destination column.
            Array.Copy(src, srcIndex, dest, destIndex, A.Rows);
            destIndex += A.Rows;
          }
        }
      }
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Matrix product of <paramref name="A"/> and <paramref name="B"/>, computed
    /// into a result matrix initialized with the constant <paramref name="c"/>.
    /// </summary>
    //---------------------------------------------------------------------------
    public static DoubleMatrix ProductPlusConst(DoubleMatrix A, DoubleMatrix B, double c) {
      // A.Cols must equal B.Rows. The result is A.Rows x B.Cols.
      if (A.Cols != B.Rows) {
        throw new MismatchedSizeException("Matrix/Matrix multiply", A.Rows, A.Cols, B.Rows, B.Cols);
      }
      // Per the summary, every entry of P starts at c before the product is computed into it.
      DoubleMatrix P = new DoubleMatrix(A.Rows, B.Cols, c);
      DotNetBlas.Product(A.Rows, B.Cols, B.Rows,
        A.DataBlock, A.RowStride, A.ColStride, B.DataBlock,
        B.RowStride, B.ColStride, P.DataBlock, P.RowStride, P.ColStride);
      return P;
    }

    #endregion

    #region Copy functions

    /// <summary>
    /// Copies into a new matrix, scanning row by row, and throws at the first NaN found, naming its
    /// row and column. Infinities are copied. A is never changed, and no copy is returned once a
    /// NaN is hit.
    /// </summary>
    internal static FloatMatrix CopyWithNoNaN(FloatMatrix A) {
      FloatMatrix copy = new FloatMatrix(A.Rows, A.Cols);
      for (int i = 0; i < A.Rows; i++) {
        for (int j = 0; j < A.Cols; j++) {
          float value = A[i, j];
          // Only NaN is rejected. Positive and negative infinity pass through.
          if (float.IsNaN(value)) {
            throw new InvalidArgumentException(
              string.Format("NaN not allowed in matrix at row {0}, column {1}.", i, j));
          }
          copy[i, j] = value;
        }
      }
      return copy;
    }

    /// <summary>
    /// A complex value is rejected when either of its parts is NaN.
    /// </summary>
    internal static FloatComplexMatrix CopyWithNoNaN(FloatComplexMatrix A) {
      FloatComplexMatrix copy = new FloatComplexMatrix(A.Rows, A.Cols);
      for (int i = 0; i < A.Rows; i++) {
        for (int j = 0; j < A.Cols; j++) {
          FloatComplex value = A[i, j];
          // One NaN in either the real or the imaginary part is enough to reject the value.
          if (float.IsNaN(value.Real) || float.IsNaN(value.Imag)) {
            throw new InvalidArgumentException(
              string.Format("NaN not allowed in matrix at row {0}, column {1}.", i, j));
          }
          copy[i, j] = value;
        }
      }
      return copy;
    }

    /// <summary>
    /// Same row-by-row scan as the float overload. The error names the first NaN position in that
    /// order.
    /// </summary>
    internal static DoubleMatrix CopyWithNoNaN(DoubleMatrix A) {
      DoubleMatrix copy = new DoubleMatrix(A.Rows, A.Cols);
      for (int i = 0; i < A.Rows; i++) {
        for (int j = 0; j < A.Cols; j++) {
          double value = A[i, j];
          if (double.IsNaN(value)) {
            throw new InvalidArgumentException(
              string.Format("NaN not allowed in matrix at row {0}, column {1}.", i, j));
          }
          copy[i, j] = value;
        }
      }
      return copy;
    }

    /// <summary>
    /// Either part being NaN rejects the element.
    /// </summary>
    internal static DoubleComplexMatrix CopyWithNoNaN(DoubleComplexMatrix A) {
      DoubleComplexMatrix copy = new DoubleComplexMatrix(A.Rows, A.Cols);
      for (int i = 0; i < A.Rows; i++) {
        for (int j = 0; j < A.Cols; j++) {
          DoubleComplex value = A[i, j];
          if (double.IsNaN(value.Real) || double.IsNaN(value.Imag)) {
            throw new InvalidArgumentException(
              string.Format("NaN not allowed in matrix at row {0}, column {1}.", i, j));
          }
          copy[i, j] = value;
        }
      }
      return copy;
    }

    #endregion

    #region Private classes

    /// <summary>
    /// Orders row vectors by their value in column col_, ascending, with NaN keys last, using the
    /// same rules as DoubleCompareWithNaNs. Both objects must be DoubleVector, or the casts throw
    /// InvalidCastException.
    /// </summary>
    internal class DoubleCompareVectorsByColumn : IComparer {
      private int col_;

      /// <summary>
      /// col_ is fixed when the comparer is created and applies to every comparison in one sort.
      /// </summary>
      public DoubleCompareVectorsByColumn(int c) {
        col_ = c;
      }
      #region IComparer Members

      public int Compare(object x, object y) {
        DoubleVector a1 = (DoubleVector)x;
        DoubleVector a2 = (DoubleVector)y;
        // Only the key column is read. Rows with equal keys compare as 0 whatever their other
        // values.
        double d1 = a1[col_];
        double d2 = a2[col_];
        // A NaN key sorts after any numeric key and ties with another NaN key.
        if (Double.IsNaN(d1)) {
          if (Double.IsNaN(d2)) return 0;
          else return 1;
        }

        // Only d2 can be NaN here, so the first row goes before it.
        if (Double.IsNaN(d2)) {
          if (Double.IsNaN(d1)) return 0;
          else return -1;
        }

        // Numeric order of the keys. 0.0 and -0.0 tie.
        if (d1 != d2) return (d1 < d2) ? -1 : 1;
        return 0;
      }

      #endregion
    }

    /// <summary>
    /// Float form of DoubleCompareVectorsByColumn. Both objects must be FloatVector, and rows with
    /// NaN keys go last.
    /// </summary>
    internal class FloatCompareVectorsByColumn : IComparer {
      private int col_;

      /// <summary>
      /// col_ is fixed when the comparer is created.
      /// </summary>
      public FloatCompareVectorsByColumn(int c) {
        col_ = c;
      }
      #region IComparer Members

      public int Compare(object x, object y) {
        FloatVector a1 = (FloatVector)x;
        FloatVector a2 = (FloatVector)y;
        // Only the key column is read. Rows with equal keys compare as 0.
        float d1 = a1[col_];
        float d2 = a2[col_];
        // A NaN key goes after any numeric key and ties with another NaN key.
        if (float.IsNaN(d1)) {
          if (float.IsNaN(d2)) return 0;
          else return 1;
        }

        // Only d2 can be NaN here, so the first row goes before it.
        if (float.IsNaN(d2)) {
          if (float.IsNaN(d1)) return 0;
          else return -1;
        }

        // Numeric order of the keys.
        if (d1 != d2) return (d1 < d2) ? -1 : 1;
        return 0;
      }

      #endregion
    }

    /// <summary>
    /// Orders doubles ascending, with every NaN after every number and all NaNs equal to each
    /// other. Array.Sort hands the values to this non-generic comparer boxed. Unboxing needs an
    /// exact double, so only double arrays can be sorted with it.
    /// </summary>
    internal class DoubleCompareWithNaNs : IComparer {
      #region IComparer Members

      /// <summary>
      /// Returns negative, zero or positive in the usual IComparer sense.
      /// </summary>
      public int Compare(object x, object y) {
        double d1 = (double)x;
        double d2 = (double)y;
        // x is NaN: it goes after any number (1) and ties with another NaN (0).
        if (Double.IsNaN(d1)) {
          if (Double.IsNaN(d2)) return 0;
          else return 1;
        }

        // Only y can be NaN here, so x goes before it.
        if (Double.IsNaN(d2)) {
          if (Double.IsNaN(d1)) return 0;
          else return -1;
        }

        // Plain numeric order. 0.0 and -0.0 compare equal and return 0, so their order after
        // Array.Sort, which is not stable, is not fixed.
        if (d1 != d2) return (d1 < d2) ? -1 : 1;
        return 0;
      }

      #endregion
    }

    /// <summary>
    /// Float form of DoubleCompareWithNaNs. NaNs go last and compare equal to each other. The boxed
    /// values must be exact floats.
    /// </summary>
    internal class FloatCompareWithNaNs : IComparer {
      #region IComparer Members

      /// <summary>
      /// Returns negative, zero or positive in the usual IComparer sense.
      /// </summary>
      public int Compare(object x, object y) {
        float d1 = (float)x;
        float d2 = (float)y;
        // x is NaN: it goes after any number and ties with another NaN.
        if (float.IsNaN(d1)) {
          if (float.IsNaN(d2)) return 0;
          else return 1;
        }

        // Only y can be NaN here, so x goes before it.
        if (float.IsNaN(d2)) {
          if (float.IsNaN(d1)) return 0;
          else return -1;
        }

        // Numeric order. 0.0f and -0.0f compare equal.
        if (d1 != d2) return (d1 < d2) ? -1 : 1;
        return 0;
      }

      #endregion
    }

    /// <summary>
    /// Holds f's delegate and the exponent used by Pow(OneVariableFunction, double).
    /// </summary>
    private class OneVariableFunctionScalarPow {
      private double s_;
      private DoubleUnaryFunction f_;

      // Local function that evaluates the given function f pointwise at
      // x and takes the result to the power s.
      //
      internal OneVariableFunctionScalarPow(OneVariableFunction f, double s) {
        // f's delegate is read once, here at construction.
        f_ = f.Function;
        s_ = s;
      }

      /// <summary>
      /// For s = 2 and f(x) = x + 1, Evaluate(2) returns 9.
      /// </summary>
      internal double Evaluate(double x) {
        // Math.Pow(0, 0) is 1, so a zero from f with s = 0 gives 1.
        return Math.Pow(f_(x), s_);
      }
    }
    #endregion
  }
}
