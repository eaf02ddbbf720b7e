/*
 * Runs the core library's vector and matrix arithmetic, views, LU factorizations, least squares,
 * polynomials, splines, integration, differentiation and random deviates, each with values
 * checkable by hand. M, F and FV build double and float matrices and float vectors from plain
 * arrays. The random generators are given a fixed delegate as their uniform source, so each
 * deviate is a closed-form value of that one input. NMathCoreErrorTests holds the exceptions and
 * flags these jobs rely on.
 */
using System;
using CenterSpace.NMath.Core;
using Xunit;

namespace Tests.NMathCore
{
  // Jobs of the NMath core and its kernel, each through the library's public calls, with values
  // that can be checked by hand.
  public class NMathCoreJobTests
  {
    // Builds a matrix from its rows.
    static DoubleMatrix M( int rows, int cols, params double[] rowMajor )
    {
      var a = new DoubleMatrix( rows, cols );
      for ( int i = 0; i < rows; i++ )
        for ( int j = 0; j < cols; j++ )
          a[i, j] = rowMajor[i * cols + j];
      return a;
    }

    /// <summary>
    /// Float counterpart of M, with the same row-major layout.
    /// </summary>
    static FloatMatrix F( int rows, int cols, params float[] rowMajor )
    {
      var a = new FloatMatrix( rows, cols );
      for ( int i = 0; i < rows; i++ )
        for ( int j = 0; j < cols; j++ )
          a[i, j] = rowMajor[i * cols + j];
      return a;
    }

    /// <summary>
    /// Copies the values element by element into a new FloatVector of the same length.
    /// </summary>
    static FloatVector FV( params float[] values )
    {
      var v = new FloatVector( values.Length );
      for ( int i = 0; i < values.Length; i++ )
        v[i] = values[i];
      return v;
    }

    [Fact]
    public void DoubleVectorArithmetic()
    {
      var v = new DoubleVector( 1.0, 2, 3 );
      // Parses the bracketed, space-separated text form.
      var w = new DoubleVector( "[ 4 5 6 ]" );
      Assert.Equal( new[] { 5.0, 7, 9 }, ( v + w ).ToArray() );
      Assert.Equal( new[] { -3.0, -3, -3 }, ( v - w ).ToArray() );
      Assert.Equal( new[] { 0.5, 1, 1.5 }, ( v / 2 ).ToArray() );
      // sqrt(1 + 4 + 9) = sqrt(14). The infinity norm is the largest magnitude, 3.
      Assert.Equal( Math.Sqrt( 14 ), v.TwoNorm(), 12 );
      Assert.Equal( 3, v.InfinityNorm() );
      // Append returns a vector one longer with 7 at the end.
      Assert.Equal( new[] { 1.0, 2, 3, 7 }, v.Append( 7 ).ToArray() );
    }

    [Fact]
    public void VectorFunctions()
    {
      var v = new DoubleVector( 3.0, 1, 2 );
      Assert.Equal( 6, NMathFunctions.Sum( v ) );
      Assert.Equal( 2, NMathFunctions.Mean( v ) );
      Assert.Equal( 2, NMathFunctions.Median( v ) );
      Assert.Equal( 3 * 4 + 1 * 5 + 2 * 6, NMathFunctions.Dot( v, new DoubleVector( 4.0, 5, 6 ) ) );
      // Both are about the mean: sum (x - 2)^2 = 2, divided by n for the variance.
      Assert.Equal( 2, NMathFunctions.SumOfSquares( v ), 12 );
      Assert.Equal( 2.0 / 3, NMathFunctions.Variance( v ), 12 );
      Assert.Equal( 5, NMathFunctions.Abs( new DoubleComplex( 3, 4 ) ), 12 );
    }

