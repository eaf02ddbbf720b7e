/*
 * Modal dialog with a month calendar and a time-only up/down picker that sets the device clock.
 * Show stores the caller's handler and gives the base dialog DateTimeDialog_Action as its
 * completion handler. On OK, that handler joins the calendar's selected date with the picker's
 * time, passes them to SetLocalTime in coredll, and then raises the caller's handler.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace UIControls
{
    /// <summary>
    /// Summary description for DateTimeDialog.
    /// </summary>
    public class DateTimeDialog : Dialog
    {
        /// <summary>
        /// The layout must match the Windows SYSTEMTIME structure, which is eight 16-bit fields in
        /// this exact order, so sequential layout keeps the fields where the native call expects
        /// them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct SYSTEMTIME
        {
            public ushort year;
            public ushort month;
            public ushort dayOfWeek;
            public ushort day;
            public ushort hour;
            public ushort minute;
            public ushort second;
            public ushort milliseconds;

        }

        [DllImport("coredll.dll")]
        extern private static uint SetSystemTime(ref SYSTEMTIME lpSystemTime);


        [DllImport("coredll.dll")]
        extern private static bool SetLocalTime(ref SYSTEMTIME lpSystemTime);


        private const int calendarLeft = 20;
        private const int calendarTop = 40;
        private const int timeLeft = 260;
        private const int timeWidth = 145;
        private const int timeHeight = 32;
        event EventHandler changedAction;
        MonthCalendar calendar = new MonthCalendar();
        DateTimePicker time = new DateTimePicker();
        Font CalendarFont = new Font("Tahoma", 14, System.Drawing.FontStyle.Regular);
        Font TimeFont = new Font("Tahoma", 16, System.Drawing.FontStyle.Regular);

        public DateTimeDialog() : base("ErrorDialog.png")
		{
            // Create calendar
            calendar.Location = new Point(calendarLeft, calendarTop);
            calendar.Font = CalendarFont;
            calendar.ShowToday = false;
            calendar.MaxSelectionCount = 1;
            // Create time selection tool
            time.Location = new Point(calendar.Right + 10, calendarTop);
            time.Font = TimeFont;
            // The picker starts 10 pixels past the calendar and is calendarLeft (20) narrower than
            // the remaining width, so its right edge lands 10 pixels inside the dialog's right
            // edge.
            time.Size = new Size(Width - calendar.Right - calendarLeft, timeHeight);
            time.Format = DateTimePickerFormat.Time;
            time.ShowUpDown = true;
            Controls.Add(calendar);
            Controls.Add(time);
            calendar.BringToFront();
            time.BringToFront();
            Modal = true;
		}

        public new void Show(EventHandler action)
        {
            base.Show("Adjust Date/Time", "", DialogButtons.OKCancel, DateTimeDialog_Action);
            changedAction = action;
        }

        private void DateTimeDialog_Action(Object sender, EventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                // Only the date parts of SelectionStart and the time parts of the picker are used,
                // and dayOfWeek and milliseconds stay zero. For example, day 5 of month 3 with a
                // picker time of 14:30:15 gives month 3, day 5, hour 14, minute 30, second 15.
                DateTime calNum = calendar.SelectionStart;
                DateTime timeNum = time.Value;
                SYSTEMTIME systime = new SYSTEMTIME();
                systime.year = (ushort)(calNum.Year);
                systime.month = (ushort)(calNum.Month);
                systime.day = (ushort)(calNum.Day);
                systime.hour = (ushort)timeNum.Hour;
                systime.minute = (ushort)timeNum.Minute;
                systime.second = (ushort)timeNum.Second;
                // SetLocalTime takes the fields as local time, so no time-zone conversion is done
                // here.
                SetLocalTime(ref systime);
                // changedAction is null when Show was given a null handler, so the check skips
                // raising it in that case.
                if (changedAction != null)
                {
                    changedAction(this, new EventArgs());
                }
            }
        }
    }
}
