/*
 * Opens each PersonalityEditor dialog with Open, edits it through its list boxes, buttons and
 * action grid, and checks the lists the dialog fills: the macro steps, the palette tables and the
 * ranges. Grid cells are filled with Ui.Edit by row and column. The new-row placeholder is the
 * last row, so editing a cell in it adds a row, while BeginEdit on a cell that is locked returns
 * false. The range tests read their results back through fnSaveRange, and Show turns them into
 * text that is easy to compare.
 */
using PersonalityEditor;
using System.Collections;
using System.Windows.Forms;
using Xunit;

namespace Personality.Tests
{
    /// <summary>The PersonalityEditor dialogs, filled and read back through their public calls.</summary>
    public class DialogTests
    {
        /// <summary>
        /// The channel lists are found through reflection: a dialog with a public m_arbyDMX field
        /// gets channels 1, 2 and 3, named Dim, Pan and Tilt in m_arsDMX, before Show is called,
        /// and any other dialog is shown unchanged.
        /// </summary>
        static T Open<T>() where T : Form, new()
        {
            T dialog = new T();
            System.Reflection.FieldInfo channels = dialog.GetType().GetField("m_arbyDMX");
            if (channels != null)
            {
                ((ArrayList)channels.GetValue(dialog)).AddRange(new byte[] { 1, 2, 3 });
                ((ArrayList)dialog.GetType().GetField("m_arsDMX").GetValue(dialog)).AddRange(new[] { "Dim", "Pan", "Tilt" });
            }
            dialog.Show();
            return dialog;
        }

        [Fact]
        public void MacroEditTurnsGridStepsIntoTheMacro()
        {
            using (MacroEdit dialog = Open<MacroEdit>())
            {
                Ui.Click(dialog, "btnNew");
                Ui.OnModal(box => Ui.Press(box, "OK"));
                Ui.Get<TextBox>(dialog, "tbMacroName").Text = "Lamp;On\"'" + new string('x', 30);
                CFMacro macro = (CFMacro)Assert.Single(dialog.m_armacList);
                // The 39 typed characters are cut to 32, and each of ; " and ' becomes an
                // underscore.
                Assert.Equal("Lamp_On__" + new string('x', 23), macro.m_sName);
                Assert.Equal(macro.m_sName, Ui.Get<ListBox>(dialog, "lbMacro").Items[0]);
                ListBox free = Ui.Get<ListBox>(dialog, "lbDMXNO");
                // Index 0 is picked twice: after channel 1 leaves the free list, index 0 is
                // channel 2.
                free.SelectedIndex = 0;
                Ui.Click(dialog, "btnAddDMXNO");
                free.SelectedIndex = 0;
                Ui.Click(dialog, "btnAddDMXNO");
                DataGridView grid = Ui.Get<DataGridView>(dialog, "dgvActionList");
                // Shown again with no steps, the new row opens with its action only.
                Ui.Get<ListBox>(dialog, "lbMacro").SelectedIndex = -1;
                Ui.Get<ListBox>(dialog, "lbMacro").SelectedIndex = 0;
                grid.CurrentCell = grid.Rows[0].Cells[1];
                // In the placeholder only the action cell can be edited, so editing a channel
                // value cell is refused.
                Assert.False(grid.BeginEdit(true));
                Ui.Edit(grid, 0, 0, "数据");
                Ui.Edit(grid, 0, 1, 255);
                Ui.Edit(grid, 0, 2, 128);
                Ui.Edit(grid, 1, 0, "延迟");
                Ui.Edit(grid, 1, 1, 30);
                Ui.Edit(grid, 2, 0, "数据");
                // Each step stores its action byte followed by one byte for each channel. Data is
                // 0 and delay is 1, and a delay keeps its time in the first channel: [0,255,128],
                // [1,30,0] and [0,0,0].
                Assert.Equal(new object[] { (byte)0, (byte)255, (byte)128, (byte)1, (byte)30, (byte)0, (byte)0, (byte)0 }, macro.m_arPro.ToArray());

                grid.CurrentCell = grid.Rows[0].Cells[2];
                free.SelectedIndex = 0;
                // Channel 2's column is current, so the swap puts free channel 3 in its place and
                // returns "2:Pan" to the free list.
                Ui.Click(dialog, "btnSwop");
                Assert.Equal(new object[] { (byte)1, (byte)3 }, macro.m_arDMX.ToArray());
                Assert.Equal("3:Tilt", grid.Columns[2].HeaderText);
                Assert.Equal(new object[] { "2:Pan" }, new ArrayList(free.Items).ToArray());

                grid.CurrentCell = grid.Rows[0].Cells[1];
                // Removing channel 1 drops the first value byte of every step, which leaves
                // [0,128], [1,30] and [0,0].
                Ui.Click(dialog, "btnRemoveDMXNO");
                Assert.Equal(new object[] { (byte)3 }, macro.m_arDMX.ToArray());
                Assert.Equal(new object[] { (byte)0, (byte)128, (byte)1, (byte)30, (byte)0, (byte)0 }, macro.m_arPro.ToArray());
                grid.CurrentCell = grid.Rows[1].Cells[0];
                // Deleting step 1 removes its two bytes [1,30].
                Ui.Click(dialog, "btnDelAction");
                Assert.Equal(new object[] { (byte)0, (byte)128, (byte)0, (byte)0 }, macro.m_arPro.ToArray());
                // Editing the placeholder adds a third data step [0,0]. Adding free channel 1 then
                // appends a 0 to each step, so three steps of three bytes make nine.
                Ui.Edit(grid, 2, 0, "数据");
                free.SelectedIndex = 0;
                Ui.Click(dialog, "btnAddDMXNO");
                Assert.Equal(new object[] { (byte)0, (byte)128, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0 }, macro.m_arPro.ToArray());

                Ui.Click(dialog, "btnDelete");
                Assert.Empty(dialog.m_armacList);
            }
        }

