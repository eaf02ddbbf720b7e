using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UIControls;

namespace Modulus.Tests.Controls
{
	/// <summary>
	/// Touches controls as the screen does (mouse down and up at a point) and finds the parts a
	/// screen shows: the skin of a pad, a button by its label, a named part.
	/// </summary>
	static class Touch
	{
		public static void Tap(Control c, int x = 1, int y = 1)
		{
			Raise(c, "OnMouseDown", x, y);
			Raise(c, "OnMouseUp", x, y);
		}

		static void Raise(Control c, string name, int x, int y)
		{
			typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		public static SkinPanel Skin(Control pad)
		{
			return pad.Controls.OfType<SkinPanel>().First();
		}

		public static PlainButton Button(Control parent, string label)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is PlainButton && c.Text == label) return (PlainButton)c;
				PlainButton inner = Button(c, label);
				if (inner != null) return inner;
			}
			return null;
		}

		public static T Part<T>(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (f != null) return (T)f.GetValue(o);
			}
			throw new MissingFieldException(name);
		}

		public static Form Host(params Control[] controls)
		{
			RegionalSettings.SetLoacleVariables(1033);
			Form form = new Form();
			form.ClientSize = new Size(640, 480);
			form.Controls.AddRange(controls);
			form.Show();
			return form;
		}

		/// <summary>
		/// The message of the last dialog form answered by AnswerNextDialog.
		/// </summary>
		public static string Answered;

		/// <summary>
		/// Presses the labelled button of the next modal dialog form that opens.
		/// </summary>
		public static void AnswerNextDialog(string label)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				DialogFrm frm = Application.OpenForms.OfType<DialogFrm>().FirstOrDefault(d => d.Visible);
				if (frm == null) return;
				timer.Stop();
				Answered = frm.DialogControl.Message;
				Tap(Button(frm, label));
			};
			timer.Start();
		}
	}
}
