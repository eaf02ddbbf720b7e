/*
 * Shows the current run number and the run count, with previous and next buttons to move between
 * runs. The buttons call ResultPanel to move the run index and redraw raw data when that mode is
 * on. Then UpdatePanel refreshes the button states, the labels and the grid. UpdatePanel also
 * tells the parent to update its buttons, so the parent must be a ResultsTabPanel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;
using Instrument = Beltetro.Instrument;

namespace Modulus
{
    /// <summary>
    /// Displays current run number, total runs and lets
    /// Page Up and Down buttons
    /// change the run index.
    /// </summary>
    class RunPanel : Control
    {
        /// <summary>
        /// Layout constants in pixels. 53, the space between the two buttons, is btnSize plus
        /// btnGap.
        /// </summary>
        const int btnSize = 43;
        const int btnGap = 10;
        const int numTop = 1;
        const int numWidth = 38;
        const int numHeight = 30;
        const int countLeft = 62;
        /// <summary>
        /// Becomes 46 in the constructor. That is where "of" is drawn, between the run label at x 0
        /// (38 wide) and the count label at x 62.
        /// </summary>
        private int ofLeft = 42;

        private ResultPanel resultPanel;

        private PlainButton cmdPrevRun;
        private PlainButton cmdNextRun;

        private Font numFont = new Font("Tahoma", 14, FontStyle.Regular);
        private Font labelFont = new Font("Tahoma", 12, FontStyle.Regular);

        private Label runLabel;
        private Label countLabel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent control.</param>
        /// <param name="resultPanel">Result panel.</param>
        public RunPanel(Control parent, ResultPanel resultPanel)
        {
            ofLeft += 4;
            this.resultPanel = resultPanel;
            // Size is set before the buttons are made, because their position comes from Right.
            // With the location still at (0,0), Right is 120.
            Size = new Size(120, 63);
            CreateRunButtons();
            runLabel = CreateNumLabel(0, ContentAlignment.TopRight);
            countLabel = CreateNumLabel(countLeft, ContentAlignment.TopLeft);
            // The panel adds itself to the parent. UpdatePanel later casts Parent to
            // ResultsTabPanel.
            parent.Controls.Add(this);
            this.Paint += new PaintEventHandler(RunPanel_Paint);
        }

        private void RunPanel_Paint(object sender, PaintEventArgs e)
        {
            // "of" is drawn on every paint rather than held in a label. A new brush is made each
            // time.
            e.Graphics.DrawString("of", labelFont, new SolidBrush(Color.Black), ofLeft, 3);
        }
        private Label CreateNumLabel(int left, ContentAlignment align)
        {
            Label label = new Label();
            label.Location = new Point(left, numTop);
            label.Size = new Size(numWidth, numHeight);
            label.Font = numFont;
            label.TextAlign = align;
            label.ForeColor = Color.Black;
            label.BackColor = Color.FromArgb(192, 192, 192);
            this.Controls.Add(label);
            return label;
        }
        private void CreateRunButtons()
        {
            // Next starts at x = 120 - 43 - 25 = 52, y 21. Previous then moves 53 left to x -1.
            Point location = new Point(Right - btnSize - 25, 21);
            cmdNextRun = CreateButton(
                    @"NextRunNormal.png",
                    @"NextRunDown.png",
                    @"NextRunInactive.png",
                    location,
                    new EventHandler(cmdNextRun_Action));
            location.X -= 53;
            cmdPrevRun = CreateButton(
                    @"PrevRunNormal.png",
                    @"PrevRunDown.png",
                    @"PrevRunInactive.png",
                    location,
                    new EventHandler(cmdPrevRun_Action));
        }
        private PlainButton CreateButton(string normalArt, string downArt, string inactiveArt, Point location, EventHandler action)
        {
            PlainButton button = new PlainButton(location, normalArt, downArt, inactiveArt, "", action);
            this.Controls.Add(button);
            button.BringToFront();
            return button;
        }
        /// <summary>
        /// Moves back one run. In raw mode the data is redrawn before the panel refreshes.
        /// </summary>
        private void cmdPrevRun_Action(object sender, EventArgs e)
        {
            resultPanel.PrevRun();

            if (Instrument.Instrument.CurrentStatus.ResultMode == ResultMode.Raw)
            {
                resultPanel.DrawData(true, ResultMode.Raw);
            }
            UpdatePanel();
        }
        private void cmdNextRun_Action(object sender, EventArgs e)
        {
            resultPanel.NextRun();

            if (Instrument.Instrument.CurrentStatus.ResultMode == ResultMode.Raw)
            {
                resultPanel.DrawData(true, ResultMode.Raw);
            }
            UpdatePanel();
        }
        /// <summary>
        /// Set enable state and display text of controls in panel.
        /// </summary>
        public void UpdatePanel()
        {
            // The limit checks make a button inactive at either end of the run range.
            cmdPrevRun.InActive = resultPanel.PrevRunLimit();
            cmdNextRun.InActive = resultPanel.NextRunLimit();
            // RunIndex is zero-based, so index 0 is shown as 1.
            runLabel.Text = (resultPanel.RunIndex + 1).ToString();
            // With more than one protocol, the count is the total across all protocols. Otherwise
            // it is the run count of the one shown.
            if (resultPanel.NumberOfProtocols > 1)
                countLabel.Text = resultPanel.TotalRunCount().ToString();
            else
                countLabel.Text = resultPanel.RunCount.ToString();

            // Multiplex kinetics forces a full plate before the full button and the grid are
            // updated from it.
            if (resultPanel.getMultiplexKinetics())
            {
                resultPanel.FullPlate = true;
            }

            ((ResultsTabPanel)Parent).UpdateFullBtn();
            // The grid is worked out after the full-plate choice and before the parent's other
            // controls are refreshed.
            resultPanel.CalcGrid();
            ((ResultsTabPanel)Parent).UpdateAbsMethod();
            ((ResultsTabPanel)Parent).UpdateRatioBtn();
            ((ResultsTabPanel)Parent).UpdateCFSettingControl();
            ((ResultsTabPanel)Parent).Refresh();
        }
    }
}