        [Fact]
        public void PaletteEditTurnsGridRowsIntoTheTable()
        {
            using (PaletteEdit dialog = Open<PaletteEdit>())
            {
                // The loaded table uses channel 9, which is not one of the three channels the
                // dialog was given; btnNew then adds the second table at index 1.
                CFPalette loaded = new CFPalette { m_sName = "Gobos", m_iIndex = 0 };
                loaded.m_arDMX.AddRange(new byte[] { 9 });
                loaded.m_arPal.Add((byte)4);
                loaded.m_arName.Add("Spot");
                loaded.m_arVal.Add((byte)7);
                dialog.fnAddPTable(loaded);
                Ui.Click(dialog, "btnNew");
                CFPalette table = (CFPalette)dialog.m_arpalList[1];
                Ui.Get<TextBox>(dialog, "tbPaletteName").Text = "Colors;";
                Assert.Equal("Colors_", table.m_sName);
                ListBox free = Ui.Get<ListBox>(dialog, "lbDMXNO");
                // Channel 2 (index 1) is added before channel 1, so the table's channel order is
                // 2, 1.
                free.SelectedIndex = 1;
                Ui.Click(dialog, "btnAddDMXNO");
                free.SelectedIndex = 0;
                Ui.Click(dialog, "btnAddDMXNO");
                DataGridView grid = Ui.Get<DataGridView>(dialog, "dgvActionList");
                grid.CurrentCell = grid.Rows[0].Cells[1];
                // The placeholder's name cell is locked until the row has a number.
                Assert.False(grid.BeginEdit(true));
                Ui.Edit(grid, 0, 0, 1);
                Ui.Edit(grid, 0, 1, "Red'");
                Ui.Edit(grid, 0, 2, 200);
                Ui.Edit(grid, 1, 0, 2);
                // Values are kept row by row, one per channel: row 1 has 200 for channel 2 and 0
                // for channel 1, and row 2 has 0 and then 7.
                Ui.Edit(grid, 1, 3, 7);
                // Moving away from an untouched edit in the placeholder's number cell adds no row.
                grid.CurrentCell = grid.Rows[2].Cells[0];
                grid.BeginEdit(true);
                grid.CurrentCell = grid.Rows[0].Cells[1];
                Assert.Equal(3, grid.Rows.Count);
                Assert.Equal(new object[] { (byte)2, (byte)1 }, table.m_arDMX.ToArray());
                Assert.Equal(new object[] { (byte)1, (byte)2 }, table.m_arPal.ToArray());
                Assert.Equal(new object[] { "Red_", "" }, table.m_arName.ToArray());
                Assert.Equal(new object[] { (byte)200, (byte)0, (byte)0, (byte)7 }, table.m_arVal.ToArray());

                grid.CurrentCell = grid.Rows[0].Cells[2];
                free.SelectedIndex = 0;
                // Swapping channel 2's column with the only free channel, 3, gives the order 3, 1.
                Ui.Click(dialog, "btnSwop");
                Assert.Equal(new object[] { (byte)3, (byte)1 }, table.m_arDMX.ToArray());
                grid.CurrentCell = grid.Rows[0].Cells[3];
                // Column 3 is channel 1, so removing it leaves one value per row: 200 and 0.
                Ui.Click(dialog, "btnRemoveDMXNO");
                Assert.Equal(new object[] { (byte)200, (byte)0 }, table.m_arVal.ToArray());
                grid.CurrentCell = grid.Rows[0].Cells[1];
                // Deleting row 0 removes its number and its value, leaving number 2 with value 0.
                Ui.Click(dialog, "btnDelAction");
                Assert.Equal(new object[] { (byte)2 }, table.m_arPal.ToArray());
                Assert.Equal(new object[] { (byte)0 }, table.m_arVal.ToArray());
                // Number 5 in the placeholder adds a row. Adding free channel 1 then gives both
                // rows two values, four zeros in all.
                Ui.Edit(grid, 1, 0, 5);
                free.SelectedIndex = 0;
                Ui.Click(dialog, "btnAddDMXNO");
                Assert.Equal(new object[] { (byte)0, (byte)0, (byte)0, (byte)0 }, table.m_arVal.ToArray());

                Ui.Get<ListBox>(dialog, "lbPalette").SelectedIndex = 0;
                // Channel 9 is not among the dialog's channels, so its column header marks it as
                // not found, along with its number.
                Assert.Equal("未找到 : 9", grid.Columns[2].HeaderText);
                grid.CurrentCell = grid.Rows[0].Cells[2];
                Ui.Click(dialog, "btnRemoveDMXNO");
                // Removing the loaded table's only channel returns none to the free list, because
                // 9 was never one of them, so all three stay free.
                Assert.Equal(3, free.Items.Count);
                // The table's rows went with its last channel, so picking it again after a
                // channel is back shows none.
                free.SelectedIndex = 0;
                Ui.Click(dialog, "btnAddDMXNO");
                Ui.Get<ListBox>(dialog, "lbPalette").SelectedIndex = 1;
                Ui.Get<ListBox>(dialog, "lbPalette").SelectedIndex = 0;
                Assert.Empty(loaded.m_arPal);
                Assert.Equal(1, grid.Rows.Count);
                grid.CurrentCell = grid.Rows[0].Cells[1];
                Assert.False(grid.BeginEdit(true));
                // Deleting the selected loaded table leaves the new one, which is renumbered to
                // index 0.
                Ui.Click(dialog, "btnDelete");
                Assert.Same(table, Assert.Single(dialog.m_arpalList));
                Assert.Equal(0, table.m_iIndex);
            }
        }

