using System;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// Gives the largest length of a field of a message object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class MaxLengthAttribute : Attribute
	{
		// The largest length
		private int length;

		/// <summary>
		/// Initializes a new instance of the <see cref="MaxLengthAttribute"/> class.
		/// </summary>
		/// <param name="length">The largest length.</param>
		public MaxLengthAttribute(int length)
		{
			this.length = length;
		}

		/// <summary>
		/// Gets the largest length.
		/// </summary>
		public int Length
		{
			get
			{
				return length;
			}
		}
	}
}
