/*
 * Edit pad that shows one touch button for each string of an array, in a row across the skin
 * panel. Pressing a button sends that button's index to the owning setting control as a key and
 * ends the edit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
	public class EnumPad : EditPad
	{
    private const int buttonWidth = 55;
    private const int btnLeftX = 9;

	  private TouchButton[] cmdEnums;

    public EnumPad(string normalArt, string downArt)
    {
      Initialize(normalArt, downArt, false);
    }
    public EnumPad() : this("EnumPadNormal.png", "EnumPadDown.png")
    {
    }

    public void CreateButtons(string[] enumArray)
    {
      // Calling again replaces the buttons of the previous call on the skin panel.
      if (cmdEnums != null)
        foreach (TouchButton cmd in cmdEnums)
          cmd.Dispose();
      cmdEnums = new TouchButton[enumArray.GetLength(0)];
      for (int i = 0; i < enumArray.GetLength(0); ++i)
      {
        cmdEnums[i] = CreateEnumButton(i);
        cmdEnums[i].Text = enumArray[i];
      }
    }

    private TouchButton CreateEnumButton(int index)
    {
      TouchButton cmd = new TouchButton();
      cmd.ButtonIndex = index;
      cmd.Activation = TouchButton.ActivationState.OnRelease;
      cmd.Momentary = true;
      cmd.Size = new System.Drawing.Size(buttonWidth, SkinPanel.Height);
      cmd.Notify = false;
      // Buttons sit side by side, 55 pixels apart, starting from a left margin of 9. For example,
      // index 2 starts at x = 9 + 2 × 55 = 119.
      cmd.Location = new System.Drawing.Point(btnLeftX + (index * buttonWidth), 0);
      cmd.CenterLabelHoriz = true;
      cmd.CenterLabelVert = true;
      cmd.Draw += new EventHandler(SkinPanel.TouchButton_Draw);
      cmd.Action += new EventHandler(cmdEnum_Action);
      SkinPanel.Controls.Add(cmd);
      return cmd;
    }

    private void cmdEnum_Action(object sender, System.EventArgs e)
    {
      if (SettingControl != null)
      {
        // The button index is passed as the first OnKey argument, together with Keys.E. Nothing
        // happens when no setting control is attached.
        SettingControl.OnKey(((TouchButton)sender).ButtonIndex, Keys.E, "");
        SettingControl.EditComplete();
      }
    }
	}
}
