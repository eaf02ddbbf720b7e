/*
 * Holds the settings and results of one plate-reading protocol, the data of a multiplexed run and
 * of each well, runs a dispenser pump sequence, and checks for a removable drive.
 * ProtocolSerializable keeps every setting in a private field with a public read-write property,
 * and its per-injector fluorometer arrays are read and written through Get/Set methods keyed by
 * InjectorID. MultiplexProtocol and WellDetails are plain records. InstrumentPump builds a list of
 * PUMP steps, then runs them one at a time: each pump completion or pause timer calls
 * StartNextPumpAction again, which reads and advances the shared sequenceState index. FlashDrive
 * is a static helper that clears its written flag when the drive reappears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Beltetro.LLC.Structures.Enumerates;
using UIControls;
using System.Runtime.InteropServices;
using Modulus;
using Beltetro.LLC.Client;
using Beltetro.LLC.Structures;

namespace Beltetro.Instrument {
	/// <summary>
	/// Summary description for ProtocolSerializable.
	/// </summary>
	[XmlRoot("Protocol")]
	public class ProtocolSerializable {
		//These arrays have to be serializable
		[XmlArrayItem(ElementName="tree", NestingLevel=0)]
		[XmlArrayItem(ElementName="branch", NestingLevel=1)]
		[XmlArrayItem(ElementName="leaf", NestingLevel=2)]
		ArrayList resultsList = new ArrayList();
		/// <summary>
		/// XmlRoot names the root element Protocol; XmlSerializer writes public read-write
		/// properties, so these private fields are saved and loaded through the matching properties
		/// below.
		/// </summary>
		ArrayList refIndexes = new ArrayList();
		ArrayList multiplexProtocolList = new ArrayList();
		ArrayList startTimes = new ArrayList();
		[NonSerialized]
		WellDetails wellInfo = new WellDetails();
        List<WellDetails> wellList = new List<WellDetails>();
		/// <summary>
		/// absCalc has no initializer, so AbsCalc returns null until something assigns it.
		/// </summary>
		AbsCalc absCalc;
		int plateColumns = 12;
		int plateRows = 8;
		int dataVersion = 5; //modified in dose/response to be greater than data version 4
		int numberOfProtocols;
		bool absWellRef;
		string ratio = "Read1 / Read2";
		string waveLength = "";
		/// <summary>
		/// Four fixed labels; RefOnOff hands out and replaces this same array instance.
		/// </summary>
		string[] refOnOff = { "Ref1(on)", "Ref1(off)", "Ref2(on)", "Ref2(off)" };
		string version = "1.0";
		string label = "Protocol";
		string creator = "User";
		bool locked = false;
		/// <summary>
		/// Enum settings are stored as int and cast in their properties, so a stored number with no
		/// matching member still round-trips through the property unchanged.
		/// </summary>
		int category = (int)ProtocolCat.User;
		/// <summary>
		/// readerType backs two properties: Type casts it to OperationType and ReaderType exposes
		/// the raw int, so setting either one changes both.
		/// </summary>
		int readerType = (int)OperationType.Absorbance;
		int fluoroFilter = (int)FluorometerFP.Blue;
		/// <summary>
		/// Taken at construction, so a new protocol carries its creation time until DateRead is
		/// assigned.
		/// </summary>
		DateTime dateRead = DateTime.Now;
		string filename = "";
		string instrumentSN = "";
		string fluoOpticalKitID="";
		int result = 0;
		string prefix = "Results";
		string wellMap = "000000000000000000000000";
		string refWellMap = "000000000000000000000000";
		int runCount = 1; 
		int loopCount = 1;
		int runPeriod = 60;
		bool kinetics = false;
		int kineticCount = 10;
		float kineticIntTime = (float)1.0;
		int preRunDelay = 0;
		int incubateTime = 30;	//in minutes
		float incubateTemp = (float)25.0;
		bool isHeatedIncubation = false;
		int shakeTime = 30;
		int shakeType = (int)ShakeTypes.Linear;
		int shakeIntensity = (int)ShakeIntensities.Medium;
		bool multiReadsPerWell = false;
		short dispenseVolume = (short)100;
		short pumpIndex = (short)1;
		int lastSampleColorIndex =0;
		string experimentNotes = "Enter Notes";

		//Begin data reduction vars
		string curveFit = "Measurement";
		ArrayList cfCoeff = new ArrayList();
		// Written once, under R2Value; a second copy would be read back into the same list.
		[XmlIgnore]
		public ArrayList r2Value = new ArrayList();
		ArrayList cfStdDev = new ArrayList();
		ArrayList doseResponseGroupID = new ArrayList();
		string units = "";
		int standardCounter = 1;
		int unknownCounter = 1;
		int sampleCounter = 1;
		string promptText="Enter Message";
		/// <summary>
		/// Starts at -1; nothing in this class changes it except the ScriptCount setter.
		/// </summary>
		int scriptCount = -1;
		//End data reduction vars

		//data structures associated with fluorometer
		bool[] inject = {false, false};
		/// <summary>
		/// A single InjectorID stored as int; the Get/Set methods below take their injector as a
		/// parameter and do not read this field.
		/// </summary>
		int injector= (int)InjectorID.Left;
		/// <summary>
		/// Each of these arrays holds two entries, one per injector, and is indexed by casting an
		/// InjectorID to int. If a property replaces an array with a shorter one, the matching
		/// Get/Set method throws IndexOutOfRangeException. GetInject is the one exception: it
		/// catches that error and returns false.
		/// </summary>
		int[] volume = {100, 100}; 
		int[] dispSpeed = {200,200}; 
		float[] delay = {(float)3.0,(float)3.0}; 
		/// <summary>
		/// The first entry starts true and the second false; SetInject keeps this array in step
		/// with Inject.
		/// </summary>
		bool[] read = {true, false}; 
		float[] postDelay = {0.0f,0.0f}; 
		float[] integrationTime = {(float)0.5,(float)0.5}; 
		int[] waveLengthCount = {1,1}; 
		string[] waveLength1 = {"450","450"}; 
		string[] waveLength2 = {"450","450"}; 


		//add script number serialization
		public int ScriptCount
		{
			set
			{
				scriptCount = value;
			}
			get
			{
				return scriptCount;
			}
		}


		public float Ref1WaveLength1
		{
			get { return ref1WaveLength1; }
			set { ref1WaveLength1 = value; }
		}
		public float Ref2WaveLength1
		{
			get { return ref2WaveLength1; }
			set { ref2WaveLength1 = value; }
		}
		public float Ref1WaveLength2
		{
			get { return ref1WaveLength2; }
			set { ref1WaveLength2 = value; }
		}
		public float Ref2WaveLength2
		{
			get { return ref2WaveLength2; }
			set { ref2WaveLength2 = value; }
		}
		
		/// <summary>
		/// These four fields have no initializer, so each reference wavelength reads 0 until set.
		/// </summary>
		float ref1WaveLength1;
		float ref2WaveLength1;
		float ref1WaveLength2;
		float ref2WaveLength2;

		public string[] RefOnOff
		{
			get { return refOnOff; }
			set { refOnOff = value; }
		}

		public string WaveLength
		{
			get { return waveLength; }
			set { waveLength = value; }
		}
		public WellDetails WellInfo
		{
			get { return wellInfo; }
			set { wellInfo = value; }
		}
		public List<WellDetails> WellList
		{
			get { return wellList; }
			set { wellList = value; }
		}
		public string Ratio
		{
			get { return ratio; }
			set { ratio = value; }
		}
		public ArrayList ResultsList
		{
			get { return resultsList; }
			set { resultsList = value; }
		}
		public ArrayList RefIndexes
		{
			get { return refIndexes; }
			set { refIndexes = value; }
		}
		public ArrayList MultiplexProtocolList
		{
			get { return multiplexProtocolList; }
			set { multiplexProtocolList = value; }
		}
		public ArrayList StartTimes
		{
			get { return startTimes; }
			set { startTimes = value; }
		}
		public AbsCalc AbsCalc
		{
			get { return absCalc; }
			set { absCalc = value; }
		}
		public string ReferenceWellMap
		{
			get { return refWellMap; }
			set { refWellMap = value; }
		}
		public int PlateColumns
		{
			get { return plateColumns; }
			set { plateColumns = value; }
		}
		public int PlateRows
		{
			get { return plateRows; }
			set { plateRows = value; }
		}


		public bool AbsWellRef
		{
			get { return absWellRef; }
			set { absWellRef = value; }
		}
		public int NumberOfProtocols
		{
			get { return numberOfProtocols; }
			set { numberOfProtocols = value; }
		}
		public OperationType Type
		{
			get { return (OperationType)readerType; }
			set { readerType = (int)value; }
		}
		public ProtocolCat Category
		{
			get { return (ProtocolCat)category; }
			set { category = (int)value; }
		}
		public FluorometerFP FluoroFilter {
			get { return (FluorometerFP)fluoroFilter; }
			set { fluoroFilter = (int)value; }
		}

		public int DataVersion
		{
			get { return dataVersion; }
			set { dataVersion = value; }
		}
		public string Version
		{
			get { return version; }
			set { version = value; }
		}
		public string Label
		{
			get { return label; }
			set { label = value; }
		}
		public string Creator
		{
			get { return creator; }
			set { creator = value; }
		}
		public bool Locked
		{
			get { return locked; }
			set { locked = value; }
		}
		public int ReaderType
		{
			get { return readerType; }
			set { readerType = value; }
		}
		public DateTime DateRead
		{
			get {
				object read = dateRead;
				if( read is DateTime)
					return (DateTime)read;
				else
					return DateTime.Now;
			}
			set {dateRead = value;}
		}
		public string Filename
		{
			get { return filename; }
			set { filename = value; }
		}
		public string InstrumentSN
		{
			get { return instrumentSN; }
			set { instrumentSN = value; }
		}
		public string FluoOpticalKitID
		{
			get { return fluoOpticalKitID; }
			set { fluoOpticalKitID = value; }
		}
		public int Result
		{
			get { return result; }
			set { result = value; }
		}
		public string Prefix
		{
			get { return prefix; }
			set { prefix = value; }
		}
		public string WellMap
		{
			get { return wellMap; }
			set { wellMap = value; }
		}
		public int RunCount
		{
			get { return runCount; }
			set { runCount = value; }
		}
		public int LoopCount
		{
			get { return loopCount; }
			set { loopCount = value; }
		}
		public int RunPeriod
		{
			get { return runPeriod; }
			set { runPeriod = value; }
		}
		public bool Kinetics
		{
			get { return kinetics; }
			set
			{	
				// Turning kinetics on forces RunCount to 1, so a run count set earlier is lost.
				// Turning it off leaves RunCount as it is.
				kinetics = value;
				if( value == true)
					this.RunCount = 1;
			}
		}
		public float KineticIntTime
		{
			get { return kineticIntTime; }
			set { kineticIntTime = value; }
		}
		public int KineticCount
		{
			get { return kineticCount; }
			set { kineticCount = value; }
		}
		public int PreRunDelay
		{
			get { return preRunDelay; }
			set { preRunDelay = value; }
		}
		public int IncubateTime
		{
			get { return incubateTime; }
			set { incubateTime = value; }
		}
		public float IncubateTemp
		{
			get { return incubateTemp; }
			set { incubateTemp = value; }
		}

		public bool IsHeatedIncubation
		{
			get { return isHeatedIncubation; }
			set { isHeatedIncubation = value; }
		}
		public int ShakeTime
		{
			get { return shakeTime; }
			set { shakeTime = value; }
		}
		public ShakeIntensities ShakeIntensity
		{
			get { return (ShakeIntensities)shakeIntensity; }
			set { shakeIntensity = (int)value; }
		}
		public ShakeTypes ShakeType
		{
			get { return (ShakeTypes)shakeType; }
			set { shakeType = (int)value; }
		}
		public short DispenseVolume
		{
			get { return dispenseVolume; }
			set { dispenseVolume = value; }
		}
		public short PumpIndex
		{
			get { return pumpIndex; }
			set { pumpIndex = value; }
		}
		public bool MultiReadsPerWell
		{
			get { return multiReadsPerWell; }
			set { multiReadsPerWell = value; }
		}
		public string ExperimentNotes
		{
			get { return experimentNotes; }
			set {experimentNotes = value; }
		}
		public string CurveFit
		{
			get { return curveFit; }
			set { curveFit = value; }
		}
		public ArrayList CFCoeff
		{
			get { return cfCoeff; }
			set { cfCoeff = value; }
		}
		public ArrayList R2Value
		{
			get { return r2Value; }
			set { r2Value = value; }
		}
		public ArrayList CFStdDev
		{
			get { return cfStdDev; }
			set { cfStdDev = value; }
		}
		public ArrayList DoseResponseGroupID
		{
			get { return doseResponseGroupID; }
			set { doseResponseGroupID = value; }
		}
		public string Units
		{
			get { return units; }
			set { units = value; }
		}
		public int StandardCounter
		{
			get { return standardCounter; }
			set { standardCounter = value; }
		}
		public int UnknownCounter
		{
			get { return unknownCounter; }
			set { unknownCounter = value; }
		}
		public int SampleCounter
		{
			get { return sampleCounter; }
			set { sampleCounter = value; }
		}
		public int LastSampleColorIndex
		{
			get { return lastSampleColorIndex; }
			set { lastSampleColorIndex = value; }
		}
		public string PromptText
		{
			get { return promptText; }
			set { promptText = value; }
		}
		//here on down are fluorometer vars
		public int Injector
		{
			get { return injector; }
			set { injector = value; }
		}
		public bool[] Inject
		{
			get { return inject; }
			set { inject = value; }
		}
		public int[] Volume
		{
			get { return volume; }
			set { volume = value; }
		}
		public int[] DispSpeed
		{
			get { return dispSpeed; }
			set { dispSpeed = value; }
		}
		public float[] Delay
		{
			get { return delay; }
			set { delay = value; }
		}
		public bool[] Read
		{
			get { return read; }
			set { read = value; }
		}
		public float[] PostDelay
		{
			get { return postDelay; }
			set { postDelay = value; }
		}
		public float[] IntegrationTime
		{
			get { return integrationTime; }
			set { integrationTime = value; }
		}
		public int[] WaveLengthCount
		{
			get { return waveLengthCount; }
			set { waveLengthCount = value; }
		}
		public string[] WaveLength1
		{
			get { return waveLength1; }
			set { waveLength1 = value; }
		}
		public string[] WaveLength2
		{
			get { return waveLength2; }
			set { waveLength2 = value; }
		}
		/// <summary>
		/// Returns false instead of throwing when the injector's index falls outside the Inject
		/// array.
		/// </summary>
		public bool GetInject(InjectorID injector)
		{
			try
			{
				return( this.Inject[(int)injector] );
			}
			catch(IndexOutOfRangeException)
			{
				return false;
			}
		}
		/// <summary>
		/// Sets both the inject and the read flag of the given injector, then fixes the left read
		/// flag whenever the left injector is off. If both injectors are off, the left one still
		/// reads. If only the right injects, the left does not read. Example: SetInject(Right,
		/// true) with Left off gives Read[Right] = true and Read[Left] = false. A later
		/// SetInject(Right, false) turns Read[Left] back to true.
		/// </summary>
		public void SetInject(InjectorID injector, bool state)
		{
			this.Inject[(int)injector] = state;
			this.Read[(int)injector] = state;
			if (this.Inject[(int)InjectorID.Left] == false) {
				if (this.Inject[(int)InjectorID.Right] == false) {
					this.Read[(int)InjectorID.Left] = true;
				} else {
					this.Read[(int)InjectorID.Left] = false;
				}
			}
		}
		/// <summary>
		/// From here down, each Get/Set pair indexes its array directly with the cast InjectorID,
		/// with no range check.
		/// </summary>
		public int GetVolume(InjectorID injector)
		{
			return( this.Volume[(int)injector] );
		}
		public void SetVolume(InjectorID injector, int volume)
		{
			this.Volume[(int)injector] = volume;
		}
		public int GetDispSpeed(InjectorID injector)
		{
			return( this.DispSpeed[(int)injector] );
		}
		public void SetDispSpeed(InjectorID injector, int speed)
		{
			this.DispSpeed[(int)injector] = speed;
		}
		public float GetDelay(InjectorID injector)
		{
			return( this.Delay[(int)injector] );
		}
		public void SetDelay(InjectorID injector, float delay)
		{
			this.Delay[(int)injector] = delay;
		}
		public bool GetRead(InjectorID injector)
		{
			return( this.Read[(int)injector] );
		}
		public void SetRead(InjectorID injector, bool state)
		{
			this.Read[(int)injector] = state;
		}
		public float GetIntegrationTime(InjectorID injector)
		{
			return( this.IntegrationTime[(int)injector] );
		}
		public void SetIntegrationTime(InjectorID injector, float integrationTime)
		{
			this.IntegrationTime[(int)injector] = integrationTime;
		}
		public int GetWavelengthCount(InjectorID injector)
		{
			return( this.WaveLengthCount[(int)injector] );
		}
		public void SetWavelengthCount(InjectorID injector, int count)
		{
			this.WaveLengthCount[(int)injector] = count;
		}
		public string GetWavelength1(InjectorID injector)
		{
			return( this.WaveLength1[(int)injector] );
		}
		public void SetWavelength1(InjectorID injector, string waveLength)
		{
			this.WaveLength1[(int)injector] = waveLength;
		}
		public string GetWavelength2(InjectorID injector)
		{
			return( this.WaveLength2[(int)injector] );
		}
		public void SetWavelength2(InjectorID injector, string waveLength)
		{
			this.WaveLength2[(int)injector] = waveLength;
		}
	}

	[XmlRoot("MultiplexProtocol")]
	public class MultiplexProtocol {
		/// <summary>
		/// Public fields, so XmlSerializer writes them directly under the MultiplexProtocol root.
		/// </summary>
		public string  version;
		public string  label;
		public DateTime dateRead;
		public string  wellMap;
		public int     runCount;
		public int     loopCount;
		public string  refWellMap;
		public int	   wavelengthCount;
		public int     valuesPerWell;
		public OperationType operationType;
		public bool    kinetics;
		public int     kineticCount;
		public int     result;
		public bool    multiReadsPerWell;
		public ShakeIntensities shakeIntensity;
		public ShakeTypes shakeType;
		public int     shakeTime;
		public float   incubateTemp;
		public int	   incubateTime;
		/// <summary>
		/// volume and the four ArrayLists below have no initializer and stay null until assigned.
		/// </summary>
		public int[]   volume;
		/// <summary>
		/// The run position is private, but ProtocolIndex and RunIndex expose it as read-write
		/// properties, so it is still serialized; both start at 0.
		/// </summary>
		int _protocolIndex = 0;
		int _currentRun = 0;
		public string  curveFit;
		public string  units;
		public int 	   standardCounter;
		public int     unknownCounter;
		public int     sampleCounter;
		public int     lastSampleColorIndex;

		public ArrayList cfCoeff;
		public ArrayList r2Value;
		public ArrayList cfStdDev;
		public ArrayList doseResponseGroupID;								

		public int ProtocolIndex
		{
			get { return _protocolIndex; }
			set { _protocolIndex = value; }
		}

		public int RunIndex
		{
			get { return _currentRun; }
			set { _currentRun = value; }
		}
	}
	/// <summary>
	/// Per-well data: position, run number, per-read lists, group IDs and statistics. Its ArrayList
	/// fields are null until assigned, and its numeric fields start at zero.
	/// </summary>
	public class WellDetails
	{
		string wellLabel;
		int col;
		int row;
		int runNumber;
		ArrayList startTime;
		ArrayList result;
		ArrayList od;
		ArrayList analyzedValue;
		bool isRatio;
		bool isReference;
		bool isAssigned;
		bool isSample;
		string standardReplicateGroupId;
		string sampleGroupId;
		string extCoeff;
		bool extCoeffManual;
		float concDil;
		float avgCalConc;
		float avgRawData;
		float maxMinDiff;
		float stDev;
		float cvValue;
		float signalBlankRatio;
		float volume;
		int sampleColorIndex;
		int red;
		int green;
		int blue;
		//values not associated with the export data structure
		//they are internal and only associated with analysis step
		float ec50Value;
		bool isOutlier;
		UIControls.SelectState selectState; 
		public string WellLabel
		{
			get { return wellLabel; }
			set { wellLabel = value; }
		}
		public int Col
		{
			get { return col; }
			set { col = value; }
		}
		public int Row
		{
			get { return row; }
			set { row = value; }
		}
		public int RunNumber
		{
			get { return runNumber; }
			set { runNumber = value; }
		}
		public ArrayList StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}
		public ArrayList Result
		{
			get { return result; }
			set { result = value; }
		}
		public ArrayList OD
		{
			get { return od; }
			set { od = value; }
		}
		public ArrayList AnalyzedValue
		{
			get { return analyzedValue; }
			set { analyzedValue = value; }
		}
		public bool IsRatio	
		{
			get { return isRatio; }
			set { isRatio = value; }
		}
		public bool IsReference
		{
			get { return isReference; }
			set { isReference = value; }
		}
		public bool IsAssigned
		{
			get { return isAssigned; }
			set { isAssigned = value; }
		}
		public bool IsSample
		{
			get { return isSample; }
			set { isSample = value; }
		}
		public string StandardReplicateGroupId
		{
			get { return standardReplicateGroupId; }
			set { standardReplicateGroupId = value; }
		}
		public string SampleGroupId
		{
			get { return sampleGroupId; }
			set { sampleGroupId = value; }
		}
		public string ExtCoeff
		{
			get { return extCoeff; }
			set {
                // Null passes through unchanged. Otherwise every regional decimal separator is
                // replaced by a period, so "1,5" is stored as "1.5" when the separator is a comma.
                extCoeff = value == null ? value : value.Replace(RegionalSettings.DecimalSeperator,".");
			}
		}
		public int SampleColorIndex
		{
			get { return sampleColorIndex; }
			set { sampleColorIndex = value; }
		}
		public int Red
		{
			get { return red; }
			set { red = value; }
		}
		public int Green
		{
			get { return green; }
			set { green = value; }
		}
		public int Blue
		{
			get { return blue; }
			set { blue = value; }
		}
		public bool ExtCoeffManual
		{
			get { return extCoeffManual; }
			set { extCoeffManual = value; }
		}
		public float EC50Value
		{
			get { return ec50Value; }
			set { ec50Value = value; }
		}
		public bool IsOutlier
		{
			get { return isOutlier; }
			set { isOutlier = value; }
		}
		public float ConcDil
		{
			get { return concDil; }
			set { concDil = value; }
		}
		public float AvgCalcConc
		{
			get { return avgCalConc; }
			set { avgCalConc = value; }
		}
		public  float AvgRawData
		{
			get { return avgRawData; }
			set { avgRawData = value; }
		}
		public float MaxMinDiff
		{
			get { return maxMinDiff; }
			set { maxMinDiff = value; }
		}
		public float StDev
		{
			get { return stDev; }
			set { stDev = value; }
		}
		public float CVValue
		{
			get { return cvValue; }
			set { cvValue = value; }
		}
		public float SignalBlankRatio
		{
			get { return signalBlankRatio; }
			set { signalBlankRatio = value; }
		}
		public float Volume
		{
			get { return volume; }
			set { volume = value; }
		}
		public SelectState SelectState
		{
			get { return selectState; }
			set { selectState = value; }
		}
	}

	/// <summary>
	/// Summary description for InstrumentPump.
	/// </summary>
	internal class InstrumentPump
	{
		/// <summary>
		/// The client that performs plate detection, plate movement and each pump stroke for this
		/// sequence.
		/// </summary>
		private InstrumentClient instrumentClient;
		/// <summary>
		/// Index of the next step in sequenceProtocols. Every call of StartNextPumpAction reads it
		/// and, unless it returns early, advances it.
		/// </summary>
		int sequenceState;
		ArrayList sequenceProtocols = new ArrayList();
		/// <summary>
		/// Set by StopPumpSequence and checked only when the next step starts, so a stroke already
		/// running is not interrupted.
		/// </summary>
		bool userAbort;
		PumpCallback pumpCallback;
		/// <summary>
		/// Which injectors the steps address. AddProtocol reads it when it builds each step, so
		/// changing it between calls changes the steps added after the change.
		/// </summary>
		InjectorOptions injectors;
		/// <summary>
		/// Held only while a "P" step waits. onPause clears and disposes it.
		/// </summary>
		System.Threading.Timer pauseTimer;

		public InstrumentPump(InstrumentClient instrumentClient)
		{
			this.instrumentClient = instrumentClient;
		}
		/// <summary>
		/// Requests a stop that StartNextPumpAction honors at the next aspirate step ("A" or "a").
		/// Dispense and pause steps before that still run.
		/// </summary>
		public void StopPumpSequence()
		{
			this.userAbort = true;
		}
		/// <summary>
		/// Resets abort, callback and step list, reports StartingRun, builds the steps for the
		/// action, then starts the first step. If the door is open, the first step starts after the
		/// door closes.
		/// </summary>
		public void StartPumpSequence(InjectorOptions injectors,ActionOptions pumpAction, int flushCycles, PumpCallback pumpCallback)
		{
			this.pumpCallback = pumpCallback;
			userAbort = false;
			sequenceProtocols.Clear();
			Instrument.PumpStatus(RunState.StartingRun);

			short pump;
			this.injectors = injectors;
			// When the pumps are not yet initialized, an "I" step with volume 0 and rate 4000 goes
			// first, so it becomes step 0.
			if( instrumentClient.PumpsInitialized == false )
			{
				pump = Instrument.Config.Instrument.pump;
				// If the configured pump is 3, the "I" step addresses both injectors whatever was
				// requested.
				if( pump == 3 )
					this.injectors = InjectorOptions.bothInjectors;
				AddProtocol("I",0,4000);
				// Restores the requested injectors so the action's own steps are built for them.
				this.injectors = injectors;
			}
			// An action other than prime, flush or purge adds no steps here. The sequence then
			// holds at most the "I" step.
			switch( pumpAction )
			{
				case ActionOptions.prime :
					SetPrimeSequence();
					break;
				case ActionOptions.flush :
					SetFlushSequence(flushCycles);
					break;
				case ActionOptions.purge :
					SetPurgeSequence();
					break;
			}
			// Resetting the index after building the list makes the first StartNextPumpAction call
			// run step 0.
			sequenceState = 0;
			if( ! Instrument.Status.DoorClosed )
				Instrument.CloseDoor(true, new EventHandler(StartNextPumpAction));
			else
				StartNextPumpAction(null,null);
		}

		/// <summary>
		/// Reloads the settings, then adds one full aspirate/dispense pair, the short pairs, and a
		/// final full pair. With the defaults this gives 2 + 4×2 + 2 = 12 steps: 300, 300, then
		/// four times 25, 25, then 300, 300.
		/// </summary>
		private void SetPrimeSequence()
		{
			ConfigSettings.Application.Load();
			int primeVolume = (int)ConfigSettings.Application.GetValue("Pump","PrimeVolume", 300);
			int aspirationRate = (int)ConfigSettings.Application.GetValue("Pump","PrimeAspRate",9000);
			int dispenseRate = (int)ConfigSettings.Application.GetValue("Pump","PrimeDispRate",3000);
			int shortVolume = (int)ConfigSettings.Application.GetValue("Pump","PrimeShortVolume",25);
			int shortDispenses = (int)ConfigSettings.Application.GetValue("Pump","PrimeShortStrokes",4);
			int i;
			AddProtocol("A",primeVolume, aspirationRate);
			AddProtocol("D",primeVolume, dispenseRate);
			for( i = 0; i < shortDispenses; i++)
			{
				AddProtocol("A",shortVolume, aspirationRate);
				AddProtocol("D",shortVolume, dispenseRate);
			}
			AddProtocol("A",primeVolume, aspirationRate);
			AddProtocol("D",primeVolume, dispenseRate);
		}

		/// <summary>
		/// Builds lowercase "a" and "d" steps with a "P" step between them. The pause length
		/// travels in the rate field, 1000 ms by default. The lowercase actions still match the
		/// uppercase checks in StartNextPumpAction because those checks use ToUpper.
		/// </summary>
		private void SetPurgeSequence()
		{
			ConfigSettings.Application.Load();
			int volume = (int)ConfigSettings.Application.GetValue("Pump","PurgeVolume", 400);
			int aspirationRate = (int)ConfigSettings.Application.GetValue("Pump","PurgeAspRate",6000);
			int dispenseRate = (int)ConfigSettings.Application.GetValue("Pump","PurgeDispRate",3000);
			int pause = (int)ConfigSettings.Application.GetValue("Pump","PurgePause",1000);

			AddProtocol("a",volume, aspirationRate);
			AddProtocol("P",0, pause);
			AddProtocol("d",volume, dispenseRate);
		}

		private void SetFlushSequence(int flushCycles)
		{
			ConfigSettings.Application.Load();
			int volume = (int)ConfigSettings.Application.GetValue("Pump","FlushVolume", 900);
			int cycles = flushCycles;
			int aspirationRate = (int)ConfigSettings.Application.GetValue("Pump","FlushAspRate", 6000);
			int dispenseRate = (int)ConfigSettings.Application.GetValue("Pump","FlushDispRate",3000);
			// A flushCycles of 0 means the configured count is used, 3 by default, which gives 6
			// steps. A negative count adds no steps.
			if( cycles == 0 )
				cycles = (int)ConfigSettings.Application.GetValue("Pump","FlushCycles", 3);
			for( int i = 0; i < cycles; i++)
			{
				AddProtocol("A", volume, aspirationRate);
				AddProtocol("D", volume, dispenseRate);
			}
		}
		/// <summary>
		/// Adds one step for the current injectors. Volume and rate are cast to short, so values
		/// outside the short range wrap under unchecked conversion.
		/// </summary>
		private void AddProtocol(string act, int vol, int rate)
		{
			PUMP pump = new PUMP();
			// The step's injector index is the InjectorOptions value plus one.
			pump.ix = (short)((int)injectors + 1);
			pump.act = act;
			pump.vol = (short)vol;
			pump.rate = (short)rate;
			sequenceProtocols.Add(pump);
		}
		/// <summary>
		/// Runs the step at sequenceState. Pump steps finish through PumpComplete and pause steps
		/// through onPause, and both call back into this method, so steps run one after another.
		/// Any exception is reported through PumpErrorStatus and ends the run with RunComplete.
		/// </summary>
		private void StartNextPumpAction(object sender, EventArgs eArgs)
		{
			try
			{
				// Past the last step: pins the index at Count and reports RunComplete. The
				// callback below still runs, with (Count, Count).
				if( sequenceState >= sequenceProtocols.Count )
				{
					sequenceState = sequenceProtocols.Count;
					Instrument.PumpStatus(RunState.RunComplete);
				}
				else
				{
					// An abort ends the run only when the next step is an aspirate. It returns
					// before the callback and the increment, and clears the flag so the next
					// sequence is unaffected.
					if( userAbort == true )
					{
						if( ((PUMP)sequenceProtocols[sequenceState]).act.ToUpper() == "A" )
						{
							userAbort = false;
							Instrument.PumpStatus(RunState.RunComplete);
							return;
						}
					}
					if( ((PUMP)sequenceProtocols[sequenceState]).act.ToUpper() == "P" )
					{
						// A one-shot timer whose due time is the step's rate in milliseconds. A
						// period of -1 means it does not repeat.
						pauseTimer = new System.Threading.Timer(new System.Threading.TimerCallback(onPause), null, ((PUMP)sequenceProtocols[sequenceState]).rate, -1);
					}
					else
					{
						// Before the first pump step, a plate must be detected and moved to the
						// dispense position. If it is missing, the throw lands in the catch below.
						if( sequenceState == 0 )
						{
							if( instrumentClient.DetectPlate() <= 0 )
								throw new InvalidOperationException("No Plate Detected");
							instrumentClient.MovePlate(PlateTargets.turnKeyDispenseRead, 3, (int)RomIDs.MTP_SN200);
							Instrument.PumpStatus(RunState.Running);
						}
						instrumentClient.BeginPump((PUMP)sequenceProtocols[sequenceState], new InstrumentCallback(PumpComplete));
					}
				}
				// Reports the index of the step just started and the total, before the index
				// advances.
				if( pumpCallback != null )
					pumpCallback(sequenceState,sequenceProtocols.Count);
				// The increment follows the start of the step, so the completion callback, when it
				// calls back in, runs the following step.
				sequenceState++;
			}
			catch(Exception ex)
			{
				Instrument.PumpErrorStatus(ex);
				Instrument.PumpStatus(RunState.RunComplete);
			}
		}
		/// <summary>
		/// Swaps the timer out before disposing it, so pauseTimer is null again before the next
		/// step starts.
		/// </summary>
		private void onPause(object state)
		{
			System.Threading.Timer timer = pauseTimer;
			pauseTimer = null;
			if( timer != null )
				timer.Dispose();
			StartNextPumpAction(null, null);
		}
		/// <summary>
		/// Finishes the current stroke, then starts the next step. If either throws, the run is
		/// ended with RunComplete before the error is reported.
		/// </summary>
		private void PumpComplete(InstrumentClient instrumentClient)
		{
			try
			{
				instrumentClient.EndPump();
				StartNextPumpAction(null,null);
			}
			catch(Exception ex)
			{
				Instrument.PumpStatus(RunState.RunComplete);
				Instrument.PumpErrorStatus(ex);

			}
		}
	}

	/// <summary>
	/// Static state only. The private constructor keeps the class from being instantiated.
	/// </summary>
	public sealed class FlashDrive
	{
		static bool dataWritten = false;
		static bool lastDetected = false;
		/// <summary>
		/// A root-relative path, resolved on the current drive.
		/// </summary>
		static string root = "\\Thumb Drive";
		private FlashDrive(){}

		[DllImport("user32.dll")]
		public static extern short GetKeyState(int keyCode);

		public static bool DataWritten
		{
			get{ return dataWritten; }
			set{ dataWritten = value; }
		}
		public static string Root
		{
			get{ return root; }
			set{ root = value; }
		}
		/// <summary>
		/// Checks whether the directory at Root exists. On a change from absent to present it
		/// clears DataWritten, so a newly inserted drive starts as unwritten. Example: absent, then
		/// present: DataWritten becomes false, and later calls leave it alone while the drive stays
		/// present.
		/// </summary>
		public static bool Detected
		{
			get
			{
				DirectoryInfo dir = new DirectoryInfo(FlashDrive.Root);
				if( dir.Exists == true && lastDetected == false)
					dataWritten = false;
				lastDetected = dir.Exists;
				return dir.Exists;
			}
		}
	}
}
