/*
 * Provides three wizard pages, built on RadioWizPage, that each edit one part of the current
 * protocol object returned by RunWizard.Protocol.GetCurrProtocolSerobj(). Each page overrides the
 * Active setter: when the page becomes active it refreshes its controls, and when it is
 * deactivated it writes the selection back into the protocol. PlateFormatPage turns a radio index
 * into plate dimensions, well maps and a well count for the plate pad. Filterpage converts in both
 * directions between a radio index and a fluorometer filter. DarkAdaptPage edits the pre-run delay
 * with a number control and saves it before moving to the next or previous page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UIControls;

namespace Modulus
{
	/// <summary>
	/// PlateFormatPage selects the dimensions of the microtiter plate
	/// </summary>
	public class PlateFormatPage : RadioWizPage
	{


		/// <summary>
		/// Lays out the six radios in two columns of three, at x 40 and x 200 and y 120, 165 and
		/// 210; UpdatePlateFormat treats index 3 as the 384 well choice, and the Active setter
		/// disables that same index.
		/// </summary>
		public PlateFormatPage( Control parent, string title ) : base( parent, title )
		{
			BodyText = Guide.Resources.GetString( "multiPlateFormat" );
			AddRadio( Guide.Resources.GetString( "multiPlateFormat5" ), 40, 120 );
			AddRadio( Guide.Resources.GetString( "multiPlateFormat1" ), 40, 165 );
			AddRadio( Guide.Resources.GetString( "multiPlateFormat3" ), 40, 210 );
			AddRadio( Guide.Resources.GetString( "multiPlateFormat6" ), 200, 120 );
			AddRadio( Guide.Resources.GetString( "multiPlateFormat2" ), 200, 165 );
			AddRadio( Guide.Resources.GetString( "multiPlateFormat4" ), 200, 210 );
		}


		/// <summary>
		/// On activation this only enables or disables the 384 option and does not load the saved
		/// plate format into the radios; the chosen format is written to the protocol only on
		/// deactivation.
		/// </summary>
		public override bool Active
		{
			set
			{
				base.Active = value;
				if( value )
				{
                    // disable 384 plate selection in kenetic mode and injection mode

                    if ( RunWizard.Protocol.GetCurrProtocolSerobj().Kinetics ||
                        RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(Beltetro.Instrument.InjectorID.Left) ||
                        RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(Beltetro.Instrument.InjectorID.Right))
                    {
						 DisableRadio(3,"WizRadioInactive.png","WizRadioDown.png","384");
						// If the now disabled 384 radio is still selected, the selection falls
						// back to index 0, the 96 well case, so that leaving the page cannot store
						// a 384 plate for a kinetic or injection run.
						if( ActiveIndex==3 )
							ActivateRadio( 0 );
					}
					else
                    {
						EnableRadio(3,"WizRadioNormal.png","WizRadioDown.png","384");
					}
				}
				else
					UpdatePlateFormat();
			} // set
		}


		/// <summary>
		/// Each case sets rows and columns, a WellMap string, an all-zero ReferenceWellMap,
		/// RefIndexes from AbsRefIndexes(0) and the plate pad's WellCount (rows times columns, e.g.
		/// 8 x 12 = 96). The switch has no default, so an index outside 0 to 5 leaves the protocol
		/// unchanged.
		/// </summary>
		private void UpdatePlateFormat()
		{
			UIManager ui = UIManager.Instance();

			switch( ActiveIndex )
			{
				case 1: // 6 well plate
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateRows = 2;
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns = 3;
					RunWizard.Protocol.GetCurrProtocolSerobj().WellMap = "EE";
					RunWizard.Protocol.GetCurrProtocolSerobj().ReferenceWellMap = "00";
					RunWizard.Protocol.GetCurrProtocolSerobj().RefIndexes = RunWizard.Protocol.AbsRefIndexes(0);
					ui.PlatePad.WellCount = 6;
					break;
				case 4: // 12 well plate
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateRows = 3;
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns = 4;
					RunWizard.Protocol.GetCurrProtocolSerobj().WellMap = "FFF";
					RunWizard.Protocol.GetCurrProtocolSerobj().ReferenceWellMap = "000";
					RunWizard.Protocol.GetCurrProtocolSerobj().RefIndexes = RunWizard.Protocol.AbsRefIndexes(0);
					ui.PlatePad.WellCount = 12;
					break;
				case 2: // 24 well plate
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateRows = 4;
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns = 6;
					RunWizard.Protocol.GetCurrProtocolSerobj().WellMap = "FCFCFCFC";
					RunWizard.Protocol.GetCurrProtocolSerobj().ReferenceWellMap = "00000000";
					RunWizard.Protocol.GetCurrProtocolSerobj().RefIndexes = RunWizard.Protocol.AbsRefIndexes(0);
					ui.PlatePad.WellCount = 24;
					break;
				case 5: // 48 well plate
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateRows = 6;
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns = 8;
					RunWizard.Protocol.GetCurrProtocolSerobj().WellMap = "FFFFFFFFFFFF";
					RunWizard.Protocol.GetCurrProtocolSerobj().ReferenceWellMap = "000000000000";
					RunWizard.Protocol.GetCurrProtocolSerobj().RefIndexes = RunWizard.Protocol.AbsRefIndexes(0);
					ui.PlatePad.WellCount = 48;
					break;
				case(0): // 96 well plate
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateRows = 8;
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns = 12;
					RunWizard.Protocol.GetCurrProtocolSerobj().WellMap = "FFFFFFFFFFFFFFFFFFFFFFFF";
					RunWizard.Protocol.GetCurrProtocolSerobj().ReferenceWellMap = "000000000000000000000000";
					RunWizard.Protocol.GetCurrProtocolSerobj().RefIndexes = RunWizard.Protocol.AbsRefIndexes(0);
					ui.PlatePad.WellCount = 96;
					break;
				case 3: // 384 well microtiter plate
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateRows = 16;
					RunWizard.Protocol.GetCurrProtocolSerobj().PlateColumns = 24;
					RunWizard.Protocol.GetCurrProtocolSerobj().WellMap = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
					RunWizard.Protocol.GetCurrProtocolSerobj().ReferenceWellMap = "000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
					RunWizard.Protocol.GetCurrProtocolSerobj().RefIndexes = RunWizard.Protocol.AbsRefIndexes(0);
					ui.PlatePad.WellCount = 384;
					break;
			}
		}
	}


	/// <summary>
	/// Filterpage selects the filter that determines excitation and emission wavelengths
	/// </summary>
	public class Filterpage : RadioWizPage
	{


		/// <summary>
		/// The radio order here must match the indices used in both UpdateProtocol and
		/// DisplayProtocol; if a radio is added or reordered, all three must be changed together.
		/// </summary>
		public Filterpage( Control parent, string title ) : base( parent, title )
		{
			BodyText = Guide.Resources.GetString( "fluFilterMessage" );
			AddRadio( Guide.Resources.GetString( "uvFilter" ) );
			AddRadio( Guide.Resources.GetString( "blueFilter" ) );
			AddRadio( Guide.Resources.GetString( "greenFilter" ) );
			AddRadio( Guide.Resources.GetString( "redFilter" ) );
			AddRadio( Guide.Resources.GetString( "customFilter" ) );
		}


		public override bool Active
		{
			set
			{
				base.Active = value;
				if( value )
					DisplayProtocol();
				else
					UpdateProtocol();
			} // set
		}


		/// <summary>
		/// Besides storing the filter, it sets Result to the same resource text shown on the radio,
		/// which becomes the page's summary text.
		/// </summary>
		private void UpdateProtocol()
		{
			switch (ActiveIndex)
			{
				case 0:
					RunWizard.Protocol.GetCurrProtocolSerobj().FluoroFilter = Beltetro.Instrument.FluorometerFP.UV;
					Result = Guide.Resources.GetString("uvFilter");
					break;
				case 1:
					RunWizard.Protocol.GetCurrProtocolSerobj().FluoroFilter = Beltetro.Instrument.FluorometerFP.Blue;
					Result = Guide.Resources.GetString("blueFilter");
					break;
				case 2:
					RunWizard.Protocol.GetCurrProtocolSerobj().FluoroFilter = Beltetro.Instrument.FluorometerFP.Green;
					Result = Guide.Resources.GetString("greenFilter");
					break;
				case 3:
					RunWizard.Protocol.GetCurrProtocolSerobj().FluoroFilter = Beltetro.Instrument.FluorometerFP.Red;
					Result = Guide.Resources.GetString("redFilter");
					break;
				case 4:
					RunWizard.Protocol.GetCurrProtocolSerobj().FluoroFilter = Beltetro.Instrument.FluorometerFP.AFC;
					Result = Guide.Resources.GetString("customFilter");
					break;
			} // switch
		} // UpdateProtocol()


		/// <summary>
		/// A filter value that none of the cases match falls back to index 0, the UV radio.
		/// </summary>
		private void DisplayProtocol()
		{
			int index = 0;
			switch (RunWizard.Protocol.GetCurrProtocolSerobj().FluoroFilter)
			{
				case Beltetro.Instrument.FluorometerFP.UV:
					index = 0;
					break;
				case Beltetro.Instrument.FluorometerFP.Blue:
					index = 1;
					break;
				case Beltetro.Instrument.FluorometerFP.Green:
					index = 2;
					break;
				case Beltetro.Instrument.FluorometerFP.Red:
					index = 3;
					break;
				case Beltetro.Instrument.FluorometerFP.AFC:
					index = 4;
					break;
				default:
					index = 0;
					break;
			}
			ActivateRadio( index );
		} // DisplayProtocol()
	}


	public class DarkAdaptPage : RadioWizPage
	{
		/// <summary>
		/// Pixel layout for the explanatory label, which sits below the number control placed at
		/// settingLeft and settingTop.
		/// </summary>
		private const int settingMessTop = 280;
		private const int settingMessLeft = 60;
		private const int settingMessWidth = 360;
		private const int settingMessHeight = 60;

		private const int settingLeft = 190;
		private const int settingTop = 10;

		private TouchLabel settingMessage;
		private NumberSettingControl cmdDelaySetting;


		public DarkAdaptPage( Control parent, string title ) : base( parent, title )
		{
			settingMessage = new TouchLabel();
			settingMessage.Size = new Size( settingMessWidth, settingMessHeight );
			settingMessage.Location = new Point( settingMessLeft, settingMessTop );
			settingMessage.Font = Guide.SmallFont;
			settingMessage.Text = Guide.Resources.GetString( "darkAdaptMessage" );
			this.Controls.Add( settingMessage );	
			settingMessage.BringToFront();
			CreateDelaySetting();
		}


		public override bool Active
		{
			set
			{
				base.Active = value;
				if( value )
					DisplayProtocol();
			} // set
		}


		/// <summary>
		/// Loads the stored delay into the control and puts it straight into editing mode, so the
		/// number pad can be used as soon as the page is shown.
		/// </summary>
		private void DisplayProtocol()
		{
			cmdDelaySetting.CurrentValue  = RunWizard.Protocol.GetCurrProtocolSerobj().PreRunDelay;
			cmdDelaySetting.Editing = true;
		}


		private void CreateDelaySetting()
		{
			Point wLoc = new Point( settingLeft, settingTop );
			cmdDelaySetting = new  NumberSettingControl( Guide.GuideNumPad, //< NumPad Object
				wLoc, //< upper left corner on wizard page
				Guide.Resources.GetString( "wait" ), //< main label
				Guide.Resources.GetString( "minutes" ) ); //< unit label
			// The delay is limited to 0 to 60 minutes in whole steps. The control starts inactive,
			// and the pad is kept open after each edit so the value can be changed several times.
			cmdDelaySetting.MinValue = 0f;
			cmdDelaySetting.MaxValue = 60f;
			cmdDelaySetting.StepValue = 1f;
			cmdDelaySetting.UseBackColor = true;
			cmdDelaySetting.BackColor = Guide.WizBackColor;

			cmdDelaySetting.ClosePadOnEdit = false;
			cmdDelaySetting.InActive = true;
			cmdDelaySetting.EditedAction += new SettingControl.EditedEventHandler( cmdDelaySetting_Action );
			this.Controls.Add( cmdDelaySetting );
			cmdDelaySetting.BringToFront();
		}


		/// <summary>
		/// When the current edit cannot be completed, this returns true without calling the base
		/// navigation.
		/// </summary>
		public override bool PrevPage()
		{
			if( !SaveSetting() )
				return true;

			return base.PrevPage();
		}


		public override bool NextPage()
		{
			if( !SaveSetting() )
				return true;

			return base.NextPage();
		}


		/// <summary>
		/// PreRunDelay is written even when EditComplete reports failure, but Result is only
		/// updated and the number pad hidden on success. The cast to int truncates, so 2.7 would be
		/// stored as 2.
		/// </summary>
		private bool SaveSetting()
		{
			bool saveComplete = cmdDelaySetting.EditComplete();
			if( saveComplete )
			{
				Guide.GuideNumPad.Visible = false;
				Result = BuildResultString( cmdDelaySetting.CurrentValue );
			}

			RunWizard.Protocol.GetCurrProtocolSerobj().PreRunDelay = (int)cmdDelaySetting.CurrentValue;
			return saveComplete;
		}


		/// <summary>
		/// Example: 0 gives "No Wait" and 1 gives "Wait 1 minute", both fixed English strings; 5
		/// gives the "wait" resource, "5" and the "minutes" resource, separated by spaces. The
		/// exact float comparisons rely on the control's whole-number step.
		/// </summary>
		private string BuildResultString( float wait )
		{
			if( wait == 0F )
				return "No Wait";
			else if( wait == 1F )
				return "Wait 1 minute";

			return string.Format( "{0} {1} {2}", 
				Guide.Resources.GetString( "wait" ), 
				wait.ToString(), 
				Guide.Resources.GetString( "minutes" ) );
		}


		/// <summary>
		/// Runs on each edit, so the protocol follows the control as values are typed; the limits
		/// event data is passed to UIManager so it can show the range message.
		/// </summary>
		private void cmdDelaySetting_Action( object sender, SettingControl.LimitsEventArgs le )
		{
			UIManager ui = UIManager.Instance();
			RunWizard.Protocol.GetCurrProtocolSerobj().PreRunDelay = (int)cmdDelaySetting.CurrentValue;
				
			ui.InitDelayLimitMessage( le );
		}
	}
}
