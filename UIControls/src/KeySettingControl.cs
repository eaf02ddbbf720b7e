using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
	/// <summary>
	/// Setting control for typed text through a KeyPad, limiting width to MaxWidth and, when
	/// MultiLine, wrapping up to MaxLines lines.
	/// </summary>
	public class KeySettingControl : SettingControl
	{
		#region IButtonManager Members
		string currentValue;
		KeyPad keyPad;
		bool multiLine;
		
		/// <summary>
		/// Constructor for a KeyboardSetting control
		/// </summary>
		/// <param name="editPad">the editPad that will pop up when this control is clicked</param>
		/// <param name="location">In screen coordinates where should the control be placed?</param>
		/// <param name="preLabel">Text preceding the setting control itself</param>
		/// <param name="postLabel">Text following the setting control</param>
		public KeySettingControl(EditPad editPad, Point location,
			string preLabel, string postLabel) : 
		base(editPad, location,	preLabel, postLabel,
			"DialogSettingNormal.png", "DialogSettingDown.png")
		{
			// The edit pad passed in must be a KeyPad or this cast throws.
			this.keyPad = (KeyPad) editPad;
			this.Modal = true;

			// make room on left side for pre label and offset the text down
			this.MaxWidth = Art.Size.Width - (26 + 26 + 50);
			this.LabelCenterOffset = new Point(26, 0);
		}

		public KeySettingControl(EditPad editPad, Point location,
			string preLabel, string postLabel, string normalArt, string downArt, bool reposition) : 
			base(editPad, location,	preLabel, postLabel,
			normalArt, downArt)
		{
			this.keyPad = (KeyPad) editPad;
			this.Modal = true;

			if(reposition)
			{
				// make room on left side for pre label and offset the text down
				this.MaxWidth = Art.Size.Width - (26 + 26 + 50);
				this.LabelCenterOffset = new Point(26, 0);
				this.LabelLocation = new Point(0, 20);
			}
			else
			{
				this.MaxWidth = Art.Size.Width - (15);
			}
		}

		int maxLines = 1;
		public int MaxLines
		{
			get {return maxLines;}
			set {maxLines = value;}
		}
		/// <summary>
		/// Lines counted in the current text; kept in step by OnKey and MaxKeys.
		/// </summary>
		int totLines = 1;
		public bool MultiLine
		{
			get {return multiLine;}
			set {multiLine = value;}
		}

		public int MaxWidth;

		public string CurrentValue
		{
			get 
			{
				return currentValue;
			}
			set
			{
				currentValue = value;
				Text = currentValue;
			}
		}

		/// <summary>
		/// the forbiddenvalue property defines a value that cannot be the current value of 
		/// the control. Cheap way to stop a certain operator from the pick list without
		/// going to a pick list
		/// </summary>
		private string _forbiddenValue;

		public string ForbiddenValue
		{
			get { return _forbiddenValue; }
			set { _forbiddenValue = value; }
		}

		public override void OnKey(int keyIndex,Keys keyCode,string keyString)
		{
			// on first key clear existing text
			if (FirstKey)
			{
				// check for back key and handle it after (i.e. remove the last char), not this one
				if (((Keys) keyCode) != Keys.Back) 
				{
					this.Text = "";
					totLines = 1;
				} 
				else
				{
					string str = Text;
					totLines = RemoveNewLineChars(ref str) + 1;
				}
				FirstKey = false;
			}
			int charPos;
			string testStr;
			switch ((int) keyCode)
			{
				case (int) Keys.Back:
					// remove last char from this.Text
					if (this.Text.Length > 0)
					{
						if (this.Text.EndsWith("\n"))
						{
							totLines--;
						}
						this.Text = this.Text.Substring(0, this.Text.Length - 1);
						// new last char any line break?
						charPos = Text.LastIndexOfAny("\r\n".ToCharArray());
						// Only a '\r' from word wrapping is undone automatically, and only if the
						// joined last line still fits in MaxWidth; a hard '\n' stays.
						if (charPos > -1 && this.Text[charPos] == '\r')
						{
							// = find last line break and remove it if string width is less than MaxWidth
							testStr = this.Text.Remove(charPos, 1);
							using (Graphics g = this.CreateGraphics())
							{
								int testWidth = LastLineStringWidth(g, testStr);
								if (testWidth <= MaxWidth)
								{
									this.Text = testStr;
									totLines--; 
								}
							}
						}
					}
					break;
				default:
					// The key is dropped when the text is already at its width or line limit;
					// MaxKeys may also insert a line break first.
					if (!MaxKeys((Keys) keyCode))
					{
						switch ((Keys) keyCode)
						{
							case Keys.Space:
								keyString = " ";
								break;
							
							// add these here to add them the the screen print
							case Keys.None:
								// The pad-supplied string is used unchanged for keys without a
								// code.
								keyString = keyString;
								break;
							case Keys.Decimal:
								keyString = ".";
								break;
							case Keys.Separator:
								keyString = ",";
								break;
							case Keys.Return:
								// Return adds nothing here; line breaks come only from wrapping in
								// MaxKeys.
								keyString = "";
								break;
							case Keys.Subtract:
								keyString = "-";
								break;
							default:
								keyString = CodeToString((Keys) keyCode);
								break;

						}
						if (!keyPad.Caps) 
						{
							keyString = keyString.ToLower();
						}
						this.Text += keyString;
					}
					break;
			}
			SetActiveNumPadKeys((Keys) keyCode);			
			Invalidate();
			Update();
		}

		// pass back key as an argument since keyPad is not accessible from OnKey
		private void SetActiveNumPadKeys(Keys keyCode)
		{		
			// turn backspace/clear on or off based on string length
			this.keyPad.BackInActive = false;
			this.keyPad.KeysInActive = false;
			if (Text == "") 
			{
				this.keyPad.BackInActive = true;
			}

			// MaxKeys runs again after the key, so typing keys switch off once the text is full.
			if (MaxKeys(keyCode))
			{
				this.keyPad.KeysInActive = true;
			}
		}

		private string CodeToString(Keys keyCode)
		{
			string s = keyCode.ToString();
			if (s.StartsWith("NumPad"))
			{
				// NumPad keys become their final digit, e.g. "NumPad7" gives "7".
				return s.Substring(s.Length - 1, 1);
			} 
			else
			{
				return s;
			}
		}

		private int LastLineStringWidth(Graphics g, string str)
		{
			if (str == null || str == "") return 0;
			// get the string after the last word break

			char[] dbreaks = "\n\r".ToCharArray();
			int sep;
			sep = str.LastIndexOfAny(dbreaks);
			if (sep > -1) 
			{
				str = str.Substring(sep + 1);
			}

			// measure the string to get an accurate representation
			// of this next word
			SizeF size = g.MeasureString(str, this.TextFont);	
			return (int) (size.Width);
		}

		/// <summary>
		/// Checks if the current string is already to its maximum allowed
		/// width
		/// </summary>
		private bool MaxKeys(Keys keyCode)
		{
			bool returnValue = false;

			Graphics g = this.CreateGraphics();

			if (multiLine)
			{
				// multiline strings break on resaonable line break, not on word spaces
				// get the length of the last line in the string
				int lineLength = LastLineStringWidth(g, Text);
				// a new line can be created be breaking manualy, or pressing backspace when there is no other text on the line
				if (keyCode == Keys.Back && Text.EndsWith("\n"))
				{
					totLines--;
					Text = Text.Substring(0, Text.Length - 1);
				}
				if (keyCode != Keys.Back && lineLength > MaxWidth) // new line
				{
					if (totLines < maxLines)
					{
						// is new line below max lines?
						// check the last line for a word break
						int lineBreakChar = LastWordSeparator(Text);
						// A separator as the final character gives no word to move, so a hard
						// break is appended instead.
						if (lineBreakChar > -1 && lineBreakChar < Text.Length - 1)
						{
							// test line break
							int nextLine = Convert.ToInt32(g.MeasureString(Text.Substring(lineBreakChar + 1), this.TextFont).Width);
							if (nextLine < MaxWidth)
							{
								// = still fits on current line so break
								// replace the break with a carraige return
								Text = Text.Insert(lineBreakChar + 1, "\r");
							} 
							else
							{
								// = next line causes overflow so insert next line right away
								Text += "\n";
							}
						} 
						else
						{
							// no line break was found
							// insert a line break
							Text += "\n";
						}
						// increment total lines
						totLines++;
						// accept char
						returnValue = false;
					}
					else
					{
						// reject char, no lines left
						returnValue = true;
					}
				}
				else
				{
					// normal operation, no linebreak
					returnValue = false;
				}
			} 
			else
			{
				// single line strings are limited by the width of the string
				// get the length of the string
                returnValue = StringWidth(g, Text) > MaxWidth;
            }
            g.Dispose();
            return returnValue;
		}

		// given a string this function returns the string index 
		// of the last word seperation
		private int LastWordSeparator(string Text)
		{
			int returnValue = -1;

			for (int i = Text.Length - 1; i >=0; i--)
			{
				if (char.IsSeparator(Text[i]) || char.IsPunctuation(Text[i]))
				{
					returnValue = i;
					break;
				}
			}
			return returnValue;
		}

		public override bool EditComplete()
		{
			// hide on screen keyboard here
			ButtonManager.ReleaseModal(this);
			
			// check/verify the new value
			bool editValid = CheckForbiddenValue(Text);

			if (!editValid)
			{
				// A forbidden value is flagged out of limits for EditedAction and CurrentValue
				// keeps its old value.
				limitArgs = new SettingControl.LimitsEventArgs(true, 0, 0);
			} 
			else
			{
				// update current value
				this.CurrentValue = Text;
			}
			
			Parent.Focus();
			base.EditComplete();
			return editValid;
		}


		/// <summary>
		/// Checks to see if this value is already in use by another operator
		/// </summary>
		/// <param name="newValue">the new operator</param>
		private bool CheckForbiddenValue(string newValue)
		{
			if (ForbiddenValue != null)
			{
				if (newValue.Equals(ForbiddenValue))
				{
					return false;
				}
			}
			return true;
		}

		#endregion
	}
}
