/*
 * Plain data classes for a fixture personality and its macros, palettes and value ranges, with
 * public fields and no behaviour of their own. Every list field starts as an empty ArrayList, so a
 * new object's lists are never null. The lists are untyped, so callers must cast what they read
 * back.
 */
using System.Collections;
using System.Windows.Forms;

namespace PersonalityEditor
{
//parsing structures

    public class CFMacro
    {
        public string		m_sName;			//eg. FIXTURE_RESET
        public ArrayList	m_arDMX			= new ArrayList();
        public ArrayList	m_arPro			= new ArrayList();
        public int			m_iIndex;			//0 relative macro number
    }

    public class CFPalette
    {
        public string       m_sName;			//eg. WHITE
        /// <summary>
        /// These four lists are separate, and nothing here keeps their lengths in step.
        /// </summary>
        public ArrayList	m_arName		= new ArrayList();
        public ArrayList	m_arDMX			= new ArrayList();
        public ArrayList	m_arPal			= new ArrayList();
        public ArrayList	m_arVal			= new ArrayList();
        public int			m_iIndex;
    }

    public class CRange
    {
        /// <summary>
        /// Both bounds are bytes, so each lies in 0 to 255.
        /// </summary>
        public byte			m_byLow;
        public byte			m_byHigh;
        public string		m_sDisplay;
        public string		m_sFormula;
    }
    
    public class CRangeInfo
    {
        public byte			m_byIndex;
        public ArrayList	m_arrayRangeFormat = new ArrayList();
    }

    class CDMXInfo
    {
        public int		m_iA;
        public int		m_iB;
        public char		m_cC;
        public int		m_iD;
        public int		m_iE;
        public int		m_iF1;
        public char		m_cF2;
        public char		m_cG;
        public int		m_iH;
        public string	m_sI;
        public int		m_iJ;
        public int		m_iK;
        public int		m_iL;
    };

    class CPersonality
    {
        public byte m_byDEVICE;
        public string m_sDEVICE;
        public string m_sfDEVICE;
        public string m_sCOMPANY;
        public byte m_byTYPE1;
        public byte m_byTYPE2;
        public byte m_byTYPE3;
        public byte m_byMIRRORTy;
        public ushort m_wMIRRORPa;
        public ushort m_wMIRRORTi;
        public ushort m_wMINDMX;
        public ushort m_wMAXDMX;
        public ushort m_wDIVBY;
        /// <summary>
        /// This two-dimensional array is not allocated here, so it stays null until a caller
        /// creates it.
        /// </summary>
        public char[,] m_arrayDEVICEADDRESS;

        public ArrayList m_arrayTEXT = new ArrayList();
        public ArrayList m_arrayMACRO = new ArrayList();
        public ArrayList m_arrayDMX = new ArrayList();
        public ArrayList m_arrayPFTABLE = new ArrayList();
        public ArrayList m_arrayRANGE = new ArrayList();
    };
}
