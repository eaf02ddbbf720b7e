/*
 * Dialog on a white background that holds a 270 by 20 progress bar at (90, 86). Both constructors
 * build the bar through Initialize, and callers drive the public progressBar field directly.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
    public class ProgressDialog : Dialog
	{
        private const int progressLeft = 90;
        private const int progressTop = 86;
        
        public ProgressBar progressBar;
        
        public ProgressDialog() : base()
        {
            Initialize();
        }

        public ProgressDialog(string dialogArtResource) : base(dialogArtResource)
        {
            Initialize();
        }

        /// <summary>
        /// Each call creates a new bar and adds it to the dialog, and the field then points to the
        /// newest bar.
        /// </summary>
        public void Initialize()
        {
            CreateProgressBar();
        }

        private void CreateProgressBar()
        {
            progressBar = new ProgressBar();
            progressBar.Location = new Point(progressLeft, progressTop);
            progressBar.Size = new Size(270, 20);
            BackColor = Color.White;
            Controls.Add(progressBar);
            progressBar.BringToFront();
        }
    }
}
