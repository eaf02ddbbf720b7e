/*
 * Drives a wizard page on which the user picks the plate wells a run will use. Setting Active to
 * true may first show a modal plate-adapter dialog. It then loads the current protocol's plate
 * size and well map into the shared Guide.GuidePlatePad and shows the pad. Setting Active to false
 * closes the pad and copies its selection back into the protocol. Because the pad is shared state,
 * its WellMap is written on show and read back on hide, and the page Result becomes the full-plate
 * or partial-plate resource string.
 */
using System;
using System.Text;
using Beltetro.Instrument;
using System.Drawing;
using System.Windows.Forms;
using UIControls;

namespace Modulus
{
    public class PlateWellsPage : WizardPage
    {
        /// <summary>
        /// ShowMessage creates a new form here for each dialog. GetPlateAdapterMessages styles
        /// whichever instance this field holds at that moment, so it must be assigned first.
        /// </summary>
        DialogFrm msgDialog;
        public PlateWellsPage(Control parent, string title)
            : base(parent, title)
        {
        }
        public override bool Active
        {
            set
            {
                base.Active = value;
                if (value)
                {
                    // The adapter reminder appears only when the protocol's well map is not equal
                    // (!=) to the one the pad last held. The modal dialog finishes before the pad
                    // is shown.
                    if (RunWizard.Protocol.GetCurrProtocolSerobj().WellMap != Guide.GuidePlatePad.WellMap)
                        ShowMessage();
                    ShowPlatePad();
                }
                else
                    HidePlatePad();
            }
        }
        /// <summary>
        /// Shows the GUI for selecting the wells to use.
        /// </summary>
        private void ShowPlatePad()
        {
            // The well count is the protocol's columns times rows, e.g. 12 x 8 = 96 wells.
            Guide.GuidePlatePad.WellCount = RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns * RunWizard.Protocol.GetCurrProtocolSerobj().PlateRows;

            Guide.GuidePlatePad.SetParent(Parent);

            Guide.GuidePlatePad.ScreenLocation = new Point(140, 50);
            // The protocol's map is pushed into the pad before ShowPad, so the pad opens with the
            // protocol's selection rather than the last one it held.
            Guide.GuidePlatePad.WellMap = RunWizard.Protocol.GetCurrProtocolSerobj().WellMap;
            Guide.GuidePlatePad.ShowPad();
            ((RunWizard)Parent).TitleMessage = Guide.Resources.GetString("plateWellsMessage");
        }