    [Fact]
    public void FloatVectorSliceAndDivide()
    {
      var v = FV( 1, 2, 3, 4 );
      // Slice(1, 2) starts at index 1 and takes two elements, {2, 3}, which halve to {1, 1.5}.
      FloatVector half = v[new Slice( 1, 2 )] / 2f;
      Assert.Equal( 1f, half[0] );
      Assert.Equal( 1.5f, half[1] );
      Assert.Equal( 10f, NMathFunctions.Sum( v ) );
    }

    [Fact]
    public void ComplexVectorParseArithmeticAndText()
    {
      var u = new DoubleComplexVector( "[ (1,2) (3,-1) ]" );
      var w = new DoubleComplexVector( new DoubleComplex( 0, 1 ), new DoubleComplex( 2, 0 ) );
      // ToString writes the same bracketed (real,imag) form that the constructor parses.
      Assert.Equal( "[ (1,3) (5,-1) ]", ( u + w ).ToString() );
      // (1+2i)i + (3-i)2 = -2 + i + 6 - 2i = 4 - i
      Assert.Equal( new DoubleComplex( 4, -1 ), NMathFunctions.Dot( u, w ) );
      // (1 + 2i) + (3 - i) = 4 + i.
      Assert.Equal( new DoubleComplex( 4, 1 ), NMathFunctions.Sum( u ) );
    }

    [Fact]
    public void RangesAndSlicesAreViews()
    {
      // Ten elements starting at 0 with step 1, so v[i] = i. Range(2, 5) includes both ends.
      var v = new DoubleVector( 10, 0.0, 1.0 );
      Assert.Equal( new[] { 2.0, 3, 4, 5 }, v[new Range( 2, 5 )].ToArray() );
      // Start 3, four elements, stride 2.
      DoubleVector odd = v[new Slice( 3, 4, 2 )];
      Assert.Equal( new[] { 3.0, 5, 7, 9 }, odd.ToArray() );
      // odd is a view in which odd[1] is v[5], so the write shows in v.
      odd[1] = -1;
      Assert.Equal( -1, v[5] );
      Assert.Equal( new[] { 8.0, 9 }, v[new Range( 8, Position.End )].ToArray() );
    }

    [Fact]
    public void Intervals()
    {
      // ClosedOpen includes the lower end and excludes the upper one.
      var i = new Interval( 0, 1, Interval.Type.ClosedOpen );
      Assert.True( i.IsIn( 0 ) );
      Assert.False( i.IsIn( 1 ) );
      // Ends given in reverse order are stored in order.
      var swapped = new Interval( 1, 0, Interval.Type.Closed );
      Assert.Equal( 0, swapped.Min );
      Assert.Equal( 1, swapped.Max );
    }

    [Fact]
    public void RealLUSolveDeterminantInverse()
    {
      // A = [[2, 1], [1, 3]] with determinant 5. Solving 2x + y = 3 and x + 3y = 5 gives (0.8,
      // 1.4). The inverse is (1/5)[[3, -1], [-1, 2]].
      var A = M( 2, 2, 2, 1, 1, 3 );
      var lu = new DoubleLUFact( A );
      DoubleVector x = lu.Solve( new DoubleVector( 3.0, 5 ) );
      Assert.Equal( 0.8, x[0], 12 );
      Assert.Equal( 1.4, x[1], 12 );
      Assert.Equal( 5, lu.Determinant(), 12 );
      DoubleMatrix inv = NMathFunctions.Inverse( A );
      Assert.Equal( 0.6, inv[0, 0], 12 );
      Assert.Equal( -0.2, inv[0, 1], 12 );
      Assert.Equal( -0.2, inv[1, 0], 12 );
      Assert.Equal( 0.4, inv[1, 1], 12 );
      // A tall matrix: the second step swaps rows 1 and 3, and P shows it.
      DoubleMatrix P = new DoubleLUFact( M( 4, 2, 1, 0, 0, 1, 0, 0, 0, 5 ) ).P;
      Assert.Equal( 1, P[1, 3] );
      Assert.Equal( 1, P[3, 1] );
      Assert.Equal( 0, P[1, 1] );
    }

