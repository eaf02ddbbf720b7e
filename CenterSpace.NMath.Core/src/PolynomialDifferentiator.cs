using System;

namespace CenterSpace.NMath.Core
{
	[Serializable]
	public class PolynomialDifferentiator : IDifferentiator, ICloneable
   {
      #region IDifferentiator Members

      /// <summary>
      /// Clone the <tt>PolynomialDifferentiator</tt>.
      /// </summary>
      /// <returns>A copy of this <tt>PolynomialDifferentiator</tt>.</returns>
      public object Clone()
      {
         // Holds no state, so a fresh instance is an exact copy.
         return new PolynomialDifferentiator();
      }

      /// <summary>
   /// Calculates the derivative of function <tt>f</tt> at the value <tt>x</tt>.
	/// </summary>
	/// <param name="f">A double valued function, but must be a <tt>Polynomial</tt>.</param>
	/// <param name="x">The value to calculate the derivative at.</param>
	/// <returns>The derivative of f(x).</returns>
      public double Differentiate(OneVariableFunction f, double x)
      {
         // Only Polynomial is accepted because the derivative is taken from its coefficients; a
         // new derivative polynomial is built on every call.
         if ( !(f is Polynomial) )
         {
            string msg = "Cannot use PolynomialDifferentiator on non-polynomial function object.";
            throw new InvalidArgumentException(msg);
         }

         Polynomial derivative = ((Polynomial)f).Derivative();
         return derivative.Evaluate(x);
      }

      #endregion IDifferentiator Members
   }
}
