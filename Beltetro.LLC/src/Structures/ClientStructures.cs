/*
 * Declares the codes and record classes exchanged with the instrument: enums for error codes,
 * luminescence integration modes, PMT switching and plate target positions, and plain classes of
 * public fields marked with DescriptionAttribute, some also with MaxLength. InstrumentClient works
 * with several of them: its read work queues RESULT records through AddReadResult for
 * GetReadResult to hand out, PositionCalibration returns a PLATE_REF, MovePlate and ShakePlate
 * take a PlateTargets, and Pump takes a PUMP. Every class here ends with an Int16 sts field
 * described as status. The classes hold no logic; only PROT_FLP overrides ToString.
 */
using System;

using Beltetro.SerialProtocol;


namespace Beltetro.LLC.Structures
{
    /// <summary>
    /// Backed by short, so a value fits the Int16 code field of EXCEPTION. The named codes run
    /// without gaps from 0 (NONE) to 24. Casting any other number to this enum gives an unnamed
    /// value rather than an error.
    /// </summary>
    public enum EXCEPTION_CODES: short
    {
        NONE                        =0,
        BREAK_ON_CMD                =1,
        HD_SPI_FAILURE              =2,
        HD_ABSB_IGR_NEG             =3,
        RESULT_BUF_OVFL             =4,
        SID_ABSENT                  =5,
        HD_FLUO_IGR_NEG             =6,
        PUMP_STATUS                 =7,
        PUMP_COMM_TO                =8,
        PUMP_ACTN_TO                =9,
        STM_STALL_X                 =10,
        STM_STALL_Y                 =11,
        STM_COORD                   =12,
        DOOR_OPEN                   =13,
        REQ_TIMEOUT                 =14,
        POS_LOSS                    =15,
        PMTM_PROT                   =16,
        PMTM_DOOR                   =17,
        PMT_IGR_NEG                 =18,
        HD_FLP_IGR_NEG              =19,
        EXT_I2C                     =20,
        HD_MFP_IGR_NEG              =21,
        LLC_HEAP                    =22,
        ABSB_POS_ERR                =23,
        WRONG_RES_FORMAT            =24,
    };

    /// <summary>
    /// Chooses the order of the count and current periods of a luminescence read, or keeps only one
    /// of them. The numbers 0 to 3 are the values stored in the short field.
    /// </summary>
    public enum LumiIntegrationMode : short
    {
        CountFirst      =0,     // the count mode period is followed by the current mode period
        CurrentFirst    =1,     // the current mode period is followed by the count mode period
        CurrentOnly     =2,     // only current measurement
        CountOnly       =3,     // only photon counts measurement
    };

    /// <summary>
    /// Backed by short. Deactivate is 0, so a default-initialized PMT field reads as Deactivate.
    /// </summary>
    public enum PMT : short
    {
        Activate    =0x20,
        Deactivate  =0x0,
    }


    /// <summary>
    /// Target codes for plate moves, written in a mix of hex and decimal. PLATE_MOVE.code refers to
    /// these values, so renumbering a member changes the code it stands for. The largest, LPMT at
    /// 0x110B (4363), still fits that Int16 field. None is 0x280, not 0, and no member is 0, so a
    /// default-initialized PlateTargets field matches no member.
    /// </summary>
    public enum PlateTargets : int
    {
        None                        =0x280,
        Home                        =0X281,
        Reference                   =0X2,
        ReferenceAbs                =3,
        ReferenceFluo               =4,
        Door                        =0X85,
        Steps                       =0X286,
        StepsBacklash               =0X207,
        Injector                    =0X108,
        Fluo                        =0X509,
		LPD							=0X10A,
        LPMT                        =0X110B,
        Abs                         =0X90C,
        ShakerOrb                   =0X4D,
        ShakerOrb2                  =0X4E,
        ShakerLinX                  =0X4F,
        ShakerLinY                  =0X50,
        Heater                      =0X11,
		ReferenceLumi				=18,
		// Not given anywhere in the sources: a plate position out of the way after a read, and the
		// injector position of a dispense-and-read.
		OUT8						=0X288,
		turnKeyDispenseRead			=0X109,
    };


