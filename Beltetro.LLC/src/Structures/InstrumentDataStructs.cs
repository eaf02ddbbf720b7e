/*
 * Plain record classes for an instrument controller: controller and instrument identity,
 * plate-motion sensors, run control, detection-head identity and measurement protocols for each
 * technique. Every class holds only public fields, every field carries a Description attribute,
 * and every string field also has a MaxLength. Every class ends with a short status field named
 * sts. The three PROT_ classes add only a ToString that returns their class name, so each prints
 * as that fixed label whatever its field values.
 */
using System.Xml.Serialization;
using Beltetro.SerialProtocol;

namespace Beltetro.LLC.Structures
{
	public class LLC
	{
		[Description("Assembly part number"), MaxLength(12)]
		public string pn;

		[Description("LLC assembly serial number"), MaxLength(12)]
		public string sn;
		
		[Description("FPGA bitstream ID"), MaxLength(8)]
		public string fp_id;

		[Description("FPGA bitstream revision"), MaxLength(8)]
		public string fp_rev ;

		[Description("Firmware ID"), MaxLength(8)]
		public string fw_id ;

		[Description("FW revision"), MaxLength(8)]
		public string fw_rev ;

		[Description("NVRAM map revision"), MaxLength(8)]
		public string nv_rev ;

		/// <summary>
		/// The four modes are listed, but their numbers are not given.
		/// </summary>
		[Description("Mode of operation: reserved; fixture; user; loader")]
		public short mode;

		[Description("Baud rate")]
		public short brate;

		[Description("Checksum: 0 - no checksum; 1 - 16 bit CRC")]
		public short cs;

		[Description("NVRAM update bit (-1 init; 1 update")]
		public short nv;

		[Description("status")] 
		public short sts;
	}
    
	public class INSTRUM
	{
		[Description("Instrument Part Number (P/N)"), MaxLength(12)]
		public string pn;

		[Description("Instrument Serial Number (S/N)"), MaxLength(12)]
		public string sn;

		[Description("Head signature"), MaxLength(16)]
		public string head;

		/// <summary>
		/// 3 for both is left 1 plus right 2, while -1 stands apart as an error rather than a
		/// configuration.
		/// </summary>
		[Description("Pump configuration: -1=error,0=none,1=left,2=right,3=both")]
		public short pump;

		[Description("Head index")]
		public short hix;

		[Description("Plate presence bit")]
		public short plate;

		[Description("Sleep mode bit")]
		public short sleep;
          
		[Description("Instrument status")]
		public short sts;
	}
    
	public class OINT
	{
		[Description("The maximum X coordinate of the plate")]
		public short x_limit;
		
		[Description("X-axis home sensor")]
		public short x_home;
		
		[Description("Y-axis home sensor")]
		public short y_home;
		
		[Description("Y-axis open door position sensor")]
		public short y_door;
		
		[Description("Y-axis plate detection sensor")]
		public short y_plate;
		
		[Description("Door sensor")]
		public short door_closed;
		
		[Description("Status")]
		public short sts;
	}

	public class OPMODE
	{
		[Description("protocol signature"), MaxLength(16)]
		public string prot;

		/// <summary>
		/// The 384-character limit equals the largest well count listed.
		/// </summary>
		[Description("Plate map (for 6/12/24/48/96/384 wells)"), MaxLength(384)]
		public string pmap;

		/// <summary>
		/// Only 1 and -1 are described for go; no other value has a stated effect.
		/// </summary>
		[Description("Controls execution: start: go=1, break: go=-1")]
		public short go;

		[Description("Status")]
		public short sts;
	}

	public class HD_LPD
	{
		[Description("PLD signature"), MaxLength(8)]
		public string pld;

		[Description("Silicon ID"), MaxLength(16)]
		public string sid;

		[Description("Part number"), MaxLength(12)]
		public string pn;

		[Description("Serial number"), MaxLength(12)]
		public string sn;

		[Description("Status")]
		public short sts;
	}

	public class HD_LPMT
	{
		/// <summary>
		/// The serial number allows 16 characters and the part number 12, the same split as in
		/// HD_FLUO, HD_ABSB and HD_FLP. LLC, INSTRUM and HD_LPD cap both at 12.
		/// </summary>
		[Description("part number"), MaxLength(12)]
		public string pn ;

		[Description("serial number"), MaxLength(16)]
		public string sn ;

		[Description("Pulse Pair Resolution time (ns)")]
		public short ppr;

		[Description("count/current stitch coefficient")]
		public int stitch;

		[Description("PMT current mode high voltage (V)")]
		public short hvi;

		[Description("PMT count mode high voltage (V)")]
		public short hvc;

		[Description("status")] 
		public short           sts;
	}

	public class PROT_LUMI
	{
		[Description("integration time 0 (ms)")]
		public short ti0;

