/*
 * Stand-in for the DataGridViewNumericUpDownElements library, which no package registry serves.
 * It holds only what the editors call: a DataGridView column whose cells hold whole numbers and
 * are edited with a NumericUpDown from 0 to Maximum.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DataGridViewNumericUpDownElements
{
    public class DataGridViewNumericUpDownColumn : DataGridViewColumn
    {
        public DataGridViewNumericUpDownColumn() : base(new DataGridViewNumericUpDownCell())
        {
        }

        // The editors make these columns read-only and then unlock single cells row by row. Mono
        // keeps every cell of a read-only column locked, so the flag goes on the cells instead.
        public override bool ReadOnly
        {
            get { return base.ReadOnly; }
            set
            {
                CellTemplate.ReadOnly = value;
                if (DataGridView != null)
                    foreach (DataGridViewRow row in DataGridView.Rows)
                        row.Cells[Index].ReadOnly = value;
            }
        }

        public decimal Maximum
        {
            get { return ((DataGridViewNumericUpDownCell)CellTemplate).Maximum; }
            set { ((DataGridViewNumericUpDownCell)CellTemplate).Maximum = value; }
        }
    }

    public class DataGridViewNumericUpDownCell : DataGridViewTextBoxCell
    {
        public decimal Maximum = 100;

        public override Type EditType { get { return typeof(DataGridViewNumericUpDownEditingControl); } }

        public override Type ValueType { get { return typeof(int); } }

        // Mono drops a value that code puts in the new-row placeholder, where the editors keep the
        // next row's starting number; the cell holds it itself.
        private object m_newRowValue;

        public override object Clone()
        {
            DataGridViewNumericUpDownCell cell = (DataGridViewNumericUpDownCell)base.Clone();
            cell.Maximum = Maximum;
            cell.m_newRowValue = null;
            return cell;
        }

        protected override object GetValue(int rowIndex)
        {
            object value = base.GetValue(rowIndex);
            return (value == null && DataGridView != null && rowIndex == DataGridView.NewRowIndex) ? m_newRowValue : value;
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            if (DataGridView != null && rowIndex == DataGridView.NewRowIndex)
                m_newRowValue = value;
            return base.SetValue(rowIndex, value);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The text box cell's own set-up would put a text box in place of the NumericUpDown.
            DataGridViewNumericUpDownEditingControl editor = (DataGridViewNumericUpDownEditingControl)DataGridView.EditingControl;
            decimal value;
            decimal.TryParse(Convert.ToString(initialFormattedValue), out value);
            editor.Minimum = 0;
            editor.Maximum = Maximum;
            editor.Value = Math.Max(0, Math.Min(Maximum, value));
            editor.EditingControlDataGridView = DataGridView;
            editor.EditingControlRowIndex = rowIndex;
            editor.EditingControlValueChanged = false;
            DataGridView.MouseDown -= CancelUntouchedNewRowEdit;
            DataGridView.MouseDown += CancelUntouchedNewRowEdit;
            DataGridView.CellValidating -= CancelUntouchedNewRowEdit;
            DataGridView.CellValidating += CancelUntouchedNewRowEdit;
        }

        // Mono's grid turns the new-row placeholder into a row whenever an edit in it ends, typed
        // into or not. An edit there that changed nothing is cancelled instead: before a click on
        // the grid, which then goes where it was aimed, and before any other end of the edit,
        // which then stops there.
        private static void CancelUntouchedNewRowEdit(object sender, EventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            DataGridViewNumericUpDownEditingControl editor = grid.EditingControl as DataGridViewNumericUpDownEditingControl;
            if (editor != null && grid.IsCurrentCellInEditMode && !editor.EditingControlValueChanged && grid.CurrentCell.OwningRow.IsNewRow && grid.CancelEdit() && e is CancelEventArgs)
                ((CancelEventArgs)e).Cancel = true;
        }
    }

    public class DataGridViewNumericUpDownEditingControl : NumericUpDown, IDataGridViewEditingControl
    {
        public DataGridView EditingControlDataGridView { get; set; }
        public int EditingControlRowIndex { get; set; }
        public bool EditingControlValueChanged { get; set; }
        public Cursor EditingPanelCursor { get { return Cursors.Default; } }
        public bool RepositionEditingControlOnValueChange { get { return false; } }

        // Mono's NumericUpDown may not have taken typed text into Value yet, so a text that differs
        // is read first (rewriting an unchanged text would lose the selection that typing replaces).
        public object EditingControlFormattedValue
        {
            get
            {
                if (Text != ((int)Value).ToString())
                    ValidateEditText();
                return ((int)Value).ToString();
            }
            set { Value = decimal.Parse(value.ToString()); }
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            Keys key = keyData & Keys.KeyCode;
            return key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || key == Keys.Home || key == Keys.End || !dataGridViewWantsInputKey;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll)
                Select(0, Text.Length);
        }

        public override void UpButton()
        {
            ValidateEditText();
            base.UpButton();
        }

        public override void DownButton()
        {
            ValidateEditText();
            base.DownButton();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditingControlValueChanged = true;
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditingControlValueChanged = true;
            if (EditingControlDataGridView != null)
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }
    }
}