    [Fact]
    public void FloatLUSolveAndDeterminant()
    {
      var A = F( 2, 2, 2, 1, 1, 3 );
      // Same system as the double case, checked to five places in single precision.
      FloatVector x = NMathFunctions.Solve( A, FV( 3, 5 ) );
      Assert.Equal( 0.8f, x[0], 5 );
      Assert.Equal( 1.4f, x[1], 5 );
      Assert.Equal( 5f, NMathFunctions.Determinant( A ), 5 );
    }

    [Fact]
    public void ComplexLUSolveAndDeterminant()
    {
      var A = new DoubleComplexMatrix( 2, 2 );
      A[0, 0] = new DoubleComplex( 0, 2 );
      A[1, 1] = 1;
      var lu = new DoubleComplexLUFact( A );
      // A = diag(2i, 1) and b = (2i, 3), so x = (1, 3). The determinant is 2i, and the inverse's
      // first entry is 1/(2i) = -0.5i.
      DoubleComplexVector x = lu.Solve( new DoubleComplexVector( new DoubleComplex( 0, 2 ), 3 ) );
      Assert.Equal( 1, x[0].Real, 12 );
      Assert.Equal( 0, x[0].Imag, 12 );
      Assert.Equal( 3, x[1].Real, 12 );
      Assert.Equal( new DoubleComplex( 0, 2 ), lu.Determinant() );
      Assert.Equal( new DoubleComplex( 0, -0.5 ), lu.Inverse()[0, 0] );
      var tall = new DoubleComplexMatrix( 4, 2 );
      tall[0, 0] = 1; tall[1, 1] = 1; tall[3, 1] = 5;
      // The same tall pattern as the real case, so the same rows 1 and 3 are swapped.
      DoubleComplexMatrix P = new DoubleComplexLUFact( tall ).P;
      Assert.Equal( new DoubleComplex( 1, 0 ), P[1, 3] );
      Assert.Equal( new DoubleComplex( 0, 0 ), P[1, 1] );
    }

    [Fact]
    public void RealLeastSquares()
    {
      var y = new DoubleVector( 1.0, 2, 4 );
      // The columns are an intercept and x = 0, 1, 2, and y = 1, 2, 4 fits as 5/6 + 1.5x. The
      // residuals 1/6, -1/3 and 1/6 have squares summing to 1/6. Both columns are independent, so
      // the rank is 2.
      var ls = new DoubleLeastSquares( M( 3, 2, 1, 0, 1, 1, 1, 2 ), y );
      Assert.Equal( 5.0 / 6, ls.X[0], 10 );
      Assert.Equal( 1.5, ls.X[1], 10 );
      Assert.Equal( 1.0 / 6, ls.ResidualSumOfSquares, 10 );
      Assert.Equal( 2, ls.Rank );
      // The intercept column is added by the class itself.
      var withIntercept = new DoubleLeastSquares( M( 3, 1, 0, 1, 2 ), y, true );
      Assert.Equal( 5.0 / 6, withIntercept.X[0], 10 );
      Assert.Equal( 1.5, withIntercept.X[1], 10 );
    }

    [Fact]
    public void FloatAndComplexLeastSquares()
    {
      // The same fit in single precision, so only five places are checked.
      var fls = new FloatLeastSquares( F( 3, 2, 1, 0, 1, 1, 1, 2 ), FV( 1, 2, 4 ) );
      Assert.Equal( 5.0 / 6, fls.X[0], 5 );
      Assert.Equal( 1.5, fls.X[1], 5 );

      var A = new DoubleComplexMatrix( 3, 2 );
      for ( int i = 0; i < 3; i++ )
      {
        A[i, 0] = 1;
        A[i, 1] = i;
      }
      // A complex matrix with a real right-hand side gives the same solution in the real parts.
      var cls = new DoubleComplexLeastSquares( A, new DoubleVector( 1.0, 2, 4 ) );
      Assert.Equal( 5.0 / 6, cls.X[0].Real, 10 );
      Assert.Equal( 1.5, cls.X[1].Real, 10 );
    }

