using Personality_Builder_X64;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Personality.Tests
{
    /// <summary>Reaches the forms' own members and plays the user's part in their windows.</summary>
    static class Ui
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Starts the builder as Main does. The program reads its language files from
        /// Application.StartupPath, which under the test host is the host's folder, so the
        /// program's own English.lan and Chinese.lan are put there first.
        /// </summary>
        public static PeEditor StartBuilder()
        {
            string from = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string name in new[] { "English.lan", "Chinese.lan" })
                File.Copy(Path.Combine(from, name), Path.Combine(Application.StartupPath, name), true);
            PeEditor form = new PeEditor();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Get<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, All).GetValue(form);
        }

        public static object Call(object form, string name, params object[] args)
        {
            return form.GetType().GetMethod(name, All).Invoke(form, args);
        }

        public static void Click(object form, string control)
        {
            Control c = Get<Control>(form, control);
            if (c is Button)
                ((Button)c).PerformClick();
            else
                typeof(Control).GetMethod("OnClick", All).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>Runs act on the next modal window that the code under test opens.</summary>
        public static void OnModal(Action<Form> act)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (modal == null)
                    return;
                timer.Stop();
                timer.Dispose();
                act(modal);
            };
            timer.Start();
        }

        /// <summary>Presses the button with this caption in a window.</summary>
        public static void Press(Control window, string caption)
        {
            Find<Button>(window, b => b.Text == caption).PerformClick();
        }

        /// <summary>Answers a file dialog with this path.</summary>
        public static void ChooseFile(Form dialog, string path, string button)
        {
            Find<ComboBox>(dialog, c => c.GetType() == typeof(ComboBox) && c.Text.Length > 0 && !c.Text.StartsWith("*")).Text = path;
            Press(dialog, button);
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = (c as T != null && match((T)c)) ? (T)c : Find(c, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Types a value into a grid cell as the user does, ending the edit.</summary>
        public static void Edit(DataGridView grid, int row, int column, object value)
        {
            // Entering the cell anew, as a click does, turns the new-row placeholder into a row.
            grid.CurrentCell = null;
            grid.CurrentCell = grid.Rows[row].Cells[column];
            Assert.True(grid.BeginEdit(true), "cell " + row + "," + column + " is locked");
            Control editor = grid.EditingControl;
            if (editor is ComboBox)
                ((ComboBox)editor).SelectedItem = value;
            else
                editor.Text = value.ToString();
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
            Application.DoEvents();
        }

        /// <summary>Presses the mouse on a grid cell.</summary>
        public static void ClickCell(DataGridView grid, int row, int column)
        {
            Rectangle cell = grid.GetCellDisplayRectangle(column, row, false);
            MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            typeof(DataGridView).GetMethod("OnMouseDown", All).Invoke(grid, new object[] { press });
            Application.DoEvents();
        }

        public static string TempFile(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }
    }
}
