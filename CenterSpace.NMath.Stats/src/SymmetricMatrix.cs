using System;
using System.Data.SqlTypes;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// A square symmetric matrix whose elements are stored packed in a data vector.
	/// </summary>
	[Serializable()]
	public class SymmetricMatrix : ICloneable
	{
		// Property names
		private const string DataVectorName = "DataVector";
		private const string OrderName = "Order";

		/// <summary>
		/// Only the upper triangle, main diagonal included, is stored, packed column by column. An
		/// order n matrix therefore holds n(n+1)/2 values, so order 3 needs 6.
		/// </summary>
		protected int order_; // order of the matrix
		protected DoubleVector dataVector_; // the data for the matrix

		protected SymmetricMatrix( int order )
		{
			order_ = order;
			// The packed length for order 4 is 4*5/2 = 10.
			dataVector_ = new DoubleVector( order_ * ( order_ + 1 ) / 2 );
		}


		/// <summary>
		/// Construct a square symmetric matrix from the given vector.  
		/// This constructor will not copy the data in the vector. The vector is
		/// copied into the matrix in column major order.
		/// </summary>
		/// <param name="data">The vector of data to use as the matrix's data vector.</param>
		/// <exception cref="MatrixNotSquareException">Thrown if the data vector cannot be made into a square symmetric matrix.</exception>
		protected SymmetricMatrix( DoubleVector data )
		{
			// The order is recovered from the vector length. Any length that is not a triangular
			// number gives -1 and throws, so 6 gives order 3 and 7 throws.
			order_ = CalculateSize( data.Length );
			if ( order_ == -1 )
			{
				string msg = string.Format( "Vector of length {0} cannot be made into a square symmetric matrix.", data.Length, order_ );
				throw new MatrixNotSquareException( msg );
			}
			// The vector is kept by reference, so later writes through either the vector or the
			// matrix are seen by both.
			dataVector_ = data;
		}


		/// <summary>
		/// Construct a square matrix of given order from the given vector.  
		/// This constructor will not copy the data in the vector. The vector is
		/// copied into the matrix in column major order.
		/// </summary>
		/// <param name="data">The DoubleVector of data to use as the matrix's data vector.</param>
		/// <param name="order">The order of the matrix.</param>
		/// <exception cref="MatrixNotSquareException">Thrown if the data vector cannot be made into a square matrix.</exception>
		protected SymmetricMatrix( DoubleVector data, int order )
		{
			order_ = order;
			dataVector_ = data;
			// The vector only has to reach the last diagonal element, packed index n(n+1)/2 - 1. A
			// longer vector is accepted, and the values past that point are ignored by indexing.
			if ( dataVector_.Length < DataIndex( order_ - 1, order_ - 1 ) + 1 )
			{
				string msg = string.Format( "Vector of length {0} cannot be made into a square {1}x{1} symmetric matrix.", dataVector_.Length, order_ );
				throw new MatrixNotSquareException( msg );
			}
		}


		/// <summary>
		/// Construct a symmetric matrix of given order from given DoubleVector without copy or checks.
		/// </summary>
		/// <param name="data">The DoubleVector of data to use as the matrix's data vector.</param>
		/// <param name="order">The order of the matrix.</param>
		/// <param name="check">Not used, needed to disambiguate from other constructor.</param>
		protected SymmetricMatrix( DoubleVector data, int order, bool check )
		{
			// No length check is made here. Callers must pass a vector at least n(n+1)/2 long or
			// indexing will fail later.
			dataVector_ = data;
			order_ = order;
		}

		/// <summary>
		/// Construct a symmetric matrix from the upper triangular part of
		/// a general DoubleMatrix.
		/// </summary>
		/// <param name="A">The matrix to make a symmetric matrix from.</param>
		/// <exception cref="MatrixNotSquareException">Thrown if A is not square.</exception>
		protected SymmetricMatrix( DoubleMatrix A )
		{
			if ( A.Rows != A.Cols )
			{
				throw new MatrixNotSquareException( "Non-square matrix cannot be made into a square triangular matrix." );
			}
			// Rows*(Rows-1)/2 + Cols equals n(n+1)/2 because the matrix is square. For n = 3 that
			// is 3 + 3 = 6.
			dataVector_ = new DoubleVector( A.Rows * ( A.Rows - 1 ) / 2 + A.Cols );
			order_ = A.Rows;
			int k = 0;
			// The loop walks columns and takes rows 0..j of each, which matches the packing in
			// DataIndex. Only the upper triangle of A is read, and its lower triangle is ignored.
			for ( int j = 0; j < A.Cols; j++ )
			{
				for ( int i = 0; i <= j; i++ )
				{
					dataVector_[k++] = A[i, j];
				}
			}
		}


		#region Properties
		/// <summary>
		/// The number of rows in the lower symmetric matrix. It's always square so same as Cols.
		/// </summary>
		public int Rows
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return order_;
			}
		}

		/// <summary>
		/// The number of columns in the lower symmetric matrix. It's always square so same as Rows.
		/// </summary>
		public int Cols
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return order_;
			}
		}

		/// <summary>
		/// The order of the lower symmetric matrix.
		/// </summary>
		public int Order
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return order_;
			}
		}

		/// <summary>
		/// The DoubleVector used as the matrix's data.
		/// </summary>
		public DoubleVector DataVector
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return dataVector_;
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				dataVector_ = value;
			}
		}
		#endregion // Properties

		/// <summary>
		/// Get or set lower symmetric matrix element at row and column. 
		/// The matrix is symmetric so (row,col) and
		/// (col,row) may be accessed interchangeably.
		/// </summary>
		/// <param name="row">The matrix row.</param>
		/// <param name="col">The matrix column.</param>
		/// <returns>The matrix element at row and column.</returns>
		public double this[int row, int col]
		{
			get
			{
				// Only the upper bound is checked. A negative index reaches DataIndex and the data
				// vector unchecked.
				if ( row >= order_ || col >= order_ )
				{
					string msg = string.Format( "({0},{1}) is out of bounds.", row, col );
					throw new IndexOutOfRangeException( msg );
				}
				// Reads and writes at (r,c) and (c,r) hit the same packed slot, so one write
				// changes both positions.
				return dataVector_[DataIndex( row, col )];
			}
			set
			{
				if ( row >= order_ || col >= order_ )
				{
					string msg = string.Format( "({0},{1}) is out of bounds.", row, col );
					throw new IndexOutOfRangeException( msg );
				}
				dataVector_[DataIndex( row, col )] = value;
			}
		}


		/// <summary>
		/// Returns a copy of the ith row.
		/// </summary>
		/// <param name="i">The row number.</param>
		/// <returns>The ith row.</returns>
		private DoubleVector Row( int i )
		{
			DoubleVector rowVector = new DoubleVector( order_ );
			for ( int j = 0; j < order_; j++ )
			{
				rowVector[j] = this[i, j];
			}
			return rowVector;
		}

		/// <summary>
		/// Returns a copy of the jth column.
		/// </summary>
		/// <param name="j">The column number.</param>
		/// <returns>The jth column.</returns>
		private DoubleVector Col( int j )
		{
			// A symmetric matrix's column j equals its row j.
			return Row( j );
		}

		/// <summary>
		/// Clone the matrix.
		/// </summary>
		/// <returns>A deep copy of the matrix.</returns>
		public virtual object Clone()
		{
			// The unchecked constructor is used because the cloned vector already has a valid
			// length for order_.
			return new SymmetricMatrix( (DoubleVector) dataVector_.Clone(), order_, false );
		}

		/// <summary>
		/// Makes a deep copy of the matrix. Useful for ensuring that the matrix has
		/// a unique copy of its data.
		/// </summary>
		public void DeepenThisCopy()
		{
			// After this the matrix no longer shares data with any shallow copy or with the vector
			// it was built from.
			dataVector_ = (DoubleVector) dataVector_.Clone();
		}

		/// <summary>
		/// Makes a shallow copy of this matrix. It does not copy the underlying
		/// data vectors, but the new matrix will reference the same data memory
		/// that this matrix references.
		/// </summary>
		/// <returns>A shallow copy of the matrix.</returns>
		public SymmetricMatrix ShallowCopy()
		{
			return new SymmetricMatrix( dataVector_, order_, false );
		}

		/// <summary>
		/// Resizes the matrix. If the new matrix is smaller than the
		/// original, the result is a leading submatrix of the original. If larger,
		/// the value of the new elements is garbage.
		/// </summary>
		/// <param name="order">The new matrix size.</param>
		public void Resize( int order )
		{
			order_ = order;
			// DataIndex(order-1, order-1)+1 is order(order+1)/2, so Resize(3) gives a length of 6.
			// Because packing is column by column, shrinking keeps exactly the leading submatrix.
			dataVector_.Resize( DataIndex( order_ - 1, order_ - 1 ) + 1 );
		}


		/// <summary>
		/// Copies leading principal submatrix of order k.
		/// </summary>
		/// <param name="k">The order of the submatrix.</param>
		/// <returns>The leading submatrix.</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown if k > Order.</exception>
		public SymmetricMatrix LeadingSubmatrix( int k )
		{
			if ( k > order_ )
			{
				string msg = string.Format( "Cannot make a {0}x{0} submatrix from a {1}x{1} matrix", k, order_ );
				throw new IndexOutOfRangeException( msg );
			}
			// Range(0, last) covers packed indices 0 through DataIndex(k-1,k-1), which is the
			// first k(k+1)/2 values, in other words the leading k-by-k block.
			return new SymmetricMatrix( dataVector_[new Range( 0, DataIndex( k - 1, k - 1 ) )], k, false );
		}


		/// <summary>
		/// Formats the matrix as a String using the default formatting.
		/// </summary>
		/// <returns>The matrix in String format.</returns>
		public override string ToString()
		{
			return FormatMatrix( false, null );
		}

		/// <summary>
		/// Formats the matrix as a String using the passed in format string. This formats
		/// each element in the matrix by calling Double.ToString( formatString ).
		/// </summary>
		/// <param name="formatString">The format String for matrix elements.</param>
		/// <returns>The matrix in String format.</returns>
		/// <seealso cref="Double.ToString()"/>
		public string ToString( string formatString )
		{
			return FormatMatrix( true, formatString );
		}

		/// <summary>
		/// Tests whether o is equal to this. This evaluates to true if and only if
		/// o is a SymmetricMatrix, has the same order as this matrix, and each corresponding element is equal.
		/// </summary>
		/// <param name="o">The object in question.</param>
		/// <returns>true if o is a math equal matrix, false otherwise.</returns>
		/// <seealso cref="Double.Equals()"/>
		public override bool Equals( object o )
		{
			// An exact type match is required, so a derived type never equals a base
			// SymmetricMatrix.
			if ( o == null || o.GetType() != this.GetType() )
			{
				return false;
			}
			else
			{
				SymmetricMatrix m = (SymmetricMatrix) o;
				if ( m.order_ != order_ )
				{
					return false;
				}
				// Element equality is left to DoubleVector.Equals on the packed data.
				return dataVector_.Equals( m.DataVector );
			}
		}


		/// <summary>
		/// Returns the hash code for the matrix. 
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			int hashCode = dataVector_.GetHashCode();
			// The order is folded in so that equal data vectors with different orders tend to hash
			// differently.
			hashCode ^= order_;
			return hashCode;
		}

		/// <summary>
		/// Formats the matrix as a String, optionally using the passed in format string. If no
		/// format string is passed in, the a default formatting is used.
		/// </summary>
		/// <param name="useFormatString">Whether to use the format string.</param>
		/// <param name="formatString">The format String for matrix elements.</param>
		/// <returns>The matrix in String format.</returns>
		private string FormatMatrix( bool useFormatString, string formatString )
		{
			StringBuilder sb = new StringBuilder();
			string s = string.Format( "{0}x{1} [ ", order_, order_ );
			sb.Append( s );

			for ( int i = 0; i < order_; i++ )
			{
				for ( int j = 0; j < order_; j++ )
				{
					if ( useFormatString )
					{
						sb.Append( dataVector_[DataIndex( i, j )].ToString( formatString ) );
					}
					else
					{
						sb.Append( dataVector_[DataIndex( i, j )] );
					}
					sb.Append( ' ' );
					// An extra space is added after each row except the last, so rows show as
					// separate groups.
					if ( j == order_ - 1 && i < order_ - 1 )
					{
						sb.Append( ' ' );
					}
				}
			}
			sb.Append( ']' );
			return sb.ToString();
		}


		// Calculate the data index.
		private int DataIndex( int r, int c )
		{
			if ( r <= c )
			{
				// Column c starts at c(c+1)/2, the count of elements in columns before it. So
				// (1,2) maps to 3 + 1 = 4.
				return c * ( c + 1 ) / 2 + r;
			}
			// Lower-triangle positions are mapped onto their upper-triangle mirror.
			return DataIndex( c, r );
		}


		private int CalculateSize( int l )
		{
			// l = n( n + 1 ) / 2  where n is the matrix size so 
			// 2l = n * n + n  and n = ( -1 +- Sqrt( 1 + 8l ) / 2 )

			int x = 2 * l;
			// For l = n(n+1)/2, 2l = n^2 + n lies between n^2 and (n+1)^2, so floor(sqrt(2l)) = n.
			// For l = 6: sqrt(12) ~ 3.46, giving 3, and 3*4 = 12, so the order is 3.
			int s1 = (int)Math.Floor( Math.Sqrt( x ) );

			// Any l that does not come out exactly from this check is not triangular, and the
			// constructor rejects it.
			if ( s1 * ( s1 + 1 ) == x )
			{
				return s1;
			}
			return -1;
		}

		#region Applying functions
		/// <summary>
		/// Returns a new matrix that is result of applying unary
		/// function to each element of matrix. <seealso cref="NMathFunctions"/>
		/// </summary>
		/// <param name="function">The element transoform function.</param>
		/// <returns>The new transformed matrix.</returns>
		public SymmetricMatrix Apply( NMathFunctions.DoubleUnaryFunction function )
		{
			// The checked constructor validates the new vector's length against order_.
			return new SymmetricMatrix( dataVector_.Apply( function ), order_ );
		}


		/// <summary>
		/// Returns a new matrix that is the result of applying a function to each
		/// element of the matrix with an int argument.
		/// </summary>
		/// <param name="function">The element transoform function.</param>
		/// <param name="x">The int.</param>
		/// <returns>The new transformed matrix.</returns>
		/// <seealso cref="DoubleUnaryFunction"/>
		/// <seealso cref="NMathFunctions"/>
		/// <seealso cref="NMathFunctions.Unary"/>
		public SymmetricMatrix Apply( NMathFunctions.DoubleIntFunction function, int x )
		{
			return new SymmetricMatrix( dataVector_.Apply( function, x ), order_ );
		}


		/// <summary>
		/// Returns a new matrix that is the result of applying a binary
		/// function to each element of the matrix with a double on the right.
		/// </summary>
		/// <param name="function">The function.</param>
		/// <param name="x">The double.</param>
		/// <returns>The new transformed matrix.</returns>
		/// <seealso cref="DoubleBinaryFunction"/>
		/// <seealso cref="NMathFunctions"/>
		public SymmetricMatrix Apply( NMathFunctions.DoubleBinaryFunction function, double x )
		{
			return new SymmetricMatrix( dataVector_.Apply( function, x ), order_ );
		}


		/// <summary>
		/// Returns a new matrix that results from applying the given double
		/// binary function to each pair of elements of this matrix and B.
		/// </summary>
		/// <param name="function">The function.</param>
		/// <param name="B">The other matrix.</param>
		/// <returns>The new transformed matrix.</returns>
		/// <exception cref="MismatchedSizeException">Thrown if B is not same order as this matrix.</exception>
		/// <seealso cref="DoubleBinaryFunction"/>
		/// <seealso cref="NMathFunctions"/>
		public SymmetricMatrix Apply( NMathFunctions.DoubleBinaryFunction function, SymmetricMatrix B )
		{
			if ( order_ != B.Order )
			{
				throw new MismatchedSizeException( "Applying binary function", order_, B.Order );
			}
			// Only the orders are compared. The binary function runs over the two packed vectors
			// position by position.
			return new SymmetricMatrix( dataVector_.Apply( function, B.DataVector ), order_ );
		}


		/// <summary>
		/// Returns a new vector that is result of applying a DoubleVectorDoubleFunction
		/// to each row of the matrix.
		/// </summary>
		/// <param name="function">The function to apply to each row of the matrix.</param>
		/// <returns>The new transformed vector.</returns>
		/// <seealso cref="DoubleVectorDoubleFunction"/>
		/// <seealso cref="NMathFunctions"/>
		public DoubleVector Apply( NMathFunctions.DoubleVectorDoubleFunction function )
		{
			DoubleVector newVector = new DoubleVector( order_ );
			for ( int i = 0; i < order_; i++ )
			{
				// Each row is rebuilt as a full length-n vector, because the packed data holds
				// each row only partly.
				newVector[i] = function( Row( i ) );
			}
			return newVector;
		}
		#endregion // Applying functions

		#region Element Transforms
		/// <summary>
		/// Applies particular transform take by it the datavector reference
		/// values to function.Invoke( values ). <seealso cref="NMathFunctions"/>
		/// </summary>
		/// <param name="function">The element transform function.</param>
		public void Transform( NMathFunctions.DoubleUnaryFunction function )
		{
			// The stored data is changed in place, so every shallow copy sharing the vector sees
			// the change.
			dataVector_.Transform( function );
		}


		/// <summary>
		/// Applies the passed in function with an int argument to each
		/// element in the datavector. <seealso cref="NMathFunctions"/>
		/// </summary>
		/// <param name="function">The element transform function.</param>
		/// <param name="x">The int element in the matrix.</param> 
		public void Transform( NMathFunctions.DoubleIntFunction function, int x )
		{
			dataVector_.Transform( function, x );
		}


		/// <summary>
		/// Applies the passed in binary function with a double argument to each
		/// element in the datavector setting each element as the result of the 
		/// function. <seealso cref="NMathFunctions"/>
		/// </summary>
		/// <param name="function">The element transform function.</param>
		/// <param name="x">A double to act as the argument.</param>
		public void Transform( NMathFunctions.DoubleBinaryFunction function, double x )
		{
			dataVector_.Transform( function, x );
		}


		/// <summary>
		/// Sets each element of the datavector as the result of the double
		/// binary function to each pair of elements of this matrix and B.
		/// </summary>
		/// <param name="function">The function.</param>
		/// <param name="B">Another matrix in a binary function with this one.</param>
		/// <exception cref="MismatchedSizeException">Thrown if matrices aren't same order.</exception>
		public void Transform( NMathFunctions.DoubleBinaryFunction function, SymmetricMatrix B )
		{
			if ( order_ != B.Order )
			{
				throw new MismatchedSizeException( "Apply binary function", order_, B.Order );
			}
			dataVector_.Transform( function, B.DataVector );
		}
		#endregion

		#region Transposition
		/// <summary>
		/// The symmetric matrix.
		/// </summary>
		/// <returns>The same matrix.</returns>
		public SymmetricMatrix Transpose()
		{
			// No copy is made. Changes to the result are changes to this matrix.
			return this;
		}
		#endregion // Transposition

		#region Arithmetic
		/// <summary>
		/// Return the negatation of A.
		/// </summary>
		/// <param name="A">The matrix to negate</param>
		/// <returns>The negative of A.</returns>
		public static SymmetricMatrix Negate( SymmetricMatrix A )
		{
			return -A;
		}

		/// <summary>
		/// Return the sum of two lower symmetric matrices, sum.
		/// </summary>
		/// <param name="A">the first matrix</param>
		/// <param name="B">the second matrix</param>
		/// <returns>The sum of A and B.</returns>
		/// <exception cref="MismatchedSizeException">Thrown if matrices are not the same order.</exception>
		public static SymmetricMatrix Add( SymmetricMatrix A, SymmetricMatrix B )
		{
			return A + B;
		}

		/// <summary>
		/// Adds double value to each element in this symmetric matrix. 
		/// Overloaded operator Add( SymmetricMatrix A, double s ).
		/// </summary>
		/// <param name="A">the matrix.</param>
		/// <param name="s">the scalar to add.</param>
		/// <returns>The sum of A and the scalar.</returns>
		public static SymmetricMatrix Add( SymmetricMatrix A, double s )
		{
			return A + s;
		}

		/// <summary>
		/// Adds double value to each element in this symmetric matrix. 
		/// Overloaded operator Add( double s, SymmetricMatrix A ).
		/// </summary>
		/// <param name="s">the scalar to add.</param>
		/// <param name="A">the matrix.</param>
		/// <returns>The sum of A and the scalar.</returns>
		public static SymmetricMatrix Add( double s, SymmetricMatrix A )
		{
			return A + s;
		}

		/// <summary>
		/// Subtract to lower symmetric matricse, subtract = A - B.
		/// </summary>
		/// <param name="A">the first matrix</param>
		/// <param name="B">the second matrix</param>
		/// <returns>The difference A - B.</returns>
		/// <exception cref="MismatchedSizeException">Thrown if the matrices are not the same order.</exception>
		public static SymmetricMatrix Subtract( SymmetricMatrix A, SymmetricMatrix B )
		{
			return A - B;
		}

		/// <summary>
		/// Subtracts double from each element in the given lower symmetric matrix. 
		/// Overloaded operator Subtract( SymmetricMatrix A, double s ).
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <param name="s">the scalar</param>
		/// <returns>The difference A - s.</returns>
		public static SymmetricMatrix Subtract( SymmetricMatrix A, double s )
		{
			return A - s;
		}

		/// <summary>
		/// Subtracts each element in the given lower symmetric matrix from a double. 
		/// Overloaded operator Subtract( double s, SymmetricMatrix A ).
		/// </summary>
		/// <param name="s">the scalar</param>
		/// <param name="A">the matrix</param>
		/// <returns>The difference s - A.</returns>
		public static SymmetricMatrix Subtract( double s, SymmetricMatrix A )
		{
			return s - A;
		}

		/// <summary>
		/// Multiplies two lower symmetric matrices (element-wise multiplication). 
		/// Overloaded operator Multiply( SymmetricMatrix A, SymmetricMatrix B ).
		/// </summary>
		/// <param name="A">the first matrix</param>
		/// <param name="B">the second matrix</param>
		/// <returns>The elementwise product A .* B.</returns>
		/// <exception cref="MismatchedSizeException">if the matrices are not the same size.</exception>
		public static SymmetricMatrix Multiply( SymmetricMatrix A, SymmetricMatrix B )
		{
			return A * B;
		}

		/// <summary>
		/// Scalar multiplication of each element in the lower symmetric matrix by s. 
		/// Overloaded operator Multiply( SymmetricMatrix A, double s ).
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <param name="s">the scalar</param>
		/// <returns>The scalar product A * s.</returns>
		public static SymmetricMatrix Multiply( SymmetricMatrix A, double s )
		{
			return s * A;
		}

		/// <summary>
		/// Scalar multiplication of each element in the lower symmetric matrix by s. 
		/// Overloaded operator Multiply( double s, SymmetricMatrix A ).
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <param name="s">the scalar</param>
		/// <returns>The scalar product A * s.</returns>
		public static SymmetricMatrix Multiply( double s, SymmetricMatrix A )
		{
			return s * A;
		}

		/// <summary>
		/// Divides two lower symmetric matrix elementwise by B. This is equivalent to 
		/// A .* B^-1. Overloaded operator Divide( SymmetricMatrix A, SymmetricMatrix B ).
		/// </summary>
		/// <param name="A">The first matrix.</param>
		/// <param name="B">The second matrix.</param>
		/// <returns>The elementwise quotient of two matrices A .* B^-1.</returns>
		/// <exception cref="MismatchedSizeException">Thrown if the matrices are not the same order.</exception>
		public static SymmetricMatrix Divide( SymmetricMatrix A, SymmetricMatrix B )
		{
			return A / B;
		}

		/// <summary>
		/// Scalar division of each element in the lower symmetric matrix by s. 
		/// Overloaded operator Divide( SymmetricMatrix A, double s ).
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <param name="s">the scalar</param>
		/// <returns>The scalar product A / s.</returns>
		public static SymmetricMatrix Divide( SymmetricMatrix A, double s )
		{
			return A / s;
		}

		/// <summary>
		/// Divides s by each element in the lower symmetric matrix. 
		/// Overloaded operator Divide( double s, SymmetricMatrix A ).
		/// </summary>
		/// <param name="s">the scalar</param>
		/// <param name="A">the matrix</param>
		/// <returns>The elementwise quotient s / A.</returns>
		public static SymmetricMatrix Divide( double s, SymmetricMatrix A )
		{
			return s / A;
		}
		#endregion // Arithmetic


		#region Operator Overloads
		/// <summary>
		/// Overloaded unary plus operator, return A As is ( positive A ). 
		/// Unary plus does nothing ( +A = A ) but is allowed in the 
		/// language because of symmetry to unary minus.
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <returns>A as is.</returns>
		public static SymmetricMatrix operator +( SymmetricMatrix A )
		{
			return A;
		}

		/// <summary>
		/// Overloaded unary minus operator, return negation of A. 
		/// The negation of the matrix is componentwise negation.
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <returns>A negated.</returns>
		public static SymmetricMatrix operator -( SymmetricMatrix A )
		{
			// Element-wise negation of the packed values still gives a symmetric matrix.
			return new SymmetricMatrix( -A.dataVector_, A.order_ );
		}

		/// <summary>
		/// Returns value of increment for matrix. That is, each datavector element gets
		/// incremented.
		/// </summary>
		/// <param name="A">The matrix.</param>
		/// <returns>The incremented matrix.</returns>
		public static SymmetricMatrix operator ++( SymmetricMatrix A ) 
		{
			// The operand itself is changed and returned, so any other reference to A also sees
			// the new values.
			A.DataVector = ++A.DataVector;
			return A;
		}

		/// <summary>
		/// Returns value of decrement for matrix. That is, each datavector element gets
		/// decremented.
		/// </summary>
		/// <param name="A">The matrix.</param>
		/// <returns>The decremented matrix.</returns>
		public static SymmetricMatrix operator --( SymmetricMatrix A ) 
		{
			A.DataVector = --A.DataVector;
			return A;
		}

		/// <summary>
		/// Equality operator. This is a replacement for Equals that should be used
		/// when comparing two instances solely for equality. Equals is still needed
		/// for collections. This applies the double == operator to all corresponding pairs of elements.
		/// </summary>
		/// <param name="A">the first matrix</param>
		/// <param name="B">the second matrix</param>
		/// <returns>true if math equal, false otherwise.</returns>
		/// <see cref="Equals()"/>
		public static bool operator ==( SymmetricMatrix A, SymmetricMatrix B )
		{
			// The cast to object avoids calling this operator again on the null check.
			if ( (object) A == null )
			{
				return (object) B == null;
			}
			return A.Equals( B );
		}

		/// <summary>
		/// Not equal operator. This applies the double != operator to all 
		/// corresponding pairs of elements.
		/// </summary>
		/// <param name="A">the first matrix</param>
		/// <param name="B">the second matrix</param>
		/// <returns>true not math equal, false otherwise.</returns>
		public static bool operator !=( SymmetricMatrix A, SymmetricMatrix B )
		{
			return !( A == B );
		}

		/// <summary>
		/// Overloaded addition operator, sum = A + B.  Assumes A and B are same 
		/// size. 
		/// </summary>
		/// <param name="A">the first matrix</param>
		/// <param name="B">the second matrix</param>
		/// <returns>The sum of the matrices.</returns>
		/// <exception cref="MismatchedSizeException">Thrown if A and B aren't same order.</exception>
		public static SymmetricMatrix operator +( SymmetricMatrix A, SymmetricMatrix B )
		{
			if ( A.order_ != B.order_ )
			{
				throw new MismatchedSizeException( "Adding lower symmetric matrices", A.order_, B.order_ );
			}

			// Element-wise addition of the packed vectors equals matrix addition, since both
			// operands share the same packing.
			return new SymmetricMatrix( A.dataVector_ + B.dataVector_, A.order_ );
		}

		/// <summary>
		/// Adds double value to each element in this symmetric matrix. 
		/// Overloaded operator Add( SymmetricMatrix A, double s ).
		/// </summary>
		/// <param name="A">the matrix.</param>
		/// <param name="s">the scalar to add.</param>
		/// <returns>The sum of A and the scalar.</returns>
		public static SymmetricMatrix operator +( SymmetricMatrix A, double s )
		{
			return new SymmetricMatrix( A.dataVector_ + s, A.order_ );
		}

		/// <summary>
		/// Adds double value to each element in this symmetric matrix. 
		/// Overloaded operator Add( double s, SymmetricMatrix A ).
		/// </summary>
		/// <param name="s">the scalar to add.</param>
		/// <param name="A">the matrix.</param>
		/// <returns>The sum of A and the scalar.</returns>
		public static SymmetricMatrix operator +( double s, SymmetricMatrix A )
		{
			return new SymmetricMatrix( A.dataVector_ + s, A.order_ );
		}

		/// <summary>
		/// Overloaded subtraction operator, diff = A - B. Assumes A and B are same size.
		/// </summary>
		/// <param name="A">the first matrix</param>
		/// <param name="B">the second matrix</param>
		/// <returns>The difference A - B.</returns>
		/// <exception cref="MismatchedSizeException">Thrown if A and B are not the same order.</exception>
		public static SymmetricMatrix operator -( SymmetricMatrix A, SymmetricMatrix B )
		{
			if ( A.order_ != B.order_ )
			{
				throw new MismatchedSizeException( "Subtracting lower symmetric matrices", A.order_, B.order_ );
			}

			return new SymmetricMatrix( A.dataVector_ - B.dataVector_, A.order_ );
		}

		/// <summary>
		/// Subtracts double from each element in the given lower symmetric matrix. 
		/// Overloaded operator Subtract( SymmetricMatrix A, double s ).
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <param name="s">the scalar</param>
		/// <returns>The difference A - s.</returns>
		public static SymmetricMatrix operator -( SymmetricMatrix A, double s )
		{
			return new SymmetricMatrix( A.dataVector_ - s, A.order_ );
		}

		/// <summary>
		/// Subtracts each element in the given lower symmetric matrix from a double. 
		/// Overloaded operator Subtract( double s, SymmetricMatrix A ).
		/// </summary>
		/// <param name="s">the scalar</param>
		/// <param name="A">the matrix</param>
		/// <returns>The difference s - A.</returns>
		public static SymmetricMatrix operator -( double s, SymmetricMatrix A )
		{
			return new SymmetricMatrix( s - A.dataVector_, A.order_ );
		}

		/// <summary>
		/// Overloaded elementwise multiplication, product = A .* B. 
		/// Assumes A and B are same size.
		/// </summary>
		/// <param name="A">the first matrix</param>
		/// <param name="B">the second matrix</param>
		/// <returns>The elementwise product A * B</returns>
		/// <exception cref="MismatchedSizeException">Thrown if A and B are not the same order.</exception>
		public static SymmetricMatrix operator *( SymmetricMatrix A, SymmetricMatrix B )
		{
			if ( A.order_ != B.order_ )
			{
				throw new MismatchedSizeException( "Multiplying lower symmetric matrices", A.order_, B.order_ );
			}

			return new SymmetricMatrix( A.dataVector_ * B.dataVector_, A.order_ );
		}

		/// <summary>
		/// Scalar multiplication of each element in the lower symmetric matrix by s. 
		/// Overloaded operator Multiply( SymmetricMatrix A, double s ).
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <param name="s">the scalar</param>
		/// <returns>The scalar product A * s.</returns>
		public static SymmetricMatrix operator *( SymmetricMatrix A, double s )
		{
			return new SymmetricMatrix( A.dataVector_ * s, A.order_ );
		}

		/// <summary>
		/// Scalar multiplication of each element in the lower symmetric matrix by s. 
		/// Overloaded operator Multiply( double s, SymmetricMatrix A ).
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <param name="s">the scalar</param>
		/// <returns>The scalar product A * s.</returns>
		public static SymmetricMatrix operator *( double s, SymmetricMatrix A )
		{
			return A * s;
		}

		/// <summary>
		/// Overloaded division operator, dividing A by B elementwise. 
		/// The operator checks that the matrices conform and then divides
		/// the data vectors elementwise.
		/// </summary>
		/// <param name="A">the first matrix.</param>
		/// <param name="B">the second matrix.</param>
		/// <returns>The elementwise quotient A .* B^-1</returns>
		/// <exception cref="MismatchedSizeException">Thrown if the matrices are not the same order. </exception>
		public static SymmetricMatrix operator /( SymmetricMatrix A, SymmetricMatrix B )
		{
			if ( A.order_ != B.order_ )
			{
				throw new MismatchedSizeException( "Dividing lower symmetric matrices", A.order_, B.order_ );
			}

			return new SymmetricMatrix( A.dataVector_ / B.dataVector_, A.order_ );
		}

		/// <summary>
		/// Scalar division of each element in the lower symmetric matrix by s. 
		/// Overloaded operator Divide( SymmetricMatrix A, double s ).
		/// </summary>
		/// <param name="A">the matrix</param>
		/// <param name="s">the scalar</param>
		/// <returns>The scalar product A / s.</returns>
		public static SymmetricMatrix operator /( SymmetricMatrix A, double s )
		{
			return new SymmetricMatrix( A.dataVector_ / s, A.order_ );
		}

		/// <summary>
		/// Divides s by each element in the lower symmetric matrix. 
		/// Overloaded operator Divide( double s, SymmetricMatrix A ).
		/// </summary>
		/// <param name="s">the scalar</param>
		/// <param name="A">the matrix</param>
		/// <returns>The elementwise quotient s / A.</returns>
		public static SymmetricMatrix operator /( double s, SymmetricMatrix A )
		{
			// Each packed element divides s, so a zero element gives an infinite or NaN entry.
			return new SymmetricMatrix( s / A.dataVector_, A.order_ );
		}


		/// <summary>
		/// Converts a symmetric matrix to a general matrix.
		/// </summary>
		/// <param name="A">the matrix to convert.</param>
		/// <returns>A conveted to a general matrix.</returns>
		public static DoubleMatrix ToGeneralMatrix( SymmetricMatrix A )
		{
			DoubleMatrix result = new DoubleMatrix( A.Rows, A.Cols );
			for ( int row = 0; row < A.Rows; row++ ) 
			{
				// Only the upper triangle is read. Each value is written to both mirrored cells of
				// the full matrix.
				for ( int col = row; col < A.Cols; col++ )
				{
					double temp = A[row, col];
					result[row, col] = temp;
					result[col, row] = temp;
				}
			}
			return result;
		}
		#endregion // Operator Overloads
	}
}