        [Fact]
        public void RangeEditChainsHighsIntoLowsAndEndsAt255()
        {
            using (RangeEdit dialog = Open<RangeEdit>())
            {
                DataGridView grid = Ui.Get<DataGridView>(dialog, "dgvActionList");
                // Each high sets the next row's low, one higher: 99 gives 100 and 200 gives 201. A
                // high of 255 ends the list, so the row after it cannot be edited.
                Ui.Edit(grid, 0, 1, 99);
                // The display text gets the same cleaning as names: "Open;x'" becomes "Open_x_".
                Ui.Edit(grid, 0, 2, "Open;x'");
                Ui.Edit(grid, 1, 1, 200);
                Ui.Edit(grid, 2, 1, 255);
                grid.CurrentCell = grid.Rows[3].Cells[1];
                Assert.False(grid.BeginEdit(true));
                ArrayList ranges = new ArrayList();
                dialog.fnSaveRange(ranges);
                Assert.Equal(new[] { "0-99 Open_x_", "100-200 ", "201-255 " }, Show(ranges));

                grid.CurrentCell = null;
                grid.Rows[1].Selected = true;
                // After row 1 is deleted, the row that followed takes its low from row 0's high,
                // giving 100-255.
                Ui.Click(dialog, "btnDelLine");
                dialog.fnSaveRange(ranges);
                Assert.Equal(new[] { "0-99 Open_x_", "100-255 " }, Show(ranges));

                Ui.Click(dialog, "btnClear");
                dialog.fnSaveRange(ranges);
                Assert.Empty(ranges);
                Assert.Equal("0", grid.Rows[0].Cells[0].Value.ToString());

                // A high raised past the next row's high carries that row and the lows after it.
                Ui.Edit(grid, 0, 1, 99);
                Ui.Edit(grid, 1, 1, 200);
                // Raising row 0's high from 99 to 220, past row 1's 200, moves row 1's low to 221
                // and lifts its high to match, and row 2's low becomes 222.
                Ui.Edit(grid, 0, 1, 220);
                dialog.fnSaveRange(ranges);
                Assert.Equal(new[] { "0-220 ", "221-221 " }, Show(ranges));
                Assert.Equal("222", grid.Rows[2].Cells[0].Value.ToString());
            }
        }

