namespace CenterSpace.NMath.Core {

using System;
   /// <summary>
   /// Provides an implementation of the <see cref="IIntegrator"/>
   /// interface that computes exact integrals of one variable polynomials.
   /// </summary>  
   /// 
   /// <remarks>
   ///	<para>
   /// This is the appropriate integrator to use when you want to
   /// compute integrals of a <see cref="Polynomial"/>.  It computes
   /// the anti-derivative of the polynomial and evaluates that at the
   /// two limits of integration to get the exact integral.
   /// </para>
   /// </remarks>
   
   [Serializable]
  public class PolynomialIntegrator : IIntegrator, ICloneable {

      #region Constructors

      /// <overloads>
      /// <summary>
      /// Construct a PolynomialIntegrator.
      /// </summary>
      /// </overloads>
      /// <summary>
      /// Constructs a PolynomialIntegrator.
      /// </summary>
      ///
      public PolynomialIntegrator() {}
      #endregion

      #region IIntegrator Members

      /// <summary>
      /// Computes the definite integral of a function over a closed
      /// interval [a, b].
      /// </summary>
      ///
      /// <param name="function">The function to integrate.</param>
 
      /// <param name="a">One bound of the interval.</param>
 
      /// <param name="b">The other bound of the interval.</param>
      /// <returns>The value of the integral of the function over the interval.</returns>
      ///
      /// <exception cref="InvalidArgumentException">
      /// If <paramref name="function"/> is not a polynomial object, i.e. not
      /// a <see cref="Polynomial"/>.
      /// </exception>
      public double Integrate( OneVariableFunction function, double a, double b ) {
         // Only a Polynomial can be integrated exactly here; any other OneVariableFunction is
         // rejected up front rather than approximated.
         if (!(function is Polynomial)) {
            string reason = "Cannot use PolynomialIntegrator on non-polynomial function object.";
            throw new InvalidArgumentException( reason );
         }

         // The antiderivative drops the constant term, which cancels in the difference anyway. If
         // a is greater than b the result simply changes sign, so the bounds need not be ordered.
         Polynomial integral = ((Polynomial) function).AntiDerivative();
         return integral.Evaluate( b ) - integral.Evaluate( a );
      }

      #endregion

      #region ICloneable Members

      /// <summary>
      /// Creates and returns a copy of this object.
      /// </summary>
      ///
      /// <returns>A copy of the object.</returns>
      ///
      public object Clone() {
         // The integrator holds no state, so a fresh instance is a complete copy.
         return new PolynomialIntegrator();
      }

      #endregion

   }
}
