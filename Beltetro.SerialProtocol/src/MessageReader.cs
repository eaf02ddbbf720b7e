using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// Reads the items of a message written as <see cref="MessageWriter"/> describes: bare values
	/// and names, and name=value fields (name= for null). Integers may also come in hex (x) as 0x1F.
	/// </summary>
	public class MessageReader
	{
		// The names (null for a bare item) and values of the items
		private ArrayList names = new ArrayList();
		private ArrayList values = new ArrayList();

		// The next item to read
		private int position;

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageReader"/> class.
		/// </summary>
		/// <param name="message">The message text.</param>
		public MessageReader(string message)
		{
			int i = 0;
			while (i < message.Length)
			{
				// Skip separators
				if (message[i] == ' ')
				{
					i++;
					continue;
				}

				// Gather one item; a space inside quotes belongs to the value
				string name = null;
				StringBuilder value = new StringBuilder();
				bool quoted = false;
				bool quotes = false;
				for (; i < message.Length && (quoted || message[i] != ' '); i++)
				{
					char c = message[i];
					if (c == '"')
					{
						quotes = true;

						// A doubled quote inside quotes stands for one quote
						if (quoted && i + 1 < message.Length && message[i + 1] == '"')
						{
							value.Append(c);
							i++;
						}
						else
						{
							quoted = !quoted;
						}
					}
					else if (c == '=' && !quoted && name == null)
					{
						name = value.ToString();
						value.Length = 0;
					}
					else
					{
						value.Append(c);
					}
				}
				// An empty value without quotes stands for null
				names.Add(name);
				values.Add(value.Length == 0 && !quotes ? null : value.ToString());
			}
		}

		/// <summary>
		/// Reads the next item's value (a response's first value is its diagnostic).
		/// </summary>
		/// <param name="type">The type to convert the value to.</param>
		/// <returns>The value, or null at the end of the message.</returns>
		public object ReadValue(Type type)
		{
			if (position >= values.Count)
			{
				return null;
			}
			return Parse((string) values[position++], type);
		}

		/// <summary>
		/// Stores the remaining name=value items in the fields of the same names.
		/// </summary>
		/// <param name="instance">The object receiving the values.</param>
		public void ReadFields(object instance)
		{
			for (; position < values.Count; position++)
			{
				string name = (string) names[position];
				FieldInfo field = name == null ? null : instance.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
				if (field == null)
				{
					throw new FormatException("'" + name + "' is not a field of " + instance.GetType().Name);
				}
				field.SetValue(instance, Parse((string) values[position], field.FieldType));
			}
		}

		/// <summary>
		/// Converts the text of a value to a type.
		/// </summary>
		private static object Parse(string text, Type type)
		{
			if (text == null && type.IsValueType)
			{
				throw new FormatException("A " + type.Name + " value is missing");
			}
			if (type == typeof(string) || type == typeof(object))
			{
				return text;
			}
			if (type.IsEnum || type.IsPrimitive && type != typeof(float) && type != typeof(double) && type != typeof(bool) && type != typeof(char))
			{
				long number = text.StartsWith("0x") || text.StartsWith("0X")
					? long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
					: long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
				return type.IsEnum ? Enum.ToObject(type, number) : Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
			}
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
