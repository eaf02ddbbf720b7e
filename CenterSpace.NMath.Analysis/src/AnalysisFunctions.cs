/*
 * Evaluates five parametric curve families that each take a parameter vector p and an abscissa x:
 * a two-parameter asymptote p0 + p1/x, a scaled exponential, a sine with frequency and phase, and
 * four- and five-parameter logistics. Each family is exposed twice, once as a
 * GeneralizedDoubleUnaryFunction wrapping the checked method and once as an array of delegates
 * whose element i is the partial derivative with respect to p[i]. The function field and its
 * derivative array therefore share the same parameter order. The evaluation methods throw
 * InvalidArgumentException when p has the wrong length, while the derivative delegates index p
 * with no length check.
 */
using System;
using CenterSpace.NMath.Core;
using GeneralizedDoubleUnaryFunction =
  CenterSpace.NMath.Core.NMathFunctions.GeneralizedDoubleUnaryFunction;


namespace CenterSpace.NMath.Analysis
{

  public class AnalysisFunctions
  {
 
    // Static Methods 
    
    public static double TwoParameterAsymptotic( DoubleVector p, double x )
    {
      // The length check is the only validation, so NaN or infinite parameters pass straight into
      // the result.
      if ( p.Length != 2 )
      {
        throw new InvalidArgumentException( 
          "Incorrect number of function parameters to TwoParameterAsymptotic: "
          + p.Length );
      }

      // At x = 0 the double division yields an infinity, or NaN when p[1] is also zero, rather
      // than throwing.
      return p[0] + p[1]/x;
    }

    public static double ThreeParameterExponential( DoubleVector p, double x )
    {
      if ( p.Length != 3 )
      {
        throw new InvalidArgumentException( 
          "Incorrect number of function parameters to ThreeParameterExponential: "
          + p.Length );
      }

      // p[0] * Math.Exp(p[1]*x) + p[2]

      return p[0]*Math.Exp( p[1]*x ) + p[2];
    }

    public static double ThreeParameterSine( DoubleVector p, double x )
    {
      if ( p.Length != 3 )
      {
        throw new InvalidArgumentException( 
          "Incorrect number of function parameters to ThreeParameterSine: "
          + p.Length );
      }

      // p[0] * Math.Sin(p[1]*x + p[2])

      return p[0]*Math.Sin( p[1]*x + p[2] );
    }


    public static double FourParameterLogistic( DoubleVector p, double x )
    {
      if ( p.Length != 4 )
      {
        throw new InvalidArgumentException( 
          "Incorrect number of function parameters to FourParameterLogistic: "
          + p.Length );
      }

      // double f(x) =  (a - d) / (1 + (x/c)^b)  + d

      double num = p[0] - p[3];
      // Parameters are read as a = p[0], b = p[1], c = p[2] and d = p[3]. For a negative x/c with
      // a non-integer b, Math.Pow returns NaN.
      double denom = ( 1.0 + Math.Pow( x/p[2], p[1] ) );
      
      // Example with p = (1, 2, 10, 5) and x = 10: x/c = 1, denom = 2 and num = -4, giving 5 - 2 =
      // 3. That is the midpoint of a and d, which the curve reaches whenever x equals c.
      return p[3] + num / denom;
    }

    public static double FiveParameterLogistic( DoubleVector p, double x )
    {
      if ( p.Length != 5 )
      {
        throw new InvalidArgumentException( 
          "Incorrect number of function parameters to FiveParameterLogistic: "
          + p.Length );
      }

      // double f(x) =  (a - d) / (1 + (x/c)^b)^s  + d

      double num = p[0] - p[3];
      // Same denominator as the four-parameter form; p[4] is the extra exponent s.
      double denom = ( 1.0 + Math.Pow( x/p[2], p[1] ) );

      // With p[4] = 1 this reduces to FourParameterLogistic. For example, p = (1, 2, 10, 5, 2)
      // with x = 10 gives denom = 2, raised to 2 is 4, so the result is 5 - 4/4 = 4.
      return p[3] + num / Math.Pow( denom, p[4] );
    }