    [Fact]
    public void Polynomials()
    {
      var p = new Polynomial( new DoubleVector( 1.0, 2, 3 ) );   // 1 + 2x + 3x^2
      // 1 + 4 + 12 = 17. The derivative is 2 + 6x, which is 14 at 2. The antiderivative with zero
      // constant is x + x^2 + x^3, and its value from 0 to 1 is 3.
      Assert.Equal( 17, p.Evaluate( 2 ), 12 );
      Assert.Equal( new[] { 2.0, 6 }, p.Derivative().Coeff.ToArray() );
      Assert.Equal( 14, p.Differentiate( 2 ), 10 );
      Assert.Equal( new[] { 0.0, 1, 1, 1 }, p.AntiDerivative().Coeff.ToArray() );
      Assert.Equal( 3, p.Integrate( 0, 1 ), 12 );
      // Built from the points (0, 1), (1, 2) and (2, 5), this is the interpolating parabola 1 +
      // x^2.
      var q = new Polynomial( new DoubleVector( 0.0, 1, 2 ), new DoubleVector( 1.0, 2, 5 ) );
      Assert.Equal( new[] { 1.0, 0, 1 }, q.Coeff.ToArray() );
      // 5 - (1 + 2x) = 4 - 2x. The next check is (1 + x)^2 = 1 + 2x + x^2.
      Assert.Equal( new[] { 4.0, -2 }, ( 5 - new Polynomial( new DoubleVector( 1.0, 2 ) ) ).Coeff.ToArray() );
      var r = new Polynomial( new DoubleVector( 1.0, 1 ) );
      Assert.Equal( new[] { 1.0, 2, 1 }, ( r * r ).Coeff.ToArray() );
    }

    /// <summary>
    /// XmlSerializer needs a public type with public members.
    /// </summary>
    public class VectorHolder { public DoubleVector V; public int After; }

    [Fact]
    public void VectorXmlKeepsTheMembersAfterIt()
    {
      var s = new System.Xml.Serialization.XmlSerializer( typeof( VectorHolder ) );
      var w = new System.IO.StringWriter();
      s.Serialize( w, new VectorHolder { V = new DoubleVector( 1.0, 2 ), After = 7 } );
      // After must come back as 7 rather than its default 0. So reading V has to stop at the end
      // of V's own element.
      var back = (VectorHolder)s.Deserialize( new System.IO.StringReader( w.ToString() ) );
      Assert.Equal( new[] { 1.0, 2 }, back.V.ToArray() );
      Assert.Equal( 7, back.After );
    }

    [Fact]
    public void Splines()
    {
      var linear = new LinearSpline( new DoubleVector( 0.0, 1, 2 ), new DoubleVector( 0.0, 10, 0 ) );
      Assert.Equal( 5, linear.Evaluate( 0.5 ), 12 );
      Assert.Equal( 5, linear.Evaluate( 1.5 ), 12 );
      // Past the last knot the test requires 0, the last y value. Extending the last segment would
      // give -10 instead.
      Assert.Equal( 0, linear.Evaluate( 3 ), 12 );

      var x = new DoubleVector( 0.0, 1, 2, 3 );
      // A clamped spline through a cubic with its true end slopes is that cubic.
      var clamped = new ClampedCubicSpline( x, new DoubleVector( 0.0, 1, 8, 27 ), 0, 27 );
      Assert.Equal( 3.375, clamped.Evaluate( 1.5 ), 10 );

      // Natural ends: second derivatives 0, -4, 4, 0.
      var natural = new NaturalCubicSpline( x, new DoubleVector( 0.0, 1, 0, 1 ) );
      Assert.Equal( 0.75, natural.Evaluate( 0.5 ), 12 );
      Assert.Equal( 0.5, natural.Evaluate( 1.5 ), 12 );
      Assert.Equal( 0.25, natural.Evaluate( 2.5 ), 12 );

      // Three points give the parabola through them, here 1 + x^2.
      var three = new NaturalCubicSpline( new DoubleVector( 0.0, 1, 2 ), new DoubleVector( 1.0, 2, 5 ) );
      // 1 + 1.5^2 = 3.25.
      Assert.Equal( 3.25, three.Evaluate( 1.5 ), 12 );
    }

