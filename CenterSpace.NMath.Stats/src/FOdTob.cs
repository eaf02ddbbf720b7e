using System;
using System.Data.SqlTypes;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// The super class of predictors of a double number
	/// </summary>
	[Serializable]
	internal abstract class FOdTob
	{
		protected FOdTob() {}

		/// <summary>
		/// Checks if a double fits to the standard.
		/// </summary>
		/// <param name="x">The double to be judged</param>
		/// <returns>Whether the double fits to the predictor</returns>
		internal abstract bool Predicate(double x);

		/// <summary>
		/// Gets a concret predictor instance through the passed string expression.
		/// </summary>
		/// <param name="filter">The string expression</param>
		/// <returns>The found predictor instance</returns>
		internal static FOdTob GetInstance(string filter)
		{
			try
			{
				string s;
				// Two-character operators are tested before their one-character prefixes.
				// Otherwise ">=5" would match ">" and fail to parse "=5".
				if (filter.StartsWith(">="))
				{
					s = filter.Substring(2);	
					return new If.GTOrEq(double.Parse(s));
				}

				if (filter.StartsWith("<="))
				{
					s = filter.Substring(2);
					return new If.LTOrEq(double.Parse(s));
				}

				if (filter.StartsWith(">"))
				{
					s = filter.Substring(1);
					return new If.GT(double.Parse(s));
				}

				if (filter.StartsWith("<"))
				{
					s = filter.Substring(1);
					return new If.LT(double.Parse(s));
				}

				if (filter.StartsWith("="))
				{
					s = filter.Substring(1);
					return new If.Eq(double.Parse(s));						
				}

				// With no operator, the text is either a single value or a closed range "a-b"
				// split at the first '-' after the first character. A leading minus is therefore
				// read as the sign of the value or of the range start.
				int i = filter.IndexOf("-", 1);
				
				if (i < 0)
				{
					return new If.Eq(double.Parse(filter));
				}
				string s1 = filter.Substring(0, i);
				string s2 = filter.Substring(i + 1);
				return new If.Between(double.Parse(s1), 
					double.Parse(s2), 
					If.SetOpenType.BothClose);
			}
			catch (Exception) 
			{
				// Every parse or format failure, including a null filter, is turned into this one
				// message.
				throw new Exception ("\"" + filter + "\" is not a valid numeric filter.");
			}
		}


		/// <summary>
		/// Joins multiple predictors of FOdTob in an AND manner
		/// </summary>
		/// <param name="array">Array of FOdTob</param>
		/// <returns>A comined predidctor instance in FOdTob type</returns>
		internal static FOdTob CombineByAnd(params FOdTob[] array)
		{
			return new PrivatePredicateAnd(array);
		}

		/// <summary>
		/// Joins multiple predictors of FOdTob in 
		/// an OR manner
		/// </summary>
		/// <param name="array">Array of FOdTob</param>
		/// <returns>A comined predidctor instance in FOdTob type</returns>
		internal static FOdTob CombineByOr(params FOdTob[] array)
		{
			return new PrivatePredicateOr(array);
		}

		/// <summary>
		/// Joins multiple predictors of FOdTob in 
		/// an AND manner.
		/// </summary>
		private class PrivatePredicateAnd : FOdTob
		{
			private FOdTob[] array;

			internal PrivatePredicateAnd(params FOdTob[] array)
			{
				this.array = array;
			}

			internal override bool Predicate(double x)
			{
				bool bn = false;
				foreach(FOdTob obj in array) 
				{
					bn = obj.Predicate(x);
					// The check stops at the first false. An empty array yields true.
					if (!bn) return false;
				}			
				return true;
			}
		}


		/// <summary>
		/// Joins multiple predictors of FOdTob in 
		/// an OR manner.
		/// </summary>
		private class PrivatePredicateOr : FOdTob
		{
			private FOdTob[] array;

			internal PrivatePredicateOr(params FOdTob[] array)
			{
				this.array = array;
			}

			internal override bool Predicate(double x)
			{
				bool bn = true;
				foreach(FOdTob obj in array) 
				{
					bn = obj.Predicate(x);
					// The check stops at the first true. An empty array yields false.
					if (bn) return true;
				}			
				return false;
			}
		}

	}
}