        /// <summary>
        /// Message dialog with different supports and color, based on plate type.
        /// </summary>
        /// <remarks>
        /// Window is closed if use clicks Continue, else gets displayed until use clicks Close Door.
        /// </remarks>
        private void ShowMessage()
        {
            // The flow has two steps. Continue (Yes) returns at once. OpenDoor (No) runs the door
            // sequence below and then asks for Close Door.
            Dialog dialog = new Dialog("DialogLarge.png");
            dialog.YesLabel = "Continue";
            dialog.NoLabel = "OpenDoor";
            dialog.SetParent(Parent);
            dialog.Modal = true;
            // msgDialog must hold the new form before GetPlateAdapterMessages runs, because that
            // method sets fonts and colours on msgDialog.DialogControl.
            msgDialog= new DialogFrm( dialog);
            String message = GetPlateAdapterMessages();
            
            msgDialog.Show("Plate Adapter",message,-1
                                ,
                                DialogButtons.YesNo
                                ,null);
            if (msgDialog.DialogResult == DialogResult.No)
            {
                // After CloseDoor(false), the wizard's Back, Next and Cancel buttons are disabled,
                // so the user cannot leave the page while the instrument reports Busy.
                Instrument.CloseDoor(false);
                ((RunWizard)Parent).CmdBack.State = true;
                ((RunWizard)Parent).CmdNext.State = true;
                ((RunWizard)Parent).CmdCancel.State = true;
                ((RunWizard)Parent).CmdBack.Enabled = false;
                ((RunWizard)Parent).CmdNext.Enabled = false;
                ((RunWizard)Parent).CmdCancel.Enabled = false;
                // Polls every 100 ms while the instrument is Busy, pumping the message loop with
                // DoEvents so the UI keeps painting. A NotDetected run state ends the wait early.
                while (Instrument.Busy == true)
                {
                    if (Instrument.Status.RunState == RunState.NotDetected)
                        break;
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                }
                ((RunWizard)Parent).CmdBack.State = false;
                ((RunWizard)Parent).CmdNext.State = false;
                ((RunWizard)Parent).CmdCancel.State = false;
                ((RunWizard)Parent).CmdBack.Enabled = true;
                ((RunWizard)Parent).CmdNext.Enabled = true;
                ((RunWizard)Parent).CmdCancel.Enabled = true;
                // A fresh single-button dialog, styled again through the new msgDialog, asks the
                // user to close the door. CloseDoor(true) is sent only when this dialog returns
                // OK.
                dialog = new Dialog("DialogLarge.png");
                dialog.OKLabel = "Close Door";
                dialog.SetParent(Parent);
                dialog.Modal = true;
                msgDialog = new DialogFrm(dialog);
                message = GetPlateAdapterMessages();
                
                msgDialog.Show("Plate Adapter", message, -1, DialogButtons.OK, null);
                if (dialog.DialogResult == DialogResult.OK)
                {
                    Instrument.CloseDoor(true);
                }
            }
        }
        private string GetPlateAdapterMessages()
        {
            // Picks the adapter text and colours from the column count. 3, 4, 6 or 8 columns give
            // the blue message, 12 gives the green one, and any other count, such as 24, falls to
            // the last branch.
            if (RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns == 3 || RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns ==4
                                                       || RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns == 6 || RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns ==8)
            {
                msgDialog.DialogControl.MessageFont = new Font("Tahoma", 14.0f, FontStyle.Regular);
                msgDialog.DialogControl.ButtonFont = new Font("Tahoma", 12.0f, FontStyle.Regular);
                msgDialog.DialogControl.MessageLabel.BackColor = Color.CornflowerBlue;
                msgDialog.DialogControl.MessageLabel.ForeColor = Color.White;
                return "Please verify that arrow on Blue 6-48 "
                    + "plate well adapter label is facing up and pointed towards the interior of the instrument.";
            }
            else if (RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns == 12)
            {
                msgDialog.DialogControl.MessageFont = new Font("Tahoma", 12.0f, FontStyle.Regular);
                msgDialog.DialogControl.ButtonFont = new Font("Tahoma", 12.0f, FontStyle.Regular);//Button font change for smaller text to fit.
                msgDialog.DialogControl.MessageLabel.BackColor = Color.Green;
                msgDialog.DialogControl.MessageLabel.ForeColor = Color.Black;
                return "Please verify that arrow on Green 96 "
                        + "plate well adapter label is facing up and pointed towards the interior of the instrument.";
            }
            else
            {
                msgDialog.DialogControl.MessageFont = new Font("Tahoma", 10.0f, FontStyle.Regular);
                msgDialog.DialogControl.ButtonFont = new Font("Tahoma", 10.0f, FontStyle.Regular);
                msgDialog.DialogControl.MessageLabel.BackColor = Color.Yellow;
                msgDialog.DialogControl.MessageLabel.ForeColor = Color.Black;
                return "Please verify that arrow on Gold 384 STD "
                        + "plate well adapter label is facing up and pointed towards the interior of the instrument. "
                        + "If using 384-well short plate, please verify that arrow on Red 384 Short plate well adapter label is facing up and pointed towards the interior of the instrument.";
            }
        }
        /// <summary>
        /// Hides the GUI for selecting the wells to use and gets the selected results.
        /// </summary>
        private void HidePlatePad()
        {
            // The pad is closed before its WellMap and SelectionPlate are read back. The
            // protocol's WellList is cleared first, so AddWellParams rebuilds it from the
            // selection instead of appending to old entries.
            Guide.GuidePlatePad.Close();
            RunWizard.Protocol.GetCurrProtocolSerobj().WellMap = Guide.GuidePlatePad.WellMap;
            RunWizard.Protocol.GetCurrProtocolSerobj().WellList.Clear();
            RunWizard.Protocol.AddWellParams(Guide.GuidePlatePad.SelectionPlate.PlateWells.AllWells, Guide.GuidePlatePad.SelectionPlate.PlateWells.Cols, Guide.GuidePlatePad.SelectionPlate.PlateWells.Rows);

            // The result is a full plate when WellMapTotal(0) equals columns times rows, e.g. all
            // 96 wells of a 12 x 8 plate. With 95 selected, the partial-plate string is used
            // instead.
            if (RunWizard.Protocol.WellMapTotal(0) == RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns * RunWizard.Protocol.GetCurrProtocolSerobj().PlateRows)
                Result = Guide.Resources.GetString("fullPlate");
            else
                Result = Guide.Resources.GetString("partialPlate");
        }         
    }
}
