/*
 * List view that mirrors an ArrayList of item names and tracks a selected position in
 * ItemsListIndex. In single-select mode the selected row is checked and highlighted, and all other
 * rows are cleared. In multi-select mode a selection toggles the row's check mark and is then
 * cleared, so the check marks act as the selection. ShowSelectedItem rebuilds the rows, while
 * MoveSelection and ShowCurrentItem keep the index in range before rebuilding. Every selection
 * change calls Sleep.EndSleepMode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace UIControls
{
  public class ScrollListBox : ListView
	{
    int listTop;
    
    public int ItemsListIndex;
    public ArrayList ItemsList = new ArrayList();

    private bool multiSelectMode;
    public bool MultiSelectMode
    {
      get { return multiSelectMode; }
      set { multiSelectMode = value; }
    }
    

    public ScrollListBox()
    {
      SelectedIndexChanged += new EventHandler(ScrollListBox_SelectedIndexChanged);
    }

    public int GetCheckedItemsCount()
    {
      int count = 0;
      foreach (ListViewItem it in Items)
      {
        if (it.Checked)
        {
          ++count;
        }
      }
      return count;
    }

    private void ScrollListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      foreach(ListViewItem item in Items)
      {
        if (MultiSelectMode)
        {
          if (item.Selected)
          {
            // User is changing check mark for this item
            item.Checked = !item.Checked;
          }
          // Selection serves only as a toggle request here; it is cleared so that the colours
          // follow the check state alone.
          if (item.Checked)
          {
            item.ForeColor = Color.White;
            item.BackColor = Color.MediumBlue;
            item.Selected = false;
          }
          else if (item.Selected)
          {
            item.ForeColor = Color.Black;
            item.BackColor = Color.White;
            item.Selected = false;
          }
        }
        else if (item.Selected)
        {
          item.Checked = true;
          item.ForeColor = Color.White;
          item.BackColor = Color.MediumBlue;
          // The row index equals the ItemsList index only when no empty names were skipped.
          ItemsListIndex = item.Index;
        }
        else
        {
          item.Checked = false;
          item.ForeColor = Color.Black;
          item.BackColor = Color.White;
        }
      }
      Sleep.EndSleepMode();
    }


    public string SelectedItemName
    {
      get
      {
        foreach(ListViewItem item in Items)
        {
          if (item.Selected)
          {
            return item.Text;
          }
        }
        return "";
      }
    }

    public void ShowCurrentItem(string curItemName)
    {
      ItemsListIndex = ItemsList.IndexOf(curItemName);
      // A name that is not in the list falls back to the first entry.
      if (ItemsListIndex < 0) ItemsListIndex = 0;
      
      ShowSelectedItem(ItemsListIndex);
    }

    private ListViewItem GetItemName(int index)
    {
      if (index < 0 || index >= ItemsList.Count) return new ListViewItem();
      return new ListViewItem(ItemsList[index].ToString());
    }

    public void ShowSelectedItem(int selectedIdx)
    {
      // Build items listbox list
      Items.Clear();

      for (int i = 0; i < ItemsList.Count; ++i)
      {
        // Entries with empty text are left out, which shifts the later rows up relative to
        // ItemsList.
        if (GetItemName(i).Text != "")
        {
          Items.Add(GetItemName(i));
        }
      }

      // An index beyond the last row leaves no row selected.
      if (Items.Count > selectedIdx)
      {
        // Select selected list item
        Items[selectedIdx].Selected = true;
        // Make sure this item is show
        EnsureVisible(selectedIdx);
      }
    }

    public void UpdateItemsListIndex()
    {
      // Falls back to row 0 when no row is both selected and checked, then clamps the result to
      // the ItemsList range.
      ItemsListIndex = listTop + GetSelectedItemIndex();
      if(ItemsListIndex >= ItemsList.Count)
      {
        ItemsListIndex = ItemsList.Count - 1;
      }
      if (ItemsListIndex < 0)
      {
        ItemsListIndex = 0;
      }
    }

    private int GetSelectedItemIndex()
    {
      foreach(ListViewItem item in Items)
      {
        if (item.Selected && item.Checked)
        {
          return item.Index;
        }
      }
      return 0;
    }

    public void MoveSelection(int delta)
    {
      // Example with 5 entries at index 3: a delta of +4 gives 7, which clamps to 4, and a delta
      // of -6 gives -3, which clamps to 0.
      ItemsListIndex += delta;
      if (ItemsListIndex >= ItemsList.Count)
      {
        ItemsListIndex = ItemsList.Count - 1;
      }
      if (ItemsListIndex < 0)
      {
        ItemsListIndex = 0;
      }
      ShowSelectedItem(ItemsListIndex);
      
    }

  }
}
