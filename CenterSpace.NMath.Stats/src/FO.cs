using System;
using System.Data.SqlTypes;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// FO means Function of one variable. Its a rich source of Functionss 
	/// which serve many purposes in DataTableUpdater, eg:
	/// <Ul>
	/// <Li>Some Functionss are to be passed to as arguments to DataColumnToDataColumn Method of DataTableUpdater.</Li>
	/// <Li>Some Functionss take no argument and return either a bool, or a string, or a double. 
	/// These Functionss are to be passed to Filter method as arguments</Li>
	/// </Ul>
	/// </summary>
	
	internal class FO
	{
		/// <summary>
		/// This is a FO1To1 type of Function. This Function takes an input value 
		/// and returns an output value as it is i.e. the value won't be transformed.
		/// It is to be passed to DataColumnToDataColumn Method of DataTableUpdater as the value for its op arguments.
		/// It is a Function that is absent in DataTableUpdater otherwise.
		/// </summary>
		[Serializable]
		internal class Unchanged : FO1To1
		{
			internal override double Transform(double x) 
			{
				return x;
			}

			internal override string GetRepresentation(string v)
			{
				return v;
			}
		}

		/// <summary>
		/// This is a FO1To1 type of Function. 
		/// This Function takes an input value
		/// and returns a negative of the input value. 
		/// Eg, x will become -x if we apply Negative Function.
		/// </summary>
		[Serializable]
		internal class Negative : FO1To1
		{
			internal override double Transform(double x) 
			{
				return ((-1.0) * x);
			}

			internal override string GetRepresentation(string v)
			{
				return ("-" + v);
				}
		}


		/// <summary>
		/// This is a FO1To1 type of Function. 
		/// This Function takes an input value and returns the absolute value of input value. 
		/// Eg, 2.1 will be 2.1 after applying Abs and -2.1 will be 2.1.
		/// </summary>
		[Serializable]
		internal class Abs : FO1To1
		{
			internal override double Transform(double x) 
			{
				return (Math.Abs(x));
			}

			internal override string GetRepresentation(string v)
			{
				return ("Abs(" + v + ")");
			}
		}

		/// <summary>
		/// This is a FO1To1 type of Function. 
		/// This Function takes an input value and returns the square of the input value. 
		/// Eg, 2.1 will be 4.41 after applying Square.
		/// </summary>
		[Serializable]
		internal class Square : FO1To1
		{
			internal override double Transform(double x)
			{
				return (x*x);
			}
			
			internal override string GetRepresentation(string v)
			{
				return (v+"^2");
			}
		}
		/// <summary>
		/// This is a FO1To1 type of Function. 
		/// This Function takes an input value and returns the cube of the input value.
		/// Eg, 3 will be 27 after applying Cubic.
		/// </summary>
		[Serializable]
		internal class Cubic : FO1To1
		{
			internal override double Transform(double x)
			{
				return (x*x*x);
			}
			
			internal override string GetRepresentation(string v)
			{
				return (v+"^3");
			}
		}
		/// <summary>
		/// This is a FO1To1 type of Function. 
		/// This Function takes an input value and returns the square root 
		/// of the input value. And if the input value is not in the domain of square root, 
		/// then NaN is returned.
		/// Eg, 16 will be 4 after applying Sqrt.
		/// </summary>
		[Serializable]
		internal class Sqrt : FO1To1
		{
			internal override double Transform(double x) 
			{
				return Math.Sqrt(x);
			}

			public override string ToString()
			{
				return "Sqrt";
			}
			
			internal override string GetRepresentation(string v)
			{
				return ("Sqrt("+v+")");
			}
		}
		/// <summary>
		/// This is a FO1To1 type of Function.
		/// This Function takes an input value and logarithm to a specified base. 
		/// If no base is specified, defaults to natural log.
		/// </summary>
		[Serializable]
		internal class Log : FO1To1
		{
			/// <summary>
			/// A negative b marks the natural-log case, so a negative base can never be chosen
			/// explicitly.
			/// </summary>
			private double b = -1;

			internal Log()
			{
			}

			internal Log(double b)
			{
				this.b = b;
			}

			internal override double Transform(double x)
			{
				if (b < 0) return Math.Log(x);
				// The base change is log_b(x) = ln x / ln b. For b = 10, x = 100 this gives 2.
				return (Math.Log(x)/Math.Log(b));
			}

			public override string ToString()
			{
				if (b < 0) return "Log";
				return "Log"+b;
			}

			internal override string GetRepresentation(string v)
			{
				return this.ToString() + "("+v+")";
			}
		}
		/// <summary>
		/// This is a FO1To1 type of Function.
		/// This Function takes an input value and returns a value raised to a specified power. 
		/// </summary>
		[Serializable]
		internal class Pow : FO1To1
		{
			private double p;
			
			internal Pow(double p)
			{
				this.p = p;
			}
			
			internal override double Transform(double x)
			{
				return (Math.Pow(x, p));
			}

			internal override string GetRepresentation(string v)
			{
				return v+"^"+p;
			}
		}
		/// <summary>
		/// This is a FO1To1 type of Function. 
		/// This Function takes an input value and returns Exp of the input value.
		/// </summary>
		[Serializable]
		internal class Exp : FO1To1
		{
			internal override double Transform(double x) 
			{
				return Math.Exp(x);
			}

			internal override string GetRepresentation(string v)
			{
				return ("Exp("+v+")");
			}
		}

		[Serializable]
		internal class Subtract : FO1To1
		{
			private double minus;
			
			internal Subtract(double d)
			{
				minus = d;
			}
			
			internal override double Transform(double x) 
			{
				return (x-minus);
			}

			internal override string GetRepresentation(string v) 
			{
				return v+"-"+minus;
			}

		}

		[Serializable]
		internal class SubtractBy : FO1To1
		{
			private double minusBy;
			
			internal SubtractBy(double d)
			{
				minusBy = d;
			}
			
			internal override double Transform(double x) 
			{
				return (minusBy-x);
			}

			internal override string GetRepresentation(string v) 
			{
				return minusBy+"-"+v;
			}

		}

		[Serializable]
		internal class Add : FO1To1
		{
			private double add;

			internal Add(double d)
			{
				add = d;
			}
			
			internal override double Transform(double x) 
			{
				return (add+x);
			}
			
			internal override string GetRepresentation(string v) 
			{
				return v+"+"+add;
			}

		}
		[Serializable]
		internal class DevidedBy : FO1To1
		{
			private double devidedBy;
			
			internal DevidedBy(double d)
			{
				devidedBy = d;
			}
			
			internal override double Transform(double x) 
			{
				// Note the order: this returns the stored value divided by x, not x divided by it.
				return (devidedBy/x);
			}
			
			internal override string GetRepresentation(string v) 
			{
				return devidedBy+"/"+v;
			}
			
		}

		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns their sum.
		/// </summary>
		[Serializable]
		internal class Sum2 : FO2To1
		{
			internal override double Transform(double x, double y) 
			{
				return (x + y);
			}
		}
		
		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns their minimum.
		/// </summary>
		[Serializable]
		internal class Min2 : FO2To1
		{
			internal override double Transform(double x, double y) 
			{
				return (Math.Min(x,y));
			}
		}
		
		/// <summary>
		/// This is a FO2To1 type of Function.
		/// This Function takes two input values and returns their maximum.
		/// </summary>
		[Serializable]
		internal class Max2 : FO2To1
		{
			internal override double Transform(double x, double y) 
			{
				return (Math.Max(x,y));
			}
		}

		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns their difference.
		/// </summary>
		[Serializable]
		internal class Difference2 : FO2To1
		{
			internal override double Transform(double x, double y) 
			{
				return (x - y);
			}
		}
		
		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns their product.
		/// </summary>
		[Serializable]
		internal class Product2 : FO2To1
		{
			internal override double Transform(double x, double y) 
			{
				return (x*y);
			}
		}
		
		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns their quotient.
		/// </summary>
		[Serializable]
		internal class Division2 : FO2To1
		{
			internal override double Transform(double x, double y) 
			{
				return (x/y);
			}
		}
		
		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns the square value of their difference.
		/// </summary>
		[Serializable]
		internal class DifferenceSquare : FO2To1
		{
			internal override double Transform(double x, double y) 
			{
				return ((x-y)*(x-y));
			}
		}
		
		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns the absolute value 
		/// of their difference.
		/// </summary>
		[Serializable]
		internal class DifferenceAbs : FO2To1
		{
			internal override double Transform(double x, double y) 
			{
				return Math.Abs(x-y);
			}
		}
		
		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns the square root value 
		/// of their product.
		/// </summary>
		[Serializable]
		internal class ProductSqrt : FO2To1
		{

			internal override double Transform(double x, double y)  
			{
				return Math.Sqrt(x*y);
			}
		}

		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns their chisquare value.
		/// </summary>
		[Serializable]
		internal class XSquare : FO2To1
		{
			internal override double Transform(double x, double y) 
			{
				// The formula divides by x + y. A zero sum returns 0 instead of dividing by zero.
				if ((x + y) == 0) return 0;
				// For x = 3, y = 1 this gives (2*2)/4 = 1.
				return ((x-y)*(x-y) / (x+y));
			}
		}
    
		/// <summary>
		/// This is a FO2To1 type of Function. 
		/// This Function takes two input values and returns 1 
		/// if both input values are > 0, otherwise returns 0.
		/// </summary>
		[Serializable] 
		internal class BothGTZero : FO2To1
		{
			internal override double Transform(double x, double y)
			{
				// The non-short-circuit & evaluates both comparisons. The result is 1 only when
				// both are strictly positive.
				return (((x>0) & (y>0)) ? 1 : 0);
			}
		}
	

		/// <summary>
		/// This is a FOnTo1 type of Function. This Function takes multiple input values 
		/// and returns sum of all the input values.
		/// </summary>
		[Serializable]
		internal class Sum : FOnTo1
		{
			internal override double Statistics(double[] dArray)
			{
				// An empty array sums to 0.
				double d = 0;
				for (int i=0; i<dArray.Length; i++)
				{
					d += dArray[i];
				}
				return (d);
			}

			internal override string Name
			{
				get
				{
					return "Sum";
				}
			}
		}

		/// <summary>
		/// This is a FOnTo1 type of Function. This Function takes multiple input values and returns Mean of all the input values.
		/// </summary>
		[Serializable]
		internal class Mean : FOnTo1
		{
			internal override double Statistics(double[] dArray)
			{
				return (DoubleArray.Mean(dArray));
			}

			internal override string Name
			{
				get
				{
					return "Mean";
				}
			}
		}
		
		/// <summary>
		/// This is a FOnTo1 type of Function. This Function takes multiple input values and returns Variance of all the input values.
		/// </summary>
		[Serializable]
		internal class Variance : FOnTo1
		{
			internal override double Statistics(double[] dArray)
			{
				double mean = DoubleArray.Mean(dArray);
				double variance = 0;
				int count = 0;
				for (int i=0; i<dArray.Length; i++)
				{
					variance += ((mean - dArray[i])*(mean - dArray[i]));
					count++;
				}
				// The count-1 divisor gives the sample variance. For [1, 3], the mean is 2 and the
				// result is (1 + 1)/1 = 2. A single value divides by zero.
				return (variance / (count-1));
			}

			internal override string Name
			{
				get
				{
					return "Variance";
				}
			}
		}
		
		/// <summary>
		/// This is a FOnTo1 type of Function. 
		/// This Function takes multiple input values and returns Standard Deviation of all the input values.
		/// </summary>
		[Serializable]
		internal class SD : FOnTo1
		{
			internal override double Statistics(double[] dArray)
			{
				return (DoubleArray.SD(dArray));
			}
			
			internal override string Name
			{
				get
				{
					return "SD";
				}
			}
		}


	}
}
