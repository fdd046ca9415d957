using System.Windows.Forms;

namespace PersonalityEditor
{
    /// <summary>
    /// Mono ends an edit in the new-row placeholder before it adds the row, and then adds the next
    /// placeholder without RowsAdded. An editor's end-of-edit handler hands such an edit here, and
    /// it is taken up, with the new placeholder's set-up, once the row is there.
    /// </summary>
    internal static class NewRowEdit
    {
        internal static bool fnDefer(DataGridView grid, DataGridViewCellEventArgs e, DataGridViewRowsAddedEventHandler rowsAdded, DataGridViewCellEventHandler endEdit)
        {
            if (!grid.Rows[e.RowIndex].IsNewRow)
                return false;
            grid.BeginInvoke((MethodInvoker)delegate
            {
                if (e.RowIndex < grid.Rows.Count && !grid.Rows[e.RowIndex].IsNewRow)
                {
                    rowsAdded(grid, new DataGridViewRowsAddedEventArgs(grid.NewRowIndex, 1));
                    endEdit(grid, e);
                }
            });
            return true;
        }
    }
}