		[Description("injection volume 1 (ul)")]
		public short vj1;

		/// <summary>
		/// Delays are int while ti0 to ti2 are short, so a delay can go beyond the 32,767 ms a
		/// short holds, for example a 60,000 ms wait.
		/// </summary>
		[Description("delay 1 (ms)")]
		public int td1;

		[Description("integration time 1 (ms)")]
		public short ti1;

		/// <summary>
		/// Both rates are given as the time for a full stroke, so a larger number means a slower
		/// aspiration or injection.
		/// </summary>
		[Description("aspiration rate 1 (full aspiration time - ms)")]
		public short ra1;

		[Description("injection rate 1 (full injection time - ms)")]
		public short rj1;

		[Description("injection volume 2 (ul)")]
		public short vj2;

		[Description("delay 2 (ms)")]
		public int td2;

		[Description("integration time 2 (ms)")]
		public short ti2;

		[Description("aspiration rate 1 (full aspiration time - ms)")]
		public short ra2;

		[Description("injection rate 2 (full injection time - ms)")]
		public short rj2;

		/// <summary>
		/// With nk at 10 and tik at 100, a well gets ten kinetic measurements, each described as
		/// integrating for 100 ms.
		/// </summary>
		[Description("kinetic integration time (ms)")]
		public int tik;

		[Description("number of kinetic measurements per well")]
		public short nk;

		/// <summary>
		/// Modes 0 and 1 use both count and current, in opposite order, while modes 2 and 3 use
		/// only one of them.
		/// </summary>
		[Description("integration mode (0 - count first; 1 - current first; 2 - current only; 3 - count only)")]
		public short im;                   

		[Description("status")] 
		public short sts;

		public override string ToString()
		{
			return "PROT_LUMI";
		}
	}

	public class HD_FLUO
	{
		[Description("PLD signature"), MaxLength(8)]
		public string pld;

		[Description("head part number"), MaxLength(12)]
		public string hpn;

		[Description("head serial number"), MaxLength(16)]
		public string hsn;

		[Description("filter signature"), MaxLength(8)]
		public string fsg;

		[Description("filter part number"), MaxLength(12)]
		public string fpn;

		[Description("filter serial number"), MaxLength(16)]
		public string fsn;

		[Description("status")] 
		public short sts;
	}

	public class PROT_FLUO
	{
		[Description("integrator time 1  (ms)")]
		public short ti;	

		[Description("arpiration rate 1 (full aspiration time - ms)")]
		public short ra1;

		[Description("integration rate 1 (full injection time - ms)")]
		public short rj1;

		[Description("injection volume 1 (ul)")]
		public short vj1;	

		[Description("delay 1 (ms)")]
		public int td1;

		[Description("integrator time 2  (ms)")]
		public short ti2;	

		[Description("arpiration rate 2 (full aspiration time - ms)")]
		public short ra2;	
	
		[Description("integration rate 2 (full injection time - ms)")]
		public short rj2;

		[Description("injection volume 2 (ul)")]
		public short vj2;	

		[Description("delay 2 (ms)")]
		public int td2;

		[Description("number of light cycles per measurement")]
		public short nlc;
		
		[Description("number of kinetic measurements per well")]
		public short nk;
        
		/// <summary>
		/// tik is a short here but an int in PROT_LUMI, so a fluorescence kinetic time cannot
		/// exceed 32,767 ms.
		/// </summary>
		[Description("kinetic integration time (ms)")]
		public short tik;

		[Description("number of light cycles per kinetic measurement")]
		public short nlck;

		[Description("dark reference correction constant")]
		public short dr;

		[Description("dark signal correction constant")]
		public short ds;

		/// <summary>
		/// With em set and nlc at 5, a measurement returns 4*5 = 20 results.
		/// </summary>
		[Description("engineering mode - returns 4*nlc results per measurement")]
		public short em;

		[Description("status")] 
		public short sts;

		public override string ToString()
		{
			return "PROT_FLUO";
		}
	}

	public class HD_ABSB
	{
		[Description("head part number"), MaxLength(12)]
		public string pn;

		[Description("head serial number"), MaxLength(16)]
		public string sn;

		[Description("status")] 
		public short sts;
	}

	public class PROT_ABSB
	{
		[Description("integrator time (ms)")]
		public short ti;

		[Description("selection code for filter 1")]
		public short flt1;

		[Description("selection code for filter 2")]
		public short flt2;

		[Description("status")]
		public short sts;

		public override string ToString()
		{
			return "PROT_ABSB";
		}
	}

	/// <summary>
	/// HD_FLP has the same three fields and limits as HD_ABSB.
	/// </summary>
	public class HD_FLP
	{
		[Description("head part number"), MaxLength(12)]
		public string pn;

		[Description("head serial number"), MaxLength(16)]
		public string sn;

		[Description("status")] 
		public short sts;
	}
}
