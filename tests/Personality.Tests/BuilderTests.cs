/*
 * Drives a PeEditor form started by Ui.StartBuilder the way a user would, by clicking labels and
 * buttons and setting controls, then checks both the visible controls and the form's fields, which
 * Ui.Get reads by name. Message boxes and file dialogs are answered by handlers registered with
 * Ui.OnModal before the click that opens them. The tests share the Setup.ini beside the
 * application, where the chosen language is kept, so the language test switches back to English
 * before it ends. The last test builds a fixture, saves it to a temporary file, loads it back and
 * saves it again.
 */
using Personality_Builder_X64;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Personality.Tests
{
    public class BuilderTests
    {
        [Fact]
        public void StartShowsEnglishCaptionsAndStoresTheLanguage()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                Assert.Equal("Personality Editor", form.Text);
                Assert.Equal("Fixture Name", Ui.Get<Label>(form, "lFixName").Text);
                Assert.Equal("Iris", Ui.Get<ListBox>(form, "lbType").Items[1]);
                Assert.Equal("IRIS", Ui.Get<Label>(form, "lAtri2").Text);
                Assert.Equal("unpatch", Ui.Get<Label>(form, "lPatch2").Text);
                // Starting in English writes "0" to Setup.ini; the Chinese test below expects "1"
                // once the language is switched.
                Assert.Equal("0", File.ReadAllText(Path.Combine(Application.StartupPath, "Setup.ini")).Trim());
            }
        }

        [Fact]
        public void SelectingASlotShowsItsValuesWithoutChangingThem()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                // Slot 2 is selected first so that selecting slot 0 shows the earlier slot's
                // highlight going back to normal.
                Ui.Click(form, "lAtri2");
                Ui.Click(form, "lAtri0");
                Assert.Equal(Color.Black, Ui.Get<Label>(form, "lAtri2").BackColor);
                Assert.Equal(Color.White, Ui.Get<Label>(form, "lAtri2").ForeColor);
                Assert.NotEqual(Color.Black, Ui.Get<Label>(form, "lAtri0").BackColor);
                // m_byEditA holds the selected slot, so it is 0 after clicking lAtri0.
                Assert.Equal(0, Ui.Get<byte>(form, "m_byEditA"));
                // Slot 0 starts checked and enabled as HTP, which matches its stored fade of 0 and
                // its type letter 'H' checked next.
                Assert.True(Ui.Get<CheckBox>(form, "cbHTP").Checked && Ui.Get<CheckBox>(form, "cbHTP").Enabled);
                Assert.Equal(0, Ui.Get<byte[]>(form, "m_arbyAFade")[0]);
                Assert.Equal('H', Ui.Get<char[]>(form, "m_arcAType")[0]);
                // Selecting slot 2 again loads its name, type index 1, locate 255 and fade 1 into
                // the controls, and m_bModify stays false because filling controls from stored
                // values must not count as an edit.
                Ui.Click(form, "lAtri2");
                Assert.Equal("Iris", Ui.Get<TextBox>(form, "tbAName").Text);
                Assert.Equal(1, Ui.Get<ListBox>(form, "lbType").SelectedIndex);
                Assert.Equal(255, Ui.Get<NumericUpDown>(form, "nudLocate").Value);
                Assert.Equal(1, Ui.Get<byte[]>(form, "m_arbyAFade")[2]);
                Assert.False(Ui.Get<bool>(form, "m_bModify"));
            }
        }

        [Fact]
        public void PatchingShowsCoarseAndFineChannels()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                Ui.Click(form, "lAtri3");
                Label patch = Ui.Get<Label>(form, "lPatch3");
                // A coarse channel alone shows as "12" on a light sea green label, and adding fine
                // channel 13 shows "12/13".
                Ui.Get<NumericUpDown>(form, "nudADMX").Value = 12;
                Assert.Equal("12", patch.Text);
                Assert.Equal(Color.LightSeaGreen, patch.BackColor);
                Ui.Get<NumericUpDown>(form, "nudAFDMX").Value = 13;
                Assert.Equal("12/13", patch.Text);
                // Putting coarse back to 0 unpatches the slot even though the fine value is still
                // 13: the label reads "unpatch" on dark sea green and the stored coarse channel is
                // 0.
                Ui.Get<NumericUpDown>(form, "nudADMX").Value = 0;
                Assert.Equal("unpatch", patch.Text);
                Assert.Equal(Color.DarkSeaGreen, patch.BackColor);
                Assert.Equal(0, Ui.Get<byte[]>(form, "m_arbyADMX")[3]);
                Assert.True(Ui.Get<bool>(form, "m_bModify"));
            }
        }

        [Fact]
        public void NamingAPatchedSlotCleansTheNameAndShowsIt()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                Ui.Click(form, "lAtri7");
                // Each of ; " and ' becomes an underscore, so "Wash;\"1'" is stored as "Wash__1_".
                Ui.Get<TextBox>(form, "tbAName").Text = "Wash;\"1'";
                Assert.Equal("Wash__1_", Ui.Get<string[]>(form, "m_arsAName")[7]);
                // The slot label stays empty while the slot is unpatched, and the name appears
                // once coarse channel 5 patches it.
                Assert.Equal("", Ui.Get<Label>(form, "lAtri7").Text);
                Ui.Get<NumericUpDown>(form, "nudADMX").Value = 5;
                Assert.Equal("Wash__1_", Ui.Get<Label>(form, "lAtri7").Text);
            }
        }

        [Fact]
        public void PickingATypeSetsLetterNameFadeAndLocate()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                Ui.Click(form, "lAtri7");
                // Type index 17 sets letter 'T', default name "Red", fade 1 and locate 255; index
                // 0 then gives letter '0' and fade 2.
                Ui.Get<ListBox>(form, "lbType").SelectedIndex = 17;
                Assert.Equal('T', Ui.Get<char[]>(form, "m_arcAType")[7]);
                Assert.Equal("Red", Ui.Get<string[]>(form, "m_arsAName")[7]);
                Assert.Equal(1, Ui.Get<byte[]>(form, "m_arbyAFade")[7]);
                Assert.Equal(255, Ui.Get<short[]>(form, "m_arnALocate")[7]);
                Ui.Get<ListBox>(form, "lbType").SelectedIndex = 0;
                Assert.Equal('0', Ui.Get<char[]>(form, "m_arcAType")[7]);
                Assert.Equal(2, Ui.Get<byte[]>(form, "m_arbyAFade")[7]);
            }
        }

        [Fact]
        public void FadeHtpInvertedAndLocateAreStoredForTheSlot()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                Ui.Click(form, "lAtri9");
                // The stored fade follows the two boxes: HTP checked gives 0, Fade cleared gives 2
                // and also clears HTP, and Fade checked without HTP gives 1.
                Ui.Get<CheckBox>(form, "cbHTP").Checked = true;
                Assert.Equal(0, Ui.Get<byte[]>(form, "m_arbyAFade")[9]);
                Ui.Get<CheckBox>(form, "cbFade").Checked = false;
                Assert.False(Ui.Get<CheckBox>(form, "cbHTP").Checked);
                Assert.Equal(2, Ui.Get<byte[]>(form, "m_arbyAFade")[9]);
                Ui.Get<CheckBox>(form, "cbFade").Checked = true;
                Assert.Equal(1, Ui.Get<byte[]>(form, "m_arbyAFade")[9]);
                Ui.Get<CheckBox>(form, "cbInverted").Checked = true;
                Assert.True(Ui.Get<bool[]>(form, "m_arbAInvert")[9]);
                // The locate value accepts -1, which is stored as a short.
                Ui.Get<NumericUpDown>(form, "nudLocate").Value = -1;
                Assert.Equal(-1, Ui.Get<short[]>(form, "m_arnALocate")[9]);
            }
        }

        [Fact]
        public void ShortNameKeepsToOneWordOfElevenCharacters()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                TextBox shortName = Ui.Get<TextBox>(form, "tbShortName");
                // Spaces are removed and the text is cut to eleven characters: "MySpot575Pro" has
                // twelve, so the final 'o' is lost.
                shortName.Text = "My Spot 575 Pro";
                Assert.Equal("MySpot575Pr", shortName.Text);
            }
        }

        [Fact]
        public void NewAsksToSaveOnlyWhenModifiedAndResetsTheSlots()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                // The first New runs with no answer registered, because nothing has been changed
                // yet.
                Ui.Click(form, "btnNew");
                Ui.Click(form, "lAtri2");
                Ui.Get<ListBox>(form, "lbType").SelectedIndex = 15;
                Ui.Get<NumericUpDown>(form, "nudADMX").Value = 4;
                string asked = null;
                // Cancel keeps the edit, so slot 2 keeps coarse channel 4.
                Ui.OnModal(box => { asked = Ui.Get<string>(box, "msgbox_text"); Ui.Press(box, "Cancel"); });
                Ui.Click(form, "btnNew");
                Assert.Equal("Save the current personality?", asked);
                Assert.Equal(4, Ui.Get<byte[]>(form, "m_arbyADMX")[2]);
                // Answering No discards the edits and resets the slots: slot 2 goes back to coarse
                // 0, type index 1, name "Iris" and locate 255, slots 2, 0, 4, 5 and 7 get letters
                // G, H, F, E and 0, and m_bModify is false again.
                Ui.OnModal(box => Ui.Press(box, "No"));
                Ui.Click(form, "btnNew");
                Assert.Equal(0, Ui.Get<byte[]>(form, "m_arbyADMX")[2]);
                Assert.Equal(1, Ui.Get<int[]>(form, "m_arbyAIndex")[2]);
                char[] type = Ui.Get<char[]>(form, "m_arcAType");
                Assert.Equal("GHFE0", new string(new[] { type[2], type[0], type[4], type[5], type[7] }));
                Assert.Equal("Iris", Ui.Get<string[]>(form, "m_arsAName")[2]);
                Assert.Equal(255, Ui.Get<short[]>(form, "m_arnALocate")[2]);
                Assert.False(Ui.Get<bool>(form, "m_bModify"));
            }
        }

        [Fact]
        public void ChineseHandlerLoadsChineseTextsAndStoresOne()
        {
            using (PeEditor form = Ui.StartBuilder())
            {
                // Switching to Chinese reloads the captions, the type list and the default slot
                // names, and stores "1" in Setup.ini.
                Ui.Get<RadioButton>(form, "rbChinese").Checked = true;
                Assert.Equal("灯具名称", Ui.Get<Label>(form, "lFixName").Text);
                Assert.Equal("光圈", Ui.Get<ListBox>(form, "lbType").Items[1]);
                Assert.Equal("光圈", Ui.Get<string[]>(form, "m_arsAName")[2]);
                Assert.Equal("1", File.ReadAllText(Path.Combine(Application.StartupPath, "Setup.ini")).Trim());
                string caption = null;
                // The palette window opened from this form also shows its Chinese caption.
                Ui.OnModal(palette => { caption = ((PalForm)palette).labPalList.Text; palette.Close(); });
                Ui.Click(form, "btnPal1");
                Assert.Equal("色盘列表", caption);
                // The next start takes the stored language up again.
                using (PeEditor again = Ui.StartBuilder())
                {
                    Assert.Equal("灯具名称", Ui.Get<Label>(again, "lFixName").Text);
                    // Both forms switch back to English so that Setup.ini holds "0" again for the
                    // other tests.
                    Ui.Get<RadioButton>(again, "rbEnglish").Checked = true;
                }
                Ui.Get<RadioButton>(form, "rbEnglish").Checked = true;
            }
        }
    
        /// <summary>
        /// Selects a slot by clicking its label, then sets its coarse and fine channels; a fine of
        /// 0 leaves only the coarse channel shown.
        /// </summary>
        static void Patch(PeEditor form, int slot, int coarse, int fine)
        {
            Ui.Click(form, "lAtri" + slot);
            Ui.Get<NumericUpDown>(form, "nudADMX").Value = coarse;
            Ui.Get<NumericUpDown>(form, "nudAFDMX").Value = fine;
        }

        [Fact]
        public void FixtureBuiltInTheWindowSurvivesSaveAsLoadAndSave()
        {
            string path = Path.Combine(Path.GetTempPath(), "Spot.R20");
            // The old file is removed so every line checked below comes from this save.
            File.Delete(path);
            using (PeEditor form = Ui.StartBuilder())
            {
                Ui.Get<TextBox>(form, "tbShortName").Text = "Spot";
                Patch(form, 0, 1, 0);
                Patch(form, 4, 2, 3);
                Patch(form, 5, 4, 0);
                Patch(form, 7, 5, 0);
                // Slot 7 is still selected after Patch, so the type index and the Inverted box
                // apply to it.
                Ui.Get<ListBox>(form, "lbType").SelectedIndex = 17;
                Ui.Get<CheckBox>(form, "cbInverted").Checked = true;
                Patch(form, 14, 6, 0);
                Ui.Get<NumericUpDown>(form, "nudLocate").Value = 10;
                // Macro rows 0 and 2 get channel and value pairs 1/200 and 6/5; row 1 is left at 0
                // so the reload can show it stays empty.
                Ui.Get<NumericUpDown>(form, "nudMCh0").Value = 1;
                Ui.Get<NumericUpDown>(form, "nudMVal0").Value = 200;
                Ui.Get<NumericUpDown>(form, "nudMCh2").Value = 6;
                Ui.Get<NumericUpDown>(form, "nudMVal2").Value = 5;
                // The palette dialog gets a new table "Colors" on the fifth free channel, with two
                // rows: number 1 named "Red" at 255, and number 2 named "Off" with no value set.
                Ui.OnModal(palette =>
                {
                    Ui.Click(palette, "btnNew");
                    Ui.Get<TextBox>(palette, "tbPaletteName").Text = "Colors";
                    Ui.Get<ListBox>(palette, "lbDMXNO").SelectedIndex = 4;
                    Ui.Click(palette, "btnAddDMXNO");
                    DataGridView grid = Ui.Get<DataGridView>(palette, "dgvActionList");
                    Ui.Edit(grid, 0, 0, 1);
                    Ui.Edit(grid, 0, 1, "Red");
                    Ui.Edit(grid, 0, 2, 255);
                    Ui.Edit(grid, 1, 0, 2);
                    Ui.Edit(grid, 1, 1, "Off");
                    palette.Close();
                });
                Ui.Click(form, "btnPal1");
                // The Save As dialog is answered with the temporary path, which then becomes the
                // form's title.
                Ui.OnModal(dialog => Ui.ChooseFile(dialog, path, "Save"));
                Ui.Click(form, "btnSaveAs");
                Assert.Equal(path, form.Text);
                string[] lines = File.ReadAllLines(path);
                Assert.Contains("TYPE 1   6   M", lines);
                Assert.Contains("MAXDMX=506", lines);
                Assert.Contains("3    1   s   2     100   1N   F   1   \"TILT\"           0    0    0    ", lines);
                Assert.Contains("0    0   L   3     100   1N   F   1   \"\"               0    0    0    ", lines);
                // The macro value 200 is written in hex as C8, and the palette value 255 as FF.
                Assert.Contains("\"data\"     0     C8", lines);
                Assert.Contains("PFTABLE \"Colors\"      -1     5", lines);
                Assert.Contains("\"Red\"   1    FF", lines);
                // A copy is taken because New resets the names that the reload is compared
                // against.
                string[] names = (string[])Ui.Get<string[]>(form, "m_arsAName").Clone();

                Ui.OnModal(box => Ui.Press(box, "No"));
                Ui.Click(form, "btnNew");
                Assert.Equal(0, Ui.Get<byte[]>(form, "m_arbyADMX")[7]);
                // The dialog's file name is set ahead of time, so pressing Open loads that file.
                Ui.Get<OpenFileDialog>(form, "openFileDialog1").FileName = path;
                Ui.OnModal(dialog => Ui.Press(dialog, "Open"));
                Ui.Click(form, "btnLoad");

                Assert.Equal("Spot", Ui.Get<TextBox>(form, "tbShortName").Text);
                byte[] coarse = Ui.Get<byte[]>(form, "m_arbyADMX");
                Assert.Equal(new byte[] { 1, 2, 4, 5, 6 }, new[] { coarse[0], coarse[4], coarse[5], coarse[7], coarse[14] });
                Assert.Equal(3, Ui.Get<byte[]>(form, "m_arbyAFDMX")[4]);
                Assert.Equal("2/3", Ui.Get<Label>(form, "lPatch4").Text);
                char[] type = Ui.Get<char[]>(form, "m_arcAType");
                // The type letters of slots 0, 4, 5, 7 and 14 come back as H, F, E, T and X.
                Assert.Equal("HFETX", new string(new[] { type[0], type[4], type[5], type[7], type[14] }));
                Assert.Equal(17, Ui.Get<int[]>(form, "m_arbyAIndex")[7]);
                Assert.Equal(names[7], Ui.Get<string[]>(form, "m_arsAName")[7]);
                Assert.Equal(names[7], Ui.Get<Label>(form, "lAtri7").Text);
                Assert.True(Ui.Get<bool[]>(form, "m_arbAInvert")[7]);
                Assert.Equal(0, Ui.Get<byte[]>(form, "m_arbyAFade")[0]);
                Assert.Equal(2, Ui.Get<byte[]>(form, "m_arbyAFade")[14]);
                Assert.Equal(10, Ui.Get<short[]>(form, "m_arnALocate")[14]);
                Assert.Equal(200, Ui.Get<NumericUpDown>(form, "nudMVal0").Value);
                Assert.Equal(6, Ui.Get<NumericUpDown>(form, "nudMCh2").Value);
                Assert.Equal(0, Ui.Get<NumericUpDown>(form, "nudMCh1").Value);
                // The reloaded table is held by the form's palette window: one table on channel 5,
                // with both rows and their values, and 0 for the row that was never given one.
                PalForm tables = Ui.Get<PalForm>(form, "m_fmPalette");
                CFPalette table = (CFPalette)Assert.Single(tables.m_arpalList);
                Assert.Equal("Colors", table.m_sName);
                Assert.Equal(new object[] { (byte)5 }, table.m_arDMX.ToArray());
                Assert.Equal(new object[] { (byte)1, (byte)2 }, table.m_arPal.ToArray());
                Assert.Equal(new object[] { "Red", "Off" }, table.m_arName.ToArray());
                Assert.Equal(new object[] { (byte)255, (byte)0 }, table.m_arVal.ToArray());

                Ui.Get<TextBox>(form, "tbShortName").Text = "Spot2";
                // Save writes to the loaded path without a dialog, and the DEVICE line carries the
                // new short name.
                Ui.Click(form, "btnSave");
                Assert.Contains("DEVICE  Spot2", File.ReadAllLines(path));

                // A file without macros leaves none of the last file's behind.
                Ui.Get<OpenFileDialog>(form, "openFileDialog1").FileName = Ui.TempFile("DEVICE Bare\r\n");
                Ui.OnModal(dialog => Ui.Press(dialog, "Open"));
                Ui.Click(form, "btnLoad");
                // Macro row 2 was 6 after the first load, and loading a file with no macros brings
                // it back to 0.
                Assert.Equal(0, Ui.Get<NumericUpDown>(form, "nudMCh2").Value);
            }
        }
    }
}
