using System;
using System.Windows.Forms;

namespace UIControls
{
    /// <summary>
    /// Summary description for ButtonManager.
    /// </summary>
    public class ButtonManager
    {
        /// <summary>
        /// Static state, so one current button and one modal session are shared across the whole
        /// application.
        /// </summary>
        private static TouchButton currentButton;
        private static TouchButton previousModalButton;
        private static bool modal = false;
        private static Control modalControl = null;

        public ButtonManager()
        {
        }

        // Called at the start of a modal session and also to end it
        public static void ModalControl(Control theControl, bool state)
        {
            // Ending a session clears modalControl whatever control is passed in.
            modal = state;
            if (modal)
            {
                modalControl = theControl;
            }
            else
            {
                modalControl = null;
            }
        }

        // Called from releasing a modal button which is on top of currentButton
        // or which is a Notify button attached to the modal button
        public static void ReleaseModal(TouchButton modalButton)
        {
            // Restores the button that the modal button replaced and switches its state back on;
            // the argument is not used.
            if (previousModalButton != null)
            {
                currentButton = previousModalButton;
                currentButton.State = true;
                previousModalButton = null;
            }
        }

        public static bool NotifyCurrentButton(TouchButton newButton)
        {
           if (modal)
            {
                // While a modal session is active, only buttons whose parent is the modal control
                // are accepted.
                if (modalControl != newButton.Parent)
                {
                    return false;
                }
            }
            Boolean goAhead = true;
            // Do we already have a current button
           if (currentButton != null && currentButton != newButton)
            {
                // A modal button pressed over another modal button stacks the old one so
                // ReleaseModal can restore it.
                if (newButton.Modal && currentButton.Modal && newButton != previousModalButton)
                {
                    previousModalButton = currentButton;
                    currentButton.State = false;
                }
                else
                    // If the new button calls for an action which does a hit test
                    // on the current button then don't change the current button
                {
                    // The current button can refuse the change by returning false, which keeps it
                    // current.
                    goAhead = currentButton.NextButtonPressed();
                }
            }
            // Assign this new button to the currentButton
            if (goAhead)
            {
                currentButton = newButton;
            }
            // Tell the caller whether to proceed with
            // making this the new Notify or the Action call
            return goAhead;
        }
    }
}
