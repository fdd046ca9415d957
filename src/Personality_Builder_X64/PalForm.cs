/*
 * Edits a list of palette tables held as CFPalette objects: picking a table in lbPalette loads its
 * channels and rows into the grid. The grid has a number column at index 0, a name column at index
 * 1, and one byte column per assigned channel from index 2 on. Each table's m_arPal and m_arName
 * hold one entry per row, and m_arVal holds the channel values row by row. lbDMXNO and
 * m_arbyDMXList stay index for index and list the fixture channels the current table does not use
 * yet, so adding, removing or swapping a channel moves it between the two sides. After most grid
 * edits fnWriteDMXPro rebuilds m_arVal from the grid, so grid rows must stay in the same order as
 * m_arPal.
 */
using DataGridViewNumericUpDownElements;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Personality_Builder_X64
{
    public class PalForm : Form
    {
        /// <summary>
        /// The table being edited. It is set on list selection and shared by every grid and channel
        /// handler.
        /// </summary>
        public CFPalette m_palCur;
        /// <summary>
        /// All tables, in the same order as the lbPalette items; each table's m_iIndex is its
        /// position here.
        /// </summary>
        public ArrayList m_arpalList;
        /// <summary>
        /// Fixture channel numbers as boxed bytes, never filled here and read in parallel with
        /// m_arsDMX by index.
        /// </summary>
        public ArrayList m_arbyDMX;
        public ArrayList m_arsDMX;
        /// <summary>
        /// The channels offered in lbDMXNO, kept index for index with its items.
        /// </summary>
        public ArrayList m_arbyDMXList;

        /// <summary>
        /// When false, lbPalette_SelectedIndexChanged does nothing; it is cleared only while the
        /// name editor rewrites a list item.
        /// </summary>
        bool m_blbPalette;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnSwop;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPalName;
        private System.Windows.Forms.Button btnRemoveDMXNO;
        private System.Windows.Forms.TextBox tbPaletteName;
        private System.Windows.Forms.Button btnAddDMXNO;
        private System.Windows.Forms.ListBox lbDMXNO;
        private System.Windows.Forms.ImageList imageList1;
        public System.Windows.Forms.Button btnDelAction;
        public System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.DataGridView dgvActionList;
        public System.Windows.Forms.Label label4;
        public System.Windows.Forms.Label label2;
        public System.Windows.Forms.Label label3;
        public System.Windows.Forms.Label labPalList;
        public System.Windows.Forms.ListBox lbPalette;
        public System.Windows.Forms.Button btnNew;
        public System.Windows.Forms.Button btnDelete;

        public PalForm()
        {
            InitializeComponent();
            m_arbyDMX = new System.Collections.ArrayList();
            m_arpalList = new System.Collections.ArrayList();
            m_arsDMX = new System.Collections.ArrayList();
            m_arbyDMXList = new System.Collections.ArrayList();
            m_blbPalette = true;

            // Rows[0] is the grid's new-row placeholder, the only row at this point.
            dgvActionList.Rows[0].Height = 35;

            // Inserted at index 0 ahead of the designer's Name column, giving the layout every
            // handler assumes: 0 number, 1 name, 2 onward channels. The column is read-only; rows
            // unlock their own cells.
            DataGridViewNumericUpDownColumn column = new DataGridViewNumericUpDownColumn();
            column.HeaderText = "NO.";
            column.ReadOnly = true;
            column.Maximum = 255;
            dgvActionList.Columns.Insert(0, column);
        }
        

        private void lbPalette_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The flag is false only while tbPaletteName_TextChanged replaces a list item, so that
            // change never reloads the grid.
            if (m_blbPalette)
            {
                if (lbPalette.SelectedIndex >= 0)
                {
                    m_palCur = (CFPalette)m_arpalList[lbPalette.SelectedIndex];

                    // The editing controls start disabled and are enabled once, on the first
                    // selection.
                    if (tbPaletteName.Enabled == false)
                    {
                        tbPaletteName.Enabled = true;
                        lbDMXNO.Enabled = true;
                        btnAddDMXNO.Enabled = true;
                        btnRemoveDMXNO.Enabled = true;
                        btnSwop.Enabled = true;
                        dgvActionList.Enabled = true;

                        btnDelAction.Enabled = true;
                    }
                    tbPaletteName.Text = m_palCur.m_sName;
                    // fnSetDMXList must run first, because it rebuilds the columns that the rows
                    // added next are filled into.
                    fnSetDMXList();
                    fnSetDataGridViewCellEnable();
                }
                else
                {
                    tbPaletteName.Enabled = false;
                    tbPaletteName.Text = "";
                    lbDMXNO.Enabled = false;
                    lbDMXNO.Items.Clear();

                    btnAddDMXNO.Enabled = false;
                    btnRemoveDMXNO.Enabled = false;
                    btnSwop.Enabled = false;
                    dgvActionList.Enabled = false;
                    dgvActionList.Rows.Clear();
                    // Removes column 2 repeatedly until only the number and name columns remain;
                    // the loop body is empty.
                    for (int i = 2; i < dgvActionList.Columns.Count; dgvActionList.Columns.RemoveAt(i)) ;
                    btnDelAction.Enabled = false;
                }
            }
        }

        void fnSetDMXList()
        {
            m_arbyDMXList.Clear();
            lbDMXNO.Items.Clear();
            byte byCH;
            byte byPal;
            bool bAdd;

            // Offers each fixture channel that the table does not already use. Example: fixture
            // channels 1, 2, 3 and table channels {2} give list items for 1 and 3, and
            // m_arbyDMXList {1, 3}.
            for(int i=0;i<m_arbyDMX.Count;i++)
            {
                byCH = (byte)m_arbyDMX[i];
                bAdd = true;

                for(int j=0;j<m_palCur.m_arDMX.Count;j++)
                {
                    byPal = (byte)m_palCur.m_arDMX[j];
                    if(byCH == byPal)
                    {
                        bAdd = false;
                        break;
                    }
                }

                if (bAdd)
                {
                    lbDMXNO.Items.Add(byCH + ":" + (string)m_arsDMX[i]);
                    m_arbyDMXList.Add(byCH);
                }
            }

            #region Current Palette DMX to DataGridView Header
            dgvActionList.Rows.Clear();
            for (int i = 2; i < dgvActionList.Columns.Count; dgvActionList.Columns.RemoveAt(i)) ;

            // Adds one column per table channel, in table order. Because of the break, j stops at
            // the matching fixture index, so m_arsDMX[j] is the channel's name. A channel absent
            // from the fixture gets a red header starting "Not Found", which the remove and swap
            // handlers check for.
            for(int i=0;i<m_palCur.m_arDMX.Count;i++)
            {
                byCH = (byte)m_palCur.m_arDMX[i];
                bAdd = true;

                int j;
                for (j = 0; j < m_arbyDMX.Count; j++)
                {
                    byPal = (byte)m_arbyDMX[j];
                    if (byCH == byPal)
                    {
                        bAdd = false;
                        break;
                    }
                }

                DataGridViewNumericUpDownColumn column = new DataGridViewNumericUpDownColumn();
                if (bAdd)
                {
                    column.HeaderText = "Not Found : " + byCH.ToString();
                    column.DefaultCellStyle.BackColor = System.Drawing.Color.Red;
                    column.DefaultCellStyle.ForeColor = System.Drawing.Color.White;
                }
                else
                {
                    column.HeaderText = byCH + ":" + (string)m_arsDMX[j];
                }
                // Columns are created read-only; fnSetDataGridViewCellEnable unlocks the cells of
                // each loaded row.
                column.ReadOnly = true;
                column.Maximum = 255;
                dgvActionList.Columns.Add(column);
            }
            #endregion
        }


        void fnSetDataGridViewCellEnable()
        {
            // Rebuilds rows from the table's parallel lists. The value of row i, channel j is
            // m_arVal[i * Num + j]; with 3 channels, row 1 channel 2 reads index 5.
            int Num = m_palCur.m_arDMX.Count;
            for (int i = 0; i < m_palCur.m_arPal.Count; i++)
            {
                object[] obj = new object[m_palCur.m_arDMX.Count + 2];
                obj[0] = (byte)m_palCur.m_arPal[i];
                obj[1] = (string)m_palCur.m_arName[i];
                byte btVal;
                for (int j = 0; j < Num; j++)
                {
                    btVal = (byte)m_palCur.m_arVal[i * Num + j];
                    obj[j + 2] = btVal;
                }
                dgvActionList.Rows.Add(obj);

                // Unlocks every cell of the loaded row, so existing rows are editable in all
                // columns.
                for (int j = 0; j < dgvActionList.Columns.Count; j++)
                {
                    dgvActionList.Rows[i].Cells[j].ReadOnly = false;
                }
            }

            // With no channels the number and name columns are locked, so rows can be entered only
            // after at least one channel is assigned.
            if (m_palCur.m_arDMX.Count == 0)
            {
                dgvActionList.Columns[0].ReadOnly = true;
                dgvActionList.Columns[1].ReadOnly = true;
            }
            else
            {
                dgvActionList.Columns[0].ReadOnly = false;
                dgvActionList.Columns[1].ReadOnly = false;
            }
            // The placeholder is locked as RowsAdded locks it: Mono raises no RowsAdded for it when
            // the table has no rows, and opening the name column above opens its name cell.
            dgvActionList_RowsAdded(dgvActionList, new DataGridViewRowsAddedEventArgs(dgvActionList.NewRowIndex, 1));
        }

        private void btnAddDMXNO_Click(object sender, EventArgs e)
        {
            if (lbDMXNO.SelectedIndex >= 0)
            {
                int index = lbDMXNO.SelectedIndex;
                // The selection is cleared before the item is removed below; index keeps the
                // position.
                lbDMXNO.SelectedIndex = -1;
                byte byCH = (byte)m_arbyDMXList[index];
                m_palCur.m_arDMX.Add(byCH);

                DataGridViewNumericUpDownColumn newColumn = new DataGridViewNumericUpDownColumn();
                string sTem = "";
                // Looks up the channel's name. The last matching fixture entry wins, and sTem
                // stays empty if none matches.
                for (int i = 0; i < m_arbyDMX.Count; i++)
                {
                    if (byCH == (byte)m_arbyDMX[i])
                    {
                        sTem = (string)m_arsDMX[i];
                    }
                }

                m_arbyDMXList.RemoveAt(index);
                lbDMXNO.Items.RemoveAt(index);

                newColumn.HeaderText = byCH.ToString() + ":" + sTem;
                newColumn.Maximum = 255;
                newColumn.ReadOnly = true;

                // Mono leaves the placeholder out of a new column while the current cell is in it,
                // as it is after a typed row, so the current cell is let go first.
                dgvActionList.CurrentCell = null;
                dgvActionList.Columns.Add(newColumn);
                // As when a table with channels is selected, the number and name columns open
                // (a locked column keeps its cells locked under Mono).
                dgvActionList.Columns[0].ReadOnly = false;
                dgvActionList.Columns[1].ReadOnly = false;
                // Opening the name column opens the placeholder's name cell too, so it is locked again.
                dgvActionList_RowsAdded(dgvActionList, new DataGridViewRowsAddedEventArgs(dgvActionList.NewRowIndex, 1));

                // m_arDMX.Count was already increased, so Count + 1 is the new column's index: a
                // table going from 2 to 3 channels fills column 4. Rows with a number get 0 in the
                // new cell. Rows without one, such as the placeholder, keep the cell empty and
                // locked.
                for (int j = 0; j < dgvActionList.Rows.Count; j++)
                {
                    if (dgvActionList.Rows[j].Cells[0].ReadOnly)
                        dgvActionList.Rows[j].Cells[0].ReadOnly = false;
                    if (dgvActionList.Rows[j].Cells[0].Value == null)
                    {
                        if (dgvActionList.Rows[j].Cells[m_palCur.m_arDMX.Count + 1].Value != null)
                        {
                            dgvActionList.Rows[j].Cells[m_palCur.m_arDMX.Count + 1].Value = null;
                        }
                        dgvActionList.Rows[j].Cells[m_palCur.m_arDMX.Count + 1].ReadOnly = true;
                    }
                    else
                    {
                        dgvActionList.Rows[j].Cells[m_palCur.m_arDMX.Count + 1].ReadOnly = false;
                        dgvActionList.Rows[j].Cells[m_palCur.m_arDMX.Count + 1].Value = (byte)0;
                    }
                }
                // Rebuilds m_arVal at the new width, so each numbered row now holds one more
                // value.
                fnWriteDMXPro();
            }
        }

        /// <summary>
        /// Rebuilds m_arVal from the grid row by row, reading channel columns 2 onward. Rows with
        /// an empty number cell, the placeholder included, are skipped. Each channel cell of a
        /// numbered row must hold a value byte.Parse accepts, 0 to 255.
        /// </summary>
        void fnWriteDMXPro()
        {
            m_palCur.m_arVal.Clear();
            byte btVal;
            for (int i = 0; i < dgvActionList.Rows.Count; i++)
            {
                if (dgvActionList.Rows[i].Cells[0].Value != null)
                {
                    for (int j = 0; j < m_palCur.m_arDMX.Count; j++)
                    {
                        btVal = byte.Parse(dgvActionList.Rows[i].Cells[j + 2].Value.ToString());
                        m_palCur.m_arVal.Add(btVal);
                    }
                }
            }
        }

        private void btnRemoveDMXNO_Click(object sender, EventArgs e)
        {
            if (dgvActionList.SelectedCells.Count > 0)
            {
                byte byVal;

                int indexColumn = dgvActionList.SelectedCells[0].ColumnIndex;

                // Only channel columns, index 2 onward, can be removed; the column index minus 2
                // is the channel's place in m_arDMX.
                if (indexColumn > 1)
                {
                    byVal = (byte)m_palCur.m_arDMX[indexColumn - 2];

                    // A Not Found channel is not part of the fixture, so it is dropped instead of
                    // returned to the list. Known channels go to the end of the list, not back to
                    // their old place.
                    if (dgvActionList.Columns[indexColumn].HeaderText.StartsWith("Not Found") == false)
                    {
                        m_arbyDMXList.Add(byVal);

                        for (int i = 0; i < m_arbyDMX.Count; i++)
                        {
                            if ((byte)m_arbyDMX[i] == byVal)
                            {
                                lbDMXNO.Items.Add(byVal.ToString() + ":" + (string)m_arsDMX[i]);
                                break;
                            }
                        }
                    }
                    dgvActionList.Columns.RemoveAt(indexColumn);

                    m_palCur.m_arDMX.RemoveAt(indexColumn - 2);

                    // Values are cleared and rebuilt from the remaining columns so the row width
                    // matches the new channel count.
                    m_palCur.m_arVal.Clear();

                    // With no channels left all rows go, with their numbers and names. Rows[0] is
                    // then the placeholder, whose number and name cells are locked as in
                    // fnSetDataGridViewCellEnable.
                    if (m_palCur.m_arDMX.Count == 0)
                    {
                        dgvActionList.Rows.Clear();
                        m_palCur.m_arPal.Clear();
                        m_palCur.m_arName.Clear();
                        dgvActionList.Rows[0].Cells[0].ReadOnly = true;
                        dgvActionList.Rows[0].Cells[1].ReadOnly = true;
                        return;
                    }

                    fnWriteDMXPro();

                    return;
                }
                return;
            }
            else
            {

                return;
            }
        }

        private void btnSwop_Click(object sender, EventArgs e)
        {
            // Replaces the channel of the selected column with the channel selected in lbDMXNO,
            // and needs both selections. Column values are kept and the channel count stays the
            // same, so m_arVal is not rebuilt.
            if (lbDMXNO.SelectedIndex >= 0)
            {
                if (dgvActionList.SelectedCells.Count > 0)
                {
                    byte byVal;
                    byte byOldVal;

                    int indexColumn = dgvActionList.SelectedCells[0].ColumnIndex;
                    if (indexColumn < 2)
                        return;

                    int indexLB;

                    if (indexColumn > 0)
                    {
                        byOldVal = (byte)m_palCur.m_arDMX[indexColumn - 2];

                        // A Not Found column loses its red background and white text, and its old
                        // channel is dropped. Any other old channel is appended to the list, which
                        // leaves the selected index unchanged for the read below.
                        if (dgvActionList.Columns[indexColumn].HeaderText.StartsWith("Not Found"))
                        {
                            dgvActionList.Columns[indexColumn].DefaultCellStyle.BackColor = dgvActionList.DefaultCellStyle.BackColor;
                            dgvActionList.Columns[indexColumn].DefaultCellStyle.ForeColor = dgvActionList.DefaultCellStyle.ForeColor;
                        }
                        else
                        {
                            m_arbyDMXList.Add(byOldVal);

                            for (int i = 0; i < m_arbyDMX.Count; i++)
                            {
                                if ((byte)m_arbyDMX[i] == byOldVal)
                                {
                                    lbDMXNO.Items.Add(byOldVal.ToString() + ":" + (string)m_arsDMX[i]);
                                    break;
                                }
                            }
                        }
                    }

                    indexLB = lbDMXNO.SelectedIndex;
                    lbDMXNO.SelectedIndex = -1;
                    byVal = (byte)m_arbyDMXList[indexLB];

                    // The new channel takes the old one's place in m_arDMX, keeping the column
                    // order.
                    m_palCur.m_arDMX[indexColumn - 2] = byVal;


                    string sTem = "";
                    for (int i = 0; i < m_arbyDMX.Count; i++)
                    {
                        if (byVal == (byte)m_arbyDMX[i])
                        {
                            sTem = (string)m_arsDMX[i];
                        }
                    }

                    m_arbyDMXList.RemoveAt(indexLB);
                    lbDMXNO.Items.RemoveAt(indexLB);

                    dgvActionList.Columns[indexColumn].HeaderText = byVal.ToString() + ":" + sTem;
                }
            }
        }

        /// <summary>
        /// Locks every cell after the number column in the last row, the new-row placeholder, so a
        /// row starts with its number. dgvActionList_CellEndEdit unlocks the rest once a number is
        /// entered.
        /// </summary>
        private void dgvActionList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            for (int i = 1; i < dgvActionList.Columns.Count; i++)
            {
                dgvActionList.Rows[dgvActionList.Rows.Count - 1].Cells[i].ReadOnly = true;
            }
        }

        private void dgvActionList_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Mono ends an edit in the new-row placeholder before it adds the row, and then adds the
            // next placeholder without RowsAdded; both are taken up once the row is there.
            if (dgvActionList.Rows[e.RowIndex].IsNewRow)
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    if (e.RowIndex < dgvActionList.Rows.Count && !dgvActionList.Rows[e.RowIndex].IsNewRow)
                    {
                        dgvActionList_RowsAdded(dgvActionList, new DataGridViewRowsAddedEventArgs(dgvActionList.NewRowIndex, 1));
                        dgvActionList_CellEndEdit(sender, e);
                    }
                });
                return;
            }
            // Number column: entering a number opens the rest of the row and resets the name cell
            // to empty. It puts 0 only in channel cells that were still locked, so existing values
            // stay.
            if (e.ColumnIndex == 0)
            {
                if (dgvActionList.Rows[e.RowIndex].Cells[0].Value != null)
                {
                    dgvActionList.Rows[e.RowIndex].Cells[1].ReadOnly = false;
                    dgvActionList.Rows[e.RowIndex].Cells[1].Value = "";

                    for (int i = 2; i < dgvActionList.Columns.Count; i++)
                    {
                        if (dgvActionList.Rows[e.RowIndex].Cells[i].ReadOnly)
                        {
                            dgvActionList.Rows[e.RowIndex].Cells[i].ReadOnly = false;
                            dgvActionList.Rows[e.RowIndex].Cells[i].Value = (byte)(0);
                        }
                    }

                    // Grid rows match m_arPal by index. A row past its end is newly entered and
                    // gets a number and an empty name appended.
                    if (e.RowIndex < m_palCur.m_arPal.Count)
                    {
                        m_palCur.m_arPal[e.RowIndex] = byte.Parse(dgvActionList.Rows[e.RowIndex].Cells[0].Value.ToString());
                    }
                    else
                    {
                        m_palCur.m_arPal.Add(byte.Parse(dgvActionList.Rows[e.RowIndex].Cells[0].Value.ToString()));
                        m_palCur.m_arName.Add("");
                    }

                    fnWriteDMXPro();
                }
            }
            else if (e.ColumnIndex == 1)
            {
                string sTem = dgvActionList.Rows[e.RowIndex].Cells[1].Value.ToString();
                int iSize = 0;
                // Name column: ; " and ' become _, and the name is cut to 32 size units, where
                // characters above 255 count 2.
                if (sTem.Contains(";") || sTem.Contains("\"") || sTem.Contains("'"))
                {
                    sTem = sTem.Replace(';', '_');
                    sTem = sTem.Replace('"', '_');
                    sTem = sTem.Replace('\'', '_');
                }

                // The cut keeps the characters before the one that passes 32. Example: 32 ASCII
                // characters fit and a 33rd is dropped; 31 ASCII characters plus one character
                // above 255 make 33, so that character is dropped.
                for (int i = 0; i < sTem.Length; i++)
                {
                    if (sTem[i] > 255)
                        iSize += 2;
                    else
                        iSize++;
                    if (iSize > 32)
                    {
                        sTem = sTem.Substring(0, i);
                        MessageBox.Show("String length must be less then 32");
                        break;
                    }
                }
                dgvActionList.Rows[e.RowIndex].Cells[1].Value = sTem;

                // Insert then remove replaces the entry at RowIndex, so the row must already have
                // a name entry; entering a number adds one.
                m_palCur.m_arName.Insert(e.RowIndex, sTem);
                m_palCur.m_arName.RemoveAt(e.RowIndex + 1);
            }
            else
            {
                // Channel column: writes the parsed byte straight into m_arVal at row * channel
                // count + column - 2. With 3 channels, row 1 column 4 is index 5.
                m_palCur.m_arVal[(e.RowIndex * m_palCur.m_arDMX.Count) + e.ColumnIndex - 2] = byte.Parse(dgvActionList.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
            }
        }

        private void btnDelAction_Click(object sender, EventArgs e)
        {
            if (dgvActionList.SelectedCells.Count > 0)
            {
                int rowIndex = dgvActionList.SelectedCells[0].RowIndex;
                // Only numbered rows have entries in m_arPal and m_arName, so the placeholder and
                // unnumbered rows are ignored.
                if (dgvActionList.Rows[rowIndex].Cells[0].Value != null)
                {
                    dgvActionList.Rows.RemoveAt(rowIndex);

                    m_palCur.m_arPal.RemoveAt(rowIndex);
                    m_palCur.m_arName.RemoveAt(rowIndex);
                    // The grid row is already gone, so rebuilding m_arVal drops its values.
                    fnWriteDMXPro();
                }
            }
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            CFPalette palette = new CFPalette();
            palette.m_arDMX = new ArrayList();
            palette.m_arName = new ArrayList();
            palette.m_arPal = new ArrayList();
            palette.m_arVal = new ArrayList();
            palette.m_sName = "NEW_PFTABLE";

            // m_iIndex is the table's position in both lbPalette and m_arpalList. Selecting it
            // raises SelectedIndexChanged, which loads the empty table.
            palette.m_iIndex = lbPalette.Items.Count;

            m_arpalList.Add(palette);
            lbPalette.Items.Add(palette.m_sName);
            lbPalette.SelectedIndex = palette.m_iIndex;
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lbPalette.SelectedIndex >= 0)
            {
                int removeIndex = lbPalette.SelectedIndex;
                // Clearing the selection first runs the deselect branch of
                // lbPalette_SelectedIndexChanged, which disables and empties the editor before the
                // item goes.
                lbPalette.SelectedIndex = -1;

                lbPalette.Items.RemoveAt(removeIndex);
                m_arpalList.RemoveAt(removeIndex);

                // Tables after the removed one move up one place, so their m_iIndex is renumbered
                // to match.
                for (int i = removeIndex; i < m_arpalList.Count; i++)
                {
                    CFPalette palette = (CFPalette)m_arpalList[i];
                    palette.m_iIndex = i;
                    m_arpalList[i] = palette;
                }
            }
        }

        private void tbPaletteName_TextChanged(object sender, EventArgs e)
        {
            int iSize = 0;

            // The index check skips a table whose position is past the list box's end.
            if (m_palCur.m_iIndex < lbPalette.Items.Count)
            {
                // Setting Text inside this handler raises TextChanged again, so the nested call
                // runs on the cleaned or shortened text. The same 32-unit rule as the grid's name
                // column applies.
                if (tbPaletteName.Text.Contains(";") || tbPaletteName.Text.Contains("\"") || tbPaletteName.Text.Contains("'"))
                {
                    tbPaletteName.Text = tbPaletteName.Text.Replace(';', '_');
                    tbPaletteName.Text = tbPaletteName.Text.Replace('"', '_');
                    tbPaletteName.Text = tbPaletteName.Text.Replace('\'', '_');
                }
                for (int i = 0; i < tbPaletteName.Text.Length; i++)
                {
                    if (tbPaletteName.Text[i] > 255)
                        iSize += 2;
                    else
                        iSize++;
                    if (iSize > 32)
                    {
                        tbPaletteName.Text = tbPaletteName.Text.Substring(0, i);
                        MessageBox.Show("String length must be less then 32");
                        break;
                    }
                }

                m_palCur.m_sName = tbPaletteName.Text;
                // The flag stops lbPalette_SelectedIndexChanged from reloading the table while its
                // list item text is replaced.
                m_blbPalette = false;
                lbPalette.Items[m_palCur.m_iIndex] = m_palCur.m_sName;
                m_blbPalette = true;

                // Assigning Text moves the caret to the start, so it is put back at the end and
                // typing can continue.
                tbPaletteName.SelectionStart = tbPaletteName.Text.Length;

                // Updates the entry in m_arpalList as well, found at the table's m_iIndex.
                CFPalette palette = (CFPalette)m_arpalList[m_palCur.m_iIndex];
                palette.m_sName = m_palCur.m_sName;
                m_arpalList[m_palCur.m_iIndex] = palette;
            }
        }


        /// <summary>
        /// Empties the table list and the editor, leaving only the number and name columns.
        /// m_palCur must be set, since its m_iIndex is reset here.
        /// </summary>
        public void fnClearAll()
        {
            m_arpalList.Clear();
            m_palCur.m_iIndex = 0;
            lbPalette.Items.Clear();
            lbDMXNO.Items.Clear();
            tbPaletteName.Text = "";
            dgvActionList.Rows.Clear();
            if (dgvActionList.Columns.Count > 2)
            {
                for (; dgvActionList.Columns.Count > 2; dgvActionList.Columns.RemoveAt(2)) ;
            }
        }

        /// <summary>
        /// Appends a table to both lists without selecting it. The table's m_iIndex is left as
        /// given and must equal its new position, since the name editor uses it as the index into
        /// both lists.
        /// </summary>
        public void fnAddPTable(CFPalette _palette)
        {
            lbPalette.Items.Add(_palette.m_sName);
            m_arpalList.Add(_palette);
        }

        private void dgvActionList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The grid gets only the Name column here, and the editing controls
        /// start disabled until a table is selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnDelAction = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnSwop = new System.Windows.Forms.Button();
            this.dgvActionList = new System.Windows.Forms.DataGridView();
            this.colPalName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnRemoveDMXNO = new System.Windows.Forms.Button();
            this.tbPaletteName = new System.Windows.Forms.TextBox();
            this.btnAddDMXNO = new System.Windows.Forms.Button();
            this.lbDMXNO = new System.Windows.Forms.ListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.labPalList = new System.Windows.Forms.Label();
            this.lbPalette = new System.Windows.Forms.ListBox();
            this.btnNew = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvActionList)).BeginInit();
            this.SuspendLayout();
            // 
            // btnDelAction
            // 
            this.btnDelAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDelAction.Enabled = false;
            this.btnDelAction.Location = new System.Drawing.Point(227, 372);
            this.btnDelAction.Name = "btnDelAction";
            this.btnDelAction.Size = new System.Drawing.Size(146, 40);
            this.btnDelAction.TabIndex = 85;
            this.btnDelAction.Text = "Delete Palette";
            this.btnDelAction.UseVisualStyleBackColor = true;
            this.btnDelAction.Click += new System.EventHandler(this.btnDelAction_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.BackColor = System.Drawing.Color.Silver;
            this.groupBox1.Controls.Add(this.btnSwop);
            this.groupBox1.Controls.Add(this.dgvActionList);
            this.groupBox1.Controls.Add(this.btnDelAction);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnRemoveDMXNO);
            this.groupBox1.Controls.Add(this.tbPaletteName);
            this.groupBox1.Controls.Add(this.btnAddDMXNO);
            this.groupBox1.Controls.Add(this.lbDMXNO);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(170, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(680, 422);
            this.groupBox1.TabIndex = 93;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Edit Palette Table";
            // 
            // btnSwop
            // 
            this.btnSwop.Enabled = false;
            this.btnSwop.Location = new System.Drawing.Point(165, 198);
            this.btnSwop.Name = "btnSwop";
            this.btnSwop.Size = new System.Drawing.Size(55, 55);
            this.btnSwop.TabIndex = 88;
            this.btnSwop.Text = "<<\r\n>>";
            this.btnSwop.UseVisualStyleBackColor = true;
            this.btnSwop.Click += new System.EventHandler(this.btnSwop_Click);
            // 
            // dgvActionList
            // 
            this.dgvActionList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvActionList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvActionList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPalName});
            this.dgvActionList.Enabled = false;
            this.dgvActionList.Location = new System.Drawing.Point(227, 84);
            this.dgvActionList.MultiSelect = false;
            this.dgvActionList.Name = "dgvActionList";
            this.dgvActionList.RowTemplate.Height = 35;
            this.dgvActionList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvActionList.Size = new System.Drawing.Size(442, 281);
            this.dgvActionList.TabIndex = 87;
            this.dgvActionList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvActionList_CellContentClick);
            this.dgvActionList.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvActionList_CellEndEdit);
            this.dgvActionList.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgvActionList_RowsAdded);
            // 
            // colPalName
            // 
            this.colPalName.HeaderText = "Name";
            this.colPalName.Name = "colPalName";
            this.colPalName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colPalName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(224, 62);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(83, 12);
            this.label4.TabIndex = 78;
            this.label4.Text = "Palette Table";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(113, 12);
            this.label2.TabIndex = 71;
            this.label2.Text = "Palette Table Name";
            // 
            // btnRemoveDMXNO
            // 
            this.btnRemoveDMXNO.Enabled = false;
            this.btnRemoveDMXNO.Location = new System.Drawing.Point(165, 141);
            this.btnRemoveDMXNO.Name = "btnRemoveDMXNO";
            this.btnRemoveDMXNO.Size = new System.Drawing.Size(55, 55);
            this.btnRemoveDMXNO.TabIndex = 77;
            this.btnRemoveDMXNO.Text = "<<";
            this.btnRemoveDMXNO.UseVisualStyleBackColor = true;
            this.btnRemoveDMXNO.Click += new System.EventHandler(this.btnRemoveDMXNO_Click);
            // 
            // tbPaletteName
            // 
            this.tbPaletteName.Enabled = false;
            this.tbPaletteName.Location = new System.Drawing.Point(154, 26);
            this.tbPaletteName.Name = "tbPaletteName";
            this.tbPaletteName.Size = new System.Drawing.Size(139, 21);
            this.tbPaletteName.TabIndex = 72;
            this.tbPaletteName.TextChanged += new System.EventHandler(this.tbPaletteName_TextChanged);
            // 
            // btnAddDMXNO
            // 
            this.btnAddDMXNO.Enabled = false;
            this.btnAddDMXNO.Location = new System.Drawing.Point(166, 84);
            this.btnAddDMXNO.Name = "btnAddDMXNO";
            this.btnAddDMXNO.Size = new System.Drawing.Size(55, 55);
            this.btnAddDMXNO.TabIndex = 76;
            this.btnAddDMXNO.Text = ">>";
            this.btnAddDMXNO.UseVisualStyleBackColor = true;
            this.btnAddDMXNO.Click += new System.EventHandler(this.btnAddDMXNO_Click);
            // 
            // lbDMXNO
            // 
            this.lbDMXNO.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lbDMXNO.Enabled = false;
            this.lbDMXNO.FormattingEnabled = true;
            this.lbDMXNO.ItemHeight = 12;
            this.lbDMXNO.Location = new System.Drawing.Point(9, 84);
            this.lbDMXNO.Name = "lbDMXNO";
            this.lbDMXNO.Size = new System.Drawing.Size(150, 316);
            this.lbDMXNO.TabIndex = 73;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 62);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 74;
            this.label3.Text = "DMX List";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(1, 32);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // labPalList
            // 
            this.labPalList.AutoSize = true;
            this.labPalList.Location = new System.Drawing.Point(11, 9);
            this.labPalList.Name = "labPalList";
            this.labPalList.Size = new System.Drawing.Size(113, 12);
            this.labPalList.TabIndex = 90;
            this.labPalList.Text = "Palette Table List";
            // 
            // lbPalette
            // 
            this.lbPalette.FormattingEnabled = true;
            this.lbPalette.ItemHeight = 12;
            this.lbPalette.Location = new System.Drawing.Point(14, 30);
            this.lbPalette.Name = "lbPalette";
            this.lbPalette.Size = new System.Drawing.Size(138, 280);
            this.lbPalette.TabIndex = 89;
            this.lbPalette.SelectedIndexChanged += new System.EventHandler(this.lbPalette_SelectedIndexChanged);
            // 
            // btnNew
            // 
            this.btnNew.BackColor = System.Drawing.Color.RoyalBlue;
            this.btnNew.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnNew.ForeColor = System.Drawing.Color.White;
            this.btnNew.Location = new System.Drawing.Point(11, 335);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(141, 45);
            this.btnNew.TabIndex = 91;
            this.btnNew.Text = "New Palette";
            this.btnNew.UseVisualStyleBackColor = false;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.BackColor = System.Drawing.Color.RoyalBlue;
            this.btnDelete.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDelete.ForeColor = System.Drawing.Color.White;
            this.btnDelete.Location = new System.Drawing.Point(11, 386);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(141, 45);
            this.btnDelete.TabIndex = 92;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = false;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // PalForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(860, 440);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labPalList);
            this.Controls.Add(this.lbPalette);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.btnDelete);
            this.Name = "PalForm";
            this.Text = "Palette";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvActionList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
