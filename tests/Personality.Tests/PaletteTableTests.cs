using Personality_Builder_X64;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Personality.Tests
{
    /// <summary>The palette-table dialog as the builder fills and opens it.</summary>
    public class PaletteTableTests
    {
        static CFPalette Table(string name, int index, byte[] channels, byte[] values)
        {
            CFPalette table = new CFPalette { m_sName = name, m_iIndex = index, m_arName = new ArrayList { "Open" }, m_arPal = new ArrayList { (byte)1 } };
            table.m_arDMX = new ArrayList(channels);
            table.m_arVal = new ArrayList(values);
            return table;
        }

        [Fact]
        public void ChannelsRowsAndTablesAreEditedAndNotFoundChannelsDropped()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                Ui.Click(form, "lAtri0");
                Ui.Get<NumericUpDown>(form, "nudADMX").Value = 1;
                Ui.Click(form, "lAtri2");
                Ui.Get<NumericUpDown>(form, "nudADMX").Value = 2;
                PalForm dialog = Ui.Get<PalForm>(form, "m_fmPalette");
                dialog.fnAddPTable(Table("Gobos", 0, new byte[] { 2, 9 }, new byte[] { 10, 90 }));
                dialog.fnAddPTable(Table("Colors", 1, new byte[] { 1 }, new byte[] { 5 }));
                Ui.OnModal(palette =>
                {
                    dialog.lbPalette.SelectedIndex = 0;
                    DataGridView grid = dialog.dgvActionList;
                    ListBox free = Ui.Get<ListBox>(dialog, "lbDMXNO");
                    Assert.Equal("2:Iris", grid.Columns[2].HeaderText);
                    Assert.Equal("Not Found : 9", grid.Columns[3].HeaderText);
                    Assert.Equal(Color.Red, grid.Columns[3].DefaultCellStyle.BackColor);
                    Assert.Equal(new object[] { "1:DIMMER" }, new ArrayList(free.Items).ToArray());

                    grid.CurrentCell = grid.Rows[0].Cells[3];
                    free.SelectedIndex = 0;
                    Ui.Click(dialog, "btnSwop");
                    Assert.Equal(new object[] { (byte)2, (byte)1 }, dialog.m_macCur.m_arDMX.ToArray());
                    Assert.Equal("1:DIMMER", grid.Columns[3].HeaderText);
                    Assert.Empty(free.Items);

                    grid.CurrentCell = grid.Rows[0].Cells[2];
                    Ui.Click(dialog, "btnRemoveDMXNO");
                    Assert.Equal(new object[] { (byte)1 }, dialog.m_macCur.m_arDMX.ToArray());
                    Assert.Equal(new object[] { "2:Iris" }, new ArrayList(free.Items).ToArray());
                    Assert.Equal(new object[] { (byte)90 }, dialog.m_macCur.m_arVal.ToArray());

                    Ui.Edit(grid, 1, 0, 7);
                    Ui.Edit(grid, 1, 2, 33);
                    Ui.OnModal(box => Ui.Press(box, "OK"));
                    Ui.Edit(grid, 1, 1, "Red;\"Blue'" + new string('x', 30));
                    Assert.Equal("Red__Blue_" + new string('x', 22), dialog.m_macCur.m_arName[1]);
                    grid.CurrentCell = grid.Rows[0].Cells[1];
                    Ui.Click(dialog, "btnDelAction");
                    Assert.Equal(new object[] { (byte)7 }, dialog.m_macCur.m_arPal.ToArray());
                    Assert.Equal(new object[] { (byte)33 }, dialog.m_macCur.m_arVal.ToArray());

                    Ui.Click(dialog, "btnDelete");
                    CFPalette left = (CFPalette)Assert.Single(dialog.m_arpalList);
                    Assert.Equal("Colors", left.m_sName);
                    Assert.Equal(0, left.m_iIndex);
                    palette.Close();
                });
                Ui.Click(form, "btnPal1");
            }
        }
    }
}
