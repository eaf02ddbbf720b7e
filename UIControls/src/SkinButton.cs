/*
 * Button region that a parent SkinButtonPanel draws and hit-tests; it is not a control itself. A
 * press inside Position sets State for a momentary button or flips it for a toggle. It then plays
 * the action sound, asks the parent to redraw and raises Action. On release, a momentary button
 * clears State again and redraws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
	class SkinButton
	{
    public Rectangle Position;
    public bool InActive;
    public SkinButtonPanel ParentSkin;
    public bool Momentary = true;
    public int ButtonIndex;
    
    public string Text;

    /// <summary>
    /// Reflect actual state of button after pressing and releasing button
    /// </summary>
    public bool State;

    public event EventHandler Action;

    internal bool MouseDown(MouseEventArgs e)
    {
      if (InActive)
      {
        return false;
      }
      if (Position.Contains(e.X, e.Y))
      {
        if (Momentary)
        {
          State = true;
        }
        else
        {
          State = !State;
        }
        DoAction();
        return true;
      }
      return false;
    }

    public void DoAction()
    {
      // Make sound
      Sounds sounds = new Sounds();
      sounds.Action();

      ParentSkin.DrawButton(this);

      try
      {
        if (Action != null)
        {
          Action(this, new EventArgs());
        }
      }
      catch
      {
      }
    }

    internal void MouseUp(MouseEventArgs e)
    {
      if (Momentary)
      {
        State = false;
      }
      ParentSkin.DrawButton(this);
    }

    internal void MouseMove(MouseEventArgs e)
    {

    }
  }
}
