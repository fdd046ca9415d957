/*
 * Check how the program's .R20 reader, reached both through its private fnReadPersonility and
 * through the Load button, keeps or drops DMX lines, MACRO blocks and PFTABLE blocks. Each test
 * writes a small text to a temp file, reads it, and compares the lists or form arrays that the
 * reader fills. A line or block that breaks one rule is dropped whole, while the lines and blocks
 * around it are still read.
 */
using Personality_Builder_X64;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Personality.Tests
{
    /// <summary>The .R20 reader's rules, through the builder's own reader and Load.</summary>
    public class R20ReaderTests
    {
        /// <summary>
        /// A DMX line that the reader keeps, with a quoted name containing a space and a negative
        /// eleventh field.
        /// </summary>
        const string Good = "2   61   s   7     100   1N   G   1   \"Iris Wheel\"   255  -1   0";

        /// <summary>
        /// A new form is created but not shown, and the reader is called by reflection with the
        /// temp file's path.
        /// </summary>
        static CPersonality Read(string text)
        {
            using (PeEditor form = new PeEditor())
                return (CPersonality)Ui.Call(form, "fnReadPersonility", Ui.TempFile(text));
        }

        /// <summary>
        /// Apart from naming Iris and using 0 for -1, each rejected row changes one field of Good:
        /// 25, 60, x, 0, 101, 5N, lowercase g, 2, an unquoted name, 256 or -2 in turn, or leaves
        /// off the last field.
        /// </summary>
        [Theory]
        [InlineData(Good, 1)]
        [InlineData("25   61   s   7     100   1N   G   1   \"Iris\"   255  0   0", 0)]
        [InlineData("2   60   s   7     100   1N   G   1   \"Iris\"   255  0   0", 0)]
        [InlineData("2   61   x   7     100   1N   G   1   \"Iris\"   255  0   0", 0)]
        [InlineData("2   61   s   0     100   1N   G   1   \"Iris\"   255  0   0", 0)]
        [InlineData("2   61   s   7     101   1N   G   1   \"Iris\"   255  0   0", 0)]
        [InlineData("2   61   s   7     100   5N   G   1   \"Iris\"   255  0   0", 0)]
        [InlineData("2   61   s   7     100   1N   g   1   \"Iris\"   255  0   0", 0)]
        [InlineData("2   61   s   7     100   1N   G   2   \"Iris\"   255  0   0", 0)]
        [InlineData("2   61   s   7     100   1N   G   1   Iris   255  0   0", 0)]
        [InlineData("2   61   s   7     100   1N   G   1   \"Iris\"   256  0   0", 0)]
        [InlineData("2   61   s   7     100   1N   G   1   \"Iris\"   255  -2  0", 0)]
        [InlineData("2   61   s   7     100   1N   G   1   \"Iris\"   255  0", 0)]
        public void DmxLineIsKeptOnlyWhenEveryFieldPasses(string line, int kept)
        {
            // A rejected line leaves the list empty rather than failing the whole read.
            CPersonality personality = Read("DMX\n" + line + "\nEND\n");
            Assert.Equal(kept, personality.m_arrayDMX.Count);
            if (kept == 1)
            {
                CDMXInfo info = (CDMXInfo)personality.m_arrayDMX[0];
                Assert.Equal("Iris Wheel", info.m_sI);
                Assert.Equal('s', info.m_cC);
                Assert.Equal('G', info.m_cG);
                // The kept line's name keeps its inner space, and its eleventh field is read as
                // -1.
                Assert.Equal(-1, info.m_iK);
            }
        }

        [Fact]
        public void MacroStepsAreReadAsTaggedHexBytesAndABadStepDropsTheMacro()
        {
            // Lamp On Long Name is cut to its first 12 characters. The fields after each quoted
            // tag are hex, so 0 FF a gives 0, 255, 10 and 1 32 gives 1, 0x32, all in one list
            // without the tags. Broken's data step has one field fewer, and Odd has one channel
            // and a wait step, so neither macro is kept.
            CPersonality personality = Read(
                "MACRO \"Lamp On Long Name\"  1  4  5\n\"data\" 0 FF a\n\"delay\" 1 32\nMEND\n" +
                "MACRO \"Broken\"  2  4  5\n\"data\" 0 FF\nMEND\n" +
                "MACRO \"Odd\"  3  4\n\"wait\" 0 1\nMEND\n");
            object macro = Assert.Single(personality.m_arrayMACRO);
            Assert.Equal("Lamp On Long", Ui.Get<string>(macro, "m_sName"));
            Assert.Equal(1, Ui.Get<int>(macro, "m_iIndex"));
            Assert.Equal(new object[] { (byte)4, (byte)5 }, Ui.Get<System.Collections.ArrayList>(macro, "m_arDMX").ToArray());
            Assert.Equal(new object[] { (byte)0, (byte)255, (byte)10, (byte)1, (byte)0x32 }, Ui.Get<System.Collections.ArrayList>(macro, "m_arPro").ToArray());
        }

        [Fact]
        public void PaletteRowsNeedOneValuePerChannel()
        {
            // Palette numbers are read as decimal, so 12 stays 12, while values are hex, so c8 is
            // 200, stored row after row. Short's row has one value for two channels and Empty has
            // no channels, so both tables are dropped.
            CPersonality personality = Read(
                "PFTABLE \"Colors\"  -1  5  6\n\"Red\"  1  FF  0\n\"Blue\" 12 0 c8\nPFEND\n" +
                "PFTABLE \"Short\"  -1  5  6\n\"Red\"  1  FF\nPFEND\n" +
                "PFTABLE \"Empty\"  -1\nPFEND\n");
            CFPalette table = (CFPalette)Assert.Single(personality.m_arrayPFTABLE);
            Assert.Equal("Colors", table.m_sName);
            Assert.Equal(new object[] { (byte)5, (byte)6 }, table.m_arDMX.ToArray());
            Assert.Equal(new object[] { (byte)1, (byte)12 }, table.m_arPal.ToArray());
            Assert.Equal(new object[] { "Red", "Blue" }, table.m_arName.ToArray());
            Assert.Equal(new object[] { (byte)255, (byte)0, (byte)0, (byte)200 }, table.m_arVal.ToArray());
        }

        [Fact]
        public void LoadSkipsABrokenLineAndTakesTheFineRowAfterItsSlot()
        {
            // The text after DEVICE, up to the ; comment, becomes the short name.
            string path = Ui.TempFile("DEVICE  Wash  ; comment\nDMX\n" +
                "1    1   H   1     100   1N   H   1   \"Dim\"   0  0  0\n" +
                "3    1   s   2     100   1N   F   1   \"Tilt\"  0  0  0\n" +
                "0    0   L   3     100   1N   F   1   \"Tilt Fine\"  0  0  0\n" +
                "4    1   L   9     100   1N   Z   9   \"Bad\"   0  0  0\n" +
                Good + "\nEND\n");
            // Load runs on the started builder; its open-file dialog is preset to the file and
            // answered with Open once it shows.
            using (PeEditor form = Ui.StartBuilder())
            {
                Ui.Get<OpenFileDialog>(form, "openFileDialog1").FileName = path;
                Ui.OnModal(dialog => Ui.Press(dialog, "Open"));
                Ui.Click(form, "btnLoad");
                Assert.Equal("Wash", Ui.Get<TextBox>(form, "tbShortName").Text);
                // Dim's channel 1 lands in slot 0, Tilt's 2 in slot 4 and Good's 7 in slot 3; the
                // Bad line is skipped, so slot 6 keeps 0 and its default label.
                byte[] coarse = Ui.Get<byte[]>(form, "m_arbyADMX");
                Assert.Equal(new byte[] { 1, 2, 0, 7 }, new[] { coarse[0], coarse[4], coarse[6], coarse[3] });
                // The fine line fills the fine channel and fine name at Tilt's slot 4.
                Assert.Equal(3, Ui.Get<byte[]>(form, "m_arbyAFDMX")[4]);
                Assert.Equal("Tilt Fine", Ui.Get<string[]>(form, "m_arsAFName")[4]);
                // Good's line also sets slot 3's index and fade to 1, and that slot's label to its
                // quoted name.
                Assert.Equal(1, Ui.Get<int[]>(form, "m_arbyAIndex")[3]);
                Assert.Equal(1, Ui.Get<byte[]>(form, "m_arbyAFade")[3]);
                Assert.Equal("Iris Wheel", Ui.Get<Label>(form, "lAtri3").Text);
                Assert.Equal(Ui.Get<string[]>(form, "m_arsDefalutName")[6], Ui.Get<Label>(form, "lAtri6").Text);
            }
        }
    }
}
