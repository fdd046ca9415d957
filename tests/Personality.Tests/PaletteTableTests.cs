/*
 * Drive the palette-table dialog through the builder's form as a user would. Each test patches two
 * channels, gives the dialog prepared or new tables, opens it modally, and checks both the grid
 * and the table's lists after each action. The lists run in parallel: m_arPal and m_arName hold
 * one entry per row, m_arDMX holds one per channel, and m_arVal holds one byte per channel for
 * each row, stored row after row. Grid columns 0 and 1 are a row's number and name, and each later
 * column is one channel.
 */
using Personality_Builder_X64;
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Personality.Tests
{
    /// <summary>The palette-table dialog as the builder fills and opens it.</summary>
    public class PaletteTableTests
    {
        /// <summary>
        /// Builds a table with a single row, named Open with number 1, so values must hold exactly
        /// one byte per entry in channels.
        /// </summary>
        static CFPalette Table(string name, int index, byte[] channels, byte[] values)
        {
            CFPalette table = new CFPalette { m_sName = name, m_iIndex = index, m_arName = new ArrayList { "Open" }, m_arPal = new ArrayList { (byte)1 } };
            table.m_arDMX = new ArrayList(channels);
            table.m_arVal = new ArrayList(values);
            return table;
        }

        /// <summary>
        /// Starts the builder with 1:DIMMER and 2:Iris patched, opens its palette dialog with these
        /// tables and runs act in it.
        /// </summary>
        static void InPaletteDialog(Action<PalForm, DataGridView, ListBox> act, params CFPalette[] tables)
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                // Clicking an attribute label and then setting the up-down patches that attribute,
                // giving 1:DIMMER on channel 1 and 2:Iris on channel 2 for the dialog's
                // free-channel list.
                Ui.Click(form, "lAtri0");
                Ui.Get<NumericUpDown>(form, "nudADMX").Value = 1;
                Ui.Click(form, "lAtri2");
                Ui.Get<NumericUpDown>(form, "nudADMX").Value = 2;
                PalForm dialog = Ui.Get<PalForm>(form, "m_fmPalette");
                // Tables are handed to the dialog before it is opened.
                foreach (CFPalette table in tables)
                    dialog.fnAddPTable(table);
                // The handler is queued before the click that opens the dialog, because that click
                // blocks in the modal loop; the timer fires inside it, and closing the palette
                // lets the click return.
                Ui.OnModal(palette =>
                {
                    act(dialog, dialog.dgvActionList, Ui.Get<ListBox>(dialog, "lbDMXNO"));
                    palette.Close();
                });
                Ui.Click(form, "btnPal1");
            }
        }

        [Fact]
        public void ChannelsRowsAndTablesAreEditedAndNotFoundChannelsDropped()
        {
            InPaletteDialog((dialog, grid, free) =>
                {
                    dialog.lbPalette.SelectedIndex = 0;
                    Assert.Equal("2:Iris", grid.Columns[2].HeaderText);
                    // Channel 9 is not patched, so its column reads Not Found in red, and the free
                    // list holds only 1:DIMMER, the one patched channel the table lacks.
                    Assert.Equal("Not Found : 9", grid.Columns[3].HeaderText);
                    Assert.Equal(Color.Red, grid.Columns[3].DefaultCellStyle.BackColor);
                    Assert.Equal(new object[] { "1:DIMMER" }, new ArrayList(free.Items).ToArray());

                    // Swapping the current column's channel for the selected free one puts 1 where
                    // 9 was; 9 does not go back to the free list, which ends up empty.
                    grid.CurrentCell = grid.Rows[0].Cells[3];
                    free.SelectedIndex = 0;
                    Ui.Click(dialog, "btnSwop");
                    Assert.Equal(new object[] { (byte)2, (byte)1 }, dialog.m_palCur.m_arDMX.ToArray());
                    Assert.Equal("1:DIMMER", grid.Columns[3].HeaderText);
                    Assert.Empty(free.Items);

                    // Removing channel 2 drops its value column, so the row's values 10 and 90
                    // keep only 90, now under channel 1, and 2:Iris goes back to the free list.
                    grid.CurrentCell = grid.Rows[0].Cells[2];
                    Ui.Click(dialog, "btnRemoveDMXNO");
                    Assert.Equal(new object[] { (byte)1 }, dialog.m_palCur.m_arDMX.ToArray());
                    Assert.Equal(new object[] { "2:Iris" }, new ArrayList(free.Items).ToArray());
                    Assert.Equal(new object[] { (byte)90 }, dialog.m_palCur.m_arVal.ToArray());

                    // Typing 7 into the placeholder's number cell adds row 1, and that row's value
                    // cell then takes 33.
                    Ui.Edit(grid, 1, 0, 7);
                    Ui.Edit(grid, 1, 2, 33);
                    // A message box is expected during the name edit and is answered with OK; the
                    // stored name has ;, " and ' replaced by _ and is cut to 32 characters, so 40
                    // typed become 32.
                    Ui.OnModal(box => Ui.Press(box, "OK"));
                    Ui.Edit(grid, 1, 1, "Red;\"Blue'" + new string('x', 30));
                    Assert.Equal("Red__Blue_" + new string('x', 22), dialog.m_palCur.m_arName[1]);
                    grid.CurrentCell = grid.Rows[0].Cells[1];
                    // Deleting row 0 removes its number and its single value, which leaves the
                    // typed row's 7 and 33.
                    Ui.Click(dialog, "btnDelAction");
                    Assert.Equal(new object[] { (byte)7 }, dialog.m_palCur.m_arPal.ToArray());
                    Assert.Equal(new object[] { (byte)33 }, dialog.m_palCur.m_arVal.ToArray());

                    // Removing the last channel takes the rows with it, also once a channel is
                    // back and the table is picked again.
                    grid.CurrentCell = grid.Rows[0].Cells[2];
                    Ui.Click(dialog, "btnRemoveDMXNO");
                    free.SelectedIndex = 0;
                    Ui.Click(dialog, "btnAddDMXNO");
                    dialog.lbPalette.SelectedIndex = 1;
                    dialog.lbPalette.SelectedIndex = 0;
                    // Picking the table again rebuilds the grid from its empty lists, so only the
                    // placeholder is left, and its name cell stays locked.
                    Assert.Empty(dialog.m_palCur.m_arPal);
                    Assert.Equal(1, grid.Rows.Count);
                    grid.CurrentCell = grid.Rows[0].Cells[1];
                    Assert.False(grid.BeginEdit(true));

                    // Deleting Gobos leaves Colors, renumbered from index 1 to 0.
                    Ui.Click(dialog, "btnDelete");
                    CFPalette left = (CFPalette)Assert.Single(dialog.m_arpalList);
                    Assert.Equal("Colors", left.m_sName);
                    Assert.Equal(0, left.m_iIndex);
                },
                Table("Gobos", 0, new byte[] { 2, 9 }, new byte[] { 10, 90 }),
                Table("Colors", 1, new byte[] { 1 }, new byte[] { 5 }));
        }

        [Fact]
        public void NumbersTypedIntoCellsAreWhatTheTableHolds()
        {
            InPaletteDialog((dialog, grid, free) =>
                {
                    // A new table starts with no channels; adding one gives the grid a value
                    // column, and the placeholder's name cell stays locked until a number is
                    // typed.
                    dialog.btnNew.PerformClick();
                    free.SelectedIndex = 1;
                    Ui.Click(dialog, "btnAddDMXNO");
                    grid.CurrentCell = grid.Rows[0].Cells[1];
                    Assert.False(grid.BeginEdit(true));
                    Ui.Edit(grid, 0, 0, 3);
                    Assert.Equal(new object[] { (byte)3 }, dialog.m_palCur.m_arPal.ToArray());

                    // An edit begun in the placeholder's number cell and ended by a click adds a
                    // row only once something is typed, and the click lands where it is aimed.
                    grid.CurrentCell = grid.Rows[1].Cells[0];
                    grid.BeginEdit(true);
                    Ui.ClickCell(grid, 0, 1);
                    Assert.Equal(2, grid.Rows.Count);
                    Assert.Same(grid.Rows[0].Cells[1], grid.CurrentCell);
                    grid.CurrentCell = grid.Rows[1].Cells[0];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = "4";
                    Ui.ClickCell(grid, 0, 1);
                    // The typed 4 is committed by the click and appended after 3.
                    Assert.Equal(new object[] { (byte)3, (byte)4 }, dialog.m_palCur.m_arPal.ToArray());

                    // Editing an existing row's number replaces it in place rather than adding a
                    // row.
                    Ui.Edit(grid, 0, 0, 5);
                    Assert.Equal(new object[] { (byte)5, (byte)4 }, dialog.m_palCur.m_arPal.ToArray());

                    // 7 typed, then the Up key three times.
                    grid.CurrentCell = grid.Rows[0].Cells[2];
                    grid.BeginEdit(true);
                    NumericUpDown editor = (NumericUpDown)grid.EditingControl;
                    editor.Text = "7";
                    for (int i = 0; i < 3; i++)
                        editor.UpButton();
                    grid.EndEdit();
                    // The up-down counts on from the typed 7 to 10 for row 0, while row 1's value,
                    // never edited, stays 0.
                    Assert.Equal(new object[] { (byte)10, (byte)0 }, dialog.m_palCur.m_arVal.ToArray());
                });
        }

        [Fact]
        public void AChannelAddedAfterATypedRowGetsACellInEveryRow()
        {
            InPaletteDialog((dialog, grid, free) =>
                {
                    dialog.btnNew.PerformClick();
                    free.SelectedIndex = 1;
                    Ui.Click(dialog, "btnAddDMXNO");
                    // A row is typed before the second channel is added, so that channel's column
                    // must also be filled in for the existing row.
                    Ui.Edit(grid, 0, 0, 1);
                    free.SelectedIndex = 0;
                    Ui.Click(dialog, "btnAddDMXNO");
                    Assert.Equal("1:DIMMER", grid.Columns[3].HeaderText);
                    // The typed row gets an editable 0 and the placeholder an empty locked cell,
                    // and the values list becomes two zeros, one row across two channels.
                    Assert.Equal("0", grid.Rows[0].Cells[3].Value.ToString());
                    Assert.False(grid.Rows[0].Cells[3].ReadOnly);
                    Assert.Null(grid.Rows[1].Cells[3].Value);
                    Assert.True(grid.Rows[1].Cells[3].ReadOnly);
                    Assert.Equal(new object[] { (byte)0, (byte)0 }, dialog.m_palCur.m_arVal.ToArray());
                });
        }
    }
}
