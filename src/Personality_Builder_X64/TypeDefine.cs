using System.Windows;
using System.Collections;
using System.Windows.Forms;

namespace Personality_Builder_X64
{
    internal class TypeDefine
    {
        public TypeDefine()
        {
        }
    }


    /// <summary>
    /// Every field is a plain value, except the string, which is null by default.
    /// </summary>
    public struct CDMXInfo
    {
        public int m_iA;
        public int m_iB;
        public char m_cC;
        public int m_iD;
        public int m_iE;
        public int m_iF1;
        public char m_cF2;
        public char m_cG;
        public int m_iH;
        public string m_sI;
        public int m_iJ;
        public int m_iK;
        public int m_iL;
    }

    /// <summary>
    /// Assigning a macro to another variable shares its two lists rather than duplicating them.
    /// </summary>
    struct CFMacro
    {
        public string m_sName;
        public ArrayList m_arDMX;
        public ArrayList m_arPro;
        public int m_iIndex;
    }

    /// <summary>
    /// The four lists are separate objects. Nothing in this struct ties their lengths or order
    /// together.
    /// </summary>
    public struct CFPalette
    {
        public string m_sName;
        public ArrayList m_arName;
        public ArrayList m_arDMX;
        public ArrayList m_arPal;
        public ArrayList m_arVal;
        public int m_iIndex;
    }

    /// <summary>
    /// Copying this struct copies only the references of its lists and array, so two copies edit
    /// the same address text, macros, DMX entries, palettes and ranges. A default instance has all
    /// of them null until they are assigned.
    /// </summary>
    public struct CPersonality
    {
        public byte m_byDEVICE;                                    // device constant as defined in the device specification.

        public string m_sDEVICE;                                   // device name used in message display.
        public string m_sfDEVICE;                                  // present device file name (no file extension).
        public string m_sCOMPANY;                                  // company name used in message display.

        // protocol type
        public byte m_byTYPE1;	                                   // primary type(dual, multi personality, pan tilt, effects).
        public byte m_byTYPE2;	                                   // secondary type(number of personalities).
        public byte m_byTYPE3;	                                   // device type (scanner, weather station, etc.)

        // personality mirror
        public byte m_byMIRRORTy;
        public ushort m_wMIRRORPa;
        public ushort m_wMIRRORTi;

        //device address range
        public ushort m_wMINDMX;                                   // lowest jumper setting allowed.
        public ushort m_wMAXDMX;                                   // highest jumper setting allowed.
        /// <summary>
        /// A value of zero here has no special meaning in this struct, so any division by it is the
        /// caller's concern.
        /// </summary>
        public ushort m_wDIVBY;                                    // force DMX addresses to be incremented by this value in tables.

        //address text or generated
        public char[,] m_arrayDEVICEADDRESS;                       // device address to be transmitted to UPB. Switch ex) 1, 2, 3, 4 ...
        public ArrayList m_arrayTEXT;                              // address text

        //dmx tag
        public ArrayList m_arrayMACRO;                             // macro array list.
        public ArrayList m_arrayDMX;                               // dmx array list.
        public ArrayList m_arrayPFTABLE;                           // palette array list - palette and program are the same in Personality software.
        public ArrayList m_arrayRANGE;
    };


    /// <summary>
    /// Both bounds are bytes, so each one holds 0 to 255.
    /// </summary>
    public struct CRange
    {
        public byte m_byLow;
        public byte m_byHigh;
        public string m_sDisplay;
        public string m_sFormula;
    }


    public struct CRangeInfo
    {
        public byte m_byIndex;
        public ArrayList m_arrayRangeFormat;
    }

}