        [Fact]
        public void RangeEditLocksWhatFollowsA255WhenOpened()
        {
            using (RangeEdit dialog = Open<RangeEdit>())
            {
                ArrayList ranges = new ArrayList
                {
                    new CRange { m_byLow = 0, m_byHigh = 127, m_sDisplay = "Open", m_sFormula = "" },
                    new CRange { m_byLow = 128, m_byHigh = 255, m_sDisplay = "Strobe", m_sFormula = "d/2" },
                    new CRange { m_byLow = 10, m_byHigh = 20, m_sDisplay = "Left", m_sFormula = "" },
                };
                // The second range reaches 255, so the row after it and the placeholder are
                // locked, and the third range is still loaded but cannot be edited.
                dialog.fnOpenRange(ranges);
                DataGridView grid = Ui.Get<DataGridView>(dialog, "dgvActionList");
                // The display cell of the row that ends at 255 stays editable.
                Assert.False(grid.Rows[1].Cells[2].ReadOnly);
                Assert.True(grid.Rows[2].Cells[1].ReadOnly);
                Assert.True(grid.Rows[3].Cells[1].ReadOnly);
                Assert.Null(grid.Rows[3].Cells[0].Value);
                // Lowering row 0's high to 50 moves the next low to 51 but leaves the locks in
                // place, and the locked range is saved back unchanged as 10-20.
                Ui.Edit(grid, 0, 1, 50);
                Assert.True(grid.Rows[2].Cells[1].ReadOnly);
                Assert.True(grid.Rows[3].Cells[1].ReadOnly);
                dialog.fnSaveRange(ranges);
                Assert.Equal(new[] { "0-50 Open", "51-255 Strobe", "10-20 Left" }, Show(ranges));
            }
        }

        /// <summary>
        /// Turns each range into "low-high display", such as "0-99 Open", so whole lists can be
        /// compared at once.
        /// </summary>
        static string[] Show(ArrayList ranges)
        {
            string[] shown = new string[ranges.Count];
            for (int i = 0; i < ranges.Count; i++)
            {
                CRange range = (CRange)ranges[i];
                shown[i] = range.m_byLow + "-" + range.m_byHigh + " " + range.m_sDisplay;
            }
            return shown;
        }
    }
}
