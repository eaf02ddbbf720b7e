using System;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// Names the object a class stands for in command and query messages.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class MessageNameAttribute : Attribute
	{
		// The name used in messages
		private string name;

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageNameAttribute"/> class.
		/// </summary>
		/// <param name="name">The name used in messages.</param>
		public MessageNameAttribute(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Gets the name used in messages.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Gets the message name of a type: the attribute's name, or the type name without it.
		/// </summary>
		/// <param name="type">The type of a command or query object.</param>
		/// <returns>The message name.</returns>
		public static string GetObjectName(Type type)
		{
			MessageNameAttribute attribute = (MessageNameAttribute) Attribute.GetCustomAttribute(type, typeof(MessageNameAttribute));
			return attribute != null ? attribute.Name : type.Name;
		}
	}
}
