/*
 * Edits a chain of consecutive byte ranges in a grid whose columns are low (0), high (1), display
 * text (2) and formula (3); the constructor inserts the two numeric columns in front of the
 * designer's text columns. A row's low is never typed: it is 0 for the first row and the previous
 * row's high plus one after that, and the end-of-edit and rows-removed handlers keep it in step. A
 * row whose high is 255 closes the chain, and rows after it are locked. Callers fill the grid from
 * a list with fnOpenRange and read it back with fnSaveRange. Closing the window only hides it, so
 * the same instance serves both calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace PersonalityEditor
{
    public partial class RangeEdit : Form
    {
        // 构造函数
        public RangeEdit()
        {
            // 255 is the top of the byte range and becomes the Maximum of both numeric columns.
            int intRange=255;
            InitializeComponent();

            // Row 0 is the grid's new-row placeholder, which already exists because the designer
            // added the display and formula columns.
            dgvActionList.Rows[0].Height = 35;          // 设定行高
            DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn column = new DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn();
            column.HeaderText = "高值";
            column.ReadOnly = false;
            column.Maximum = intRange;
            dgvActionList.Columns.Insert(0, column);

            column = new DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn();
            column.HeaderText = "低值";
            column.ReadOnly = false;
            column.Maximum = intRange;
            // Inserting at index 0 twice puts low before high, which gives the column order that
            // every handler indexes by number.
            dgvActionList.Columns.Insert(0, column);
            dgvActionList.Rows[0].Cells[0].Value = (byte)0;                             // 第一列的值为最小值0
            // Until a high is entered, only the high cell accepts input; display and formula are
            // locked here. Rows lock and open their own display and formula cells, so the
            // designer's read-only columns are opened: under Mono they would keep every cell locked.
            dgvActionList.Rows[0].Cells[0].ReadOnly = true;
            dgvActionList.Rows[0].Cells[1].ReadOnly = false;
            dgvActionList.Rows[0].Cells[2].ReadOnly = true;
            dgvActionList.Rows[0].Cells[3].ReadOnly = true;
            colDisplay.ReadOnly = false;
            colFormula.ReadOnly = false;
        }

        // 重载Dispose方法用来释放所有组件。
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        // 关闭窗口时，不做关闭，隐藏窗口
        private void RangeEdit_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close becomes a hide, so the instance survives for later fnOpenRange and
            // fnSaveRange calls; other close reasons, such as application exit, let the form close
            // normally.
            if (CloseReason.UserClosing == e.CloseReason)   // 关闭时隐藏窗口
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        // 当列文本更改时，处理相应信息
        private void dgvActionList_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (NewRowEdit.fnDefer(dgvActionList, e, dgvActionList_RowsAdded, dgvActionList_CellEndEdit))
                return;
            int i;
            if (e.ColumnIndex == 2)                    // 选定了显示文本框
            {
                String stemp;
                if (dgvActionList.Rows[e.RowIndex].Cells[2].Value != null)
                {
                    stemp = dgvActionList.Rows[e.RowIndex].Cells[2].Value.ToString();
                }
                else
                {
                    stemp = "";
                }
                // Semicolons and single quotes become underscores, so "a;b'c" is stored as
                // "a_b_c"; a null cell is written back as an empty string.
                if (stemp.Contains(";")|| stemp.Contains("'"))
                {
                    stemp = stemp.Replace(';', '_');
                    stemp = stemp.Replace('\'', '_');
                }
                dgvActionList.Rows[e.RowIndex].Cells[2].Value = stemp;
            }
            // 1列高值修改时
            if (e.ColumnIndex==1)
            {
                // Clearing a high cell leaves the chain unchanged.
                if (dgvActionList.Rows[e.RowIndex].Cells[1].Value != null)
                {
                    byte bLow,bHigh,nTemp; 
                    bLow=Byte.Parse(dgvActionList.Rows[e.RowIndex].Cells[0].Value.ToString());
                    bHigh = Byte.Parse(dgvActionList.Rows[e.RowIndex].Cells[1].Value.ToString());
                    // A high below the row's low is raised to the low, so low 10 with an entered 5
                    // becomes 10 to 10.
                    if (bLow > bHigh)
                    {
                        bHigh = bLow;
                        dgvActionList.Rows[e.RowIndex].Cells[1].Value = bLow;
                    }
                    if (bHigh < 255)
                    {
                        // bHigh is below 255 here, so the new low still fits the range; entering
                        // 99 sets the next low to 100. This needs a following row, which the
                        // placeholder supplies. The value is stored as an int, but every reader
                        // parses it through ToString.
                        dgvActionList.Rows[e.RowIndex + 1].Cells[0].Value = bHigh + 1;      // 上一行的高值用于当前行的下拉框的显示修改当前行的最小值。
                        // A next row whose high is now below its low is raised to it in turn,
                        // which moves the lows after it as well.
                        if (dgvActionList.Rows[e.RowIndex + 1].Cells[1].Value != null && Byte.Parse(dgvActionList.Rows[e.RowIndex + 1].Cells[1].Value.ToString()) <= bHigh)
                        {
                            dgvActionList_CellEndEdit(sender, new DataGridViewCellEventArgs(1, e.RowIndex + 1));
                        }
                        // 修改后续行
                        for (i = e.RowIndex + 1; i < dgvActionList.Rows.Count; i++)
                        {
                            // Rows locked by an earlier 255 are unlocked one by one, and editable
                            // rows are passed over. A locked row with no high keeps display and
                            // formula locked. The scan stops at the first row whose high is 255,
                            // locked or not, so the rows that this 255 locks stay locked.
                            if (dgvActionList.Rows[i].Cells[1].ReadOnly == false && "255".Equals(Convert.ToString(dgvActionList.Rows[i].Cells[1].Value)))
                            {
                                break;
                            }
                            if (dgvActionList.Rows[i].Cells[1].ReadOnly == true)                // 原本为只读的单元格
                            {
                                dgvActionList.Rows[i].Cells[1].ReadOnly = false;                // 将该单元格设为可写
                                if (dgvActionList.Rows[i].Cells[1].Value == null)               // 若此时该单元格没有数据
                                {
                                    dgvActionList.Rows[i].Cells[2].ReadOnly = true;             // 此行显示列不能输入数据
                                    dgvActionList.Rows[i].Cells[3].ReadOnly = true;             // 此行公式列不能输入数据
                                }
                                else
                                {
                                    nTemp = Byte.Parse(dgvActionList.Rows[i].Cells[1].Value.ToString());
                                    if (nTemp == 255)                                           // 若此单元格的数据为255
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // i is below the count only when the scan stopped at a 255 row, which then
                        // gets its display and formula opened.
                        if (i < dgvActionList.Rows.Count)
                        {
                            dgvActionList.Rows[i].Cells[2].ReadOnly = false;                 // 将此行显示单元格设为可写
                            dgvActionList.Rows[i].Cells[3].ReadOnly = false;                 // 将此行公式单元格设为可写
                        }
                    }
                    else                                    // 将高值设为255,则后续行的高值与显示列都为不可写
                    {
                        // A high of 255 ends the chain: every later row, the placeholder included,
                        // loses its editable high and display cells, while formula cells keep
                        // their state.
                        for (i = e.RowIndex + 1; i < dgvActionList.Rows.Count; i++)
                        {
                            dgvActionList.Rows[i].Cells[1].ReadOnly = true;
                            dgvActionList.Rows[i].Cells[2].ReadOnly = true;
                        }                        
                    }
                    // A row that gets its first high value, such as the placeholder just filled
                    // in, has its display and formula opened here.
                    if (dgvActionList.Rows[e.RowIndex].Cells[2].ReadOnly == true)               // 原本为只读的单元格
                    {
                        dgvActionList.Rows[e.RowIndex].Cells[2].ReadOnly = false;                // 将该单元格设为可写
                        dgvActionList.Rows[e.RowIndex].Cells[3].ReadOnly = false;                // 将该单元格设为可写
                    }
                }
            }
        }

        // 当添加新行时，设定只读属性
        private void dgvActionList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Every added row, including the placeholder and the rows added by fnOpenRange, starts
            // with only the high editable; fnOpenRange then overrides these flags for loaded rows.
            // Only the first row of a multi-row add is set here.
            dgvActionList.Rows[e.RowIndex].Cells[0].ReadOnly = true;
            dgvActionList.Rows[e.RowIndex].Cells[1].ReadOnly = false;
            dgvActionList.Rows[e.RowIndex].Cells[2].ReadOnly = true;
            dgvActionList.Rows[e.RowIndex].Cells[3].ReadOnly = true;
        }

        // Under Mono the new-row placeholder is made anew when the window is first shown; it takes
        // up the chain again here: the next low, or no high at all once a 255 has closed it.
        private void fnSetNewRow()
        {
            int iRow = dgvActionList.NewRowIndex;
            if (iRow < 0 || dgvActionList.Rows[iRow].Cells[0].Value != null || (iRow > 0 && dgvActionList.Rows[iRow - 1].Cells[1].Value == null))
            {
                return;
            }
            bool bClosed = false;
            for (int i = 0; i < iRow; i++)
            {
                bClosed |= "255".Equals(Convert.ToString(dgvActionList.Rows[i].Cells[1].Value));
            }
            dgvActionList.Rows[iRow].Cells[0].ReadOnly = true;
            dgvActionList.Rows[iRow].Cells[1].ReadOnly = bClosed;
            dgvActionList.Rows[iRow].Cells[2].ReadOnly = true;
            dgvActionList.Rows[iRow].Cells[3].ReadOnly = true;
            if (!bClosed)
            {
                dgvActionList.Rows[iRow].Cells[0].Value = (iRow == 0) ? 0 : Byte.Parse(dgvActionList.Rows[iRow - 1].Cells[1].Value.ToString()) + 1;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            fnSetNewRow();
        }

        // 以ArrayList数据来刷新显示
        public void fnOpenRange(ArrayList rangeList)
        {
            int i;
            CRange cTemp;
            bool bWritable=true;

            // Clear leaves only the placeholder, so after the loop Rows[i], with i equal to
            // rangeList.Count, is that placeholder.
            dgvActionList.Rows.Clear();
            for (i = 0; i < rangeList.Count; i++)
            {
                object[] newrow = new object[4];
                cTemp = (CRange)rangeList[i];
                newrow[0] = cTemp.m_byLow;
                newrow[1] = cTemp.m_byHigh;
                newrow[2] = cTemp.m_sDisplay;
                newrow[3] = cTemp.m_sFormula;
                dgvActionList.Rows.Add(newrow);

                dgvActionList.Rows[i].Cells[0].ReadOnly = true;
                // Rows up to and including the first one whose high is 255 are editable, and every
                // row after it is fully locked, which matches what the end-of-edit handler
                // enforces.
                if (bWritable == true)
                {
                    if (cTemp.m_byHigh == 255)
                    {
                        bWritable = false;
                    }
                    dgvActionList.Rows[i].Cells[1].ReadOnly = false;
                    dgvActionList.Rows[i].Cells[2].ReadOnly = false;
                    dgvActionList.Rows[i].Cells[3].ReadOnly = false;
                }
                else
                {
                    dgvActionList.Rows[i].Cells[1].ReadOnly = true;
                    dgvActionList.Rows[i].Cells[2].ReadOnly = true;
                    dgvActionList.Rows[i].Cells[3].ReadOnly = true;
                }

            }
            // More than one row means at least one range was loaded. The placeholder either
            // continues the chain (a last high of 99 gives it low 100), or, if a 255 was seen, it
            // is emptied and locked. The +1 cannot pass 255 because a 255 turns bWritable off.
            if (dgvActionList.Rows.Count > 1)
            {
                if (bWritable==true)
                {
                    dgvActionList.Rows[i].Cells[0].Value = (Byte.Parse(dgvActionList.Rows[i - 1].Cells[1].Value.ToString())+1);
                    dgvActionList.Rows[i].Cells[0].ReadOnly = true;
                    dgvActionList.Rows[i].Cells[1].ReadOnly = false;
                    dgvActionList.Rows[i].Cells[2].ReadOnly = true;
                    dgvActionList.Rows[i].Cells[3].ReadOnly = true;
                }
                else
                {
                    dgvActionList.Rows[i].Cells[0].Value = null;
                    dgvActionList.Rows[i].Cells[0].ReadOnly = true;
                    dgvActionList.Rows[i].Cells[1].ReadOnly = true;
                    dgvActionList.Rows[i].Cells[2].ReadOnly = true;
                    dgvActionList.Rows[i].Cells[3].ReadOnly = true;
                }

            }
            else
            {                                      // 没有数据时，从最小值0开始填写
                // An empty list leaves only the placeholder, which is reset exactly as in the
                // constructor.
                dgvActionList.Rows[0].Cells[0].Value = (byte)0;                             // 第一列的值为最小值0
                dgvActionList.Rows[0].Cells[0].ReadOnly = true;
                dgvActionList.Rows[0].Cells[1].ReadOnly = false;
                dgvActionList.Rows[0].Cells[2].ReadOnly = true;
                dgvActionList.Rows[0].Cells[3].ReadOnly = true;
            }
            
        }
        
        // 保存当前数据到ArrayList
        public void fnSaveRange(ArrayList rangList)
        {
            CRange cTemp;
            // The caller's list is emptied and refilled in grid order, so it serves as the output.
            rangList.Clear();
            for (int i = 0; i < dgvActionList.Rows.Count; i++)
            {
                // Only rows with both bounds are saved. This skips the placeholder, whose high is
                // empty, but keeps locked rows after a 255 that still hold values. Empty display
                // or formula cells become empty strings.
                if (dgvActionList.Rows[i].Cells[0].Value != null && dgvActionList.Rows[i].Cells[1].Value != null)
                {
                    cTemp = new CRange();
                    cTemp.m_byLow = Byte.Parse(dgvActionList.Rows[i].Cells[0].Value.ToString());
                    cTemp.m_byHigh = Byte.Parse(dgvActionList.Rows[i].Cells[1].Value.ToString());
                    cTemp.m_sFormula = "";
                    cTemp.m_sDisplay = "";
                    if (dgvActionList.Rows[i].Cells[2].Value != null)
                    {
                        cTemp.m_sDisplay = dgvActionList.Rows[i].Cells[2].Value.ToString();
                    }
                    if (dgvActionList.Rows[i].Cells[3].Value != null)
                    {
                        cTemp.m_sFormula = dgvActionList.Rows[i].Cells[3].Value.ToString();
                    }
                    rangList.Add(cTemp);
                }
            }
        }

        // 删除选定的行
        private void btnDelLine_Click(object sender, EventArgs e)
        {
            if (dgvActionList.SelectedRows.Count > 0)
            {
                // SelectedRows shrinks after each removal, so index 0 is always the next
                // candidate. The placeholder cannot be removed, so it is deselected instead to let
                // the loop end. Each removal fires RowsRemoved, which renumbers the lows.
                while (dgvActionList.SelectedRows.Count > 0)
                {
                    if (dgvActionList.SelectedRows[0].IsNewRow==false)
                    {
                        dgvActionList.Rows.Remove(dgvActionList.SelectedRows[0]);
                    }
                    else
                    {
                        dgvActionList.SelectedRows[0].Selected = false;
                    }
                }
            }

        }
        // 清空当前所有行
        private void btnClear_Click(object sender, EventArgs e)
        {
            // Clear leaves only the placeholder at index 0, which is reset as in the constructor.
            dgvActionList.Rows.Clear();
            dgvActionList.Rows[0].Cells[0].Value = (byte)0;                             // 第一列的值为最小值0
            dgvActionList.Rows[0].Cells[0].ReadOnly = true;
            dgvActionList.Rows[0].Cells[1].ReadOnly = false;
            dgvActionList.Rows[0].Cells[2].ReadOnly = true;
            dgvActionList.Rows[0].Cells[3].ReadOnly = true;
       }

        // 当删除行后重新排列各行的低值
        private void dgvActionList_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            int i;
            byte bTemp = 0;
            bool bWritable = true;
            // Lows are rebuilt from 0, each one the previous high plus one. For example, deleting
            // the middle row of 0-49, 50-80 and 81-120 leaves 0-49 and 50-120, and the placeholder
            // gets 121. A row with no high takes the running value and still advances it by one.
            // Rows after the first 255 are left as they are, and bTemp never goes past 255.
            for (i = 0; i < dgvActionList.Rows.Count; i++)
            {
                if (bWritable == true)
                {
                    dgvActionList.Rows[i].Cells[0].Value = bTemp;
                    if (dgvActionList.Rows[i].Cells[1].Value != null)
                    {
                        bTemp = Byte.Parse(dgvActionList.Rows[i].Cells[1].Value.ToString());
                    }
                    if (bTemp == 255)
                    {
                        bWritable = false;
                    }
                    else
                    {
                        bTemp = (byte)(bTemp + 1);
                    }
                }
            }
        }

    }
}
