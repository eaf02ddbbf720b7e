using System;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// Defines a general one-variable, scalar valued function <tt>f(x)</tt>.
    /// </summary>
    [Serializable]
    public class OneVariableFunction : ICloneable
    {
        #region Fields

        /// <summary>
        /// Shared instances: every function built with the defaults references the same integrator
        /// and differentiator object, not a copy.
        /// </summary>
        private static IIntegrator DEFAULT_INTEGRATOR = new RombergIntegrator();
        private static IDifferentiator DEFAULT_DIFFERENTIATOR = new RiddersDifferentiator();

        protected NMathFunctions.DoubleUnaryFunction function_;
        protected IIntegrator integrator_;
        protected IDifferentiator differentiator_;

        private const string FunctionName = "Function";

        protected const string IntegratorName = "Integrator";
        protected const string DifferentiatorName = "Differentiator";

        #endregion

        #region Construction

        /// <summary>
        /// Construct a <tt>OneVariableFunction</tt> as a wrapper around
        /// the delegate <tt>function</tt>.
        /// </summary>
        /// <param name="function">
        /// A <tt>DoubleUnaryFunction</tt> that represents the mathematical
        /// function <tt>f(x)</tt>.
        /// </param>
        /// <remarks>
        /// The <tt>OneVariableFunction</tt> is immutable and can only be
        /// constructed wrapping an instance of <tt>DoubleUnaryFunction</tt>.
        /// </remarks>
        public OneVariableFunction(NMathFunctions.DoubleUnaryFunction function)
        {
            // The defaults are read here, at construction, so changing DefaultIntegrator or
            // DefaultDifferentiator later leaves this object as it is.
            function_ = function;
            integrator_ = DEFAULT_INTEGRATOR;
            differentiator_ = DEFAULT_DIFFERENTIATOR;
        }

        /// <summary>Construct a <tt>OneVariableFunction</tt></summary>
        protected OneVariableFunction()
        {
            // For subclasses that set function_ themselves; it stays null until they do, and
            // Evaluate then throws NullReferenceException.
            integrator_ = DEFAULT_INTEGRATOR;
            differentiator_ = DEFAULT_DIFFERENTIATOR;
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// The underlying unary function for the <tt>OneVariableFunction</tt>.
        /// </summary>
        public NMathFunctions.DoubleUnaryFunction Function
        {
            // The combination operators capture this delegate, not the object, when they build new
            // functions.
            get { return function_; }
        }

        /// <summary>
        /// Get or set the <tt>IIntegrator</tt> to use for numerical
        /// integration of this function.
        /// </summary>
        public IIntegrator Integrator
        {
            get { return integrator_; }
            // Replacing the integrator affects only this object, not the shared default.
            set { integrator_ = value; }
        }

        /// <summary>
        /// Get or set the <tt>IDifferentiator</tt> to use for idifferenitation
        /// of this function.
        /// </summary>
        public IDifferentiator Differentiator
        {
            get { return differentiator_; }
            set { differentiator_ = value; }
        }

        #endregion Properties

        #region Statics

        /// <summary>
        /// The default integrator used by <tt>OneVariableFunction</tt> objects.
        /// </summary>
        /// <remarks>
        /// Setting the default to a new value changes the default for
        /// all <tt>OneVariableFunction</tt> objects created after the
        /// default has been reset.
        /// </remarks>
        public static IIntegrator DefaultIntegrator
        {
            get { return DEFAULT_INTEGRATOR; }
            // Stores a clone, so later changes to the passed object do not reach the default; a
            // null value throws NullReferenceException.
            set { DEFAULT_INTEGRATOR = (IIntegrator)value.Clone(); }
        }

        /// <summary>
        /// The default differentiator used by <tt>OneVariableFunction</tt> objects.
        /// </summary>
        /// <remarks>
        /// Setting the default to a new value changes the default for
        /// all <tt>OneVariableFunction</tt> objects created after the
        /// default has been reset.
        /// </remarks>
        public static IDifferentiator DefaultDifferentiator
        {
            get { return DEFAULT_DIFFERENTIATOR; }
            // Clones for the same reason as DefaultIntegrator.
            set { DEFAULT_DIFFERENTIATOR = (IDifferentiator)value.Clone(); }
        }

        #endregion Statics

        #region ICloneable Members

        /// <summary>
        /// Returns a deep copy of this <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <returns>A deep copy of this <tt>OneVariableFunction</tt>.</returns>
        public virtual Object Clone()
        {
            // Built through the protected constructor, so its fields briefly hold the defaults
            // before being overwritten below.
            OneVariableFunction clone = new OneVariableFunction();
            // DoubleUnary Function is imuutable, so a 'deep' clone would
            // also be a new DoubleUnaryFunction.
            clone.function_ = (NMathFunctions.DoubleUnaryFunction)function_.Clone();
            // Each clone gets its own differentiator and integrator, whereas newly constructed
            // functions share the defaults.
            clone.differentiator_ = (IDifferentiator)differentiator_.Clone();
            clone.integrator_ = (IIntegrator)integrator_.Clone();

            return clone;
        }

        #endregion ICloneable Members

        #region Instance methods

        /// <summary>
        /// Calculates the derivative of this function.
        /// </summary>
        /// <returns>The derivative of this function.</returns>
        public OneVariableFunction Derivative()
        {
            // The result calls Differentiate on this object at every evaluation, so it follows
            // whatever differentiator is set here at that time, and any override of Differentiate
            // in a subclass.
            return new OneVariableFunction(
                 new NMathFunctions.DoubleUnaryFunction(Differentiate));
        }

        /// <summary>
        /// Calculates the derivative of this function at the value <tt>x</tt>.
        /// </summary>
        /// <param name="x">The value to calculate the derivative at.</param>
        /// <returns>The derivative of f(x).</returns>
        public virtual double Differentiate(double x)
        {
            // Passes this, so the differentiator sees the whole object; PolynomialDifferentiator
            // relies on that to reject non-polynomials.
            return differentiator_.Differentiate(this, x);
        }

        /// <summary>
        /// Evaluates this function at the given value.
        /// </summary>
        /// <param name="x">The value to evaluate this function at.</param>
        /// <returns>The value of this function, f(x).</returns>
        public double Evaluate(double x)
        {
            // Invokes the delegate directly; any exception it raises propagates unchanged.
            return function_(x);
        }

        /// <summary>
        /// Returns the composite function <tt>this(g(x))</tt>.
        /// </summary>
        /// <param name="g">
        /// A <tt>OneVariableFunction</tt> object that represents the g(x) to
        /// evaluate the the function this(x).
        /// </param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> object representing the composite
        /// function, <tt>this(g(x))</tt>.
        /// </returns>
        public OneVariableFunction Evaluate(OneVariableFunction g)
        {
            // The composite captures the two delegates, not the objects, so the result carries the
            // default integrator and differentiator rather than those of this or g.
            OneVariableFunctionComposite compositeFunc = new OneVariableFunctionComposite(this, g);

            return new OneVariableFunction(
               new NMathFunctions.DoubleUnaryFunction(compositeFunc.Evaluate));
        }

        /// <summary>
        /// Returns a vector containing the results of applying <tt>this</tt> element-wise
        /// to the given <tt>DoubleVector</tt>.
        /// </summary>
        /// <param name="x">A <tt>DoubleVector</tt></param>
        /// <returns>A new <tt>DoubleVector</tt>.</returns>
        public DoubleVector Evaluate(DoubleVector x)
        {
            return x.Apply(function_);
        }

        /// <summary>
        /// Integrate this function over the range [<tt>a</tt>, <tt>b</tt>].
        /// </summary>
        /// <param name="a">Left limit of integration.</param>
        /// <param name="b">Right limit of integration.</param>
        /// <returns>The value of \f$\int_{a}^{b} f(x) dx\f$</returns>
        public virtual double Integrate(double a, double b)
        {
            // Delegates to the integrator chosen for this object; the limits are passed as given,
            // so a > b is left to the integrator.
            return integrator_.Integrate(this, a, b);
        }
        #endregion Instance methods

        #region Implicit conversions

        /// <summary>
        /// Implicit conversion from <tt>DoubleUnaryFunction</tt> to
        /// <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="f">The <tt>DoubleUnaryFunction</tt> to convert.</param>
        /// <returns>A <tt>OneVariableFunction</tt> representing f.</returns>
        public static implicit operator OneVariableFunction(
           NMathFunctions.DoubleUnaryFunction f)
        {
            // Lets a DoubleUnaryFunction be used wherever a OneVariableFunction is expected; each
            // conversion creates a new wrapper with the current defaults.
            return new OneVariableFunction(f);
        }
        #endregion Implict conversions

        #region Named arithmetic operators

        /// <summary>
        /// A named negation operator.
        /// </summary>
        /// <param name="f">The function to negate.</param>
        /// <returns>h(x) = -f(x).</returns>
        public static OneVariableFunction Negate(OneVariableFunction f)
        {
            // The named operators forward to the symbolic operators below and add no behavior of
            // their own.
            return -f;
        }

        /// <summary>
        /// A named sum operator for two functions.
        /// </summary>
        /// <param name="f">One funtion in the sum</param>
        /// <param name="g">The other function in the sum</param>
        /// <returns>h(x) = f(x) + g(x) </returns>
        public static OneVariableFunction Add(OneVariableFunction f,
            OneVariableFunction g)
        {
            return f + g;
        }

        /// <summary>
        /// A named sum operator for a <tt>double</tt> and a <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="f">The function in the sum</param>
        /// <param name="s">The scalar in the sum</param>
        /// <returns>h(x) = f(x) + s </returns>
        public static OneVariableFunction Add(OneVariableFunction f, double s)
        {
            return f + s;
        }

        /// <summary>
        /// A named sum operator for a <tt>double</tt> and a <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="s">The scalar in the sum</param>
        /// <param name="f">The function in the sum</param>
        /// <returns>h(x) = s + f(x) </returns>
        public static OneVariableFunction Add(double s, OneVariableFunction f)
        {
            return s + f;
        }

        /// <summary>
        /// A named subtraction operator for subtracting one OneVariableFunction
        /// from another.
        /// </summary>
        /// <param name="f">The minuend.</param>
        /// <param name="g">The subtrahend.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x) - g(x).
        /// </returns>
        public static OneVariableFunction Subtract(OneVariableFunction f,
            OneVariableFunction g)
        {
            return f - g;
        }

        /// <summary>
        /// A named subtraction operator for subtracting a scalar
        /// from a <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="f">The <tt>OneVariableFunction</tt>.</param>
        /// <param name="s">The scalar.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x) - s.
        /// </returns>
        public static OneVariableFunction Subtract(OneVariableFunction f, double s)
        {
            return f - s;
        }

        /// <summary>
        /// A named subtraction operator for subtracting a scalar
        /// from a <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="s">The scalar.</param>
        /// <param name="f">The <tt>OneVariableFunction</tt>.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = s - f(x)
        /// </returns>
        public static OneVariableFunction Subtract(double s, OneVariableFunction f)
        {
            return s - f;
        }

        /// <summary>
        /// A named multiplication operator for multiplying one OneVariableFunction
        /// by another.
        /// </summary>
        /// <param name="f">Multiplicand one.</param>
        /// <param name="g">Multiplicand two.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x) * g(x).
        /// </returns>
        public static OneVariableFunction Multiply(OneVariableFunction f,
            OneVariableFunction g)
        {
            return f * g;
        }

        /// <summary>
        /// A named multiplication operator for multiplying a <tt>OneVariableFunction</tt>
        /// by a scalar.
        /// </summary>
        /// <param name="f">A <tt>OneVariableFunction</tt> object.</param>
        /// <param name="s">A scalar.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x) * s.
        /// </returns>
        public static OneVariableFunction Multiply(OneVariableFunction f, double s)
        {
            return f * s;
        }

        /// <summary>
        /// A named multiplication operator for multiplying a scalar
        /// by a <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="s">A scalar.</param>
        /// <param name="f">A <tt>OneVariableFunction</tt> object.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = s * f(x).
        /// </returns>
        public static OneVariableFunction Multiply(double s, OneVariableFunction f)
        {
            return s * f;
        }

        /// <summary>
        /// A named division operator for dividing one OneVariableFunction
        ///  by another.
        /// </summary>
        /// <param name="f">The dividend.</param>
        /// <param name="g">The divisor.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x)/g(x).
        /// </returns>
        public static OneVariableFunction Divide(OneVariableFunction f,
           OneVariableFunction g)
        {
            return f / g;
        }


        /// <summary>
        /// A named division operator for dividing a  <tt>OneVariableFunction</tt> by
        /// a scalar value.
        /// </summary>
        /// <param name="f">The dividend.</param>
        /// <param name="s">The divisor.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x)/s.
        /// </returns>
        public static OneVariableFunction Divide(OneVariableFunction f, double s)
        {
            return f / s;
        }

        /// <summary>
        /// A named division operator for dividing a scalar by a
        /// <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="s">The dividend.</param>
        /// <param name="f">The divisor.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = s/f(x).
        /// </returns>
        public static OneVariableFunction Divide(double s, OneVariableFunction f)
        {
            return s / f;
        }
        #endregion Named arithmetic operators

        #region Standard arithmetic operators

        // The idea here is to use lightweight function objects that
        // can be combined just before evaluation. This way function
        // objects such as this expression are possible:
        //    (exp(x) + sin(5*x))^2 / (1 + exp(-8*(x^2)) )
        // without actually carrying out the unitary operations of + and /.
        // The rational here, is that if the user wants to use a function
        // (as opposed to an intermediate object defining the function)
        // the operations will eventually by carried out as the finally
        // execution over the domain of function. Thus the optimization
        // of not carrying out all the functional operations isn't really
        // needed.

        private class OneVariableFunctionSum
        {
            internal OneVariableFunctionSum(OneVariableFunction f,
                OneVariableFunction g)
            {
                // Only the delegates are kept. A Polynomial operand still tracks later coefficient
                // changes, because its delegate reads the coefficients on every call.
                lhs_ = f.Function;
                rhs_ = g.Function;
            }

            internal double Evaluate(double x)
            {
                // Both sides run on every call; nothing is cached or simplified.
                return (lhs_(x) + rhs_(x));
            }

            private NMathFunctions.DoubleUnaryFunction lhs_, rhs_;
        }

        private class OneVariableFunctionScalarSum
        {
            internal OneVariableFunctionScalarSum(OneVariableFunction f, double s)
            {
                f_ = f.Function;
                s_ = s;
            }

            internal double Evaluate(double x)
            {
                // Both f + s and s + f end up here; double addition is commutative, so the operand
                // order does not change the result.
                return (s_ + f_(x));
            }

            private double s_;
            private NMathFunctions.DoubleUnaryFunction f_;
        }

        private class OneVariableFunctionDifference
        {
            internal OneVariableFunctionDifference(OneVariableFunction f,
                OneVariableFunction g)
            {
                lhs_ = f.Function;
                rhs_ = g.Function;
            }

            internal double Evaluate(double x)
            {
                return (lhs_(x) - rhs_(x));
            }

            private NMathFunctions.DoubleUnaryFunction lhs_, rhs_;
        }

        private class OneVariableFunctionScalarDifference
        {
            internal OneVariableFunctionScalarDifference(double s, OneVariableFunction f)
            {
                f_ = f.Function;
                s_ = s;
            }

            internal double Evaluate(double x)
            {
                return (s_ - f_(x));
            }

            private double s_;
            private NMathFunctions.DoubleUnaryFunction f_;
        }

        private class OneVariableFunctionNegation
        {
            internal OneVariableFunctionNegation(OneVariableFunction f)
            {
                f_ = f.Function;
            }

            internal double Evaluate(double x)
            {
                // -1 * y gives the same result as -y, including turning 0 into -0.
                return (-1 * f_(x));
            }

            private NMathFunctions.DoubleUnaryFunction f_;
        }

        private class OneVariableFunctionProduct
        {
            internal OneVariableFunctionProduct(OneVariableFunction f,
                OneVariableFunction g)
            {
                lhs_ = f.Function;
                rhs_ = g.Function;
            }

            internal double Evaluate(double x)
            {
                // No short-circuit: rhs_ is evaluated even when lhs_ returns 0.
                return (lhs_(x) * rhs_(x));
            }

            private NMathFunctions.DoubleUnaryFunction lhs_, rhs_;
        }

        private class OneVariableFunctionScalarProduct
        {
            internal OneVariableFunctionScalarProduct(OneVariableFunction f, double s)
            {
                f_ = f.Function;
                s_ = s;
            }

            internal double Evaluate(double x)
            {
                return (s_ * f_(x));
            }

            private double s_;
            private NMathFunctions.DoubleUnaryFunction f_;
        }

        private class OneVariableFunctionQuotient
        {
            internal OneVariableFunctionQuotient(OneVariableFunction f,
                OneVariableFunction g)
            {
                lhs_ = f.Function;
                rhs_ = g.Function;
            }

            internal double Evaluate(double x)
            {
                // A zero denominator follows IEEE rules: 1/0 gives infinity and 0/0 gives NaN; no
                // exception is raised.
                return (lhs_(x) / rhs_(x));
            }

            private NMathFunctions.DoubleUnaryFunction lhs_, rhs_;
        }

        private class OneVariableFunctionScalarQuotient
        {
            internal OneVariableFunctionScalarQuotient(double s, OneVariableFunction f)
            {
                f_ = f.Function;
                s_ = s;
            }

            internal double Evaluate(double x)
            {
                // Same IEEE behavior when f(x) is 0: s = 2 gives infinity, s = 0 gives NaN.
                return (s_ / f_(x));
            }

            private double s_;
            private NMathFunctions.DoubleUnaryFunction f_;
        }

        private class OneVariableFunctionComposite
        {
            internal OneVariableFunctionComposite(OneVariableFunction f,
                OneVariableFunction g)
            {
                f_ = f.Function;
                g_ = g.Function;
            }

            internal double Evaluate(double x)
            {
                // g_ is applied first and f_ sees only its output: for f = x^2 and g = x + 1, x =
                // 2 gives 9.
                return f_(g_(x));
            }

            private NMathFunctions.DoubleUnaryFunction f_, g_;
        }

        /// <summary>
        /// Negation operator for OneVariableFunctions.
        /// </summary>
        /// <param name="f">The function to negate.</param>
        /// <returns>h(x) = -f(x).</returns>
        public static OneVariableFunction operator -(OneVariableFunction f)
        {
            OneVariableFunctionNegation neg =
                 new OneVariableFunctionNegation(f);
            // The helper lives on as the delegate's target, so each operator result keeps its
            // operand delegates alive.
            return new OneVariableFunction(neg.Evaluate);
        }

        /// <summary>
        /// Sum operator for OneVariableFunctions.
        /// </summary>
        /// <param name="f">One function in the sum</param>
        /// <param name="g">The other function in the sum</param>
        /// <returns>h(x) = f(x) + g(x) </returns>
        public static OneVariableFunction operator +(OneVariableFunction f,
            OneVariableFunction g)
        {
            OneVariableFunctionSum sum =
                 new OneVariableFunctionSum(f, g);
            // Nested expressions build a chain of helpers that is walked afresh at every point.
            return new OneVariableFunction(sum.Evaluate);
        }

        /// <summary>
        /// Sum operator for OneVariableFunction and a double.
        /// </summary>
        /// <param name="f">The function in the sum</param>
        /// <param name="s">The scalar in the sum</param>
        /// <returns>h(x) = f(x) + s </returns>
        public static OneVariableFunction operator +(OneVariableFunction f,
            Double s)
        {
            OneVariableFunctionScalarSum sum =
                 new OneVariableFunctionScalarSum(f, s);
            return new OneVariableFunction(sum.Evaluate);
        }

        /// <summary>
        /// Sum operator for OneVariableFunction and a double.
        /// </summary>
        /// <param name="s">The scalar in the sum</param>
        /// <param name="f">The function in the sum</param>
        /// <returns>h(x) = s + f(x) </returns>
        public static OneVariableFunction operator +(double s,
            OneVariableFunction f)
        {
            OneVariableFunctionScalarSum sum =
                 new OneVariableFunctionScalarSum(f, s);
            // Reuses the same helper as f + s; the scalar is stored once and added on each call.
            return new OneVariableFunction(sum.Evaluate);
        }

        /// <summary>
        /// Subtraction operator for subtracting one OneVariableFunction
        /// from another.
        /// </summary>
        /// <param name="f">The minuend.</param>
        /// <param name="g">The subtrahend.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x) - g(x).
        /// </returns>
        public static OneVariableFunction operator -(OneVariableFunction f,
            OneVariableFunction g)
        {
            OneVariableFunctionDifference diff =
                 new OneVariableFunctionDifference(f, g);
            return new OneVariableFunction(diff.Evaluate);
        }

        /// <summary>
        /// Subtraction operator for subtracting a double
        /// from a <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="f">The <tt>OneVariableFunction</tt>.</param>
        /// <param name="s">The scalar.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x) - s.
        /// </returns>
        public static OneVariableFunction operator -(OneVariableFunction f, Double s)
        {
            // Implemented as f + (-s): with s = 3, f(x) = 10 gives 7.
            OneVariableFunctionScalarSum sum =
                 new OneVariableFunctionScalarSum(f, -s);
            return new OneVariableFunction(sum.Evaluate);
        }

        /// <summary>
        /// Subtraction operator for subtracting a scalar
        /// from a <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="s">The scalar.</param>
        /// <param name="f">The <tt>OneVariableFunction</tt>.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = s - f(x)
        /// </returns>
        public static OneVariableFunction operator -(Double s, OneVariableFunction f)
        {
            // Needs its own helper because s - f(x) is not f(x) + (-s); s = 10 with f(x) = 3 gives
            // 7.
            OneVariableFunctionScalarDifference diff =
                 new OneVariableFunctionScalarDifference(s, f);
            return new OneVariableFunction(diff.Evaluate);
        }

        /// <summary>
        /// Multiplication operator for multiplying one OneVariableFunction
        /// by another.
        /// </summary>
        /// <param name="f">Multiplicand one.</param>
        /// <param name="g">Multiplicand two.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x) * g(x).
        /// </returns>
        public static OneVariableFunction operator *(OneVariableFunction f,
            OneVariableFunction g)
        {
            OneVariableFunctionProduct prod =
                 new OneVariableFunctionProduct(f, g);
            // Each operand is evaluated once per point, so f * f calls f twice.
            return new OneVariableFunction(prod.Evaluate);
        }

        /// <summary>
        /// Multiplication operator for multiplying a <tt>OneVariableFunction</tt>
        /// by a double.
        /// </summary>
        /// <param name="f">A <tt>OneVariableFunction</tt> object.</param>
        /// <param name="s">A double.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x) * s.
        /// </returns>
        public static OneVariableFunction operator *(OneVariableFunction f, double s)
        {
            OneVariableFunctionScalarProduct prod =
                 new OneVariableFunctionScalarProduct(f, s);
            // Scalar products in both orders share one helper.
            return new OneVariableFunction(prod.Evaluate);
        }

        /// <summary>
        /// Multiplication operator for multiplying a scalar
        /// by a <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="s">A scalar.</param>
        /// <param name="f">A <tt>OneVariableFunction</tt> object.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = s * f(x).
        /// </returns>
        public static OneVariableFunction operator *(double s, OneVariableFunction f)
        {
            OneVariableFunctionScalarProduct prod =
                 new OneVariableFunctionScalarProduct(f, s);
            return new OneVariableFunction(prod.Evaluate);
        }

        /// <summary>
        /// Division operator for dividing one OneVariableFunction
        /// by another.
        /// </summary>
        /// <param name="f">The dividend.</param>
        /// <param name="g">The divisor.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x)/g(x).
        /// </returns>
        public static OneVariableFunction operator /(OneVariableFunction f,
           OneVariableFunction g)
        {
            OneVariableFunctionQuotient quo =
                 new OneVariableFunctionQuotient(f, g);
            // A zero of g gives infinity or NaN at that point, as in the quotient helper.
            return new OneVariableFunction(quo.Evaluate);
        }

        /// <summary>
        /// Division operator for dividing a  <tt>OneVariableFunction</tt> by
        /// a double.
        /// </summary>
        /// <param name="f">The dividend.</param>
        /// <param name="s">The divisor.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = f(x)/s.
        /// </returns>
        public static OneVariableFunction operator /(OneVariableFunction f, double s)
        {
            // Dividing by s is done by multiplying by 1/s, which may differ from f(x)/s in the
            // last bit; s = 0 gives an infinite factor, so a point where f(x) = 0 yields NaN.
            OneVariableFunctionScalarProduct prod =
                 new OneVariableFunctionScalarProduct(f, 1 / s);
            return new OneVariableFunction(prod.Evaluate);
        }

        /// <summary>
        /// Division operator for dividing a scalar by a
        /// <tt>OneVariableFunction</tt>.
        /// </summary>
        /// <param name="s">The dividend.</param>
        /// <param name="f">The divisor.</param>
        /// <returns>
        /// A <tt>OneVariableFunction</tt> representing the implictly
        /// defined function h(x) = s/f(x).
        /// </returns>
        public static OneVariableFunction operator /(double s, OneVariableFunction f)
        {
            OneVariableFunctionScalarQuotient quo =
                 new OneVariableFunctionScalarQuotient(s, f);
            return new OneVariableFunction(quo.Evaluate);
        }

        #endregion Standard arithmetic operators
    }
}