    /// <summary>
    /// Creates a <see cref="GeneralizedDoubleUnaryFunction"/> that computes
    /// function <see cref="TwoParameterAsymptotic(DoubleVector, double)"/>.
    /// </summary>
    public static GeneralizedDoubleUnaryFunction 
      TwoParameterAsymptoticFunction =
        new GeneralizedDoubleUnaryFunction( TwoParameterAsymptotic );

    /// <summary>
    /// Creates a collection of 
    /// <see cref="GeneralizedDoubleUnaryFunction"/>
    /// objects corresponding to the partial derivatives of 
    /// <see cref="TwoParameterAsymptotic(DoubleVector, double)"/>
    /// </summary>
    public static GeneralizedDoubleUnaryFunction[]
      TwoParameterAsymptoticPartialDerivatives =
        new GeneralizedDoubleUnaryFunction[]
        {
          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x ) { return 1.0; } ),

          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x ) { return 1.0/x; } )
        };

    /// <summary>
    /// Creates a <see cref="GeneralizedDoubleUnaryFunction"/> that computes
    /// function
    /// <see cref="
    ///  ThreeParameterExponential(DoubleVector, double)"/>
    /// </summary>
    public static GeneralizedDoubleUnaryFunction
      ThreeParameterExponentialFunction = 
        new GeneralizedDoubleUnaryFunction( ThreeParameterExponential );

    /// <summary>
    /// Creates a collection of 
    /// <see cref="GeneralizedDoubleUnaryFunction"/>
    /// objects corresponding to the partial derivatives of 
    /// <see cref="
    ///  ThreeParameterExponential(DoubleVector, double)"/>
    /// </summary>
    public static GeneralizedDoubleUnaryFunction[]
      ThreeParameterExponentialPartialDerivatives =
        new GeneralizedDoubleUnaryFunction[]
        {
          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          {
            // Partial with respect to p[0]: the exponential factor alone, since p[0] multiplies it
            // linearly.
            return ( Math.Exp( p[1]*x ) );
          } 
          ),

          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to p[1]: the chain rule brings x down from the exponent.
            return ( p[0] * x * Math.Exp( p[1]*x ) );
          } 
          ),

          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x ) { return 1.0; } )
        };

    /// <summary>
    /// Creates a <see cref="GeneralizedDoubleUnaryFunction"/> that computes
    /// function <see cref="ThreeParameterSine(DoubleVector, double)"/>.
    /// </summary>
    public static GeneralizedDoubleUnaryFunction 
      ThreeParameterSineFunction =
        new GeneralizedDoubleUnaryFunction( ThreeParameterSine );

    /// <summary>
    /// Creates a collection of 
    /// <see cref="GeneralizedDoubleUnaryFunction"/>
    /// objects corresponding to the partial derivatives of 
    /// <see cref="ThreeParameterSine(DoubleVector, double)"/>
    /// </summary>
    public static GeneralizedDoubleUnaryFunction[]
      ThreeParameterSinePartialDerivatives =
        new GeneralizedDoubleUnaryFunction[]
        {
          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            return ( Math.Sin( p[1]*x + p[2] ) );
          } 
          ),

          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to the frequency p[1]; the factor x comes from the chain rule
            // on p[1]*x.
            return ( p[0] * x * Math.Cos( p[1]*x + p[2] ) );
          } 
          ),

          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          {  
            // Partial with respect to the phase p[2], which differs from the frequency partial
            // only by the missing x.
            return ( p[0] * Math.Cos( p[1]*x + p[2] ) );
          } 
          )
        };

    /// <summary>
    /// Creates a <see cref="GeneralizedDoubleUnaryFunction"/> that computes
    /// function <see cref="FourParameterLogistic(DoubleVector, double)"/>.
    /// </summary>
    public static GeneralizedDoubleUnaryFunction 
      FourParameterLogisticFunction =
        new GeneralizedDoubleUnaryFunction( FourParameterLogistic );

    /// <summary>
    /// Creates a collection of 
    /// <see cref="GeneralizedDoubleUnaryFunction"/>
    /// objects corresponding to the partial derivatives of 
    /// <see cref="FourParameterLogistic(DoubleVector, double)"/>
    /// </summary>
    public static GeneralizedDoubleUnaryFunction[]
      FourParameterLogisticPartialDerivatives =
        new GeneralizedDoubleUnaryFunction[]
        {
          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to a: f depends on a only through (a - d)/denom.
            double denom = ( 1.0 + Math.Pow( x/p[2], p[1] ) );
            
            return ( 1.0 / denom );
          } 
          ),


          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to b. The sign flips to d - a because differentiating 1/denom
            // gives -1/denom squared.
            double num = p[3] - p[0];
            double inner = Math.Pow( x/p[2], p[1] );
            // The log of x/c is what differentiating (x/c)^b by b multiplies it with. At x = 0 it
            // is negative infinity, and for x/c < 0 it is NaN, so this partial is not finite
            // there.
            double outer = Math.Log( x/p[2] );
            double denom = ( 1.0 + inner );

            return ( num * inner * outer / (denom*denom) );
          } 
          ),


          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to c: d/dc of (x/c)^b is -(b/c)(x/c)^b, and the two minus signs
            // cancel, leaving a - d in front.
            double num = p[0] - p[3];
            double fracInner = p[1]/p[2];
            double expInner = Math.Pow( x/p[2], p[1] );
            double denom = ( 1.0 + expInner );

            return ( num * fracInner * expInner / (denom*denom) );
          } 
          ),

          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to d: 1 from the additive d, minus 1/denom from the -d inside
            // the numerator.
            double denom = ( 1.0 + Math.Pow( x/p[2], p[1] ) );
            
            return ( 1.0 - 1.0 / denom );
          } 
          )
        };

    /// <summary>
    /// Creates a <see cref="GeneralizedDoubleUnaryFunction"/> that computes
    /// function <see cref="FiveParameterLogistic(DoubleVector, double)"/>.
    /// </summary>
    public static GeneralizedDoubleUnaryFunction 
      FiveParameterLogisticFunction =
        new GeneralizedDoubleUnaryFunction( FiveParameterLogistic );

    /// <summary>
    /// Creates a collection of 
    /// <see cref="GeneralizedDoubleUnaryFunction"/>
    /// objects corresponding to the partial derivatives of 
    /// <see cref="FiveParameterLogistic(DoubleVector, double)"/>
    /// </summary>
    public static GeneralizedDoubleUnaryFunction[]
      FiveParameterLogisticPartialDerivatives =
        new GeneralizedDoubleUnaryFunction[]
        {
          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to a: the weight of (a - d), which is 1/denom^s.
            double denom = ( 1.0 + Math.Pow( x/p[2], p[1] ) );
            
            return ( 1.0 / Math.Pow( denom, p[4] ) );
          } 
          ),


          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to b. The exponent s adds a factor s and raises the denominator
            // power to s + 1, compared with the four-parameter version.
            double num = p[3] - p[0];
            double inner = Math.Pow( x/p[2], p[1] );
            double outer = Math.Log( x/p[2] );
            double denom = ( 1.0 + inner );

            return ( p[4] * num * inner * outer /
              Math.Pow( denom, p[4]+1.0 ) );
          } 
          ),


          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to c, following the four-parameter form with the same extra
            // factor s and power s + 1.
            double num = p[0] - p[3];
            double fracInner = p[1]/p[2];
            double expInner = Math.Pow( x/p[2], p[1] );
            double denom = ( 1.0 + expInner );

          return ( p[4] * num * fracInner * expInner /
            Math.Pow( denom, p[4]+1.0 ) );
          } 
          ),


          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to d, the complement of the a partial.
            double denom = ( 1.0 + Math.Pow( x/p[2], p[1] ) );
            
            return ( 1.0 - 1.0 / Math.Pow( denom, p[4] ) );
          } 
          ),


          new GeneralizedDoubleUnaryFunction(
          delegate( DoubleVector p, double x )
          { 
            // Partial with respect to s: d/ds of denom^-s is -ln(denom) times denom^-s, hence d -
            // a in front. When x = 0 and b > 0, denom is 1 and this partial is zero.
            double num = p[3] - p[0];
            double denom = ( 1.0 + Math.Pow( x/p[2], p[1] ) );
            
            return ( num * Math.Log( denom ) / Math.Pow( denom, p[4] ) );
          } 
          )
        };
    

  }  

}
