using System;
using System.Text;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// A class representing a mathematical polynomial.
    /// </summary>
    [Serializable]
    public class Polynomial : OneVariableFunction
    {
        private const string CoefficientsName = "Coefficients";

        private DoubleVector coefficients_;	// polynomial coefficients stored in ascending order

        /// <summary>
        /// Construct a trivial <tt>Polynomial</tt> representing the  constant function <tt>f(x) = 0</tt>.
        /// </summary>
        public Polynomial()
            : base()
        {
            // A single zero coefficient is the smallest allowed vector; the other constructors
            // reject empty ones.
            coefficients_ = new DoubleVector(1);
            Init();
        }

        /// <summary>
        ///  Construct a polynomial of the form
        /// c[n]*(x^n) + c[n-1]*(x^(n-1)) + ... + c[1]*x + c[0].
        /// </summary>
        /// <param name="coefficients">The coefficients c[0], ..., c[n].
        /// Note that <tt>coefficients[i]</tt> is the coefficient of x^i</param>
        public Polynomial(DoubleVector coefficients)
            : base()
        {
            // An empty vector is rejected because EvaluatePoly and Degree read the last element.
            if (coefficients.Length == 0)
            {
                string msg = "Polynomial cannot be constructed "
                   + "from an empty coefficient vector.";
                throw new InvalidArgumentException(msg);
            }
            // A clone is stored, so the caller's vector can change afterwards without affecting
            // this polynomial.
            coefficients_ = (DoubleVector)coefficients.Clone();
            Init();
        }

        /// <summary>
        /// Construct a interpolating <tt>Polynomial</tt> from two vectors of (x,y) coordinates.
        /// </summary>
        /// <param name="xCoord">The x coordinates.</param>
        /// <param name="yCoord">The corresponding y coordinates.</param>
        public Polynomial(DoubleVector xCoord, DoubleVector yCoord)
            : base()
        {
            if (xCoord.Length == 0 || yCoord.Length == 0)
            {
                string msg = "Polynomial cannot be constructed. "
                   + "No points to interpolate.";
                throw new InvalidArgumentException(msg);
            }

            if (xCoord.Length != yCoord.Length)
            {
                string msg = String.Format("Polynomial contructor: " +
                     "Number of x-coordinates, {0}, is " +
                     "not equal to the number of y-coordinates, {1}.",
                     xCoord.Length, yCoord.Length);
                throw new InvalidArgumentException(msg);
            }

            // The y values are copied because InterpCoeff overwrites its second argument in place
            // with the coefficients.
            coefficients_ = (DoubleVector)yCoord.Clone();
            // Init must follow base() so the polynomial integrator and differentiator replace the
            // defaults set there; InterpCoeff then rewrites coefficients_ as power coefficients.
            Init();
            InterpCoeff(xCoord, coefficients_);
        }

        /// <summary>
        /// Construct a <tt>Polynomial</tt> that interpolates a specific function
        /// at given x values.
        /// </summary>
        /// <param name="xCoord">The x coordinates.</param>
        /// <param name="function">The function that defines the y coordinates to interpolate.</param>
        public Polynomial(DoubleVector xCoord, OneVariableFunction function)
           : base()
        {
            if (xCoord.Length == 0)
            {
                string msg = "Polynomial cannot be constructed. "
                   + "No points to interpolate.";
                throw new InvalidArgumentException(msg);
            }

            // The evaluated values become the coefficient vector, which InterpCoeff rewrites in
            // place; n points give a polynomial of degree at most n - 1.
            coefficients_ = function.Evaluate(xCoord);
            Init();
            InterpCoeff(xCoord, coefficients_);
        }

        private void Init()
        {
            // EvaluatePoly reads coefficients_ on every call, so replacing Coeff later changes
            // this function's values.
            function_ = this.EvaluatePoly;
            integrator_ = new PolynomialIntegrator();
            differentiator_ = new PolynomialDifferentiator();
        }

        /// <summary>
        /// Get or set the vector of coefficients defining the polynomial.
        /// </summary>
        public DoubleVector Coeff
        {
            get
            {
                return coefficients_;
            }
            set
            {
                // Keeps its own clone of value rather than the caller's vector.
                coefficients_ = (DoubleVector)value.Clone();
            }
        }

        /// <summary>
        /// Returns the degree of this <tt>Polynomial</tt>.
        /// </summary>
        public int Degree
        {
            get
            {
                // Trailing exact zeros are not counted: [1, 2, 0, 0] has degree 1. The first
                // coefficient is never tested, so all zeros give degree 0.
                int degree = coefficients_.Length - 1;
                int i = 1;
                while (i < coefficients_.Length
                     && coefficients_[coefficients_.Length - (i++)] == 0)
                {
                    --degree;
                }

                return degree;
            }
        }

        /// <summary>
        /// Computes the antiderivative of this polynomial function.
        /// </summary>
        /// <returns>The antiderivative of this polynomial.</returns>
        public Polynomial AntiDerivative()
        {
            // One entry longer than the source, with constant of integration 0: 3 + 4x, stored as
            // [3, 4], becomes [0, 3, 2], i.e. 3x + 2x^2.
            DoubleVector antiDerivCoeff = new DoubleVector(coefficients_.Length + 1);

            antiDerivCoeff[0] = 0.0;
            for (int i = 1; i < antiDerivCoeff.Length; i++)
            {
                antiDerivCoeff[i] = 1 / (double)(i) * coefficients_[i - 1];
            }

            return new Polynomial(antiDerivCoeff);
        }

        /// <summary>
        /// Return a new <tt>Polynomial</tt> with the same coefficients.
        /// </summary>
        /// <returns>A new <tt>Polynomial</tt>.</returns>
        public override Object Clone()
        {
            // The clone gets a new PolynomialIntegrator and PolynomialDifferentiator through the
            // constructor, not copies of this object's.
            return new Polynomial(coefficients_);
        }

        /// <summary>
        /// Calculates the derivative of this function.
        /// </summary>
        /// <returns>The derivative of this function.</returns>
        public new Polynomial Derivative()
        {
            // Hides OneVariableFunction.Derivative; through a base reference the base version
            // runs, which still reaches the polynomial differentiator via Differentiate.
            DoubleVector derivCoeff;
            // A constant's derivative is the zero polynomial; without this branch the vector would
            // have length 0, which the constructor rejects.
            if (coefficients_.Length == 1)
            {
                derivCoeff = new DoubleVector(1);
            }
            else
            {
                derivCoeff = new DoubleVector(coefficients_.Length - 1);
                for (int i = 1; i < coefficients_.Length; i++)
                {
                    // Term c * x^i becomes i * c * x^(i-1): [1, 2, 3] gives [2, 6].
                    derivCoeff[i - 1] = coefficients_[i] * i;
                }
            }
            return new Polynomial(derivCoeff);
        }

        /// <summary>
        /// Test two <tt>Polynomial</tt>s for equality.
        /// </summary>
        /// <param name="o">The object to compare this <tt>Polynomial</tt> to.</param>
        /// <returns>
        /// Returns <tt>true</tt> if <tt>o</tt> is a <tt>Polynomial</tt> with
        /// the same coefficients.
        /// </returns>
        public override bool Equals(Object o)
        {
            // The exact runtime type must match, so a subclass instance never equals a plain
            // Polynomial.
            if ((o == null) || (o.GetType() != GetType()))
            {
                return false;
            }

            Polynomial poly = (Polynomial)o;
            // Use overloaded equals on DoubleVector.
            return (poly.Coeff == coefficients_);
        }

        /// <summary>
        /// Get the hash code for this <tt>Polynomial</tt>.
        /// </summary>
        /// <returns>
        /// The hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // Uses the coefficient vector, the same data Equals compares.
            return coefficients_.GetHashCode();
        }

        /// <summary>
        /// Adjust the coefficients vector to the correct size for the given <tt>Polynomial</tt>.
        /// </summary>
        /// <returns>This object.</returns>
        public Polynomial Reduce()
        {
            // Drops trailing zero coefficients above Degree: [1, 2, 0, 0] becomes [1, 2], and the
            // zero polynomial keeps one coefficient. Changes this object and returns it.
            coefficients_ = coefficients_[new Slice(0, Degree + 1)];
            return this;
        }

        /// <summary>
        /// Return a string representation of this <tt>Polynonimal</tt>.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override String ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// Return a string representation of this <tt>Polynonimal</tt>
        /// with each coefficient formatted according to <tt>format</tt>.
        /// </summary>
        /// <param name="format">
        /// The numeric format string to use for each coefficient.
        /// </param>
        /// <returns>A string representation of this object.</returns>
        public string ToString(string format)
        {
            StringBuilder sb = new StringBuilder();

            // Terms are written from the highest power to the lowest; zero coefficients are
            // skipped entirely.
            for (int i = coefficients_.Length - 1; i >= 0; i--)
            {
                if (coefficients_[i] != 0.0)
                {
                    // No separator before the leading term, which sits at index Degree because
                    // trailing zeros are skipped.
                    if (i != Degree)
                    {
                        sb.Append(" + ");
                    }

                    // Without a format, coefficients of 1 and -1 are left out of non-constant
                    // terms (x, -x^2); with a format every coefficient is printed.
                    if (i > 0 && coefficients_[i] == -1.0 && format == null)
                    {
                        sb.Append("-");
                    }
                    else if (i == 0 || coefficients_[i] != 1.0 || format != null)
                    {
                        sb.Append(coefficients_[i].ToString(format));
                    }

                    if (i > 1)
                    {
                        sb.Append("x^" + i);
                    }
                    else if (i == 1)
                    {
                        sb.Append("x");
                    }
                }
            }

            // Terms are joined by " + ", so negatives first read "+ -": [1, -3, 2] builds "2x^2 +
            // -3x + 1", which becomes "2x^2 - 3x + 1".
            sb.Replace("+ -", "- ");

            // If sb is empty, this polynomial must be the zero polynomial, f(x) = 0
            if (sb.Length == 0)
            {
                sb.Append("0");
            }

            return sb.ToString();
        }

        // "Horners algorithm"
        // See Press et al., Numerical Recipes in C++, Cambridge, 1988
        protected double EvaluatePoly(double x)
        {
            // Worked example: [1, 2, 3] at x = 2 runs 3, then 3*2 + 2 = 8, then 8*2 + 1 = 17.
            double result = coefficients_[coefficients_.Length - 1];

            for (int i = coefficients_.Length - 2; i >= 0; --i)
            {
                result = result * x + coefficients_[i];
            }

            return result;
        }

        //
        // Static operators
        //


        /// <summary>
        /// Negation operator for polynomials.
        /// </summary>
        /// <param name="p">The polynomial to negate.</param>
        /// <returns>q(x) = -p(x). </returns>
        public static Polynomial Negate(Polynomial p)
        {
            return -p;
        }


        /// <summary>
        ///  A named sum operator for two polynomials.
        /// </summary>
        /// <param name="p">One polynomial in the sum</param>
        /// <param name="q">The other polynomial in the sum</param>
        /// <returns>h(x) = p(x) + q(x)</returns>
        public static Polynomial Add(Polynomial p, Polynomial q)
        {
            return p + q;
        }

        /// <summary>
        /// A named sum operator for a double and a Polynomial.
        /// </summary>
        /// <param name="s">The scalar in the sum</param>
        /// <param name="p">The polynomial in the sum</param>
        /// <returns>h(x) = s + p(x)</returns>
        public static Polynomial Add(double s, Polynomial p)
        {
            return s + p;
        }

        /// <summary>
        /// A named sum operator for a double and a Polynomial.
        /// </summary>
        /// <param name="p">The polynomial in the sum</param>
        /// <param name="s">The scalar in the sum</param>
        /// <returns>h(x) = p(x) + s</returns>
        public static Polynomial Add(Polynomial p, double s)
        {
            return p + s;
        }

        /// <summary>
        /// A named subtraction operator for subtracting one polynomial
        /// from another.
        /// </summary>
        /// <param name="p">The polynomial minuend.</param>
        /// <param name="q">The polynomial subtrahend.</param>
        /// <returns>
        /// A polynomial representing the implictly defined function
        /// h(x) = p(x) - q(x).
        /// </returns>
        public static Polynomial Subtract(Polynomial p, Polynomial q)
        {
            return p - q;
        }

        /// <summary>
        /// A named subtraction operator for subtracting a polynomial
        /// from a double.
        /// </summary>
        /// <param name="s">The scalar minuend.</param>
        /// <param name="p">The polynomial subtrahend.</param>
        /// <returns>
        /// A polynomial representing the implictly defined function
        /// h(x) = s - p(x).
        /// </returns>
        public static Polynomial Subtract(double s, Polynomial p)
        {
            return s - p;
        }

        /// <summary>
        /// A named subtraction operator for subtracting a double
        /// from a polynomial.
        /// </summary>
        /// <param name="p">The polynomial minuend.</param>
        /// <param name="s">The scalar subtrahend.</param>
        /// <returns>
        /// A polynomial representing the implictly defined function
        /// h(x) = p(x) - s.
        /// </returns>
        public static Polynomial Subtract(Polynomial p, double s)
        {
            return p - s;
        }

        /// <summary>
        /// A named multiplication operator for multiplying one polynomial
        /// by another.
        /// </summary>
        /// <param name="p">Multiplicand one.</param>
        /// <param name="q">Multiplicand two.</param>
        /// <returns>
        /// A polynomial representing the implictly defined function
        /// h(x) = p(x) * q(x).
        /// </returns>
        public static Polynomial Multiply(Polynomial p, Polynomial q)
        {
            return p * q;
        }

        /// <summary>
        /// A named multiplication operator for multiplying a double
        /// by a <tt>Polynomial</tt>.
        /// </summary>
        /// <param name="s">The scalar factor.</param>
        /// <param name="p">The polynomial factor.</param>
        /// <returns>
        /// A <tt>Polynomial</tt> representing the implictly defined function
        /// h(x) = s * p(x).
        /// </returns>
        public static Polynomial Multiply(double s, Polynomial p)
        {
            return s * p;
        }

        /// <summary>
        /// A named multiplication operator for multiplying a <tt>Polynomial</tt>
        /// by a double.
        /// </summary>
        /// <param name="p">The polynomial factor.</param>
        /// <param name="s">The scalar factor.</param>
        /// <returns>
        /// A <tt>Polynomial</tt> representing the implictly defined function
        /// h(x) = p(x) * s.
        /// </returns>
        public static Polynomial Multiply(Polynomial p, double s)
        {
            return p * s;
        }

        /// <summary>
        /// A named division operator for dividing a <tt>Polynomial</tt>
        /// by a scalar.
        /// </summary>
        /// <param name="p">The dividend.</param>
        /// <param name="s">The divisor.</param>
        /// <returns>
        /// A <tt>Polynomial</tt> representing the implictly defined function
        /// h(x) = p(x) / s.
        /// </returns>
        public static Polynomial Divide(Polynomial p, double s)
        {
            return p / s;
        }

        //
        // Supporting methods
        //

        // static since it doesn't access instance data
        private static void InterpCoeff(DoubleVector xCoord, DoubleVector yCoord)
        {
            int k, i;
            // First pass: Newton divided differences, built in place from the top index down so
            // lower entries still hold the previous order's values when read.
            for (k = 1; k <= xCoord.MaxIndex; ++k)
            {
                for (i = xCoord.MaxIndex; i >= k; --i)
                {
                    // Two equal x values make the divisor 0, giving infinite or NaN coefficients
                    // rather than an exception.
                    yCoord[i] = (yCoord[i] - yCoord[i - 1]) / (xCoord[i] - xCoord[i - k]);
                }
            }

            // Second pass: turns the Newton form into ascending power coefficients. For x = [1,
            // 2], y = [3, 5] the first pass gives [3, 2] and the second [1, 2], i.e. 1 + 2x.
            for (k = 1; k <= xCoord.MaxIndex; ++k)
            {
                for (i = xCoord.MaxIndex; i >= k; --i)
                {
                    yCoord[i - 1] = yCoord[i - 1] - xCoord[i - k] * yCoord[i];
                }
            }
        }

        // The real work for many instance level operators is actually
        // done here.

        /// <summary>
        /// Negation operator for polynomials.
        /// </summary>
        /// <param name="p">The polynomial to negate.</param>
        /// <returns>A new Polynomial that is the negative of p.</returns>
        public static Polynomial operator -(Polynomial p)
        {
            // Negates every coefficient and keeps the length; no reduction.
            return new Polynomial(-p.Coeff);
        }

        /// <summary>
        /// Equals operator.
        /// </summary>
        public static bool operator ==(Polynomial p, Polynomial q)
        {
            // Casting to object compares references; writing p == null here would call this
            // operator again recursively.
            if (p as object == null)
            {
                return q as object == null;
            }

            return p.Equals(q);
        }

        /// <summary>
        /// Not equals operator.
        /// </summary>
        public static bool operator !=(Polynomial p, Polynomial q)
        {
            return !(p == q);
        }

        /// <summary>
        /// Polynomial addition operator.
        /// </summary>
        /// <param name="p">The polynomial augend.</param>
        /// <param name="q">The polynomial addend.</param>
        /// <returns>The sum p + q.</returns>
        public static Polynomial operator +(Polynomial p, Polynomial q)
        {
            Polynomial sum;
            // The shorter coefficient vector is zero-padded to the longer length before adding:
            // [1, 2, 3] + [4, 5] pads [4, 5] to [4, 5, 0] and gives [5, 7, 3].
            if (p.Coeff.Length >= q.Coeff.Length)
            {
                DoubleVector qCoeff = new DoubleVector(p.Coeff.Length);
                qCoeff[new Range(0, q.Coeff.Length - 1)] = q.Coeff;
                sum = new Polynomial(qCoeff + p.Coeff);
            }
            else
            {
                DoubleVector pCoeff = new DoubleVector(q.Coeff.Length);
                pCoeff[new Range(0, p.Coeff.Length - 1)] = p.Coeff;
                sum = new Polynomial(pCoeff + q.Coeff);
            }

            // Reduce trims high terms that cancel: [1, 2, 3] + [0, 0, -3] becomes [1, 2].
            return sum.Reduce();
        }

        /// <summary>
        /// Polynomial plus a double addition operator.
        /// </summary>
        /// <param name="p">The polynomial augend.</param>
        /// <param name="s">The scalar addend.</param>
        /// <returns>The sum p + s.</returns>
        public static Polynomial operator +(Polynomial p, double s)
        {
            // Only the constant term changes, on a clone, so p is untouched; the result is not
            // reduced.
            DoubleVector c = (DoubleVector)p.Coeff.Clone();
            c[0] += s;
            return new Polynomial(c);
        }

        /// <summary>
        /// Double plus a polynomial addition operator.
        /// </summary>
        /// <param name="s">The scalar augend.</param>
        /// <param name="p">The polynomial addend.</param>
        /// <returns>The sum s + p.</returns>
        public static Polynomial operator +(double s, Polynomial p)
        {
            DoubleVector c = (DoubleVector)p.Coeff.Clone();
            c[0] += s;
            return new Polynomial(c);
        }

        /// <summary>
        /// Polynomial subtraction operator.
        /// </summary>
        /// <param name="p">The polynomial minuend.</param>
        /// <param name="q">The polynomial subtrahend.</param>
        /// <returns>The difference p - q.</returns>
        public static Polynomial operator -(Polynomial p, Polynomial q)
        {
            Polynomial diff;

            // Pads as in addition; the operand order p - q is kept in both branches.
            if (p.Coeff.Length >= q.Coeff.Length)
            {
                DoubleVector qCoeff = new DoubleVector(p.Coeff.Length);
                qCoeff[new Range(0, q.Coeff.Length - 1)] = q.Coeff;
                diff = new Polynomial(p.Coeff - qCoeff);
            }
            else
            {
                DoubleVector pCoeff = new DoubleVector(q.Coeff.Length);
                pCoeff[new Range(0, p.Coeff.Length - 1)] = p.Coeff;
                diff = new Polynomial(pCoeff - q.Coeff);
            }

            return diff.Reduce();
        }

        /// <summary>
        /// Polynomial minus a double subtraction operator.
        /// </summary>
        /// <param name="p">The polynomial minuend.</param>
        /// <param name="s">The scalar subtrahend.</param>
        /// <returns>The difference p - s.</returns>
        public static Polynomial operator -(Polynomial p, double s)
        {
            DoubleVector c = (DoubleVector)p.Coeff.Clone();
            c[0] -= s;
            return new Polynomial(c);
        }

        /// <summary>
        /// Double minus a polynomial subtraction operator.
        /// </summary>
        /// <param name="s">The scalar minuend.</param>
        /// <param name="p">The polynomial subtrahend.</param>
        /// <returns>The difference s - p.</returns>
        public static Polynomial operator -(double s, Polynomial p)
        {
            DoubleVector c = -p.Coeff;
            c[0] += s;
            return new Polynomial(c);
        }

        /// <summary>
        /// Polynomial multiplication operator.
        /// </summary>
        /// <param name="p">The polynomial multiplicand.</param>
        /// <param name="q">The polynomial multiplier.</param>
        /// <returns>The product p*q.</returns>
        public static Polynomial operator *(Polynomial p, Polynomial q)
        {
            DoubleVector pCoeff, qCoeff;

            // Both operands are zero-padded to the product length so the index windows below never
            // run past the data.
            pCoeff = new DoubleVector(p.Coeff.Length + q.Coeff.Length - 1);
            pCoeff[new Range(0, p.Coeff.Length - 1)] = p.Coeff;

            qCoeff = new DoubleVector(p.Coeff.Length + q.Coeff.Length - 1);
            qCoeff[new Range(0, q.Coeff.Length - 1)] = q.Coeff;

            DoubleVector prodCoeff =
                  new DoubleVector(p.Coeff.Length + q.Coeff.Length - 1);
            Range pr =
                  new Range(Position.Start, Position.Start);
            Range qr =
                  new Range(Position.Start, Position.Start);

            for (int i = 0; i < prodCoeff.Length; i++)
            {
                // Entry i is the dot product of p over a rising window and q over a falling one,
                // the sum of p[j] * q[i - j]: [1, 1] * [1, 1] gives [1, 2, 1].
                prodCoeff[i] = NMathFunctions.Dot(pCoeff[pr], qCoeff[qr]);
                // Windows for the next entry: p from the start up to i + 1, and q from i + 1 back
                // down to the start.
                pr.Set(Position.Start, i + 1, 1);
                qr.Set(i + 1, Position.Start, -1);
            }

            Polynomial prod = new Polynomial(prodCoeff);

            // Reduce drops zero high-order coefficients of the product, e.g. when an operand
            // carries trailing zeros.
            return prod.Reduce();
        }

        /// <summary>
        /// Polynomial times a double multiplication operator.
        /// </summary>
        /// <param name="p">The polynomial multiplicand.</param>
        /// <param name="s">The scalar multiplier.</param>
        /// <returns>A new polynomial with given coefficients.</returns>
        public static Polynomial operator *(Polynomial p, double s)
        {
            // Scalar products and quotients are not reduced; multiplying by 0 keeps the full
            // coefficient length.
            return new Polynomial(p.Coeff * s);
        }

        /// <summary>
        /// Double times a polynomial multiplication operator.
        /// </summary>
        /// <param name="s">The scalar multiplicand.</param>
        /// <param name="p">The polynomial multiplier.</param>
        /// <returns>A new polynomial with given coefficients.</returns>
        public static Polynomial operator *(double s, Polynomial p)
        {
            return new Polynomial(p.Coeff * s);
        }

        /// <summary>
        /// Polynomial divided by a double division operator.
        /// </summary>
        /// <param name="p">The polynomial dividend.</param>
        /// <param name="s">The scalar divisor.</param>
        /// <returns>A new polynomial with given coefficients.</returns>
        public static Polynomial operator /(Polynomial p, double s)
        {
            return new Polynomial(p.Coeff / s);
        }
    }
}
