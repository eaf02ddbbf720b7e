/*
 * Checks the dialog controls on a host form from Touch.Host. A Dialog gives its result from the
 * tapped button, hides itself and calls back with itself as the sender. A DialogFrm waits modally
 * until OK is answered through Touch.AnswerNextDialog. An EditDialog takes its text from the
 * KeyPad, and an ErrorDialog grows to show the exception's details.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UIControls;
using Xunit;

namespace Modulus.Tests.Controls
{
	[Collection("UIControls")]
	public class DialogTests
	{
		[Fact]
		public void DialogButtonGivesResultHidesAndCallsBack()
		{
			using Form form = Touch.Host();
			Dialog dialog = new Dialog("DialogLarge.png");
			dialog.SetParent(form);
			object answered = null;

			dialog.Show("Abort", "Stop the run?", DialogButtons.YesNoCancel, (s, e) => answered = s);
			Touch.Tap(Touch.Button(dialog, "No"));

			Assert.Equal(DialogResult.No, dialog.DialogResult);
			// The callback gets the dialog itself as its sender argument.
			Assert.Same(dialog, answered);
			Assert.False(dialog.Visible);
		}

		[Fact]
		public void DialogFrmShownWithTitleAndMessageOnlyWaitsForOk()
		{
			DialogFrm frm = new DialogFrm(new Dialog("Dialog.png"));
			// Registered before Show, because Show does not return until the form is answered.
			Touch.AnswerNextDialog("OK");

			frm.Show("Pump", "Close the door.");

			Assert.Equal(DialogResult.OK, frm.DialogResult);
			Assert.False(frm.Visible);
		}

		[Fact]
		public void EditDialogTakesTextFromItsKeyPad()
		{
			using Form form = Touch.Host();
			EditDialog dialog = new EditDialog();
			dialog.SetParent(form);
			dialog.Show("Save Protocol As", "", DialogButtons.OKCancel, null);
			dialog.Editing = true;
			KeyPad pad = form.Controls.OfType<KeyPad>().Single();

			// KeyPad keys sit on a 50 by 45 pitch from a 9-pixel margin. Row 1, column 2 is index
			// 12 in the PadTests layout, 'E', and column 3 is 'R'. With Caps off they type "er".
			Touch.Tap(Touch.Skin(pad), 9 + 2 * 50 + 25, 9 + 45 + 22);
			Touch.Tap(Touch.Skin(pad), 9 + 3 * 50 + 25, 9 + 45 + 22);
			Touch.Tap(Touch.Button(dialog, "OK"));

			Assert.Equal(DialogResult.OK, dialog.DialogResult);
			Assert.Equal("er", dialog.EditText);
		}

		[Fact]
		public void ErrorDialogDetailsOpenWithTheException()
		{
			using Form form = Touch.Host();
			ErrorDialog dialog = new ErrorDialog();
			dialog.SetParent(form);
			dialog.Show("Software Error", "The run stopped.", new InvalidOperationException("door open"));
			// Height before the details open; closing them must bring it back to this value.
			int height = dialog.Height;
			TextBox details = dialog.Controls.OfType<TextBox>().Single();

			Touch.Tap(Touch.Button(dialog, "Details"));
			Assert.True(dialog.Height > height);
			Assert.True(details.Visible);
			Assert.Contains("door open", details.Text);

			Touch.Tap(Touch.Button(dialog, "Details"));
			Assert.Equal(height, dialog.Height);
			Touch.Tap(Touch.Button(dialog, "OK"));
			Assert.False(dialog.Visible);
		}
	}
}