    // High Dynamic SLP ======================================================================

    public class HD_MFP
    {
        /// <summary>
        /// Holds head identity and PMT settings. The two strings are capped by MaxLength at 12 and
        /// 16 characters. ppr and hvc are Int16, so they cannot hold nanoseconds or volts above
        /// 32767.
        /// </summary>
        [MaxLength(12)]
        [DescriptionAttribute("head part number")]
        public String pn;  
        [MaxLength(16)]
        [DescriptionAttribute("head serial number")]
        public String sn;
        [DescriptionAttribute("Pulse Pair Resolution time(ns)")]
        public Int16 ppr;   
        [DescriptionAttribute("PMT count mode high voltage (V)")]
        public Int16 hvc;
        [DescriptionAttribute("status")]
        public Int16 sts;   
    }
    // High Dynamic FLP ======================================================================

    public class PROT_FLP
    {
        [DescriptionAttribute("integrator time (ms)")]
        public Int16 ti;        // integrator time (msec)
        [DescriptionAttribute("number of light cycles per measurement")]
        public Int16 nlc;       // number of light cycles per measurement
        /// <summary>
        /// For example, in engineering mode nlc = 10 gives 6*10+3 = 63 results for one measurement.
        /// </summary>
        [DescriptionAttribute("engineering mode - returns 6*nlc+3 results per measurement")]
        public Int16 em;        // if true - debug
        [DescriptionAttribute("status")]
        public Int16 sts;

        /// <summary>
        /// Returns a fixed name, so the text never shows any field values.
        /// </summary>
        public override string ToString()
        {
            return "PROT_FLP";
        }
    };

    // Result ================================================================================

    public class RESULT
    {
        /// <summary>
        /// GetReadResult hands RESULT records out first-in first-out, in the order AddReadResult
        /// queued them. si is the sequence index carried inside each record.
        /// </summary>
        [DescriptionAttribute("sequence index")]
        public Int32 si;
        [DescriptionAttribute("measurement result")]
        public float r;
        [DescriptionAttribute("status")]
        public Int16 sts;
    }

    // Plate Movement ========================================================================

    public class PLATE_MOVE
    {
        [DescriptionAttribute("the target position code - see PlateTargets")]
        public Int16 code;      // target code
        [DescriptionAttribute("column index; required for some codes")]
        public Int32 col;
        [DescriptionAttribute("row index; required for some codes")]
        public Int32 row;
        [DescriptionAttribute("axis speed in steps/s, Shaker cycle period in millisec for shaker movement")]
        public Int32 vx;        // if non-zero: axis speed in steps/s for plate movement
                                // for shaker movement contains cycle period in millisec
        [DescriptionAttribute("axis speed in steps/s")]
        public Int32 vy;        // axis Y speed in steps/s
		[DescriptionAttribute("the stall detect and the stepper current parameters")]
        public Int32 af;        // if non-zero the stall detect and the stepper current parameters
        [DescriptionAttribute("status")]
        public Int16 sts;
    }

    // Plate Coordinates =====================================================================

    public class PLATE_COORD
    {
        /// <summary>
        /// Counted in motor steps from the Home target. By contrast, the row and col of PLATE_MOVE
        /// are described as indexes.
        /// </summary>
        [DescriptionAttribute("column steps from Home")]
        public Int32 col;
        [DescriptionAttribute("row steps from Home")]
        public Int32 row;
        [DescriptionAttribute("status")]
        public Int16 sts;
    }

    // Plate References ======================================================================

