using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    /// <summary>
    /// A class for real-valued double functions of a vector of multiple independent variables.
    /// </summary>
    ///
    /// <remarks>
    /// You can use this class in two ways.  First, you can create explicit <c>MultiVariableFunction</c>
    /// instances via its contructor.  You will need to specify a
    /// <see cref="NMathFunctions.DoubleVectorDoubleFunction">
    /// double vector double function</see>.
    /// <para>
    /// Second, you can subclass MultiVariableFunction yourself and override the
    /// <see cref="Evaluate"/> method. If you specify a clone
    /// operation, make sure it duplicates all of the data members defined
    /// in your class.
    /// </para>
    /// </remarks>
    ///
    /// <example>
    /// This example shows how to use the MultiVariableFunction class to implement a function.
    /// <code>
    /// public class Function
    /// {
    ///     public static double F( DoubleVector x )
    ///     {
    ///         return x[0] * x[0] + x[1];
    ///     }
    /// }
    ///
    /// MultiVariableFunction f = new MultiVariableFunction( Function.F );
    /// </code>
    /// </example>
    [Serializable]
    public class MultiVariableFunction : ICloneable
    {
        private const string FunctionName = "Function";

        /// <summary>
        /// Composite functions read this delegate directly. A subclass that only overrides Evaluate
        /// leaves it null, and composing such a function yields one that throws when evaluated.
        /// </summary>
        protected NMathFunctions.DoubleVectorDoubleFunction function_;

        #region Protected, Serialization (only) Constructor

        /// <summary>
        /// Construct function that does nothing.
        /// </summary>
        protected MultiVariableFunction()
        {
        }

        #endregion

        /// <summary>Constructs a function from a double vector double function delegate.</summary>
        public MultiVariableFunction( NMathFunctions.DoubleVectorDoubleFunction function )
        {
            // A null delegate is accepted here and fails only when Evaluate runs.
            function_ = function;
        }
        #region Properties

        /// <summary>
        /// The stored delegate itself, which the arithmetic operators capture.
        /// </summary>
        public NMathFunctions.DoubleVectorDoubleFunction Function
        {
            get { return function_; }
        }
        #endregion

        #region ICloneable Interface

        /// <summary>
        /// Return a deep copy of the function.
        /// </summary>
        /// <returns>A copy of this function.</returns>
        public virtual object Clone()
        {
            // Always builds a base MultiVariableFunction, so a subclass that does not override
            // Clone loses its type and any Evaluate override. Delegate.Clone copies the invocation
            // list only; the delegate's target object stays shared. Throws when function_ is null.
            MultiVariableFunction f = new MultiVariableFunction();
            f.function_ = (NMathFunctions.DoubleVectorDoubleFunction)function_.Clone();

            return f;
        }
        #endregion

        /// <summary>
        /// Evaluate the function.
        /// </summary>
        /// <param name="v">A double-precision vector of independent variables.</param>
        /// <returns>The function value at <paramref name="v"/>.</returns>
        public virtual double Evaluate( DoubleVector v )
        {
            // Subclasses may override this; the base version only invokes the delegate.
            return function_( v );
        }
        #region Function Arithmetic

        /// <summary>
        /// Convert a double-precision vector-double function to a <see cref="MultiVariableFunction"/>.
        /// </summary>
        /// <param name="f">A double-precision vector-valued function.</param>
        /// <returns>A <c>MultiVariableFunction</c></returns>
        public static implicit operator MultiVariableFunction( NMathFunctions.DoubleVectorDoubleFunction f )
        {
            // Lets a plain delegate be passed wherever a MultiVariableFunction is expected.
            return new MultiVariableFunction( f );
        }

        /// <summary>
        /// Each named method forwards to the matching operator and gives the same result.
        /// </summary>
        public static MultiVariableFunction Negate( MultiVariableFunction f )
        {
            return -f;
        }

        public static MultiVariableFunction Add( MultiVariableFunction f, MultiVariableFunction g )
        {
            return f + g;
        }

        public static MultiVariableFunction Add( MultiVariableFunction f, double s )
        {
            return f + s;
        }

        public static MultiVariableFunction Add( double s, MultiVariableFunction f )
        {
            return s + f;
        }

        public static MultiVariableFunction Subtract( MultiVariableFunction f, MultiVariableFunction g )
        {
            return f - g;
        }

        public static MultiVariableFunction Subtract( MultiVariableFunction f, double s )
        {
            return f - s;
        }

        public static MultiVariableFunction Subtract( double s, MultiVariableFunction f )
        {
            return s - f;
        }

        public static MultiVariableFunction Multiply( MultiVariableFunction f, MultiVariableFunction g )
        {
            return f * g;
        }

        public static MultiVariableFunction Multiply( MultiVariableFunction f, double s )
        {
            return f * s;
        }

        public static MultiVariableFunction Multiply( double s, MultiVariableFunction f )
        {
            return s * f;
        }

        public static MultiVariableFunction Divide( MultiVariableFunction f, MultiVariableFunction g )
        {
            return f / g;
        }

        public static MultiVariableFunction Divide( MultiVariableFunction f, double s )
        {
            return f / s;
        }

        public static MultiVariableFunction Divide( double s, MultiVariableFunction f )
        {
            return s / f;
        }

        /// <summary>
        /// Computes the negative of a multi-variable function.
        /// </summary>
        /// <param name="f">The multi-variable function to be negated.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the negative <c>f(p)</c>.
        /// </returns>
        public static MultiVariableFunction operator -( MultiVariableFunction f )
        {
            // Every operator captures the operands' delegates at this moment and never calls an
            // operand's Evaluate. It returns a new function wrapping the helper's Evaluate. A null
            // operand throws here, not at evaluation.
            MultiVariableFunctionNegation mvfNeg = new MultiVariableFunctionNegation( f );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfNeg.Evaluate ) );
        }

        /// <summary>
        /// Sums two multi-variable functions.
        /// </summary>
        /// <param name="f">The first multi-variable function to add.</param>
        /// <param name="g">The second multi-variable function to add.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the sum <c>f(p) + g(p)</c>.
        /// </returns>
        public static MultiVariableFunction operator +( MultiVariableFunction f, MultiVariableFunction g )
        {
            MultiVariableFunctionSum mvfSum = new MultiVariableFunctionSum( f, g );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfSum.Evaluate ) );
        }

        /// <summary>
        /// Add a multi-variable function and a double-precision floating-point scalar.
        /// </summary>
        /// <param name="f">The multi-variable function to add.</param>
        /// <param name="s">The scalar value to add to <paramref name="f"/>.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the sum <c>f(p) + s</c>.
        /// </returns>
        public static MultiVariableFunction operator +( MultiVariableFunction f, double s )
        {
            MultiVariableFunctionScalarSum mvfSum = new MultiVariableFunctionScalarSum( f, s );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfSum.Evaluate ) );
        }

        /// <summary>
        /// Add a double-precision floating-point scalar and a multi-variable function.
        /// </summary>
        /// <param name="f">The multi-variable function.</param>
        /// <param name="s">The scalar value to add to <paramref name="f"/>.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the sum <c>s + f(p)</c>.
        /// </returns>
        public static MultiVariableFunction operator +( double s, MultiVariableFunction f )
        {
            // Addition commutes, so s + f reuses the f + s helper.
            MultiVariableFunctionScalarSum mvfSum = new MultiVariableFunctionScalarSum( f, s );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfSum.Evaluate ) );
        }

        /// <summary>
        /// Subtracts one MultiVariableFunction from another.
        /// </summary>
        /// <param name="f">The minuend</param>
        /// <param name="g">The subtrahend</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the difference <c>f(p) - g(p)</c>.
        /// </returns>
        public static MultiVariableFunction operator -( MultiVariableFunction f, MultiVariableFunction g )
        {
            MultiVariableFunctionDifference mvfDiff = new MultiVariableFunctionDifference( f, g );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfDiff.Evaluate ) );
        }

        /// <summary>
        /// Subtract a double-precision floating-point scalar from a multi-variable function.
        /// </summary>
        /// <param name="f">The multi-variable function.</param>
        /// <param name="s">The scalar to subtract from <paramref name="f"/></param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the difference <c>f(p) - s</c>.
        /// </returns>
        public static MultiVariableFunction operator -( MultiVariableFunction f, double s )
        {
            // Built as f + (-s); for s = 3 it evaluates -3 + f(v).
            MultiVariableFunctionScalarSum mvfSum = new MultiVariableFunctionScalarSum( f, -s );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfSum.Evaluate ) );
        }

        /// <summary>
        /// Subtract a multi-variable function from a double-precision floating-point scalar.
        /// </summary>
        /// <param name="s">The scalar from which to subtract <paramref name="f"/>.</param>
        /// <param name="f">The subtrahend.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the difference <c>s - f(p)</c>.
        /// </returns>
        public static MultiVariableFunction operator -( double s, MultiVariableFunction f )
        {
            // Needs its own helper because subtraction does not commute.
            MultiVariableFunctionScalarDifference mvfScalarDifference =
                new MultiVariableFunctionScalarDifference( s, f );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfScalarDifference.Evaluate ) );
        }

        /// <summary>
        /// Computes the product of two multi-variable functions.
        /// </summary>
        /// <param name="f">The first multi-variable function in the product.</param>
        /// <param name="g">The second multi-variable function in the product.</param>
        /// <returns>A new <c>MultiVariableFunction</c>  whose value, at a point <c>p</c> in its domain, 
        /// is the product <c>f(p) * g(p)</c>.
        /// </returns>
        public static MultiVariableFunction operator *( MultiVariableFunction f, MultiVariableFunction g )
        {
            MultiVariableFunctionProduct mvfProd = new MultiVariableFunctionProduct( f, g );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfProd.Evaluate ) );
        }

        /// <summary>
        /// Multiply a multi-variable function by a double-precision floating-point scalar.
        /// </summary>
        /// <param name="f">The multi-variable function.</param>
        /// <param name="s">The scalar by which to multiply <paramref name="f"/>.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the product <c>f(p) * s</c>.
        /// </returns>
        public static MultiVariableFunction operator *( MultiVariableFunction f, double s )
        {
            MultiVariableFunctionScalarProduct mvfSProd =
                new MultiVariableFunctionScalarProduct( f, s );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfSProd.Evaluate ) );
        }

        /// <summary>
        /// Multiply a double-precision floating-point scalar and a multi-variable function.
        /// </summary>
        /// <param name="s">The scalar.</param>
        /// <param name="f">The multi-variable function.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the product <c>s * f(p)</c>.
        /// </returns>
        public static MultiVariableFunction operator *( double s, MultiVariableFunction f )
        {
            // Reuses the product helper, giving s * f(v).
            MultiVariableFunctionScalarProduct mvfSProd = new MultiVariableFunctionScalarProduct( f, s );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfSProd.Evaluate ) );

        }

        /// <summary>
        /// Divide a multi-variable function by another.
        /// </summary>
        /// <param name="f">The dividend.</param>
        /// <param name="g">The divisor.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the quotient <c>f(p) / g(p)</c>.
        /// </returns>
        public static MultiVariableFunction operator /( MultiVariableFunction f, MultiVariableFunction g )
        {
            MultiVariableFunctionQuotient mvfQu =
                new MultiVariableFunctionQuotient( f, g );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfQu.Evaluate ) );
        }

        /// <summary>
        /// Divide a multi-variable function by a scalar value.
        /// </summary>
        /// <param name="f">The multi-variable function.</param>
        /// <param name="s">The scalar defining division.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the product <c>f(p) * (1/s)</c>.
        /// </returns>
        public static MultiVariableFunction operator /( MultiVariableFunction f, double s )
        {
            // Multiplies by 1/s: s = 4 gives a factor of 0.25. s = 0 gives an infinite factor, and
            // a point where f is 0 then gives NaN rather than an exception. Results can differ in
            // the last bit from f(v) / s.
            MultiVariableFunctionScalarProduct mvfSProd =
               new MultiVariableFunctionScalarProduct( f, 1.0 / s );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfSProd.Evaluate ) );
        }


        /// <summary>
        /// Divide a scalar value by a multi-variable function.
        /// </summary>
        /// <param name="s">The scalar defining numerator in the division.</param>
        /// <param name="f">The multi-variable function defining the denominator.</param>
        /// <returns>A new <c>MultiVariableFunction</c> whose value, at a point <c>p</c> in its domain, 
        /// is the quotient <c>s / f(p) </c>.
        /// </returns>
        public static MultiVariableFunction operator /( double s, MultiVariableFunction f )
        {
            // A zero denominator raises no exception. Double division gives an infinity, or NaN
            // for 0/0.
            MultiVariableFunctionScalarQuotient mvfSQu =
                new MultiVariableFunctionScalarQuotient( s, f );

            return new MultiVariableFunction(
                new NMathFunctions.DoubleVectorDoubleFunction( mvfSQu.Evaluate ) );
        }

        #region Helper Classes for the Function Arithmetic Overloads

        /// <summary>
        /// A sum of two functions.
        /// </summary>
        private class MultiVariableFunctionSum
        {

            /// <summary>
            /// The delegates are read once, here; later changes to f or g are not seen.
            /// </summary>
            internal MultiVariableFunctionSum( MultiVariableFunction f, MultiVariableFunction g )
            {
                lhs_ = f.Function;
                rhs_ = g.Function;
            }

            internal double Evaluate( DoubleVector v )
            {

                // C# evaluates left to right, so lhs_ runs before rhs_; this matters only for
                // delegates with side effects.
                return lhs_( v ) + rhs_( v );

            }
            NMathFunctions.DoubleVectorDoubleFunction lhs_;
            NMathFunctions.DoubleVectorDoubleFunction rhs_;
        }

        /// <summary>
        /// A scalar sum function. One component is a scalar while the other a function.
        /// </summary>
        private class MultiVariableFunctionScalarSum
        {

            internal MultiVariableFunctionScalarSum( MultiVariableFunction f, double s )
            {
                f_ = f.Function;
                s_ = s;
            }

            internal double Evaluate( DoubleVector v )
            {
                return s_ + f_( v );
            }

            double s_;

            NMathFunctions.DoubleVectorDoubleFunction f_;
        };

        /// <summary>
        /// A function that represents the difference of two functions.
        /// </summary>
        private class MultiVariableFunctionDifference
        {
            internal MultiVariableFunctionDifference( MultiVariableFunction f, MultiVariableFunction g )
            {
                lhs_ = f.Function;
                rhs_ = g.Function;
            }

            internal double Evaluate( DoubleVector v )
            {
                return lhs_( v ) - rhs_( v );
            }

            NMathFunctions.DoubleVectorDoubleFunction lhs_;

            NMathFunctions.DoubleVectorDoubleFunction rhs_;
        };

        /// <summary>
        /// A function that repesents the difference of a scalar and a function.
        /// </summary>
        private class MultiVariableFunctionScalarDifference
        {

            internal MultiVariableFunctionScalarDifference( double s, MultiVariableFunction f )
            {
                f_ = f.Function;
                s_ = s;
            }

            internal double Evaluate( DoubleVector v )
            {
                return s_ - f_( v );
            }

            NMathFunctions.DoubleVectorDoubleFunction f_;

            double s_;
        };

        /// <summary>
        /// Private class to compute the negation of a function.
        /// </summary>
        private class MultiVariableFunctionNegation
        {

            internal MultiVariableFunctionNegation( MultiVariableFunction f )
            {
                f_ = f.Function;
            }

            internal double Evaluate( DoubleVector v )
            {
                return -1.0 * f_( v );
            }
            NMathFunctions.DoubleVectorDoubleFunction f_;
        };

        /// <summary>
        /// The product of two functions.
        /// </summary>
        private class MultiVariableFunctionProduct
        {

            internal MultiVariableFunctionProduct( MultiVariableFunction f, MultiVariableFunction g )
            {
                lhs_ = f.Function;
                rhs_ = g.Function;
            }

            internal double Evaluate( DoubleVector v )
            {
                return lhs_( v ) * rhs_( v );
            }
            NMathFunctions.DoubleVectorDoubleFunction lhs_;
            NMathFunctions.DoubleVectorDoubleFunction rhs_;
        };

        /// <summary>
        /// The product of a scalar multiple of one function.
        /// </summary>
        private class MultiVariableFunctionScalarProduct
        {


            internal MultiVariableFunctionScalarProduct( MultiVariableFunction f, double s )
            {
                f_ = f.Function;
                s_ = s;
            }

            internal double Evaluate( DoubleVector v )
            {
                return s_ * f_( v );
            }

            NMathFunctions.DoubleVectorDoubleFunction f_;
            double s_;
        }

        /// <summary>
        /// The quotient of two functions.
        /// </summary>
        private class MultiVariableFunctionQuotient
        {

            internal MultiVariableFunctionQuotient( MultiVariableFunction f, MultiVariableFunction g )
            {
                lhs_ = f.Function;
                rhs_ = g.Function;

            }

            internal double Evaluate( DoubleVector v )
            {
                // Where g(v) is 0 the result is an infinity or NaN, not an exception.
                return lhs_( v ) / rhs_( v );
            }
            NMathFunctions.DoubleVectorDoubleFunction lhs_;
            NMathFunctions.DoubleVectorDoubleFunction rhs_;
        }

        /// <summary>
        /// The quotient of a scalar value and a mult-variable function.
        /// </summary>
        private class MultiVariableFunctionScalarQuotient
        {

            internal MultiVariableFunctionScalarQuotient( double s, MultiVariableFunction f )
            {
                f_ = f.Function;
                s_ = s;
            }

            internal double Evaluate( DoubleVector v )
            {
                return s_ / f_( v );
            }

            NMathFunctions.DoubleVectorDoubleFunction f_;
            double s_;
        }
        #endregion
        #endregion
    }
}
