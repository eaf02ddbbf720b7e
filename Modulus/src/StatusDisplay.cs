/*
 * Paints an instrument status strip on a skinned panel: three text lines, a run progress bar, a
 * PMT or delay countdown bar, and icons for the reading heads, plate, injectors, heater and flash
 * drive. Three callers set the shared Graphics field g before drawing: OnPaint, with the paint
 * event's Graphics and a forced full redraw; the instrument status event, with a control Graphics
 * and an incremental update; and the HideComplete setter. UpdateStatus compares newStatus with
 * lastStatus. It redraws everything when the run state or reading flag changes, otherwise only the
 * parts whose values changed, and then stores newStatus as lastStatus. Every Draw, Clear and
 * Monitor helper uses g, so they must run only while one of these callers holds it.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
    public class StatusDisplay : SkinPanel
    {
        /// <summary>
        /// Vertical pixel positions of the top, middle and bottom text lines; the clear helpers
        /// blank a 12-pixel band starting one pixel below each.
        /// </summary>
        private const int topTextTop = 20;
        private const int middleTextTop = 31;
        private const int bottomTextTop = 41;
        private const int iconTop = 28;

        /// <summary>
        /// Size of one icon slot; ClearIcon blanks exactly this 21 by 18 area.
        /// </summary>
        private const int iconWidth = 21;
        private const int iconHeight = 18;
        private const int iconGap = 4;

        /// <summary>
        /// Icon slots along the row at iconTop: plate at x 10, reader type at 10 + 21 + 4 = 35, and
        /// the abs, fluoro and lumo heads at 65, 90 and 115. The warning slot shares x 35 with the
        /// reader-type icon.
        /// </summary>
        private const int plateIconLeft = 10;
        private const int readerTypeIconLeft = plateIconLeft + iconWidth + iconGap;
        private const int warningIconLeft = readerTypeIconLeft;
        private const int absIconLeft = 65;
        private const int fluoroIconLeft = absIconLeft + iconWidth + iconGap;
        private const int lumoIconLeft = fluoroIconLeft + iconWidth + iconGap;

        /// <summary>
        /// Horizontal positions of the injector, heater, temperature text and flash-drive items on
        /// the same icon row.
        /// </summary>
        private const int injector1IconLeft = 235;
        private const int injector2IconLeft = 256;
        private const int flashIconLeft = 336;

        private const int heaterIconLeft = 283;
        private const int tempStringLeft = 300;

        /// <summary>
        /// The run progress bar spans x 108 to 258 and the PMT or delay bar x 146 to 220, both 6
        /// pixels tall at y 34.
        /// </summary>
        private const int runBarLeft = 108;
        private const int pmtBarLeft = 146;
        private const int barTop = 34;
        private const int runBarWidth = 150;
        private const int pmtBarWidth = 74;
        private const int barHeight = 6;

        /// <summary>
        /// When set, a completed run is shown with the ready layout instead of the completion
        /// message.
        /// </summary>
        private bool hideComplete = false;
        public bool HideComplete
        {
            set
            {
                // Redraws only when the flag actually changes and the completion screen is the one
                // affected. g is created here because no paint or status event is supplying one.
                if (hideComplete != value)
                {
                    hideComplete = value;
                    if (newStatus.RunState == RunState.RunComplete)
                    {
                        g = CreateGraphics();
                        DrawInstrumentStatus();
                        g.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Shared drawing surface for every helper. It holds either the paint event's Graphics or
        /// one from CreateGraphics that the caller disposes after the update, so it is valid only
        /// during those calls.
        /// </summary>
        private Graphics g;

        /// <summary>
        /// Icon images loaded once by the constructor; the Dim variants mark heads that are
        /// installed but not selected.
        /// </summary>
        private Bitmap newPlateIconBmp;
        private Bitmap plateReadIconBmp;
        private Bitmap flashIconBmp;
        private Bitmap flashDataIconBmp;
        private Bitmap lumoIconBmp;
        private Bitmap fluoroIconBmp;
        private Bitmap absIconBmp;
        private Bitmap lumoIconDimBmp;
        private Bitmap fluoroIconDimBmp;
        private Bitmap absIconDimBmp;
        private Bitmap injectorLeftIconBmp;
        private Bitmap injectorRightIconBmp;
        private Bitmap warningIconBmp;
        private Bitmap heaterIconBmp;

        /// <summary>
        /// Display texts. Several are concatenated with well names, loop numbers and step numbers,
        /// so their leading and trailing spaces matter.
        /// </summary>
        private string noInstrumentMessage = "No instrument control";
        private string readyMessage = "Ready";
        private string readingWellMessage = "Reading well ";
        private string minutesRemainingMessage = " minutes remaining";
        private string lessThanMinuteMessage = "Less than a minute remaining";
        private string runCompleteMessage = "Plate read complete";
        private string runStoppedMessage = "Plate read stopped by user";
        private string runErrorMessage = "Plate read error";
        private string startingMessage = "Preparing to Run";
        private string updatingMessage = "Updating Firmware";
        private string updateCompleteMessage = "Firmware update complete";
        private string deactivatedPMT = "PMT Deactivated";
        private string activatingPMT = "Activating PMT";
        private string shakingMessage = "Shaking...";
        private string incubatingMessage = "Incubating...";
        private string dispensingMessage = "Dispensing...";
        private string userPromptMessage = "User Prompt...";
        private string calibratingMessage = "Calibrating...";
        private string loopCountMessage = " Loop#";
        private string stepCountMessage = " Step#";

        /// <summary>
        /// Black brush for text and bar fill; the white brush is the background colour used by
        /// every clear.
        /// </summary>
        private Brush messageBrush = new SolidBrush(Color.Black);
        private Font messageFont = new Font("Tahoma", 8, FontStyle.Regular);
        private Brush iconBrush = new SolidBrush(Color.White);
        /// <summary>
        /// Full length of the pre-run wait, set by DrawStartingState and used by MonitorProgressBar
        /// to scale the bar while the run start is delayed.
        /// </summary>
        private System.TimeSpan maxDelaySpan;

        /// <summary>
        /// Flash-drive flags as last drawn, so MonitorFlash redraws only when the drive is
        /// inserted, removed or has data written.
        /// </summary>
        private bool lastDetected = false;
        private bool lastDataWritten = false;
        /// <summary>
        /// Snapshots compared by the Monitor methods: newStatus is the latest from the instrument,
        /// lastStatus the one last drawn. Both start as fresh InstrumentStatus objects until the
        /// first event arrives.
        /// </summary>
        private InstrumentStatus lastStatus = new InstrumentStatus();
        private InstrumentStatus newStatus = new InstrumentStatus();
        /// <summary>
        /// Protocol reader type shown last; MonitorType redraws the head icons when the current
        /// protocol's type differs from it.
        /// </summary>
        private OperationType lastReaderType;

        public StatusDisplay(Control parent, string normalArt, string downArt)
            : base(parent, normalArt, downArt)
        {
            // Icons are loaded before subscribing, so the first status event already has bitmaps
            // to draw.
            LoadIconResources();

            UIManager uIManager = UIManager.Instance();
            uIManager.InstrumentStatus += new System.EventHandler(this.InstrumentStatusHandler);
            // Seeded from the current protocol, so an unforced MonitorType call redraws only after
            // the protocol type changes.
            lastReaderType = Instrument.CurrentProtocol.GetCurrProtocolSerobj().Type;
        }

        private void LoadIconResources()
        {
            // Each bitmap is built from its resource image. If one fails, a message box shows the
            // error, and that bitmap and the ones after it stay null.
            try
            {
                newPlateIconBmp = new Bitmap(Resource.ResourceImage("IconPlate.png"));
                plateReadIconBmp = new Bitmap(Resource.ResourceImage("IconPlateBlack.png"));
                flashIconBmp = new Bitmap(Resource.ResourceImage("IconFlash.png"));
                flashDataIconBmp = new Bitmap(Resource.ResourceImage("IconFlashFull.png"));
                lumoIconBmp = new Bitmap(Resource.ResourceImage("IconLumo.png"));
                fluoroIconBmp = new Bitmap(Resource.ResourceImage("IconFluoro.png"));
                absIconBmp = new Bitmap(Resource.ResourceImage("IconAbs.png"));
                lumoIconDimBmp = new Bitmap(Resource.ResourceImage("IconLumoDim.png"));
                fluoroIconDimBmp = new Bitmap(Resource.ResourceImage("IconFluoroDim.png"));
                absIconDimBmp = new Bitmap(Resource.ResourceImage("IconAbsDim.png"));
                injectorLeftIconBmp = new Bitmap(Resource.ResourceImage("IconInjectorLeft.png"));
                injectorRightIconBmp = new Bitmap(Resource.ResourceImage("IconInjectorRight.png"));
                warningIconBmp = new Bitmap(Resource.ResourceImage("IconWarning.png"));
                heaterIconBmp = new Bitmap(Resource.ResourceImage("HeaterIcon.png"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "StatusDisplay", MessageBoxButtons.OK, MessageBoxIcon.Hand,
                     MessageBoxDefaultButton.Button1);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A paint request forces every element to be redrawn, since the invalidated area no
            // longer holds the earlier drawing.
            g = e.Graphics;
            UpdateStatus(true);
        }

        /// <summary>
        /// Runs on each instrument status notification. It takes the current Instrument.Status as
        /// newStatus and draws only what changed, on a Graphics created and disposed around the
        /// update.
        /// </summary>
        private void InstrumentStatusHandler(object sender, EventArgs e)
        {
            // use try-catch since ignored exceptions propogate to e.Graphics.OnPaint
            try
            {
                newStatus = Instrument.Status;
                g = CreateGraphics();
                UpdateStatus(false); // false = no force update
                g.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Run state is handled first, then the flash drive. lastStatus is replaced only after both
        /// have compared against it, so every Monitor method in one update sees the same pair of
        /// snapshots.
        /// </summary>
        private void UpdateStatus(bool forceUpdate)
        {
            MonitorRunState(forceUpdate);
            MonitorFlash(forceUpdate);
            lastStatus = newStatus;
        }

        private void MonitorRunState(bool forceUpdate)
        {
            // A change of run state or reading flag changes the whole layout, so the background is
            // cleared and everything for the new state is drawn. Otherwise each part of the
            // current state is checked against lastStatus.
            if (forceUpdate || (newStatus.RunState != lastStatus.RunState)
               || (newStatus.IsReading != lastStatus.IsReading))
            {
                DrawInstrumentStatus();
                DrawFlashState();
            }
            else
            {
                switch (newStatus.RunState)
                {
                    case RunState.Ready:
                        MonitorInReadyState(forceUpdate);
                        break;

                    // While starting, luminescence runs show PMT activation; fluorescence and
                    // absorbance runs show only the delay countdown bar.
                    case RunState.StartingRun:
                        MonitorHeater(true);

                        if (newStatus.OperationType == OperationType.Luminescence)
                            MonitorPMTStatus(forceUpdate);
                        else
                            MonitorProgressBar(); // fluoro or abs run
                        break;

                    // Shaking, incubation, dispense and well all write the top line, so when
                    // several redraw in one update the last one's text remains. Well, bar and
                    // minutes skip themselves while calibrating. The calibration text itself
                    // appears only on full redraws, because MonitorCalibration needs forceUpdate.
                    case RunState.Running:
                        MonitorShaking(forceUpdate);
                        MonitorIncubation(forceUpdate);
                        MonitorDispense(forceUpdate);
                        MonitorUserPrompt(forceUpdate); 
                        MonitorCalibration(forceUpdate);
                        MonitorWell(forceUpdate);
                        MonitorBar(forceUpdate);
                        MonitorPlate(forceUpdate);
                        MonitorMinsRem(forceUpdate);
                        MonitorHeater(true);
                        break;

                    // A completed run shown in the ready layout keeps tracking protocol type,
                    // plate and heater; the completion screen itself is static.
                    case RunState.RunComplete:
                        if (hideComplete)
                            MonitorInReadyState(forceUpdate);
                        break;
                }

                MonitorFlash(forceUpdate);
            }
        }

        /// <summary>
        /// Keeps the ready layout current: reader head for the protocol, plate presence and heater.
        /// The heater is redrawn on every call, so the temperature reading stays fresh.
        /// </summary>
        private void MonitorInReadyState(bool forceUpdate)
        {
            MonitorType(forceUpdate);
            MonitorPlate(forceUpdate);
            MonitorHeater(true);
        }

        /// <summary>
        /// The plate icon appears when a plate is present and is blanked when it is removed, but
        /// only on change unless forced.
        /// </summary>
        private void MonitorPlate(bool forceUpdate)
        {
            if (forceUpdate || (newStatus.Plate != lastStatus.Plate))
            {
                if (newStatus.Plate)
                    DrawIcon(newPlateIconBmp, iconTop, plateIconLeft);
                else
                    ClearIcon(iconTop, plateIconLeft);
            }
        }

        /// <summary>
        /// With a protocol LoopCount of 3, Instrument.LoopCount 1 and ProtocolIndex 2, the text
        /// ends " Loop#2 Step#3". The counters are zero-based, hence the +1, and the loop part is
        /// left out when the protocol loops at most once.
        /// </summary>
        private void MonitorWell(bool forceUpdate)
        {
            if (!newStatus.IsCalibrating)
            {
                if (forceUpdate || (newStatus.WellName != lastStatus.WellName))
                {
                    ClearMessageLine(MessageLine.top);

                    if (Instrument.CurrentProtocol.GetCurrProtocolSerobj().LoopCount > 1)
                        DrawMessage(MessageLine.top, readingWellMessage + newStatus.WellName + loopCountMessage + (Instrument.LoopCount + 1) + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
                    else
                        DrawMessage(MessageLine.top, readingWellMessage + newStatus.WellName + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
                }
            }
        }

        /// <summary>
        /// The fraction done is 1 - remaining/total: TotalTime 600 and TimeRemaining 150 give 0.75,
        /// filling 112 of the 150 bar pixels (112.5 truncated). The middle-line band (y 32 to 44)
        /// contains the bar at y 34, so clearing it first erases the previous bar.
        /// </summary>
        private void MonitorBar(bool forceUpdate)
        {
            if (!newStatus.IsCalibrating)
            {
                if (forceUpdate || (newStatus.TotalTime != lastStatus.TotalTime) ||
                   (newStatus.TimeRemaining != lastStatus.TimeRemaining))
                {
                    float totalTime = newStatus.TotalTime;
                    float timeRemaining = newStatus.TimeRemaining;

                    ClearMessageLine(MessageLine.middle);
                    DrawProgressBar(1.0f - timeRemaining / totalTime, runBarLeft, runBarWidth);
                }
            }
        }

        /// <summary>
        /// Integer division rounds down and 1 is added, so the count covers the minute already
        /// started. 59 s gives 1 and the "less than a minute" text, 60 s gives 2, and 150 s gives
        /// "3 minutes remaining".
        /// </summary>
        private void MonitorMinsRem(bool forceUpdate)
        {
            if (!newStatus.IsCalibrating)
            {
                if (forceUpdate || (newStatus.TimeRemaining != lastStatus.TimeRemaining))
                {
                    ClearMessageLine(MessageLine.bottom);

                    int minsRem = 1 + newStatus.TimeRemaining / 60;

                    if (minsRem == 1)
                        DrawMessage(MessageLine.bottom, lessThanMinuteMessage);
                    else
                        DrawMessage(MessageLine.bottom, minsRem + minutesRemainingMessage);
                }
            }
        }

        /// <summary>
        /// Compares the drive's live flags with those recorded by the last DrawFlashState.
        /// </summary>
        private void MonitorFlash(bool forceUpdate)
        {
            // see if flash drive inserted or removed
            if (forceUpdate || (FlashDrive.Detected != lastDetected) ||
               (FlashDrive.DataWritten != lastDataWritten))
            {
                DrawFlashState();
            }
        }

        /// <summary>
        /// Records the flags it draws so MonitorFlash can detect the next change. The full icon
        /// means data has been written, the plain icon a detected drive, and no drive clears the
        /// slot.
        /// </summary>
        private void DrawFlashState()
        {
            lastDetected = FlashDrive.Detected;
            lastDataWritten = FlashDrive.DataWritten;

            if (lastDetected)
            {
                if (lastDataWritten)
                    DrawIcon(flashDataIconBmp, iconTop, flashIconLeft);
                else
                    DrawIcon(flashIconBmp, iconTop, flashIconLeft);
            }
            else
                ClearIcon(iconTop, flashIconLeft);
        }

        /// <summary>
        /// Only forced calls redraw. Every caller here passes true, so heater and temperature are
        /// repainted on each update that reaches them.
        /// </summary>
        private void MonitorHeater(bool forceUpdate)
        {
            if (forceUpdate)
                DrawHeaterState();
        }

        /// <summary>
        /// The shaking text is refreshed on each TimeRemaining change while the instrument shakes,
        /// with the loop number only for protocols looping more than once.
        /// </summary>
        private void MonitorShaking(bool forceUpdate)
        {
            if (newStatus.IsShaking)
            {
                if (forceUpdate || (newStatus.TimeRemaining != lastStatus.TimeRemaining))
                {
                    ClearMessageLine(MessageLine.top);

                    if (Instrument.CurrentProtocol.GetCurrProtocolSerobj().LoopCount > 1)
                        DrawMessage(MessageLine.top, shakingMessage + loopCountMessage + (Instrument.LoopCount + 1) + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
                    else
                        DrawMessage(MessageLine.top, shakingMessage + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
                }
            }
        }

        /// <summary>
        /// Same pattern as shaking: refreshed on TimeRemaining changes while incubating.
        /// </summary>
        private void MonitorIncubation(bool forceUpdate)
        {
            if (newStatus.IsIncubating)
            {
                if (forceUpdate || (newStatus.TimeRemaining != lastStatus.TimeRemaining))
                {
                    ClearMessageLine(MessageLine.top);

                    if (Instrument.CurrentProtocol.GetCurrProtocolSerobj().LoopCount > 1)
                        DrawMessage(MessageLine.top, incubatingMessage + loopCountMessage + (Instrument.LoopCount + 1) + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
                    else
                        DrawMessage(MessageLine.top, incubatingMessage + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
                }
            }
        }

        /// <summary>
        /// Unlike shaking and incubation, the dispensing text is redrawn on every update while
        /// dispensing, with no change check; forceUpdate is not consulted.
        /// </summary>
        private void MonitorDispense(bool forceUpdate)
        {
            if (newStatus.IsDispensing)
            {
                ClearMessageLine(MessageLine.top);

                if (Instrument.CurrentProtocol.GetCurrProtocolSerobj().LoopCount > 1)
                    DrawMessage(MessageLine.top, dispensingMessage + loopCountMessage + (Instrument.LoopCount + 1) + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
                else
                    DrawMessage(MessageLine.top, dispensingMessage + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
            }
        }

        /// <summary>
        /// A user prompt clears all three lines and shows the prompt with loop and step in the
        /// middle line. It is redrawn on every update while the prompt is up.
        /// </summary>
        private void MonitorUserPrompt(bool forceUpdate)
        {
            if (newStatus.IsUserPrompt)
            {
                ClearMessageLine(MessageLine.top);
                ClearMessageLine(MessageLine.middle);
                ClearMessageLine(MessageLine.bottom);

                if (Instrument.CurrentProtocol.GetCurrProtocolSerobj().LoopCount > 1)
                    DrawMessage(MessageLine.middle, userPromptMessage + loopCountMessage + (Instrument.LoopCount + 1) + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
                else
                    DrawMessage(MessageLine.middle, userPromptMessage + stepCountMessage + (Instrument.CurrentInfo.ProtocolIndex + 1));
            }
        }

        /// <summary>
        /// Only forced redraws show the calibration text, so it appears when DrawRunningState runs
        /// and is not repainted by incremental updates.
        /// </summary>
        private void MonitorCalibration(bool forceUpdate)
        {
            if (newStatus.IsCalibrating)
            {
                if (forceUpdate)
                {
                    ClearMessageLine(MessageLine.top);
                    ClearMessageLine(MessageLine.middle);
                    ClearMessageLine(MessageLine.bottom);

                    DrawMessage(MessageLine.middle, calibratingMessage);
                }
            }
        }

        /// <summary>
        /// Fills and text go through a Graphics of its own, but DrawIcon draws through g, so g must
        /// also be valid here. When the heater is active it blanks a 26x27 icon area and a 33x15
        /// text area, then writes the temperature with one decimal. The text is red when more than
        /// 1 degree from Instrument.TargetTemp (target 37 and reading 35.8 differ by 1.2, so red)
        /// and black otherwise.
        /// </summary>
        private void DrawHeaterState()
        {
            Graphics newGraph = CreateGraphics();

            if (Instrument.Status.HeaterState == HeaterState.Activated)
            {
                float temp = Instrument.GetTemperature();
                newGraph.FillRectangle(iconBrush, heaterIconLeft, iconTop, 26, 27);
                newGraph.FillRectangle(iconBrush, tempStringLeft, iconTop, 33, 15);

                DrawIcon(heaterIconBmp, iconTop, heaterIconLeft);
                if (Math.Abs(temp - Instrument.TargetTemp) > 1)
                {
                    newGraph.DrawString(temp.ToString("n1") + "°C", new Font("Arial", 8, FontStyle.Regular), new SolidBrush(Color.Red),
                       tempStringLeft, iconTop);
                }
                else
                {
                    newGraph.DrawString(temp.ToString("n1") + "°C", new Font("Arial", 8, FontStyle.Regular), new SolidBrush(Color.Black),
                       tempStringLeft, iconTop);
                }
            }
            else
            {
                // Inactive heater: blank the icon slot and the temperature text.
                ClearIcon(iconTop, heaterIconLeft);
                newGraph.FillRectangle(iconBrush, tempStringLeft, iconTop, 33, 15);
            }

            newGraph.Dispose();
        }

        /// <summary>
        /// Full redraw: wipe icons and text area, draw the layout for the current run state, then
        /// force the flash icon, since ClearBackground erased it. Run states not listed leave only
        /// the flash icon.
        /// </summary>
        private void DrawInstrumentStatus()
        {
            ClearBackground();

            switch (newStatus.RunState)
            {
                case RunState.NotDetected:
                    DrawMessage(MessageLine.middle, noInstrumentMessage);
                    break;

                case RunState.Ready:
                    DrawReadyState();
                    break;

                case RunState.StartingRun:
                    DrawStartingState();
                    break;

                case RunState.Updating:
                    DrawMessage(MessageLine.middle, updatingMessage);
                    break;

                case RunState.UpdateComplete:
                    DrawMessage(MessageLine.middle, updateCompleteMessage);
                    break;

                case RunState.Running:
                    DrawRunningState();
                    break;

                case RunState.RunComplete:
                    if (hideComplete)
                        DrawReadyState();
                    else
                        DrawRunCompleteState();

                    break;
            }

            MonitorFlash(true);
        }

        /// <summary>
        /// Ready layout: dim icons for every installed head, injector icons, then the selected
        /// head, plate and heater, all forced.
        /// </summary>
        private void DrawReadyState()
        {
            DrawAvailableHeads();

            if (newStatus.Injector1Available)
                DrawIcon(injectorLeftIconBmp, iconTop, injector1IconLeft);

            if (newStatus.Injector2Available)
                DrawIcon(injectorRightIconBmp, iconTop, injector2IconLeft);

            MonitorType(true);
            MonitorPlate(true);
            MonitorHeater(true);
        }

        private void DrawAvailableHeads()
        {
            // draw icons in whited out state to indicate possible head
            if (newStatus.LumoAvailable)
                DrawIcon(lumoIconDimBmp, iconTop, lumoIconLeft);

            if (newStatus.FluoroAvailable)
                DrawIcon(fluoroIconDimBmp, iconTop, fluoroIconLeft);

            if (newStatus.AbsAvailable)
                DrawIcon(absIconDimBmp, iconTop, absIconLeft);
        }

        /// <summary>
        /// The reader type comes from the protocol, not newStatus, so changing the protocol while
        /// idle updates the head display. On change or force it redraws all dim heads, clears the
        /// head message area, then brightens the selected head if it is installed and shows
        /// "Ready", or for luminescence the PMT state. A selected head that is not installed leaves
        /// only the dim icons.
        /// </summary>
        private void MonitorType(bool forceUpdate)
        {
            OperationType operationType = Instrument.CurrentProtocol.GetCurrProtocolSerobj().Type;

            if (forceUpdate || (operationType != lastReaderType))
            {
                DrawAvailableHeads();
                ClearHeadMessage();

                switch (operationType)
                {
                    case OperationType.Absorbance:
                        if (newStatus.AbsAvailable)
                        {
                            DrawIcon(absIconBmp, iconTop, absIconLeft);
                            DrawMessage(MessageLine.middle, readyMessage);
                        }
                        break;

                    case OperationType.Luminescence:
                        if (newStatus.LumoAvailable)
                        {
                            DrawIcon(lumoIconBmp, iconTop, lumoIconLeft);
                            MonitorPMTStatus(true);  // force an update
                        }
                        break;

                    case OperationType.Fluorescence:
                        if (newStatus.FluoroAvailable)
                        {
                            DrawIcon(fluoroIconBmp, iconTop, fluoroIconLeft);
                            DrawMessage(MessageLine.middle, readyMessage);
                        }
                        break;
                }

                lastReaderType = operationType;
            }

            // check PMT state for portable instruments, since could transition from ready state in mean time
            if (newStatus.LumoAvailable && (operationType == OperationType.Luminescence))
                MonitorPMTStatus(forceUpdate);
        }

        /// <summary>
        /// Rewrites the head message when the PMT state changes or on force. While a run is
        /// starting, "Preparing to Run" or the repeat-run text replaces "Activating PMT" or
        /// "Ready". The countdown bar is updated on every call, changed or not, so it keeps
        /// advancing between state changes.
        /// </summary>
        private void MonitorPMTStatus(bool forceUpdate)
        {
            if (forceUpdate || (newStatus.PMTState != lastStatus.PMTState))
            {
                ClearHeadMessage();

                switch (newStatus.PMTState)
                {
                    case PMTState.Deactivated:
                        DrawMessage(MessageLine.middle, deactivatedPMT);
                        break;

                    case PMTState.Activating:
                        if (newStatus.RunState == RunState.StartingRun)
                        {
                            DrawMessage(MessageLine.top, startingMessage);
                        }
                        else
                        {
                            DrawMessage(MessageLine.top, activatingPMT);
                        }
                        break;

                    case PMTState.Activated:
                        if (newStatus.RunState == RunState.StartingRun)
                        {
                            if (Instrument.GetRepeatRun)
                            {
                                DrawRepeatRun();
                            }
                            else
                            {
                                DrawMessage(MessageLine.top, startingMessage);
                            }
                        }
                        else
                        {
                            DrawMessage(MessageLine.middle, readyMessage);
                        }
                        break;
                }
            }

            MonitorProgressBar();
        }

        /// <summary>
        /// Chooses which countdown to show. While the PMT is activating, the span is
        /// Instrument.ActivationSpan measured from PMTActivationStartTime. While a run is starting,
        /// the wait until DelayedRunStartTime replaces it if longer, scaled by maxDelaySpan. With
        /// neither, maxSecs stays 0 and nothing is drawn, which also avoids dividing by zero.
        /// </summary>
        private void MonitorProgressBar()
        {
            double maxSecs = 0.0;
            TimeSpan activationSpan = new TimeSpan(),
                     elapsedTimeSpan = new TimeSpan(),
                     spanRemaining = new TimeSpan();

            if (newStatus.PMTState == PMTState.Activating)
            {
                activationSpan = Instrument.ActivationSpan;
                maxSecs = activationSpan.TotalSeconds;

                elapsedTimeSpan = DateTime.Now.Subtract(newStatus.PMTActivationStartTime);
                spanRemaining = Instrument.ActivationSpan.Subtract(elapsedTimeSpan);
            }

            if (newStatus.RunState == RunState.StartingRun)
            {
                TimeSpan delaySpan = newStatus.DelayedRunStartTime.Subtract(DateTime.Now);

                if (delaySpan > spanRemaining)
                {
                    spanRemaining = delaySpan;
                    elapsedTimeSpan = maxDelaySpan.Subtract(spanRemaining);
                    maxSecs = maxDelaySpan.TotalSeconds;
                }
            }

            if (maxSecs == 0)
                return;

            // One second is added to the elapsed time and the fraction is capped at 1. Example:
            // activation 300 s with 119 s elapsed gives 120/300 = 0.4, so 29 of the 74 bar pixels
            // are filled.
            double timeElapsed = elapsedTimeSpan.TotalSeconds + 1;
            float percComplete = (float)Math.Min(1.0, timeElapsed / maxSecs);
            DrawProgressBar(percComplete, pmtBarLeft, pmtBarWidth);

            // draw time remaining
            string timeRem = "";
            // The text is "m:ss" when at least a minute remains and plain seconds otherwise: 181 s
            // gives "3:01", 45 s gives "45".
            int minutes = Convert.ToInt32(Math.Floor(spanRemaining.TotalMinutes));
            if (minutes > 0)
                timeRem = minutes + ":";

            timeRem += spanRemaining.Seconds.ToString("00");

            // Only the head part of the bottom line is cleared, which covers where DrawTimeRem
            // writes.
            ClearHeadMessageLine(MessageLine.bottom);
            DrawTimeRem(timeRem);
        }

        /// <summary>
        /// Shows the run's reader type and sets maxDelaySpan before any countdown. A first
        /// luminescence or fluorescence run uses the protocol's PreRunDelay in minutes; a repeat
        /// run uses its RunPeriod in seconds. Other runs show only the starting text and leave
        /// maxDelaySpan as it was.
        /// </summary>
        private void DrawStartingState()
        {
            DrawRunningType(newStatus.OperationType);

            if (((newStatus.OperationType == OperationType.Luminescence) || (newStatus.OperationType == OperationType.Fluorescence))
                && !Instrument.GetRepeatRun)
            {
                maxDelaySpan = new TimeSpan(0, Instrument.CurrentProtocol.GetCurrProtocolSerobj().PreRunDelay, 0);

                // start checking for PMT state changes for lumo run
                if (newStatus.OperationType == OperationType.Luminescence)
                    MonitorPMTStatus(true);
                else
                    DrawMessage(MessageLine.middle, startingMessage);
            }
            else if (Instrument.GetRepeatRun)
            {
                maxDelaySpan = new TimeSpan(0, 0, Instrument.CurrentProtocol.GetCurrProtocolSerobj().RunPeriod);
                DrawRepeatRun();
            }
            else
            {
                DrawMessage(MessageLine.middle, startingMessage);
            }

            MonitorPlate(true);
        }

        /// <summary>
        /// Starting text with the repeat position: index 2 and count 5 give "Preparing to Run 2 of
        /// 5".
        /// </summary>
        private void DrawRepeatRun()
        {
            string strStartingMessage = string.Format("{0} {1} of {2}",
               startingMessage, Instrument.GetRepeatRunIndex,
               Instrument.GetRepeatRunCount);
            DrawMessage(MessageLine.top, strStartingMessage);
        }

        /// <summary>
        /// Forced draw of every running element. While calibrating, well, bar and minutes skip
        /// themselves, leaving the calibration text in the middle line. The user prompt is drawn
        /// last and clears all three lines, so it wins over the other messages.
        /// </summary>
        private void DrawRunningState()
        {
            MonitorCalibration(true);
            MonitorWell(true);
            MonitorBar(true);
            MonitorMinsRem(true);
            DrawRunningType(newStatus.OperationType);
            MonitorPlate(true);
            MonitorHeater(true);
            MonitorIncubation(true);
            MonitorShaking(true);
            MonitorDispense(true);
            MonitorUserPrompt(true);
        }

        /// <summary>
        /// Draws the full-width black outline, then fills the given fraction of it from the left.
        /// The width is truncated, so 0.4 of 74 (29.6) fills 29 pixels.
        /// </summary>
        private void DrawProgressBar(float fraction, int barLeft, int barWidth)
        {
            int newWidth = (int)(barWidth * fraction);
            g.DrawRectangle(new Pen(Color.Black), barLeft, barTop, barWidth, barHeight);
            g.FillRectangle(messageBrush, barLeft, barTop, newWidth, barHeight);
        }

        /// <summary>
        /// RunError -2 means the user stopped the run, any other nonzero value is an error, and 0
        /// is success; the middle line shows the results filename.
        /// </summary>
        private void DrawRunCompleteState()
        {
            // draw plate run icon
            DrawIcon(plateReadIconBmp, iconTop, plateIconLeft);

            // draw message in top line
            if (newStatus.RunError != 0)
            {
                if (newStatus.RunError == -2)
                    DrawMessage(MessageLine.top, runStoppedMessage);
                else
                    DrawMessage(MessageLine.top, runErrorMessage);
            }
            else
            {
                DrawMessage(MessageLine.top, runCompleteMessage);
            }

            // draw file name in mid line
            DrawMessage(MessageLine.middle, newStatus.ResultsFilename);
        }

        /// <summary>
        /// During a run the reader type appears in the slot to the right of the plate icon (x 35),
        /// not in the head row.
        /// </summary>
        private void DrawRunningType(OperationType operationType)
        {
            switch (operationType)
            {
                case OperationType.Luminescence:
                    DrawIcon(lumoIconBmp, iconTop, readerTypeIconLeft);
                    break;

                case OperationType.Fluorescence:
                    DrawIcon(fluoroIconBmp, iconTop, readerTypeIconLeft);
                    break;

                case OperationType.Absorbance:
                    DrawIcon(absIconBmp, iconTop, readerTypeIconLeft);
                    break;
            }
        }

        /// <summary>
        /// Each line maps to topTextTop, middleTextTop or bottomTextTop in DrawMessage and in both
        /// clear helpers.
        /// </summary>
        private enum MessageLine { top, middle, bottom };

        /// <summary>
        /// Text is drawn over whatever is present, so callers clear the line first when replacing
        /// it.
        /// </summary>
        private void DrawMessage(MessageLine messageLine, string message)
        {
            int top;

            // determine top position based on line
            switch (messageLine)
            {
                case MessageLine.top:
                    top = topTextTop;
                    break;

                case MessageLine.middle:
                    top = middleTextTop;
                    break;

                case MessageLine.bottom:
                    top = bottomTextTop;
                    break;

                default:
                    top = middleTextTop;
                    break;
            }

            // find left based on string length
            SizeF size = g.MeasureString(message, messageFont);

            // Centers horizontally: text 80 pixels wide in a 360-pixel panel starts at x 140.
            int left = (this.Width - (int)size.Width) / 2;

            // draw message
            g.DrawString(message, messageFont, messageBrush, left, top);
        }

        private void DrawTimeRem(string message)
        {
            // find left based on string length
            SizeF size = g.MeasureString(message, messageFont);
            // Right-aligns the countdown so it ends at x 220, the right edge of the PMT bar (146 +
            // 74).
            int left = 220 - (int)size.Width;

            // draw message
            g.DrawString(message, messageFont, messageBrush, left, bottomTextTop);
        }

        /// <summary>
        /// Draws the bitmap with its upper-left corner at (left, top); note the parameters come in
        /// top, left order, the reverse of the Graphics call.
        /// </summary>
        private void DrawIcon(Bitmap icon, int top, int left)
        {
            g.DrawImage(icon, left, top);
        }

        /// <summary>
        /// Paints one 21 by 18 icon slot in the background colour.
        /// </summary>
        private void ClearIcon(int top, int left)
        {
            g.FillRectangle(iconBrush, left, top, iconWidth, iconHeight);
        }

        /// <summary>
        /// Blanks the rectangle from x 136 to 238 and y 21 to 54.
        /// </summary>
        private void ClearHeadMessage()
        {
            g.FillRectangle(iconBrush, 136, iconWidth, 102, 33);
        }

        /// <summary>
        /// Like ClearMessageLine, but limited to x 136 to 238, so the rest of the line stays.
        /// </summary>
        private void ClearHeadMessageLine(MessageLine messageLine)
        {
            int top;

            // determine top position based on line
            switch (messageLine)
            {
                case MessageLine.top:
                    top = topTextTop;
                    break;

                case MessageLine.middle:
                    top = middleTextTop;
                    break;

                case MessageLine.bottom:
                    top = bottomTextTop;
                    break;

                default:
                    top = middleTextTop;
                    break;
            }

            g.FillRectangle(iconBrush, 136, top + 1, 102, 12);
        }

        /// <summary>
        /// Blanks a 12-pixel band starting one pixel below the line's top, from x 60 to 280,
        /// leaving the icons at the sides.
        /// </summary>
        private void ClearMessageLine(MessageLine messageLine)
        {
            int top;

            // determine top position based on line
            switch (messageLine)
            {
                case MessageLine.top:
                    top = topTextTop;
                    break;

                case MessageLine.middle:
                    top = middleTextTop;
                    break;

                case MessageLine.bottom:
                    top = bottomTextTop;
                    break;

                default:
                    top = middleTextTop;
                    break;
            }

            g.FillRectangle(iconBrush, 60, top + 1, 220, 12);
        }

        /// <summary>
        /// The plate (x 10 to 31) and flash (x 336 to 357) slots reach past the large rectangle,
        /// hence the separate clears.
        /// </summary>
        private void ClearBackground()
        {
            ClearIcon(iconTop, flashIconLeft);
            ClearIcon(iconTop, plateIconLeft);
            // Covers x 24 to 345 and y 20 to 54: all three text lines, both bars and the remaining
            // icon slots.
            g.FillRectangle(iconBrush, 24, topTextTop, 321, barTop);
        }
    }
}
