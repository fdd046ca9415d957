/*
 * Switches the editor's interface between English and Chinese and prepares the palette dialog.
 * Each language radio handler first calls ReadFormText, which loads key=value lines from a
 * language file into control captions and into three name tables (m_arsDefalutName,
 * m_arsASelTypeName, m_sUnPatch). The handler then relabels every unpatched attribute slot and
 * resets default type indexes and names for some of them from those tables. Finally it writes the
 * language code to Setup.ini. The palette button reads the same 40-slot arrays to build the
 * palette dialog's channel list, with coarse and fine channels kept in slot order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace Personality_Builder_X64
{
    public partial class PeEditor : Form
    {
        /// <summary>
        /// Fills the palette dialog with the patched channels and shows it modally. The patch
        /// arrays are read here, not changed, so the dialog always sees the current assignment of
        /// the 40 attribute slots.
        /// </summary>
        private void btnPal1_Click(object sender, EventArgs e)
        {
            // Both lists are cleared first, so opening the dialog again does not append a second
            // copy of the channels. m_arbyDMX and m_arsDMX stay parallel: entry k of one belongs
            // with entry k of the other.
            m_fmPalette.m_arbyDMX.Clear();
            m_fmPalette.m_arsDMX.Clear();

            // Walks the 40 attribute slots in index order, so the list follows slot order and not
            // DMX number.
            for (int i = 0; i < 40; i++)
            {
                // A coarse channel of 0 means the slot is unpatched, and the whole slot is
                // skipped. Its fine channel is then ignored even when it is non-zero.
                if (m_arbyADMX[i] > 0)
                {
                    m_fmPalette.m_arbyDMX.Add(m_arbyADMX[i]);
                    m_fmPalette.m_arsDMX.Add(m_arsAName[i]);

                    // The fine channel goes right after its coarse channel. Example: slot 3 with
                    // coarse 5 and fine 6, then slot 4 with coarse 9 and no fine, gives DMX [5, 6,
                    // 9] and names [AName[3], AFName[3], AName[4]].
                    if (m_arbyAFDMX[i] > 0)
                    {
                        m_fmPalette.m_arbyDMX.Add(m_arbyAFDMX[i]);
                        m_fmPalette.m_arsDMX.Add(m_arsAFName[i]);
                    }
                }
            }

            // The dialog captions are set here from fixed strings and do not come from the
            // language files. They follow m_Language, with 0 for English and anything else for
            // Chinese.
            if (m_Language == 0)    // English
            {
                m_fmPalette.labPalList.Text = "Palette Table List";

                m_fmPalette.btnNew.Text = "New Palette";
                m_fmPalette.btnDelete.Text = "Delete";
                m_fmPalette.groupBox1.Text = "Edit Palette Table";
                m_fmPalette.label2.Text = "Palette Table Name";
                m_fmPalette.label3.Text = "DMX List";
                m_fmPalette.label4.Text = "Palette Table";
                m_fmPalette.btnDelAction.Text = "Delete Palette";
            }
            else    // Chinese
            {
                m_fmPalette.labPalList.Text = "色盘列表";

                m_fmPalette.btnNew.Text = "新建调色盘";
                m_fmPalette.btnDelete.Text = "删除调色盘";
                m_fmPalette.groupBox1.Text = "编辑调色盘";
                m_fmPalette.label2.Text = "调色盘名称";
                m_fmPalette.label3.Text = "通道列表";
                m_fmPalette.label4.Text = "调色盘";
                m_fmPalette.btnDelAction.Text = "删除素材";
            }

            // Blocks until the dialog closes. The handler does not read anything back from the
            // dialog.
            m_fmPalette.ShowDialog();
        }

        /// <summary>
        /// Applies the Chinese texts, re-defaults the unpatched slots in the new language, and
        /// records code 1 in Setup.ini. rbEnglish_CheckedChanged repeats the same steps with
        /// English.lan and code 0, so any change to one should also be made in the other.
        /// </summary>
        private void rbChinese_CheckedChanged(object sender, EventArgs e)
        {
            // This must come first, because the loops and assignments below read m_arsDefalutName,
            // m_sUnPatch and m_arsASelTypeName, which ReadFormText has just filled. If the file is
            // missing, those tables keep whatever values they held before.
            ReadFormText("Chinese.lan");
            // 给未分配通道的控制器分配一个 None 类型
            for (int i = 0; i < 40; i++)
            {
                // Only unpatched slots (coarse DMX 0) are relabelled. Patched slots keep their
                // user-given caption and their DMX number.
                if (m_arbyADMX[i] == 0)
                {
                    m_arlAtrN[i].Text = m_arsDefalutName[i];
                    m_arlDMX[i].Text = m_sUnPatch;
                }
            }
            // For unpatched slots, m_arbyAIndex is reset to a default position in the lbType list,
            // where item 0 is the generic type. Slots 4 and 5 get 0. Slot 0 and the slots not
            // listed keep their current index.
            if (m_arbyADMX[2] == 0)
            {
                m_arbyAIndex[2] = 1;
            }
            if (m_arbyADMX[3] == 0)
            {
                m_arbyAIndex[3] = 2;
            }
            if (m_arbyADMX[4] == 0)
            {
                m_arbyAIndex[4] = 0;
            }
            if (m_arbyADMX[5] == 0)
            {
                m_arbyAIndex[5] = 0;
            }
            if (m_arbyADMX[6] == 0)
            {
                m_arbyAIndex[6] = 3;
            }
            if (m_arbyADMX[8] == 0)
            {
                m_arbyAIndex[8] = 5;
            }
            if (m_arbyADMX[9] == 0)
            {
                m_arbyAIndex[9] = 6;
            }
            if (m_arbyADMX[10] == 0)
            {
                m_arbyAIndex[10] = 7;
            }
            if (m_arbyADMX[12] == 0)
            {
                m_arbyAIndex[12] = 8;
            }
            if (m_arbyADMX[13] == 0)
            {
                m_arbyAIndex[13] = 10;
            }
            if (m_arbyADMX[14] == 0)
            {
                m_arbyAIndex[14] = 21;
            }
            if (m_arbyADMX[17] == 0)
            {
                m_arbyAIndex[17] = 14;
            }
            if (m_arbyADMX[18] == 0)
            {
                m_arbyAIndex[18] = 12;
            }
            if (m_arbyADMX[19] == 0)
            {
                m_arbyAIndex[19] = 13;
            }
            // The default names use m_arsASelTypeName, which is offset by one from lbType because
            // it has no generic entry. Example: slot 2 gets index 1, which is lbIris, and name
            // m_arsASelTypeName[0], which is aIris. Slot 14 gets index 21 and name [20]. So the
            // name index is always the type index minus 1, and the two lists must be kept in step.
            if (m_arbyADMX[2] == 0)
            {
                m_arsAName[2] = m_arsASelTypeName[0];
            }
            if (m_arbyADMX[3] == 0)
            {
                m_arsAName[3] = m_arsASelTypeName[1];
            }
            if (m_arbyADMX[6] == 0)
            {
                m_arsAName[6] = m_arsASelTypeName[2];
            }
            if (m_arbyADMX[8] == 0)
            {
                m_arsAName[8] = m_arsASelTypeName[4];
            }
            if (m_arbyADMX[9] == 0)
            {
                m_arsAName[9] = m_arsASelTypeName[5];
            }
            if (m_arbyADMX[10] == 0)
            {
                m_arsAName[10] = m_arsASelTypeName[6];
            }
            if (m_arbyADMX[12] == 0)
            {
                m_arsAName[12] = m_arsASelTypeName[7];
            }
            if (m_arbyADMX[13] == 0)
            {
                m_arsAName[13] = m_arsASelTypeName[9];
            }
            if (m_arbyADMX[14] == 0)
            {
                m_arsAName[14] = m_arsASelTypeName[20];
            }
            if (m_arbyADMX[17] == 0)
            {
                m_arsAName[17] = m_arsASelTypeName[13];
            }
            if (m_arbyADMX[18] == 0)
            {
                m_arsAName[18] = m_arsASelTypeName[11];
            }
            if (m_arbyADMX[19] == 0)
            {
                m_arsAName[19] = m_arsASelTypeName[12];
            }
            // Slots 0, 4 and 5 have no specific type, so they take their per-slot default caption
            // instead of a type name. This matches the generic index 0 given to slots 4 and 5
            // above.
            if (m_arbyADMX[0] == 0)
            {
                m_arsAName[0] = m_arsDefalutName[0];
            }
            if (m_arbyADMX[4] == 0)
            {
                m_arsAName[4] = m_arsDefalutName[4];
            }
            if (m_arbyADMX[5] == 0)
            {
                m_arsAName[5] = m_arsDefalutName[5];
            }
            // Each language handler sets its own window title.
            this.Text = "示范公司-R20灯库编辑器";
            // The palette button reads m_Language for the dialog captions.
            m_Language = 1;
            // OpenOrCreate opens the file for writing at position 0. The language code is written
            // at the start of any existing content and is not appended to it.
            FileStream fs = System.IO.File.Open(Application.StartupPath + "\\Setup.ini", FileMode.OpenOrCreate);
            TextWriter tw = new StreamWriter(fs, System.Text.Encoding.Default);
            // 1 is the Chinese code, the same value PeEditor_Load tests in m_Language.
            tw.WriteLine("1");
            // The StreamWriter holds text in its own buffer. It must be flushed before the
            // FileStream is closed, or the digit would never reach the file, because the writer
            // itself is never closed.
            tw.Flush();
            fs.Flush();
            fs.Close();
        }

        /// <summary>
        /// The English counterpart of rbChinese_CheckedChanged. It loads English.lan, applies the
        /// same slot defaults, sets the English window title, and stores code 0.
        /// </summary>
        private void rbEnglish_CheckedChanged(object sender, EventArgs e)
        {
            // Must run before the slot loop, because the defaults below read the tables this call
            // fills.
            ReadFormText("English.lan");
            // 给未分配通道的控制器分配一个 None 类型
            for (int i = 0; i < 40; i++)
            {
                if (m_arbyADMX[i] == 0)
                {
                    m_arlAtrN[i].Text = m_arsDefalutName[i];
                    m_arlDMX[i].Text = m_sUnPatch;
                }
            }
            // The same per-slot type indexes as the Chinese path. Only the captions differ between
            // languages, while the type positions in lbType stay the same.
            if (m_arbyADMX[2] == 0)
            {
                m_arbyAIndex[2] = 1;
            }
            if (m_arbyADMX[3] == 0)
            {
                m_arbyAIndex[3] = 2;
            }
            if (m_arbyADMX[4] == 0)
            {
                m_arbyAIndex[4] = 0;
            }
            if (m_arbyADMX[5] == 0)
            {
                m_arbyAIndex[5] = 0;
            }
            if (m_arbyADMX[6] == 0)
            {
                m_arbyAIndex[6] = 3;
            }
            if (m_arbyADMX[8] == 0)
            {
                m_arbyAIndex[8] = 5;
            }
            if (m_arbyADMX[9] == 0)
            {
                m_arbyAIndex[9] = 6;
            }
            if (m_arbyADMX[10] == 0)
            {
                m_arbyAIndex[10] = 7;
            }
            if (m_arbyADMX[12] == 0)
            {
                m_arbyAIndex[12] = 8;
            }
            if (m_arbyADMX[13] == 0)
            {
                m_arbyAIndex[13] = 10;
            }
            if (m_arbyADMX[14] == 0)
            {
                m_arbyAIndex[14] = 21;
            }
            if (m_arbyADMX[17] == 0)
            {
                m_arbyAIndex[17] = 14;
            }
            if (m_arbyADMX[18] == 0)
            {
                m_arbyAIndex[18] = 12;
            }
            if (m_arbyADMX[19] == 0)
            {
                m_arbyAIndex[19] = 13;
            }
            // The names again come from m_arsASelTypeName at the type index minus 1, for example
            // slot 17 with index 14 takes aYellow at [13].
            if (m_arbyADMX[2] == 0)
            {
                m_arsAName[2] = m_arsASelTypeName[0];
            }
            if (m_arbyADMX[3] == 0)
            {
                m_arsAName[3] = m_arsASelTypeName[1];
            }
            if (m_arbyADMX[6] == 0)
            {
                m_arsAName[6] = m_arsASelTypeName[2];
            }
            if (m_arbyADMX[8] == 0)
            {
                m_arsAName[8] = m_arsASelTypeName[4];
            }
            if (m_arbyADMX[9] == 0)
            {
                m_arsAName[9] = m_arsASelTypeName[5];
            }
            if (m_arbyADMX[10] == 0)
            {
                m_arsAName[10] = m_arsASelTypeName[6];
            }
            if (m_arbyADMX[12] == 0)
            {
                m_arsAName[12] = m_arsASelTypeName[7];
            }
            if (m_arbyADMX[13] == 0)
            {
                m_arsAName[13] = m_arsASelTypeName[9];
            }
            if (m_arbyADMX[14] == 0)
            {
                m_arsAName[14] = m_arsASelTypeName[20];
            }
            if (m_arbyADMX[17] == 0)
            {
                m_arsAName[17] = m_arsASelTypeName[13];
            }
            if (m_arbyADMX[18] == 0)
            {
                m_arsAName[18] = m_arsASelTypeName[11];
            }
            if (m_arbyADMX[19] == 0)
            {
                m_arsAName[19] = m_arsASelTypeName[12];
            }
            // Slots 0, 4 and 5 fall back to their per-slot default captions, as in the Chinese
            // path.
            if (m_arbyADMX[0] == 0)
            {
                m_arsAName[0] = m_arsDefalutName[0];
            }
            if (m_arbyADMX[4] == 0)
            {
                m_arsAName[4] = m_arsDefalutName[4];
            }
            if (m_arbyADMX[5] == 0)
            {
                m_arsAName[5] = m_arsDefalutName[5];
            }
            this.Text = "Personality Editor";
            m_Language = 0;
            // The same write sequence as the Chinese path. The flush of the writer before fs.Close
            // is what puts the code into the file.
            FileStream fs = System.IO.File.Open(Application.StartupPath + "\\Setup.ini", FileMode.OpenOrCreate);
            TextWriter tw = new StreamWriter(fs, System.Text.Encoding.Default);
            // 0 is the English code, the same value PeEditor_Load tests in m_Language.
            tw.WriteLine("0");
            tw.Flush();
            fs.Flush();
            fs.Close();
        }
        /// <summary>
        /// Loads one language file from the application folder and applies each recognised key to a
        /// control caption or a name table. Unknown keys, and lines without '=', are ignored. Keys
        /// can appear in any order, and a later duplicate overwrites an earlier one.
        /// </summary>
        private void ReadFormText(string pFileName)
        {
            FileStream fs = null;
            try
            {
                // A missing file is not an error. Nothing changes, and the caller goes on with the
                // texts it already had.
                if (System.IO.File.Exists(Application.StartupPath + "\\" + pFileName))
                {
                    // Any exception thrown while opening or reading the file is caught below and
                    // shown as a message box. Captions applied before the failing line stay
                    // applied.
                    fs = System.IO.File.Open(Application.StartupPath + "\\" + pFileName, FileMode.Open);
                    // The file is decoded with the system's default ANSI code page. The language
                    // files must be saved in that encoding for the Chinese texts to read
                    // correctly.
                    TextReader tr = new StreamReader(fs, System.Text.Encoding.Default);

                    string hsTLine;
                    while ((hsTLine = tr.ReadLine()) != null)
                    {
                        // The line is split on every '=', and only the first two parts are used. A
                        // value that contains '=' keeps only the text before its own '='. For
                        // example, "btnNew=A=B" sets the caption to "A".
                        string[] texts = (hsTLine).Split('=');

                        // A line must have a key, an '=' and a value part. A line with no '='
                        // gives a single part and is skipped, while "key=" sets an empty caption.
                        if (texts.Length > 1)
                        {
                            if (texts[0].Equals("lFixName"))
                            {
                                lFixName.Text = texts[1];
                            }
                            else if (texts[0].Equals("gbA"))
                            {
                                label1.Text = texts[1];
                            }
                            else if (texts[0].Equals("lAtriName"))
                            {
                                lAtriName.Text = texts[1];
                            }
                            else if (texts[0].Equals("lAtrDMX"))
                            {
                                lAtrDMX.Text = texts[1];
                            }
                            else if (texts[0].Equals("lFineDMX"))
                            {
                                lFineDMX.Text = texts[1];
                            }
                            else if (texts[0].Equals("lLocate"))
                            {
                                lLocate.Text = texts[1];
                            }
                            else if (texts[0].Equals("cbFade"))
                            {
                                cbFade.Text = texts[1];
                            }
                            else if (texts[0].Equals("cbInverted"))
                            {
                                cbInverted.Text = texts[1];
                            }
                            else if (texts[0].Equals("btnNew"))
                            {
                                btnNew.Text = texts[1];
                            }
                            else if (texts[0].Equals("btnLoad"))
                            {
                                btnLoad.Text = texts[1];
                            }
                            else if (texts[0].Equals("btnSave"))
                            {
                                btnSave.Text = texts[1];
                            }
                            else if (texts[0].Equals("btnSaveAs"))
                            {
                                btnSaveAs.Text = texts[1];
                            }
                            else if (texts[0].Equals("lbGeneric"))
                            {
                                // The lb* keys replace lbType items by fixed position 0 to 22. The
                                // list must already hold at least 23 items, or the assignment
                                // throws and the message box appears. Positions 1 to 22 match the
                                // a* type names at 0 to 21.
                                lbType.Items[0] = texts[1];
                            }
                            else if (texts[0].Equals("lbIris"))
                            {
                                lbType.Items[1] = texts[1];
                            }
                            else if (texts[0].Equals("lbShutter"))
                            {
                                lbType.Items[2] = texts[1];
                            }
                            else if (texts[0].Equals("lbColor1"))
                            {
                                lbType.Items[3] = texts[1];
                            }
                            else if (texts[0].Equals("lbColor2"))
                            {
                                lbType.Items[4] = texts[1];
                            }
                            else if (texts[0].Equals("lbZoom"))
                            {
                                lbType.Items[5] = texts[1];
                            }
                            else if (texts[0].Equals("lbFocus"))
                            {
                                lbType.Items[6] = texts[1];
                            }
                            else if (texts[0].Equals("lbGobo1"))
                            {
                                lbType.Items[7] = texts[1];
                            }
                            else if (texts[0].Equals("lbGobo2"))
                            {
                                lbType.Items[8] = texts[1];
                            }
                            else if (texts[0].Equals("lbGobo1Rot"))
                            {
                                lbType.Items[9] = texts[1];
                            }
                            else if (texts[0].Equals("lbGobo2Rot"))
                            {
                                lbType.Items[10] = texts[1];
                            }
                            else if (texts[0].Equals("lbPrismRot"))
                            {
                                lbType.Items[11] = texts[1];
                            }
                            else if (texts[0].Equals("lbCyan"))
                            {
                                lbType.Items[12] = texts[1];
                            }
                            else if (texts[0].Equals("lbMagenta"))
                            {
                                lbType.Items[13] = texts[1];
                            }
                            else if (texts[0].Equals("lbYellow"))
                            {
                                lbType.Items[14] = texts[1];
                            }
                            else if (texts[0].Equals("lbPrism"))
                            {
                                lbType.Items[15] = texts[1];
                            }
                            else if (texts[0].Equals("lbFrost"))
                            {
                                lbType.Items[16] = texts[1];
                            }
                            else if (texts[0].Equals("lbRed"))
                            {
                                lbType.Items[17] = texts[1];
                            }
                            else if (texts[0].Equals("lbGreen"))
                            {
                                lbType.Items[18] = texts[1];
                            }
                            else if (texts[0].Equals("lbBlue"))
                            {
                                lbType.Items[19] = texts[1];
                            }
                            else if (texts[0].Equals("lbWhite"))
                            {
                                lbType.Items[20] = texts[1];
                            }
                            else if (texts[0].Equals("lbSpeed"))
                            {
                                lbType.Items[21] = texts[1];
                            }
                            else if (texts[0].Equals("lbFunction"))
                            {
                                lbType.Items[22] = texts[1];
                            }
                            else if (texts[0].Equals("Btn1A"))
                            {
                                // Each BtnNA/BtnNB pair fills two slots of the per-slot default
                                // captions, at slot 2(N-1) for A and 2(N-1)+1 for B. For example,
                                // Btn7B fills slot 13 and Btn20B fills slot 39, the last of the 40
                                // slots.
                                m_arsDefalutName[0] = texts[1];
                            }
                            else if (texts[0].Equals("Btn1B"))
                            {
                                m_arsDefalutName[1] = texts[1];
                            }
                            else if (texts[0].Equals("Btn2A"))
                            {
                                m_arsDefalutName[2] = texts[1];
                            }
                            else if (texts[0].Equals("Btn2B"))
                            {
                                m_arsDefalutName[3] = texts[1];
                            }
                            else if (texts[0].Equals("Btn3A"))
                            {
                                m_arsDefalutName[4] = texts[1];
                            }
                            else if (texts[0].Equals("Btn3B"))
                            {
                                m_arsDefalutName[5] = texts[1];
                            }
                            else if (texts[0].Equals("Btn4A"))
                            {
                                m_arsDefalutName[6] = texts[1];
                            }
                            else if (texts[0].Equals("Btn4B"))
                            {
                                m_arsDefalutName[7] = texts[1];
                            }
                            else if (texts[0].Equals("Btn5A"))
                            {
                                m_arsDefalutName[8] = texts[1];
                            }
                            else if (texts[0].Equals("Btn5B"))
                            {
                                m_arsDefalutName[9] = texts[1];
                            }
                            else if (texts[0].Equals("Btn6A"))
                            {
                                m_arsDefalutName[10] = texts[1];
                            }
                            else if (texts[0].Equals("Btn6B"))
                            {
                                m_arsDefalutName[11] = texts[1];
                            }
                            else if (texts[0].Equals("Btn7A"))
                            {
                                m_arsDefalutName[12] = texts[1];
                            }
                            else if (texts[0].Equals("Btn7B"))
                            {
                                m_arsDefalutName[13] = texts[1];
                            }
                            else if (texts[0].Equals("Btn8A"))
                            {
                                m_arsDefalutName[14] = texts[1];
                            }
                            else if (texts[0].Equals("Btn8B"))
                            {
                                m_arsDefalutName[15] = texts[1];
                            }
                            else if (texts[0].Equals("Btn9A"))
                            {
                                m_arsDefalutName[16] = texts[1];
                            }
                            else if (texts[0].Equals("Btn9B"))
                            {
                                m_arsDefalutName[17] = texts[1];
                            }
                            else if (texts[0].Equals("Btn10A"))
                            {
                                m_arsDefalutName[18] = texts[1];
                            }
                            else if (texts[0].Equals("Btn10B"))
                            {
                                m_arsDefalutName[19] = texts[1];
                            }
                            else if (texts[0].Equals("Btn11A"))
                            {
                                m_arsDefalutName[20] = texts[1];
                            }
                            else if (texts[0].Equals("Btn11B"))
                            {
                                m_arsDefalutName[21] = texts[1];
                            }
                            else if (texts[0].Equals("Btn12A"))
                            {
                                m_arsDefalutName[22] = texts[1];
                            }
                            else if (texts[0].Equals("Btn12B"))
                            {
                                m_arsDefalutName[23] = texts[1];
                            }
                            else if (texts[0].Equals("Btn13A"))
                            {
                                m_arsDefalutName[24] = texts[1];
                            }
                            else if (texts[0].Equals("Btn13B"))
                            {
                                m_arsDefalutName[25] = texts[1];
                            }
                            else if (texts[0].Equals("Btn14A"))
                            {
                                m_arsDefalutName[26] = texts[1];
                            }
                            else if (texts[0].Equals("Btn14B"))
                            {
                                m_arsDefalutName[27] = texts[1];
                            }
                            else if (texts[0].Equals("Btn15A"))
                            {
                                m_arsDefalutName[28] = texts[1];
                            }
                            else if (texts[0].Equals("Btn15B"))
                            {
                                m_arsDefalutName[29] = texts[1];
                            }
                            else if (texts[0].Equals("Btn16A"))
                            {
                                m_arsDefalutName[30] = texts[1];
                            }
                            else if (texts[0].Equals("Btn16B"))
                            {
                                m_arsDefalutName[31] = texts[1];
                            }
                            else if (texts[0].Equals("Btn17A"))
                            {
                                m_arsDefalutName[32] = texts[1];
                            }
                            else if (texts[0].Equals("Btn17B"))
                            {
                                m_arsDefalutName[33] = texts[1];
                            }
                            else if (texts[0].Equals("Btn18A"))
                            {
                                m_arsDefalutName[34] = texts[1];
                            }
                            else if (texts[0].Equals("Btn18B"))
                            {
                                m_arsDefalutName[35] = texts[1];
                            }
                            else if (texts[0].Equals("Btn19A"))
                            {
                                m_arsDefalutName[36] = texts[1];
                            }
                            else if (texts[0].Equals("Btn19B"))
                            {
                                m_arsDefalutName[37] = texts[1];
                            }
                            else if (texts[0].Equals("Btn20A"))
                            {
                                m_arsDefalutName[38] = texts[1];
                            }
                            else if (texts[0].Equals("Btn20B"))
                            {
                                m_arsDefalutName[39] = texts[1];
                            }
                            else if (texts[0].Equals("aIris"))
                            {
                                // The type names used as default slot names, with no generic
                                // entry. aIris at [0] therefore corresponds to lbType item 1.
                                m_arsASelTypeName[0] = texts[1];
                            }
                            else if (texts[0].Equals("aShutter"))
                            {
                                m_arsASelTypeName[1] = texts[1];
                            }
                            else if (texts[0].Equals("aColor1"))
                            {
                                m_arsASelTypeName[2] = texts[1];
                            }
                            else if (texts[0].Equals("aColor2"))
                            {
                                m_arsASelTypeName[3] = texts[1];
                            }
                            else if (texts[0].Equals("aZoom"))
                            {
                                m_arsASelTypeName[4] = texts[1];
                            }
                            else if (texts[0].Equals("aFocus"))
                            {
                                m_arsASelTypeName[5] = texts[1];
                            }
                            else if (texts[0].Equals("aGobo1"))
                            {
                                m_arsASelTypeName[6] = texts[1];
                            }
                            else if (texts[0].Equals("aGobo2"))
                            {
                                m_arsASelTypeName[7] = texts[1];
                            }
                            else if (texts[0].Equals("aGobo1Rot"))
                            {
                                m_arsASelTypeName[8] = texts[1];
                            }
                            else if (texts[0].Equals("aGobo2Rot"))
                            {
                                m_arsASelTypeName[9] = texts[1];
                            }
                            else if (texts[0].Equals("aPrismRot"))
                            {
                                m_arsASelTypeName[10] = texts[1];
                            }
                            else if (texts[0].Equals("aCyan"))
                            {
                                m_arsASelTypeName[11] = texts[1];
                            }
                            else if (texts[0].Equals("aMagenta"))
                            {
                                m_arsASelTypeName[12] = texts[1];
                            }
                            else if (texts[0].Equals("aYellow"))
                            {
                                m_arsASelTypeName[13] = texts[1];
                            }
                            else if (texts[0].Equals("aPrism"))
                            {
                                m_arsASelTypeName[14] = texts[1];
                            }
                            else if (texts[0].Equals("aFrost"))
                            {
                                m_arsASelTypeName[15] = texts[1];
                            }
                            else if (texts[0].Equals("aRed"))
                            {
                                m_arsASelTypeName[16] = texts[1];
                            }
                            else if (texts[0].Equals("aGreen"))
                            {
                                m_arsASelTypeName[17] = texts[1];
                            }
                            else if (texts[0].Equals("aBlue"))
                            {
                                m_arsASelTypeName[18] = texts[1];
                            }
                            else if (texts[0].Equals("aWhite"))
                            {
                                m_arsASelTypeName[19] = texts[1];
                            }
                            else if (texts[0].Equals("aSpeed"))
                            {
                                m_arsASelTypeName[20] = texts[1];
                            }
                            else if (texts[0].Equals("aFunction"))
                            {
                                m_arsASelTypeName[21] = texts[1];
                            }
                            else if (texts[0].Equals("unpatch"))
                            {
                                // The caption shown in a slot's DMX label while that slot has no
                                // coarse channel.
                                m_sUnPatch = texts[1];
                            }
                            else if (texts[0].Equals("Save"))
                            {
                                // This text is only stored in m_sSave. None of the controls shown
                                // here uses it.
                                m_sSave = texts[1];
                            }
                            else if (texts[0].Equals("gMacro"))
                            {
                                label2.Text = texts[1];
                            }
                            else if (texts[0].Equals("lMacLampOn"))
                            {
                                labMon.Text = texts[1];
                            }
                            else if (texts[0].Equals("lMacLampOff"))
                            {
                                labMOff.Text = texts[1];
                            }
                            else if (texts[0].Equals("lMacReset"))
                            {
                                labMReset.Text = texts[1];
                            }
                            else if (texts[0].Equals("lMacCh"))
                            {
                                labMCh.Text = texts[1];
                            }
                            else if (texts[0].Equals("lMacData"))
                            {
                                labMData.Text = texts[1];
                            }
                        }
                    }
                    // The file is closed once the whole file has been read, or in the catch below
                    // when a line fails. The reader is not closed separately.
                    fs.Close();
                }

            }
            catch (Exception ex)
            {
                // Any read or caption-assignment error ends the loading at that line and is shown
                // to the user. The method does not rethrow, so the language handler goes on with
                // partly updated tables.
                if (fs != null)
                {
                    fs.Close();
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Selects the start-up language by checking a radio button. This raises that button's
        /// CheckedChanged handler, which loads the texts and writes Setup.ini.
        /// </summary>
        private void PeEditor_Load(object sender, EventArgs e)
        {
            // m_Language is the code that the language handlers stored in Setup.ini on the last
            // run. Without that file, or with no number in it, English is used.
            m_Language = 0;
            if (File.Exists(Application.StartupPath + "\\Setup.ini"))
            {
                int.TryParse(File.ReadAllText(Application.StartupPath + "\\Setup.ini", System.Text.Encoding.Default).Trim(), out m_Language);
            }
            if (m_Language == 0)
            {
                this.Text = "Personality Editor";

                // In WinForms, setting Checked raises CheckedChanged only when the value actually
                // changes. If rbEnglish is already checked at design time, English.lan is not
                // loaded here.
                rbEnglish.Checked = true;
            }
            else if (m_Language == 1)
            {
                this.Text = "示范公司-R20灯库编辑器";
                // The Chinese path sets its title and checks rbChinese, which runs the Chinese
                // handler and stores code 1.
                rbChinese.Checked = true;
            }
        }

        /// <summary>
        /// The standard form disposal. When disposing is true, the components container is released
        /// before the base Form cleans up its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is null when the form holds no non-visual components, and disposing is
            // false when this is called from a finalizer. Managed components are released only in
            // the explicit case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
