// Shows the PersonalityEditor dialogs as a caller does: it hands each one a channel list and
// data through its public members, shows it, and prints what it reads back once it closes.
using System;
using System.Collections;
using System.Windows.Forms;
using PersonalityEditor;

static class Program
{
    /// <summary>
    /// Windows Forms expects the thread that shows its forms to be a single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main()
    {
        // The channel and name arrays are parallel, so entry k of names labels entry k of
        // channels, and both dialogs get the same pair.
        byte[] channels = { 1, 2, 3 };
        string[] names = { "Dimmer", "Pan", "Tilt" };

        MacroEdit macros = new MacroEdit();
        macros.m_arbyDMX.AddRange(channels);
        macros.m_arsDMX.AddRange(names);
        CFMacro lampOn = new CFMacro();
        lampOn.m_sName = "Lamp On";
        lampOn.m_arDMX.Add((byte)1);
        lampOn.m_arPro.AddRange(new object[] { (byte)0, (byte)255, (byte)1, (byte)50, (byte)0, (byte)0 });
        macros.fnAddMacro(lampOn);
        macros.ShowDialog();
        // m_armacList is read only after ShowDialog returns, so the output shows the macros as the
        // dialog left them.
        foreach (CFMacro macro in macros.m_armacList)
            Console.WriteLine("MACRO \"" + macro.m_sName + "\" channels " + Join(macro.m_arDMX) + " steps " + Join(macro.m_arPro));

        PaletteEdit palettes = new PaletteEdit();
        palettes.m_arbyDMX.AddRange(channels);
        palettes.m_arsDMX.AddRange(names);
        CFPalette dimmer = new CFPalette();
        dimmer.m_sName = "Dimmer";
        dimmer.m_arDMX.Add((byte)1);
        dimmer.m_arPal.AddRange(new object[] { (byte)1, (byte)2 });
        dimmer.m_arName.AddRange(new object[] { "Off", "Full" });
        dimmer.m_arVal.AddRange(new object[] { (byte)0, (byte)255 });
        palettes.fnAddPTable(dimmer);
        palettes.ShowDialog();
        foreach (CFPalette table in palettes.m_arpalList)
        {
            Console.WriteLine("PFTABLE \"" + table.m_sName + "\" channels " + Join(table.m_arDMX));
            // The printout treats m_arVal as flat, holding m_arDMX.Count values per row in row
            // order. With one channel, row 1 reads GetRange(1, 1), which gives 255.
            for (int row = 0; row < table.m_arPal.Count; row++)
                Console.WriteLine("  " + table.m_arPal[row] + " \"" + table.m_arName[row] + "\" " + Join(table.m_arVal.GetRange(row * table.m_arDMX.Count, table.m_arDMX.Count)));
        }

        RangeEdit ranges = new RangeEdit();
        ArrayList rangeList = new ArrayList();
        rangeList.Add(new CRange { m_byLow = 0, m_byHigh = 127, m_sDisplay = "Open", m_sFormula = "" });
        rangeList.Add(new CRange { m_byLow = 128, m_byHigh = 255, m_sDisplay = "Strobe", m_sFormula = "" });
        ranges.fnOpenRange(rangeList);
        ranges.ShowDialog();
        // fnSaveRange is called after the dialog closes, on the same list that was handed to
        // fnOpenRange, and that list is what the loop prints.
        ranges.fnSaveRange(rangeList);
        foreach (CRange range in rangeList)
            Console.WriteLine("RANGE " + range.m_byLow + "-" + range.m_byHigh + " \"" + range.m_sDisplay + "\" \"" + range.m_sFormula + "\"");
    }

    /// <summary>
    /// Joins the items with single spaces and returns an empty string for an empty sequence; for
    /// example 1, 2, 3 gives "1 2 3".
    /// </summary>
    static string Join(IEnumerable values)
    {
        string text = "";
        foreach (object value in values)
            text += (text.Length > 0 ? " " : "") + value;
        return text;
    }
}
