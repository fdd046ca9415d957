/*
 * Reads a line-based personality text file into the form's m_perSel record, and handles the two
 * save buttons. fnReadPersonility walks the file once with a single StreamReader. Each top-level
 * line is cut at its first ';', split into words and dispatched on its first word. The block
 * commands (DEVICEADDRESS, TEXT, DMX, MACRO, PFTABLE) then pull their own following lines from the
 * same reader until their end marker. Values are written into m_perSel as they are found, so an
 * exception partway through leaves the earlier results in place, and the record is returned as it
 * stands. The save handlers choose a target path, either the current m_sFilePath or one from
 * saveFileDialog1, call fnWritePersonility and show the path in the title bar.
 */
using DataGridViewNumericUpDownElements;
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Personality_Builder_X64
{
    public partial class PeEditor : Form
    {
        /// <summary>
        /// Parses fileName into a freshly reset m_perSel and returns that same record. The field is
        /// overwritten, not merged, so a later read replaces everything from an earlier one.
        /// Unknown first words and malformed entries are skipped without any message. Any exception
        /// raised inside the try, whether from opening the file or from a Parse call on a bad
        /// number, stops the read, and whatever was filled in before that point is what the caller
        /// gets.
        /// </summary>
        private CPersonality fnReadPersonility(String fileName)
        {
            // iAddress counts lines inside a DEVICEADDRESS block. i, j, k and s are shared loop
            // indexes and field counters that the commands below reuse, each command setting the
            // ones it relies on before use.
            int iAddress;
            int i, j, k;
            short s;
            // pre adds up the lengths of the DMX-line words consumed so far, so the quoted name
            // field can be found again in the raw line text. uc holds the low hex digit of a
            // PFTABLE value.
            short pre;
            ushort uc;
            String sline = "";

            // Resetting to default leaves m_sCOMPANY and m_sfDEVICE null, and the NAME command
            // relies on that null to tell which of the two names it still lacks. The string and
            // collections then get new empty values, so nothing from an earlier read is carried
            // over.
            m_perSel = default(CPersonality);
            m_perSel.m_sDEVICE = "";
            m_perSel.m_arrayTEXT = new ArrayList();
            // The address grid is ten rows of 79 characters. The DEVICEADDRESS reader copies at
            // most 76 characters into a row, so the cells it does not reach keep the '\0' default.
            m_perSel.m_arrayDEVICEADDRESS = new char[10, 79];
            m_perSel.m_arrayMACRO = new ArrayList();
            m_perSel.m_arrayDMX = new ArrayList();
            m_perSel.m_arrayPFTABLE = new ArrayList();
            m_perSel.m_arrayRANGE = new ArrayList();

            // sr is declared outside the try and starts as null, so the catch closes it only when
            // the constructor succeeded. A missing or unreadable file throws before sr is
            // assigned, and the reset, empty record is returned.
            StreamReader sr = null;
            try
            {
                // Bytes are decoded with Encoding.Default, so how names with characters outside
                // ASCII come out depends on that encoding on the running platform.
                sr = new StreamReader(fileName, Encoding.Default);

                // Each pass handles one top-level line. Block commands read further lines from sr
                // inside their own loops, so when control comes back here the reader already sits
                // past that block's end marker, or at end of file.
                while ((sline = sr.ReadLine()) != null)
                {
                    // Blank and whitespace-only lines are skipped before any splitting.
                    if (string.IsNullOrEmpty(sline) || sline.Trim().Equals(""))
                        continue;

                    // Device Type Command of Personality
                    // Find the ';' in the command string and return the string before the ';'
                    // Get rid of any blanks, new-line etc in front of the device command
                    char comment_char = ';';
                    // Only space and tab separate words. Other whitespace inside a line stays part
                    // of a word.
                    char[] word_separators = { ' ', '\x09' };
                    // Split always returns at least one element, so sline_split[0] exists even for
                    // a line that is all comment. It is then empty and the check below ignores the
                    // line.
                    string[] sline_split = sline.Split(comment_char);
                    if (!string.IsNullOrEmpty(sline_split[0]) && !sline_split[0].Trim().Equals(""))
                    {
                        // Splitting on single separators yields an empty string wherever spaces or
                        // tabs repeat, so each command below skips empty or blank words instead of
                        // relying on fixed positions. For "TYPE  3" the words are TYPE, an empty
                        // string and 3.
                        string[] words = sline_split[0].Trim().Split(word_separators);
                        if (words[0].Trim().Equals("DEVICE"))
                        {
                            // Takes the first non-blank word after DEVICE and ignores the rest. A
                            // DEVICE line with no value leaves m_sDEVICE as the empty string set
                            // during the reset, and a later DEVICE line overwrites an earlier one.
                            for (i = 1; i < words.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(words[i]) && !words[i].Trim().Equals(""))
                                {
                                    m_perSel.m_sDEVICE = words[i];
                                    break;
                                }
                            }
                        }
                        // Name Command of Personality
                        // m_perSel.m_sCOMPANY and m_perSel.m_sfDEVICE determined
                        else if (words[0].Trim().Equals("NAME"))
                        {
                            // Works on the comment-free text, which after trimming starts with the
                            // keyword NAME because words[0] matched it. Substring(4) removes
                            // exactly those four letters.
                            string sname = sline_split[0];
                            sname = sname.Trim();
                            sname = sname.Substring(4);

                            sname = sname.Trim();
                            // Splitting on double quotes puts the quoted texts in the odd-numbered
                            // pieces and the gaps between them in the even-numbered ones.
                            string[] sname_split = sname.Split('"');

                            // Assigns the first two non-blank pieces after the keyword, in order,
                            // to m_sCOMPANY and m_sfDEVICE. For NAME "Maker" "Spot 1" the pieces
                            // are "", Maker, a single space, Spot 1 and "". The blank gap is
                            // skipped, so the company is Maker and the device is Spot 1. Non-blank
                            // unquoted text between the quotes would be taken as well. Because a
                            // field is only set while it is null, another NAME line changes
                            // nothing once both are filled.
                            for (i = 1; i < sname_split.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(sname_split[i]) && !sname_split[i].Trim().Equals(""))
                                {
                                    if (m_perSel.m_sCOMPANY == null)
                                    {
                                        m_perSel.m_sCOMPANY = sname_split[i];
                                    }
                                    else if (m_perSel.m_sfDEVICE == null)
                                    {
                                        m_perSel.m_sfDEVICE = sname_split[i];
                                    }

                                    if (m_perSel.m_sCOMPANY != null && m_perSel.m_sfDEVICE != null)
                                        break;
                                }
                            }
                        }
                        // Type Command of Personality
                        // m_byTYPE1, m_byTYPE2, m_byTYPE3 determined
                        else if (words[0].Trim().Equals("TYPE"))
                        {
                            k = 0;
                            // Reads up to three non-blank words. The first two go through
                            // byte.Parse, so they must be whole numbers from 0 to 255 or the
                            // exception ends the whole read. The third keeps only the code of its
                            // first character, so "TYPE 3 12 M" gives 3, 12 and 77. Missing words
                            // leave the fields at zero, and words after the third are ignored.
                            for (i = 1; i < words.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(words[i]) && !words[i].Trim().Equals(""))
                                {
                                    if (k == 0)
                                    {
                                        m_perSel.m_byTYPE1 = byte.Parse(words[i].Trim());
                                    }
                                    else if (k == 1)
                                    {
                                        m_perSel.m_byTYPE2 = byte.Parse(words[i].Trim());
                                    }
                                    else if (k == 2)
                                    {
                                        m_perSel.m_byTYPE3 = (byte)(words[i].Trim().ToCharArray())[0];
                                    }

                                    if (++k == 3)
                                        break;
                                }
                            }
                        }
                        // Mirror Command of Personality
                        // m_byMIRRORTy, m_wMIRRORPa, m_wMIRRORTi determined
                        else if (words[0].Trim().Equals("MIRROR"))
                        {
                            k = 0;
                            // Same pattern as TYPE with wider types. The first value must fit a
                            // byte (0 to 255) and the next two a ushort (0 to 65535). A value
                            // outside those ranges or containing non-digit text throws and stops
                            // the read. Words after the third are ignored.
                            for (i = 1; i < words.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(words[i]) && !words[i].Trim().Equals(""))
                                {
                                    if (k == 0)
                                    {
                                        m_perSel.m_byMIRRORTy = byte.Parse(words[i].Trim());
                                    }
                                    else if (k == 1)
                                    {
                                        m_perSel.m_wMIRRORPa = ushort.Parse(words[i].Trim());
                                    }
                                    else if (k == 2)
                                    {
                                        m_perSel.m_wMIRRORTi = ushort.Parse(words[i].Trim());
                                    }

                                    if (++k == 3)
                                        break;
                                }
                            }
                        }
                        // Deviceaddress Command of Personality
                        // m_arrayDEVICEADDRESS[][] are getting determined
                        else if (words[0].Trim().Equals("DEVICEADDRESS"))
                        {
                            String address_line;
                            // Every line from here up to the terminator belongs to the address
                            // block. The terminator is matched only when the trimmed line is
                            // exactly DAEND or begins with DAEND and a space, so a trailing
                            // comment after it needs that space. Without a terminator the block
                            // runs to end of file.
                            iAddress = 0;
                            while ((address_line = sr.ReadLine()) != null)
                            {
                                if (address_line.Trim().Equals("DAEND") || (address_line.Trim().Length > 5 && address_line.Trim().Substring(0, 6).Equals("DAEND ")))
                                {
                                    break;
                                }
                                else if (iAddress < 10)
                                {
                                    // A blank line goes back to the loop head before iAddress is
                                    // incremented, so blank lines inside the block do not use up
                                    // one of the ten rows while rows are still free.
                                    if (string.IsNullOrEmpty(address_line) || address_line.Trim().Equals(""))
                                        continue;

                                    // Find the ';' in the command line and return the string before the ';'
                                    string[] address_split = address_line.Split(comment_char);
                                    // Copies the text before ';' character by character without
                                    // trimming, so indentation is kept as part of the row. A
                                    // shorter line leaves the rest of its row untouched. A second
                                    // DEVICEADDRESS block therefore writes from row 0 again, but
                                    // only over the columns its lines reach.
                                    for (k = 0; k < 76; k++)
                                    {
                                        if (k >= address_split[0].Length)
                                            break;

                                        m_perSel.m_arrayDEVICEADDRESS[iAddress, k] = (address_split[0].ToCharArray())[k];
                                    }
                                }
                                // Once ten rows are stored, every further line still passes
                                // through here. It is read and dropped, so the block is consumed
                                // up to DAEND.
                                iAddress++;
                            }
                        }
                        // Text Command of Personality
                        // m_arrayTEXT is getting determined
                        else if (words[0].Trim().Equals("TEXT"))
                        {
                            String text_line;
                            // Collects each non-blank line up to the END marker as one entry of
                            // m_arrayTEXT, in file order. Blank lines are skipped and do not end
                            // the block.
                            while ((text_line = sr.ReadLine()) != null)
                            {
                                if (!string.IsNullOrEmpty(text_line) && !text_line.Trim().Equals(""))
                                {
                                    // The end test trims the line, so END may be indented. It
                                    // accepts END alone or END followed by a space and further
                                    // text.
                                    if (text_line.Trim().Equals("END") || (text_line.Trim().Length > 3 && text_line.Trim().Substring(0, 4).Equals("END ")))
                                    {
                                        break;
                                    }
                                    // Find the ';' in the command string and return the string before the ';'
                                    string[] text_split = text_line.Split(comment_char);
                                    // The stored entry is the raw text before ';', not trimmed, so
                                    // leading spaces are preserved. A line holding only a comment
                                    // adds an empty string.
                                    m_perSel.m_arrayTEXT.Add(text_split[0]);
                                }
                            }
                        }
                        // MinDMX Command of Personality
                        // m_wMINDMX is getting determined
                        else if ((words[0].Trim().Length > 7) && (words[0].Trim().Substring(0, 7).Equals("MINDMX=")))
                        {
                            // The value must follow the '=' directly, as in MINDMX=10. With a
                            // space, words[0] is just MINDMX= (seven characters), it fails the
                            // length test, and the line matches no command.
                            string value = words[0].Trim().Substring(7, words[0].Trim().Length - 7);
                            // A non-numeric value leaves m_wMINDMX unchanged. IsNumeric accepts
                            // more than ushort.Parse does, so text such as -5, 2.5 or 70000 passes
                            // the check, then throws and ends the read.
                            if (Microsoft.VisualBasic.Information.IsNumeric(value))
                            {
                                m_perSel.m_wMINDMX = ushort.Parse(value);
                            }
                        }
                        // MaxDMX Command of Personality
                        // m_wMAXDMX is getting determined
                        else if ((words[0].Trim().Length > 7) && (words[0].Trim().Substring(0, 7).Equals("MAXDMX=")))
                        {
                            // MAXDMX= follows the same rules as MINDMX=: the value is attached to
                            // the '=' and must fit 0 to 65535.
                            string value = words[0].Trim().Substring(7, words[0].Trim().Length - 7);
                            if (Microsoft.VisualBasic.Information.IsNumeric(value))
                            {
                                m_perSel.m_wMAXDMX = ushort.Parse(value);
                            }
                        }
                        // DivBy Command of Personality
                        // m_wDIVBY is getting determined
                        else if ((words[0].Trim().Length > 6) && (words[0].Trim().Substring(0, 6).Equals("DIVBY=")))
                        {
                            // DIVBY= has a six-character prefix, so the value starts at index 6.
                            // Otherwise it is read like MINDMX=.
                            string value = words[0].Trim().Substring(6, words[0].Trim().Length - 6);
                            if (Microsoft.VisualBasic.Information.IsNumeric(value))
                            {
                                m_perSel.m_wDIVBY = ushort.Parse(value);
                            }
                        }
                        // DMX Command of Personality
                        // m_arrayDMX is getting determined
                        else if (words[0].Trim().Equals("DMX"))
                        {
                            String dmx_line;
                            // Each non-blank line up to END describes one channel and is parsed by
                            // a small state machine in which s counts accepted fields. A line
                            // reaches m_arrayDMX only when all twelve fields pass. A failing field
                            // leaves the word loop early, so the line is dropped silently and
                            // reading moves on to the next line of the block.
                            while ((dmx_line = sr.ReadLine()) != null)
                            {
                                if (!string.IsNullOrEmpty(dmx_line) && !dmx_line.Trim().Equals(""))
                                {
                                    if (dmx_line.Trim().Equals("END") || (dmx_line.Trim().Length > 3 && dmx_line.Trim().Substring(0, 4).Equals("END ")))
                                    {
                                        break;
                                    }
                                    // Find the ';' in the command string and return the string before the ';'
                                    string[] dmx_split = dmx_line.Trim().Split(comment_char);
                                    // A line starting with ';' leaves an empty part here and is
                                    // skipped.
                                    if (!string.IsNullOrEmpty(dmx_split[0]) && !dmx_split[0].Equals(""))
                                    {
                                        // Empty words from repeated separators are skipped without
                                        // advancing s, so extra spacing between fields is
                                        // harmless. The fields in order are: A, a number from 0 to
                                        // 24; B, exactly 61, 0 or 1; C, one of L, H, I, S or s; D,
                                        // a number of at least 1; E, a number from 0 to 100; F, a
                                        // digit 1 to 4 followed by N or I; G, a single 0 or
                                        // capital letter; H, exactly 1; I, a quoted name; then J
                                        // from 0 to 255, and K and L from -1 to 255.
                                        string[] dmx_words = dmx_split[0].Trim().Split(word_separators);
                                        // A new object is created for every line and added only
                                        // after the last field passes, so a rejected line leaves
                                        // no partial entry in the list.
                                        CDMXInfo dmx_info = new CDMXInfo();
                                        s = 0;
                                        pre = 0;
                                        for (i = 0; i < dmx_words.Length; i++)
                                        {
                                            if (!string.IsNullOrEmpty(dmx_words[i]) && !dmx_words[i].Trim().Equals(""))
                                            {
                                                if (s == 0)
                                                {
                                                    // The range checks call int.Parse only after
                                                    // IsNumeric succeeds. Text IsNumeric accepts but int
                                                    // cannot hold, such as 1.5, makes int.Parse throw,
                                                    // and that ends the whole file read, not just this
                                                    // line.
                                                    if (!(Microsoft.VisualBasic.Information.IsNumeric(dmx_words[i])) || (int.Parse(dmx_words[i]) < 0) || (int.Parse(dmx_words[i]) > 24))
                                                    {
                                                        break;
                                                    }
                                                    dmx_info.m_iA = int.Parse(dmx_words[i]);
                                                    s++;
                                                }
                                                else if (s == 1)
                                                {
                                                    // B is compared as an exact string, so 01 or +1 is
                                                    // rejected even though it is numeric.
                                                    if (!(dmx_words[i].Equals("61")) && !(dmx_words[i].Equals("0")) && !(dmx_words[i].Equals("1")))
                                                    {
                                                        break;
                                                    }
                                                    dmx_info.m_iB = int.Parse(dmx_words[i]);
                                                    s++;
                                                }
                                                else if (s == 2)
                                                {
                                                    // C is case-sensitive except for S, where both cases
                                                    // are listed.
                                                    if (!(dmx_words[i].Equals("L")) && !(dmx_words[i].Equals("H")) && !(dmx_words[i].Equals("I")) && !(dmx_words[i].Equals("S")) && !(dmx_words[i].Equals("s")))
                                                    {
                                                        break;
                                                    }
                                                    dmx_info.m_cC = char.Parse(dmx_words[i]);
                                                    s++;
                                                }
                                                else if (s == 3)
                                                {
                                                    // Only a lower bound is checked for D, so any int
                                                    // from 1 upward is accepted.
                                                    if (!(Microsoft.VisualBasic.Information.IsNumeric(dmx_words[i])) || (int.Parse(dmx_words[i]) < 1))
                                                    {
                                                        break;
                                                    }
                                                    dmx_info.m_iD = int.Parse(dmx_words[i]);
                                                    s++;
                                                }
                                                else if (s == 4)
                                                {
                                                    if (!(Microsoft.VisualBasic.Information.IsNumeric(dmx_words[i])) || (int.Parse(dmx_words[i]) < 0) || (int.Parse(dmx_words[i]) > 100))
                                                    {
                                                        break;
                                                    }
                                                    dmx_info.m_iE = int.Parse(dmx_words[i]);
                                                    s++;
                                                }
                                                else if (s == 5)
                                                {
                                                    if (!(dmx_words[i].Equals("1N")) && !(dmx_words[i].Equals("2N")) && !(dmx_words[i].Equals("3N")) && !(dmx_words[i].Equals("4N")) && !(dmx_words[i].Equals("1I")) && !(dmx_words[i].Equals("2I")) && !(dmx_words[i].Equals("3I")) && !(dmx_words[i].Equals("4I")))
                                                    {
                                                        break;
                                                    }
                                                    // The two-character token is split into its digit,
                                                    // kept in m_iF1, and its letter, kept in m_cF2. For
                                                    // example, 3I gives 3 and 'I'.
                                                    dmx_info.m_iF1 = int.Parse(dmx_words[i].Substring(0, 1));
                                                    dmx_info.m_cF2 = char.Parse(dmx_words[i].Substring(1, 1));
                                                    s++;
                                                }
                                                else if (s == 6)
                                                {
                                                    // char.Parse needs a one-character string and throws
                                                    // for anything longer. A multi-character word in
                                                    // this position therefore ends the whole read
                                                    // instead of only rejecting the line.
                                                    char ch = char.Parse(dmx_words[i]);
                                                    if (!ch.Equals('0') && (ch < 'A' || ch > 'Z'))
                                                    {
                                                        break;
                                                    }
                                                    dmx_info.m_cG = char.Parse(dmx_words[i]);
                                                    s++;
                                                }
                                                else if (s == 7)
                                                {
                                                    if (!(dmx_words[i].Equals("1")))
                                                    {
                                                        break;
                                                    }
                                                    dmx_info.m_iH = 1;
                                                    s++;
                                                }
                                                else if (s == 8)
                                                {
                                                    // pre is the total length of the eight words already
                                                    // consumed, without the separators between them.
                                                    // Removing pre - 1 characters from the start
                                                    // therefore stops short of the opening quote, and
                                                    // piece 1 after splitting on '"' is the complete
                                                    // name, spaces included. For 1 0 L 1 50 1N A 1 "Pan
                                                    // fine" 0 255 -1, the eight words total ten
                                                    // characters. Remove(0, 9) leaves 0 1N A 1 "Pan
                                                    // fine" 0 255 -1, and piece 1 is Pan fine.
                                                    string text = dmx_split[0].Remove(0, pre - 1);
                                                    string[] name_split = text.Split('"');
                                                    // With no quote after the first eight words there is
                                                    // no second piece, and the line is rejected.
                                                    if (name_split.Length < 2)
                                                    {
                                                        break;
                                                    }
                                                    dmx_info.m_sI = name_split[1];
                                                    // A name with spaces was split across several
                                                    // dmx_words. Each further non-blank word of the name
                                                    // advances i once more, so parsing resumes after the
                                                    // closing quote. For Pan fine, i moves from the word
                                                    // holding the opening quote to the one holding fine,
                                                    // and the loop's own increment then lands on 0, the
                                                    // J field.
                                                    string[] name_words = dmx_info.m_sI.Split(word_separators);
                                                    for (j = 1; j < name_words.Length; j++)
                                                    {
                                                        if (!string.IsNullOrEmpty(name_words[j]) && !name_words[j].Equals(""))
                                                        {
                                                            i++;
                                                        }
                                                    }
                                                    s++;
                                                }
                                                else if (s == 9)
                                                {
                                                    // Unlike the earlier fields, a non-numeric word here
                                                    // does not reject the line. s stays at 9 and the
                                                    // word is passed over, so the next numeric word is
                                                    // taken as J. K and L behave the same way.
                                                    if (Microsoft.VisualBasic.Information.IsNumeric(dmx_words[i]))
                                                    {
                                                        if (int.Parse(dmx_words[i]) < 0 || int.Parse(dmx_words[i]) > 255)
                                                        {
                                                            break;
                                                        }
                                                        dmx_info.m_iJ = int.Parse(dmx_words[i]);
                                                        s++;
                                                    }
                                                }
                                                else if (s == 10)
                                                {
                                                    if (Microsoft.VisualBasic.Information.IsNumeric(dmx_words[i]))
                                                    {
                                                        // K and L also accept -1, which J does not.
                                                        if (int.Parse(dmx_words[i]) < -1 || int.Parse(dmx_words[i]) > 255)
                                                        {
                                                            break;
                                                        }
                                                        dmx_info.m_iK = int.Parse(dmx_words[i]);
                                                        s++;
                                                    }
                                                }
                                                else if (s == 11)
                                                {
                                                    if (Microsoft.VisualBasic.Information.IsNumeric(dmx_words[i]))
                                                    {
                                                        if (int.Parse(dmx_words[i]) < -1 || int.Parse(dmx_words[i]) > 255)
                                                        {
                                                            break;
                                                        }
                                                        dmx_info.m_iL = int.Parse(dmx_words[i]);
                                                        s++;
                                                    }
                                                }

                                                // After the twelfth field is accepted, the entry is
                                                // stored and any words left on the line are ignored.
                                                if (s > 11)
                                                {
                                                    m_perSel.m_arrayDMX.Add(dmx_info);
                                                    break;
                                                }
                                                else
                                                {
                                                    // pre grows by the length of every non-blank word
                                                    // consumed before the name, which keeps the Remove
                                                    // offset used for the name field pointing before the
                                                    // quote.
                                                    pre = (short)(dmx_words[i].Length + pre);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // MACRO Command of Personality
                        // m_arrayMACRO is getting determined
                        else if (words[0].Trim().Equals("MACRO"))
                        {
                            // bFlag tracks whether the macro is still valid, and it must still be
                            // true when the block ends for the macro to be stored. bt and wt hold
                            // parsed hex digits and header numbers. The steps go into m_arPro as
                            // one flat byte list. Each data step is a 0 marker followed by one
                            // value per DMX channel, and each delay step is a 1 marker followed by
                            // one value.
                            bool bFlag = false;
                            byte bt = 0;
                            ushort wt = 0;
                            CFMacro mt = new CFMacro();
                            mt.m_sName = "";
                            mt.m_arDMX = new ArrayList();
                            mt.m_arPro = new ArrayList();

                            String sname = "";
                            s = 0;

                            // The header needs a quoted name followed by numbers, as in MACRO
                            // "Open" 3 5 6. With fewer than three pieces after splitting on '"',
                            // the macro is rejected and no step lines are read here. Those lines
                            // then fall through to the top-level loop, where a quoted first word
                            // or MEND matches no command.
                            string[] header_split = sline_split[0].Split('"');
                            if (header_split.Length > 2)
                            {
                                sname = header_split[1];
                                mt.m_sName = sname;
                                k = 0;
                                // Shortens the name to a width of 12, where a character above 0xFF
                                // counts as two and any other as one. The name is cut just before
                                // the character that pushes the count past 12. Twelve ASCII
                                // letters fit, and so do exactly six wide characters. Eleven ASCII
                                // letters followed by one wide character keep only the eleven
                                // letters.
                                for (i = 0; i < mt.m_sName.Length; i++)
                                {
                                    if (mt.m_sName[i] > 0xff)
                                    {
                                        k++;
                                        k++;
                                    }
                                    else
                                    {
                                        k++;
                                    }
                                    if (k > 12)
                                    {
                                        mt.m_sName = mt.m_sName.Remove(i);
                                        break;
                                    }
                                }

                                // Reads the numbers after the closing quote. The first becomes
                                // m_iIndex and must fit a byte or byte.Parse throws and ends the
                                // read. Each later number is a DMX channel added to m_arDMX. Any
                                // non-numeric word rejects the macro, and a header with no numbers
                                // also leaves bFlag false.
                                String[] header_words = header_split[2].Split(word_separators);
                                for (i = 0; i < header_words.Length; i++)
                                {
                                    if (!string.IsNullOrEmpty(header_words[i]) && !header_words[i].Trim().Equals(""))
                                    {
                                        if ((Microsoft.VisualBasic.Information.IsNumeric(header_words[i])) == false)
                                        {
                                            bFlag = false;
                                            break;
                                        }
                                        else
                                        {
                                            if (s == 0)
                                            {
                                                mt.m_iIndex = byte.Parse(header_words[i]);
                                            }
                                            else
                                            {
                                                // Channels are parsed as ushort and then cast to
                                                // byte. In the default unchecked context this keeps
                                                // only the low eight bits, so 300 is stored as 44.
                                                wt = ushort.Parse(header_words[i]);
                                                mt.m_arDMX.Add((byte)wt);
                                            }
                                        }
                                        s++;
                                        bFlag = true;
                                    }
                                }

                                if (bFlag == true)
                                {
                                    String step_line;
                                    sname = "";
                                    // Reads steps until MEND, alone or followed by a space. A line
                                    // with text before its first quote, or a quoted keyword other
                                    // than data or delay, rejects the macro and stops step
                                    // reading. The rest of the block is then handled by the
                                    // top-level loop. If the file ends before MEND, a macro that
                                    // is still valid is kept.
                                    while ((step_line = sr.ReadLine()) != null)
                                    {
                                        if (!string.IsNullOrEmpty(step_line) && !step_line.Trim().Equals(""))
                                        {
                                            if (step_line.Trim().Equals("MEND") || (step_line.Trim().Length > 4 && step_line.Trim().Substring(0, 5).Equals("MEND ")))
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                // The line is trimmed before splitting, so steps may
                                                // be indented. A step line that is only a comment
                                                // leaves an empty part and is skipped.
                                                string[] step_split = step_line.Trim().Split(comment_char);

                                                if (!string.IsNullOrEmpty(step_split[0]) && !step_split[0].Trim().Equals(""))
                                                {
                                                    string[] step_parts = step_split[0].Trim().Split('"');
                                                    // Piece 0 is whatever precedes the first quote. It
                                                    // must be blank, meaning the line starts with the
                                                    // quoted keyword.
                                                    if (!string.IsNullOrEmpty(step_parts[0]) && !step_parts[0].Trim().Equals(""))
                                                    {
                                                        bFlag = false;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (step_parts[1].Equals("data") || step_parts[1].Equals("delay"))
                                                        {
                                                            if (step_parts[1].Equals("data"))
                                                            {
                                                                // A data step stores its 0 marker before its values
                                                                // are checked. Each following word must be one or
                                                                // two hex digits in either case. The first word is
                                                                // validated and counted but not stored, and each
                                                                // later word becomes one byte. For the header 3 5 6
                                                                // (two channels), the step "data" 0 FF 80 adds 0,
                                                                // 255 and 128.
                                                                bt = 0;
                                                                mt.m_arPro.Add(bt);
                                                                String[] step_words = step_parts[2].Trim().Split(word_separators);
                                                                s = 0;
                                                                for (i = 0; i < step_words.Length; i++)
                                                                {
                                                                    if (!string.IsNullOrEmpty(step_words[i]) && !step_words[i].Trim().Equals(""))
                                                                    {
                                                                        // A word longer than two characters cannot be one
                                                                        // hex byte and rejects the macro.
                                                                        if (step_words[i].Trim().Length > 2)
                                                                        {
                                                                            bFlag = false;
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            String temp_ach = step_words[i].Trim();
                                                                            // The chain of comparisons accepts only 0 to 9, a to
                                                                            // f and A to F. The digit's value is its distance
                                                                            // from '0', 'A' or 'a', plus 10 for letters, so C
                                                                            // and c both give 12.
                                                                            if (temp_ach[0].Equals('1') || temp_ach[0].Equals('2') || temp_ach[0].Equals('3') || temp_ach[0].Equals('4') || temp_ach[0].Equals('5') || temp_ach[0].Equals('6') ||
                                                                                temp_ach[0].Equals('7') || temp_ach[0].Equals('8') || temp_ach[0].Equals('9') || temp_ach[0].Equals('0') || temp_ach[0].Equals('a') || temp_ach[0].Equals('b') ||
                                                                                temp_ach[0].Equals('c') || temp_ach[0].Equals('d') || temp_ach[0].Equals('e') || temp_ach[0].Equals('f') || temp_ach[0].Equals('A') || temp_ach[0].Equals('B') ||
                                                                                temp_ach[0].Equals('C') || temp_ach[0].Equals('D') || temp_ach[0].Equals('E') || temp_ach[0].Equals('F'))
                                                                            {
                                                                                if (temp_ach[0] >= '0' && temp_ach[0] <= '9')
                                                                                    bt = (byte)(temp_ach[0] - '0');
                                                                                else if (temp_ach[0] >= 'A' && temp_ach[0] <= 'F')
                                                                                    bt = (byte)(temp_ach[0] - 'A' + 10);
                                                                                else
                                                                                    bt = (byte)(temp_ach[0] - 'a' + 10);

                                                                                // A single digit is a complete value, so F is stored
                                                                                // as 15. The s > 0 test is what keeps the first word
                                                                                // of the step out of m_arPro.
                                                                                if (temp_ach.Length == 1)
                                                                                {
                                                                                    if (s > 0)
                                                                                    {
                                                                                        mt.m_arPro.Add(bt);
                                                                                    }
                                                                                    s++;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (temp_ach[1].Equals('1') || temp_ach[1].Equals('2') || temp_ach[1].Equals('3') || temp_ach[1].Equals('4') || temp_ach[1].Equals('5') || temp_ach[1].Equals('6') ||
                                                                                        temp_ach[1].Equals('7') || temp_ach[1].Equals('8') || temp_ach[1].Equals('9') || temp_ach[1].Equals('0') || temp_ach[1].Equals('a') || temp_ach[1].Equals('b') ||
                                                                                        temp_ach[1].Equals('c') || temp_ach[1].Equals('d') || temp_ach[1].Equals('e') || temp_ach[1].Equals('f') || temp_ach[1].Equals('A') || temp_ach[1].Equals('B') ||
                                                                                        temp_ach[1].Equals('C') || temp_ach[1].Equals('D') || temp_ach[1].Equals('E') || temp_ach[1].Equals('F'))
                                                                                    {
                                                                                        // With two digits, the first becomes the high
                                                                                        // nibble. For 7f, 7 shifted left four places is 112,
                                                                                        // and ORed with 15 it gives 127.
                                                                                        bt = (byte)(bt << 4);

                                                                                        if (temp_ach[1] >= '0' && temp_ach[1] <= '9')
                                                                                            wt = (ushort)(temp_ach[1] - '0');
                                                                                        else if (temp_ach[1] >= 'A' && temp_ach[1] <= 'F')
                                                                                            wt = (ushort)(temp_ach[1] - 'A' + 10);
                                                                                        else
                                                                                            wt = (ushort)(temp_ach[1] - 'a' + 10);

                                                                                        bt = (byte)(bt | wt);

                                                                                        if (s > 0)
                                                                                        {
                                                                                            mt.m_arPro.Add(bt);
                                                                                        }
                                                                                        s++;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        bFlag = false;
                                                                                        break;
                                                                                    }
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                bFlag = false;
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // s counts every valid word, including the unstored
                                                                // first one, so s == m_arDMX.Count + 1 means exactly
                                                                // one value per channel. A bad word ends the word
                                                                // loop with bFlag false, and both outcomes of this
                                                                // test then stop the step loop, dropping the macro.
                                                                // An extra valid word makes s too large and drops it
                                                                // as well.
                                                                if (s == mt.m_arDMX.Count + 1)
                                                                {
                                                                    if (bFlag)
                                                                    {
                                                                        continue;
                                                                    }
                                                                    else
                                                                    {
                                                                        break;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    bFlag = false;
                                                                    break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A delay step must start with the word 1, which
                                                                // adds the 1 marker. The next word, one or two hex
                                                                // digits, is its value, so "delay" 1 0A adds 1 and
                                                                // 10. Words after the second are ignored and their
                                                                // count is not checked. A delay with no second word
                                                                // adds only the marker. If the first word is not 1,
                                                                // the step adds nothing, but the macro stays valid.
                                                                String[] step_words = step_parts[2].Trim().Split(word_separators);
                                                                s = 0;
                                                                for (i = 0; i < step_words.Length; i++)
                                                                {
                                                                    if (!string.IsNullOrEmpty(step_words[i]) && !step_words[i].Trim().Equals(""))
                                                                    {
                                                                        if (s == 0)
                                                                        {
                                                                            if (!step_words[i].Trim().Equals("1"))
                                                                            {
                                                                                break;
                                                                            }
                                                                            else
                                                                            {
                                                                                bt = 1;
                                                                                mt.m_arPro.Add(bt);
                                                                                s++;
                                                                            }
                                                                        }
                                                                        else if (s == 1)
                                                                        {
                                                                            String temp_ach = step_words[i].Trim();
                                                                            // The delay value follows the same one-or-two hex
                                                                            // digit rules as data values, and any other word
                                                                            // rejects the macro.
                                                                            if (temp_ach.Length > 2)
                                                                            {
                                                                                bFlag = false;
                                                                                break;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (temp_ach[0].Equals('1') || temp_ach[0].Equals('2') || temp_ach[0].Equals('3') || temp_ach[0].Equals('4') || temp_ach[0].Equals('5') || temp_ach[0].Equals('6') ||
                                                                                    temp_ach[0].Equals('7') || temp_ach[0].Equals('8') || temp_ach[0].Equals('9') || temp_ach[0].Equals('0') || temp_ach[0].Equals('a') || temp_ach[0].Equals('b') ||
                                                                                    temp_ach[0].Equals('c') || temp_ach[0].Equals('d') || temp_ach[0].Equals('e') || temp_ach[0].Equals('f') || temp_ach[0].Equals('A') || temp_ach[0].Equals('B') ||
                                                                                    temp_ach[0].Equals('C') || temp_ach[0].Equals('D') || temp_ach[0].Equals('E') || temp_ach[0].Equals('F'))
                                                                                {
                                                                                    if (temp_ach[0] >= '0' && temp_ach[0] <= '9')
                                                                                        bt = (byte)(temp_ach[0] - '0');
                                                                                    else if (temp_ach[0] >= 'A' && temp_ach[0] <= 'F')
                                                                                        bt = (byte)(temp_ach[0] - 'A' + 10);
                                                                                    else
                                                                                        bt = (byte)(temp_ach[0] - 'a' + 10);

                                                                                    if (temp_ach.Length == 1)
                                                                                    {
                                                                                        mt.m_arPro.Add(bt);
                                                                                        s++;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (temp_ach[1].Equals('1') || temp_ach[1].Equals('2') || temp_ach[1].Equals('3') || temp_ach[1].Equals('4') || temp_ach[1].Equals('5') || temp_ach[1].Equals('6') ||
                                                                                            temp_ach[1].Equals('7') || temp_ach[1].Equals('8') || temp_ach[1].Equals('9') || temp_ach[1].Equals('0') || temp_ach[1].Equals('a') || temp_ach[1].Equals('b') ||
                                                                                            temp_ach[1].Equals('c') || temp_ach[1].Equals('d') || temp_ach[1].Equals('e') || temp_ach[1].Equals('f') || temp_ach[1].Equals('A') || temp_ach[1].Equals('B') ||
                                                                                            temp_ach[1].Equals('C') || temp_ach[1].Equals('D') || temp_ach[1].Equals('E') || temp_ach[1].Equals('F'))
                                                                                        {
                                                                                            bt = (byte)(bt << 4);

                                                                                            if (temp_ach[1] >= '0' && temp_ach[1] <= '9')
                                                                                                wt = (ushort)(temp_ach[1] - '0');
                                                                                            else if (temp_ach[1] >= 'A' && temp_ach[1] <= 'F')
                                                                                                wt = (ushort)(temp_ach[1] - 'A' + 10);
                                                                                            else
                                                                                                wt = (ushort)(temp_ach[1] - 'a' + 10);

                                                                                            bt = (byte)(bt | wt);
                                                                                            mt.m_arPro.Add(bt);
                                                                                            s++;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            bFlag = false;
                                                                                            break;
                                                                                        }
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    bFlag = false;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                if (bFlag)
                                                                {
                                                                    continue;
                                                                }
                                                                else
                                                                {
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            bFlag = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A macro is stored only if bFlag is still true, meaning the header
                            // was valid and no step was rejected. A block with a header and no
                            // steps, or one cut off by end of file, still counts as valid.
                            if (bFlag)
                            {
                                m_perSel.m_arrayMACRO.Add(mt);
                            }
                        }
                        // PFTABLE Command of Personality
                        // m_arrayPFTABLE[] is getting determined
                        else if (words[0].Trim().Equals("PFTABLE"))
                        {
                            // A palette table maps named rows to a value per DMX channel. m_arDMX
                            // holds the channels. Each row adds its name to m_arName, its palette
                            // number to m_arPal, and one value per channel to m_arVal. The values
                            // of row r therefore start at r times the channel count in m_arVal.
                            bool bFlag = false;
                            CFPalette pft = new CFPalette();
                            pft.m_sName = "";
                            pft.m_arPal = new ArrayList();
                            pft.m_arVal = new ArrayList();
                            pft.m_arDMX = new ArrayList();
                            pft.m_arName = new ArrayList();

                            string sname = "";
                            s = 0;
                            // The header is PFTABLE, a quoted name, then numbers. The first number
                            // is checked but not kept. The rest become channels through
                            // short.Parse and a byte cast, so each must fit -32768 to 32767 or the
                            // exception ends the read.
                            string[] header_split = sline_split[0].Split('"');
                            if (header_split.Length > 2)
                            {
                                // The table name is kept in full, with no width limit, unlike a
                                // macro name.
                                pft.m_sName = header_split[1];
                                sname = "\"" + header_split[1] + "\"";
                                String[] header_words = header_split[2].Split(word_separators);
                                for (i = 0; i < header_words.Length; i++)
                                {
                                    if (!string.IsNullOrEmpty(header_words[i]) && !header_words[i].Trim().Equals(""))
                                    {
                                        if ((Microsoft.VisualBasic.Information.IsNumeric(header_words[i])) == false)
                                        {
                                            bFlag = false;
                                            break;
                                        }
                                        else
                                        {
                                            if (s > 0)
                                            {
                                                pft.m_arDMX.Add((byte)short.Parse(header_words[i]));
                                            }
                                        }
                                        s++;

                                        sname = sname + " " + header_words[i];
                                        bFlag = true;
                                    }
                                }

                                // Rows are read only if the header had at least two numbers, since
                                // the first is not a channel. Otherwise the table is dropped and
                                // its row lines fall through to the top-level loop.
                                if ((bFlag == true) && (pft.m_arDMX.Count > 0))
                                {
                                    sname = "";
                                    String row_line;
                                    // Rows continue until PFEND, alone or followed by a space. A
                                    // row with text before its first quote ends row reading
                                    // without clearing bFlag. The table then keeps the rows read
                                    // so far, and the remaining lines of the block go to the
                                    // top-level loop.
                                    while ((row_line = sr.ReadLine()) != null)
                                    {
                                        if (!string.IsNullOrEmpty(row_line) && !row_line.Trim().Equals(""))
                                        {
                                            if (row_line.Trim().Equals("PFEND") || (row_line.Trim().Length > 5 && row_line.Trim().Substring(0, 6).Equals("PFEND ")))
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                string[] row_split = row_line.Trim().Split(comment_char);

                                                if (!string.IsNullOrEmpty(row_split[0]) && !row_split[0].Trim().Equals(""))
                                                {
                                                    string[] row_parts = row_split[0].Trim().Split('"');
                                                    if (!string.IsNullOrEmpty(row_parts[0]) && !row_parts[0].Trim().Equals(""))
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        // The row name is recorded before its values are
                                                        // checked. Every word after the name must be at most
                                                        // three characters. The first is the palette number,
                                                        // and each later word is a hex value stored in
                                                        // m_arVal.
                                                        String[] row_words = row_parts[2].Trim().Split(word_separators);
                                                        pft.m_arName.Add(row_parts[1]);
                                                        sname = "\"" + row_parts[1] + "\"";
                                                        s = 0;
                                                        for (i = 0; i < row_words.Length; i++)
                                                        {
                                                            if (!string.IsNullOrEmpty(row_words[i]) && !row_words[i].Trim().Equals(""))
                                                            {
                                                                if (row_words[i].Trim().Length > 3)
                                                                {
                                                                    bFlag = false;
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    if (s == 0)
                                                                    {
                                                                        // The palette number goes through int.Parse and a
                                                                        // byte cast. With up to three characters it can
                                                                        // reach 999, and in the default unchecked context
                                                                        // any value above 255 keeps only its low eight bits.
                                                                        if ((Microsoft.VisualBasic.Information.IsNumeric(row_words[i])))
                                                                        {
                                                                            j = int.Parse(row_words[i]);
                                                                            pft.m_arPal.Add((byte)j);
                                                                            s++;
                                                                        }
                                                                        else
                                                                        {
                                                                            bFlag = false;
                                                                            break;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Value words are read as hex from their first two
                                                                        // characters only. A three-character word passes the
                                                                        // length check, so ABC is stored as 0xAB. A single
                                                                        // digit such as 7 is stored as 7.
                                                                        String temp_ach = row_words[i].Trim();
                                                                        if (temp_ach.Substring(0, 1).Equals("1") || temp_ach.Substring(0, 1).Equals("2") || temp_ach.Substring(0, 1).Equals("3") || temp_ach.Substring(0, 1).Equals("4") || temp_ach.Substring(0, 1).Equals("5") || temp_ach.Substring(0, 1).Equals("6") ||
                                                                            temp_ach.Substring(0, 1).Equals("7") || temp_ach.Substring(0, 1).Equals("8") || temp_ach.Substring(0, 1).Equals("9") || temp_ach.Substring(0, 1).Equals("0") || temp_ach.Substring(0, 1).Equals("a") || temp_ach.Substring(0, 1).Equals("b") ||
                                                                            temp_ach.Substring(0, 1).Equals("c") || temp_ach.Substring(0, 1).Equals("d") || temp_ach.Substring(0, 1).Equals("e") || temp_ach.Substring(0, 1).Equals("f") || temp_ach.Substring(0, 1).Equals("A") || temp_ach.Substring(0, 1).Equals("B") ||
                                                                            temp_ach.Substring(0, 1).Equals("C") || temp_ach.Substring(0, 1).Equals("D") || temp_ach.Substring(0, 1).Equals("E") || temp_ach.Substring(0, 1).Equals("F"))
                                                                        {
                                                                            if (temp_ach[0] >= '0' && temp_ach[0] <= '9')
                                                                                j = temp_ach[0] - '0';
                                                                            else if (temp_ach[0] >= 'A' && temp_ach[0] <= 'F')
                                                                                j = temp_ach[0] - 'A' + 10;
                                                                            else
                                                                                j = temp_ach[0] - 'a' + 10;

                                                                            if (temp_ach.Length == 1)
                                                                            {
                                                                                if (s == 0)
                                                                                {
                                                                                    pft.m_arPal.Add((byte)j);
                                                                                }
                                                                                else
                                                                                {
                                                                                    pft.m_arVal.Add((byte)j);
                                                                                }
                                                                                s++;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (temp_ach.Substring(1, 1).Equals("1") || temp_ach.Substring(1, 1).Equals("2") || temp_ach.Substring(1, 1).Equals("3") || temp_ach.Substring(1, 1).Equals("4") || temp_ach.Substring(1, 1).Equals("5") || temp_ach.Substring(1, 1).Equals("6") ||
                                                                                    temp_ach.Substring(1, 1).Equals("7") || temp_ach.Substring(1, 1).Equals("8") || temp_ach.Substring(1, 1).Equals("9") || temp_ach.Substring(1, 1).Equals("0") || temp_ach.Substring(1, 1).Equals("a") || temp_ach.Substring(1, 1).Equals("b") ||
                                                                                    temp_ach.Substring(1, 1).Equals("c") || temp_ach.Substring(1, 1).Equals("d") || temp_ach.Substring(1, 1).Equals("e") || temp_ach.Substring(1, 1).Equals("f") || temp_ach.Substring(1, 1).Equals("A") || temp_ach.Substring(1, 1).Equals("B") ||
                                                                                    temp_ach.Substring(1, 1).Equals("C") || temp_ach.Substring(1, 1).Equals("D") || temp_ach.Substring(1, 1).Equals("E") || temp_ach.Substring(1, 1).Equals("F"))
                                                                                {
                                                                                    // The first digit becomes the high nibble. For 3C, 3
                                                                                    // shifted left four places is 48, and ORed with 12
                                                                                    // it gives 60.
                                                                                    j = j << 4;

                                                                                    if (temp_ach[1] >= '0' && temp_ach[1] <= '9')
                                                                                        uc = (ushort)(temp_ach[1] - '0');
                                                                                    else if (temp_ach[1] >= 'A' && temp_ach[1] <= 'F')
                                                                                        uc = (ushort)(temp_ach[1] - 'A' + 10);
                                                                                    else
                                                                                        uc = (ushort)(temp_ach[1] - 'a' + 10);

                                                                                    j = (int)(uc | j);
                                                                                    if (s == 0)
                                                                                    {
                                                                                        pft.m_arPal.Add((byte)j);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        pft.m_arVal.Add((byte)j);
                                                                                    }
                                                                                    s++;
                                                                                }
                                                                                else
                                                                                {
                                                                                    bFlag = false;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            bFlag = false;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // A row is valid only with the palette number plus
                                                        // exactly one value per channel. For PFTABLE
                                                        // "Colors" 1 5 6 (channels 5 and 6), the row "Red" 1
                                                        // FF 00 gives s = 3 = 2 + 1 and adds Red, 1, 255 and
                                                        // 0. A count mismatch, or a bad word that cleared
                                                        // bFlag, ends the row loop with bFlag false, and the
                                                        // whole table is dropped.
                                                        if (s == pft.m_arDMX.Count + 1)
                                                        {
                                                            if (!bFlag)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            bFlag = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The table is stored only with bFlag still true and at least one
                            // channel. A table with no rows before PFEND still qualifies.
                            if ((bFlag) && (pft.m_arDMX.Count > 0))
                            {
                                m_perSel.m_arrayPFTABLE.Add(pft);
                            }
                        }
                    }
                }
                sr.Close();
            }
            catch (Exception)
            {
                // The reader is closed here too, so a file that ends the read is not left open.
                if (sr != null)
                {
                    sr.Close();
                }
            }
            // The record is returned whether or not the read finished. After an exception it holds
            // the fields parsed up to that point, and no failure indication reaches the caller.
            return m_perSel;
        }

        /// <summary>
        /// Writes straight to m_sFilePath without a dialog when a file already exists there, and
        /// otherwise behaves like Save As. A null or empty path makes File.Exists return false,
        /// which leads to the dialog.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // These characters are not allowed in Windows file names. They are replaced with '_'
            // when the short name is used to propose a file name, so Spot/Wash becomes
            // Spot_Wash.R20.
            char[] arrInvalid = { '<', '>', '\\', '/', '?', '*', ':', '"' };

            if (File.Exists(m_sFilePath))
            {
                // On this path no file name is built from the short name. It goes to
                // fnWritePersonility as typed, or as UnName when the box is empty.
                String sfn = tbShortName.Text;
                if (tbShortName.Text.Equals(""))
                {
                    sfn = "UnName";
                }

                fnWritePersonility(sfn, m_sFilePath);
                // The window title shows the full path of the file just written.
                this.Text = m_sFilePath;
            }
            else
            {
                String sfn = tbShortName.Text;
                if (tbShortName.Text.Equals(""))
                {
                    sfn = "UnName";
                }
                // Each listed character is replaced everywhere in the name, one character at a
                // time.
                for (int i = 0; i < arrInvalid.Length; i++)
                {
                    sfn = sfn.Replace(arrInvalid[i], '_');
                }

                // The dialog opens with the proposed name filled in. If it is cancelled, nothing
                // is written and m_sFilePath keeps its old value.
                saveFileDialog1.FileName = sfn + ".R20";
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Storing the chosen path means a later Save click takes the direct branch
                    // once a file exists at that path.
                    m_sFilePath = saveFileDialog1.FileName;
                    // Here the cleaned short name, not the typed one, is passed to the writer.
                    fnWritePersonility(sfn, m_sFilePath);
                    this.Text = m_sFilePath;
                }
            }
        }

        /// <summary>
        /// Always asks for a path, even when m_sFilePath already names an existing file. On success
        /// the chosen path becomes the current one for later Save clicks.
        /// </summary>
        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            char[] arrInvalid = { '<', '>', '\\', '/', '?', '*', ':', '"' };
            String sfn = tbShortName.Text;
            if (tbShortName.Text.Equals(""))
            {
                sfn = "UnName";
            }
            for (int i = 0; i < arrInvalid.Length; i++)
            {
                sfn = sfn.Replace(arrInvalid[i], '_');
            }

            // The dialog proposes the cleaned short name plus .R20. The user may choose any file
            // name, but fnWritePersonility receives the cleaned short name, not the chosen file
            // name.
            saveFileDialog1.FileName = sfn + ".R20";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                m_sFilePath = saveFileDialog1.FileName;
                fnWritePersonility(sfn, m_sFilePath);
                this.Text = m_sFilePath;
            }
        }
    }
}