    [Fact]
    public void GaussKronrodIntegration()
    {
      var square = new OneVariableFunction( t => t * t );
      var sin = new OneVariableFunction( Math.Sin );
      // The integral of t^2 from 0 to 3 is 9. The integral of sin from 0 to π is 2.
      Assert.Equal( 9, new GaussKronrod21Integrator().Integrate( square, 0, 3 ), 12 );
      Assert.Equal( 2, new GaussKronrod43Integrator().Integrate( sin, 0, Math.PI ), 13 );
      Assert.Equal( 2, new GaussKronrod87Integrator().Integrate( sin, 0, Math.PI ), 13 );
      var adaptive = new GaussKronrodIntegrator( 1e-10 );
      Assert.Equal( 2, adaptive.Integrate( sin, 0, Math.PI ), 12 );
      // ToleranceMet reports that the adaptive run reached the 1e-10 it was built with.
      Assert.True( adaptive.ToleranceMet );
    }

    [Fact]
    public void DefaultRombergIntegration()
    {
      // With no integrator given, the function object's own Integrate must match to ten places for
      // t^2 and nine for sin.
      Assert.Equal( 9, new OneVariableFunction( t => t * t ).Integrate( 0, 3 ), 10 );
      Assert.Equal( 2, new OneVariableFunction( Math.Sin ).Integrate( 0, Math.PI ), 9 );
    }

    [Fact]
    public void RiddersDifferentiation()
    {
      // The derivative of t^3 at 2 is 3·4 = 12. The derivative of sin at 0 is cos 0 = 1.
      Assert.Equal( 12, new OneVariableFunction( t => t * t * t ).Differentiate( 2 ), 8 );
      var ridders = new RiddersDifferentiator();
      Assert.Equal( 1, ridders.Differentiate( new OneVariableFunction( Math.Sin ), 0 ), 8 );
      Assert.True( ridders.ToleranceMet );
    }

    class Line : DoubleParameterizedFunction
    {
      /// <summary>
      /// Slope p[0], intercept p[1].
      /// </summary>
      public override double Evaluate( DoubleVector p, double x ) { return p[0] * x + p[1]; }
    }

    [Fact]
    public void ParameterizedFunctionGradient()
    {
      var grad = new DoubleVector( 2 );
      // The gradient with respect to the parameters at x = 2 is (x, 1) = (2, 1), whatever p is.
      // The result is written into grad through ref.
      new Line().GradientWithRespectToParams( new DoubleVector( 3.0, 1 ), 2, ref grad );
      Assert.Equal( 2, grad[0], 8 );
      Assert.Equal( 1, grad[1], 8 );
    }

