/*
 * Draws a wizard's progress panel: a background image, a list of page titles with their subtitles
 * and subvalues, and a colour trail ending in a bullet beside the current position. OnPaint draws
 * the background and then calls DrawList, which passes a running vertical position by ref through
 * DrawSubTitles and DrawSubValues. Those methods set trailEnd at each highlighted entry, so
 * DrawTrail must run after the list to use the current value. AbsDualPage, a two-choice radio
 * page, loads the left injector's wavelength count from the current protocol when shown and writes
 * the choice back when left.
 */
using UIControls;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Modulus
{
	public class RunProgress : System.Windows.Forms.Control
	{
		private const  int	listLeft = 25;			//v79
		private const  int	subListLeft = 41;
		private const  int	listTop = 15;			//v79
		private const int	trailOffset = 4;
		private const  int	trailTop = 19;
		private const  int	trailLeft = 6;
		private const  int	trailWidth = 16;
		private const  int	trailStep = 5;
		private const  int	mediumGap = 22;
		private const  int	smallGap = 12;
		
		private Bitmap	progressArt, trailBullet;
		private ArrayList wizPages;
		private Color	trailStart;
		private int trailEnd = 400; // v79
	
		public RunProgress(ArrayList wizPages, string backArt)	//v79
		{
			this.wizPages = wizPages;
			progressArt = new Bitmap(UIControls.Resource.ResourceImage(backArt));
			// The trail's starting colour is read from the background art at x = listTop, y = 50,
			// so the trail fades from that colour toward white.
			trailStart = progressArt.GetPixel(listTop, 50);
			Location = new Point(0,0);
			Size = progressArt.Size;
		
			trailBullet = new Bitmap(UIControls.Resource.ResourceImage("WizProgressBullet.png"));
			MouseDown+=new MouseEventHandler(RunProgress_MouseDown);	//Add delegate
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawImage(progressArt,0,0);
			DrawList(e.Graphics);
			DrawTrail(e.Graphics);
		}

		private void DrawList(Graphics g)
		{
			int currentTop = listTop;
			Brush currentBrush;
			// Despite the name, this is true only for pages before the active one; it turns false
			// at the active page, before that page's subtitles are requested.
			bool  anyActivePages = true;
			foreach (WizardPage page in wizPages)
			{
				if (page.Active)
				{
					currentBrush = Guide.White;
					anyActivePages = false;
					// The trail first ends at the active title; DrawSubValues may move it further
					// down.
					trailEnd = currentTop + trailOffset;
				}
				else
					currentBrush = Guide.Black;
				g.DrawString(page.Title, Guide.MediumFont, currentBrush, listLeft, currentTop);
				currentTop += mediumGap;
				string[] subTitles = page.GetSubTitles(anyActivePages);
				if (subTitles != null)
				{
					DrawSubTitles(g, page, subTitles, ref currentTop);
				}
				currentTop += smallGap;
			}
		}

		private void DrawSubTitles(Graphics g, WizardPage page, string[] subTitles, ref int currentTop)
		{
			Brush currentBrush;
			for (int subIndex = 0; subIndex < subTitles.Length; subIndex++)
			{
				string[] subValues = page.GetSubValues(subIndex);
				// A subtitle is lit up to SubPageIndex / subValues.Length; for example, with 3
				// values each and SubPageIndex 4, subtitles 0 and 1 are lit.
				if (page.Active && subValues != null && subValues.Length > 0 && subIndex <= (page.SubPageIndex / subValues.Length))
					currentBrush = Guide.White;
				else
					currentBrush = Guide.Black;
				g.DrawString(subTitles[subIndex], Guide.SmallFont, currentBrush,	listLeft, currentTop);
				currentTop += smallGap;
				if (subValues != null)
				{
					// This is the position within this subtitle's own values; with SubPageIndex 4
					// and 3 values, subtitle 1 gets 1, subtitle 0 gets 4 (all lit) and subtitle 2
					// gets -2 (none lit).
					int subValueIndex = page.SubPageIndex - subIndex * subValues.Length;
					DrawSubValues(g, page, subValues,
						ref currentTop, subValueIndex);
				}
			}
		}

		private void DrawSubValues(Graphics g, WizardPage page, string[] subValues, ref int currentTop, int activeValueIndex)
		{
			Brush currentBrush;
			for (int subIndex = 0; subIndex < subValues.Length; subIndex++)
			{
				if (page.Active && subIndex <= activeValueIndex)
				{
					currentBrush = Guide.White;
					// Each lit value moves the trail end down, so it finishes at the last lit
					// value.
					trailEnd = currentTop + trailOffset - 2;
				}
				else	
					currentBrush = Guide.Black;
				g.DrawString(subValues[subIndex], Guide.SmallFont, currentBrush,	subListLeft, currentTop);
				currentTop += smallGap;
			}
		}

		private void DrawTrail(Graphics g) 
		{
			Rectangle trailRect = new Rectangle(trailLeft, trailTop,
				trailWidth, 2);
			// With the default trailEnd of 400 this gives (400 - 19) / 5 = 76 bands; a trailEnd
			// above trailTop gives none.
			int stepCount = (trailEnd - trailTop) / trailStep;
			for (int stepIndex = 0; stepIndex < stepCount; stepIndex ++)
			{
				// The fraction runs from 0 to (stepCount - 1) / stepCount, so the last band comes
				// close to white without reaching it.
				float percentDone = ((float)stepIndex) / stepCount;
				int red = (int)(trailStart.R + ((255 - trailStart.R) * percentDone));
				int green = (int)(trailStart.G + ((255 - trailStart.G) * percentDone));
				int	blue = (int)(trailStart.B + ((255 - trailStart.B) * percentDone));
				Brush b = new SolidBrush(Color.FromArgb(red, green, blue));
				g.FillRectangle(b, trailRect);
				trailRect.Offset(0,trailStep);
			}

			g.DrawImage(trailBullet, trailLeft, trailEnd);
		}

		protected void RunProgress_MouseDown(object sender, MouseEventArgs e) 
		{
			//v89 clicking on the guide during instrument busy briefcase sleep mode
			// used to do the same as clicking on either the instrument busy
			// or briefcase, which reports loss of connection.
			if (Sleep.EndSleepMode() == false)
			{
				// The miss sound plays only when ending sleep mode reports false.
				Sounds  s = new Sounds();
				s.Miss();
			}
		}
	}
	//////////////////////////////////////////////////////////////////////////////
	public class AbsDualPage : RadioWizPage
	{
		public AbsDualPage(System.Windows.Forms.Control parent, string title) : 
			base(parent, title)
		{
			BodyText = Guide.Resources.GetString("dualMessage");
			AddRadio(Guide.Resources.GetString("dualOption1"));
			AddRadio(Guide.Resources.GetString("dualOption2"));
		}

		/// <summary>
		/// Showing the page loads the radio choice from the protocol; leaving it stores the choice
		/// and its summary in Result.
		/// </summary>
		public override bool Active
		{
			set 
			{
				base.Active = value;
				if (value)
					DisplayProtocol();
				else
					UpdateProtocol();
			}
		}

		private void UpdateProtocol()
		{
			// Index 0 stores one wavelength and index 1 stores two; any other index leaves the
			// protocol and Result unchanged.
			switch (ActiveIndex)
			{
				case 0:
					RunWizard.Protocol.GetCurrProtocolSerobj().SetWavelengthCount(Beltetro.Instrument.InjectorID.Left, 1);
					Result = Guide.Resources.GetString("single");
					break;
				case 1:
					RunWizard.Protocol.GetCurrProtocolSerobj().SetWavelengthCount(Beltetro.Instrument.InjectorID.Left, 2);
					Result = Guide.Resources.GetString("dual");
					break;
			}
		}
		
		private void DisplayProtocol()
		{
			int index = 0;
			// Any count above 1 selects the second radio.
			if (RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelengthCount(Beltetro.Instrument.InjectorID.Left) > 1)
				index = 1;
			ActivateRadio(index);
		}
	}
}
