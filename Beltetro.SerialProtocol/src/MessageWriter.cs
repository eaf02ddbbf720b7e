using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// Builds the text of a message: space separated items, the first being the name ('!' marks a
	/// command, '?' a query). Fields are written as name=value; integers (d, b) in decimal, strings
	/// (s) in double quotes with inner quotes doubled, null as nothing. A response starts with the diagnostic value.
	/// Example: <c>!INSTRUM pn="1234-56" sn="A 01"</c>, answered by <c>0</c>.
	/// </summary>
	public class MessageWriter
	{
		// The message built so far
		private StringBuilder message = new StringBuilder();

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageWriter"/> class.
		/// </summary>
		public MessageWriter()
		{
		}

		/// <summary>
		/// Writes the message name, e.g. "!PLATE_MOVE" or "?LLC".
		/// </summary>
		/// <param name="name">The name with its prefix.</param>
		public void WriteName(string name)
		{
			Append(name);
		}

		/// <summary>
		/// Writes bare names, e.g. the fields a query asks for.
		/// </summary>
		/// <param name="names">The names to write.</param>
		public void WriteNames(IList names)
		{
			foreach (object name in names)
			{
				Append(name.ToString());
			}
		}

		/// <summary>
		/// Writes a bare value, e.g. the diagnostic that starts a response.
		/// </summary>
		/// <param name="value">The value to write.</param>
		public void WriteValue(object value)
		{
			Append(Format(value));
		}

		/// <summary>
		/// Writes every public field of an object as name=value.
		/// </summary>
		/// <param name="instance">The object whose fields are written.</param>
		public void WriteFields(object instance)
		{
			foreach (FieldInfo field in instance.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Append(field.Name + "=" + Format(field.GetValue(instance)));
			}
		}

		/// <summary>
		/// Writes the named fields of an object as name=value.
		/// </summary>
		/// <param name="instance">The object whose fields are written.</param>
		/// <param name="names">The names of the fields to write.</param>
		public void WriteFields(object instance, IList names)
		{
			foreach (object name in names)
			{
				FieldInfo field = instance.GetType().GetField(name.ToString(), BindingFlags.Public | BindingFlags.Instance);
				if (field == null)
				{
					throw new MissingFieldException(instance.GetType().Name, name.ToString());
				}
				Append(field.Name + "=" + Format(field.GetValue(instance)));
			}
		}

		/// <summary>
		/// Returns the message text.
		/// </summary>
		public override string ToString()
		{
			return message.ToString();
		}

		/// <summary>
		/// Adds an item, separated from the one before by a space.
		/// </summary>
		private void Append(string item)
		{
			if (message.Length > 0)
			{
				message.Append(' ');
			}
			message.Append(item);
		}

		/// <summary>
		/// Returns the text of a value: null empty, strings quoted, enumerations as their number, numbers in
		/// the invariant culture.
		/// </summary>
		private static string Format(object value)
		{
			if (value == null)
			{
				return "";
			}
			if (value is string)
			{
				return "\"" + ((string) value).Replace("\"", "\"\"") + "\"";
			}
			if (value is Enum)
			{
				return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
			}
			if (value is float)
			{
				return ((float) value).ToString("R", CultureInfo.InvariantCulture);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