    [Fact]
    public void RandomDeviatesByDistribution()
    {
      // 2 + 0.25·(6 - 2) = 3. The exponential gives -ln(0.5)/2 = ln2/2, and the Pareto gives
      // 0.25^(-1/2) = 2.
      Assert.Equal( 3, new RandGenUniform( 2, 6, () => 0.25 ).Next(), 12 );
      Assert.Equal( Math.Log( 2 ) / 2, new RandGenExponential( 2, () => 0.5 ).Next(), 12 );
      Assert.Equal( 2, new RandGenPareto( 2, () => 0.25 ).Next(), 12 );
      // Polar method with u = 0.75: x1 = x2 = 0.5, w = 0.5, factor sqrt(4 ln 2).
      Assert.Equal( 1 + Math.Sqrt( 4 * Math.Log( 2 ) ), new RandGenNormal( 1, 4, () => 0.75 ).Next(), 12 );
      Assert.Equal( 2 * Math.Log( 2 ), new RandGenGamma( 1, 2, () => 0.5 ).Next(), 12 );
      Assert.Equal( 0.5, new RandGenBeta( 1, 1, () => 0.5 ).Next(), 12 );
      Assert.Equal( 1, new RandGenGeometric( 0.5, () => 0.3 ).Next() );
      // On the rising side, sqrt(0.125 · 2 · 1) = 0.5.
      Assert.Equal( 0.5, new RandGenTriangular( 0, 2, 1, () => 0.125 ).Next(), 12 );
      Assert.Equal( 10, new RandGenBinomial( 10, 0.5, () => 0.25 ).Next() );
      Assert.Equal( 2, new RandGenPoisson( 2, () => 0.5 ).Next() );
    }

    [Fact]
    public void MersenneTwisterSeeding()
    {
      // The first two MT19937 outputs for seed 5489 are 3499211612 and 581869302.
      double expected = ( ( 3499211612u >> 5 ) * 67108864.0 + ( 581869302u >> 6 ) + 0.5 ) / 9007199254740992.0;
      // NextDouble must combine the top 27 bits of the first output times 2^26 with the top 26
      // bits of the second. Half a step is added and the total divided by 2^53, so the result is
      // always above 0.
      Assert.Equal( expected, new RandGenMTwist( 5489 ).NextDouble() );
      var a = new RandGenUniform( 7 );
      var b = new RandGenUniform( 7 );
      // Equal seeds give equal sequences.
      Assert.Equal( a.NextDouble(), b.NextDouble() );
      // A clone continues the same sequence on its own.
      var beta = new RandGenBeta( 2, 3, 7 );
      var copy = (RandGenBeta)beta.Clone();
      Assert.Equal( beta.Next(), copy.Next() );
    }
  }

  // The error paths the jobs rest on.
  public class NMathCoreErrorTests
  {
    [Fact]
    public void MismatchedSizes()
    {
      // Lengths 2 and 3 do not match, so Dot throws MismatchedSizeException.
      Assert.Throws<MismatchedSizeException>(
        () => NMathFunctions.Dot( new DoubleVector( 1.0, 2 ), new DoubleVector( 1.0, 2, 3 ) ) );
    }

    [Fact]
    public void SingularMatrix()
    {
      var A = new DoubleMatrix( 2, 2 );
      // The second row is twice the first. Factoring succeeds and only sets IsSingular; Solve is
      // what throws.
      A[0, 0] = 1; A[0, 1] = 2; A[1, 0] = 2; A[1, 1] = 4;
      var lu = new DoubleLUFact( A );
      Assert.True( lu.IsSingular );
      Assert.Equal( 0, lu.Determinant() );
      Assert.Throws<SingularMatrixException>( () => lu.Solve( new DoubleVector( 1.0, 1 ) ) );
    }

    [Fact]
    public void NonSquareMatrix()
    {
      // A 2 × 3 matrix factors without error, but its determinant throws MatrixNotSquareException.
      var lu = new DoubleLUFact( new DoubleMatrix( 2, 3, 1.0 ) );
      Assert.Throws<MatrixNotSquareException>( () => lu.Determinant() );
    }

    [Fact]
    public void NonIncreasingSplineX()
    {
      // The x values go 0, 2, 1, 3, so they are not increasing and the constructor rejects them.
      Assert.Throws<InvalidArgumentException>(
        () => new NaturalCubicSpline( new DoubleVector( 0.0, 2, 1, 3 ), new DoubleVector( 0.0, 1, 2, 3 ) ) );
    }
  }
}