    public class PLATE_REF
    {
        /// <summary>
        /// Holds one column/row pair in steps for each reference. col/row is the instrument
        /// reference, followed by ca/ra for absorbance, cf/rf for fluorescence and cl/rl for
        /// luminescence. PositionCalibration returns this record.
        /// </summary>
        [DescriptionAttribute("Instrument reference column in steps")]
        public Int32 col;
        [DescriptionAttribute("Instrument reference row in steps")]
        public Int32 row;
        [DescriptionAttribute("Absorbance reference column in steps")]
        public Int32 ca;
        [DescriptionAttribute("Absorbance reference row in steps")]
        public Int32 ra;
        [DescriptionAttribute("Flurescence reference column in steps")]
        public Int32 cf;
        [DescriptionAttribute("Flurescence reference row in steps")]
        public Int32 rf;
        [DescriptionAttribute("Luminescence reference column in steps")]
        public Int32 cl;
        [DescriptionAttribute("Luminescence reference row in steps")]
        public Int32 rl;
        [DescriptionAttribute("status")]
        public Int16 sts;
    }

    // Plate Detect Sensor ==================================================================

    public class PLATE_DET
    {
        [DescriptionAttribute("no-plate crossing position")]
        public Int16 t; // 0 - open or plate absent, 1 - short, 2 - wide
        [DescriptionAttribute("status")]
        public Int16 sts;
    }

    // Exception ============================================================================

    public class EXCEPTION
    {
        [DescriptionAttribute("exception code")]
        public Int16 code;
        [DescriptionAttribute("diagnostic string")]
        public string s;
        [DescriptionAttribute("status")]
        [MaxLength(24)]
        public Int16 sts;
    };

    // TCS ==================================================================================

    public class TCS
    {
        /// <summary>
        /// Settings, readings and corrections are all in tenths of a degree Fahrenheit, held in
        /// Int16. For example, 98.6 F is stored as 986.
        /// </summary>
        [DescriptionAttribute("temperature 0 setting in 0.1F")]
        public Int16 s0;  // (float)1.8*setpoint+3200) // new setting in degrees Fahrenheit (300-1110)
        [DescriptionAttribute("temperature 1 setting in 0.1F")]
        public Int16 s1;  // (float)1.8*setpoint+3200) // new setting in degrees Fahrenheit (300-1110)
        [DescriptionAttribute("temperature 0 reading in 0.1F")]
        public Int16 r0;  // (a_t1-ADCMIN)*adcscale
        [DescriptionAttribute("temperature 1 reading in 0.1F")]
        public Int16 r1;  // (a_t1 - ADCMIN) * adcscale
        [DescriptionAttribute("temperature 0 correction in 0.1F")]
        public Int16 c0;
        [DescriptionAttribute("temperature 1 correction in 0.1F")]
        public Int16 c1;
        [DescriptionAttribute("status")]
        public Int16 sts;
    };

    // Pump =================================================================================

    public class PUMP
    {
        [DescriptionAttribute("Pump index: 1-pump 1; 2-pump 2; 3-both pumps")]
        public Int16 ix;
        [DescriptionAttribute("Action: A-a-D-d-I")]
        [MaxLength(8)]
        public string act; // accumulate-dispose 
        [DescriptionAttribute("Volume to move in ul")]
        public Int16 vol;
        /// <summary>
        /// rate and dr are times per millilitre, while vol is in microlitres, so a larger value
        /// means slower movement. For example, rate 2000 moves 1 ml in 2 s, so vol 500 takes
        /// 500/1000 × 2000 = 1000 ms.
        /// </summary>
        [DescriptionAttribute("Rate - time in ms to move 1 ml")]
        public Int16 rate;
        [DescriptionAttribute("Dispensing rate - time in ms to inject 1 ml")]
        public Int16 dr;
        [DescriptionAttribute("Status")]
        public Int16 sts;
    };

    // Non-volatile data ===================================================================

    public class NVD
    {
        /// <summary>
        /// irw selects the operation with -1, 0 or 1. As an Int16 field it defaults to 0, which the
        /// description lists as Read.
        /// </summary>
        [DescriptionAttribute("Initialize/Read/Write bit; (-1) Initialize; (0) Read; (1) Write")]
        public Int16 irw;   // 0- record storage
        [DescriptionAttribute("dictionary text; at most 1856 characters are kept")]
        [MaxLength(1856)]
        public string s;
        [DescriptionAttribute("Status")]
        public Int16 sts;
    };

}
