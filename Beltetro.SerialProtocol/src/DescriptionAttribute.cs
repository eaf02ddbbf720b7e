using System;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// Describes a field of a message object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class DescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DescriptionAttribute"/> class.
		/// </summary>
		/// <param name="description">The description text.</param>
		public DescriptionAttribute(string description) : base(description)
		{
		}
	}
}
