/*
 * Edits a list of palette tables. Each table has a name, a set of channel columns, and rows that
 * pair a byte number and a name with one byte value per channel. Picking a palette in lbPalette
 * makes it m_palCur. fnSetDMXList then rebuilds the list of offered channels and the grid's
 * channel columns, and fnSetDataGridViewCellEnable fills the rows; this order matters because each
 * row needs its columns to exist. Grid edits and the channel buttons write straight into the
 * palette's lists. fnWriteDMXPro rebuilds the flat value list from the grid after rows or columns
 * change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PersonalityEditor
{
    public partial class PaletteEdit : Form
    {
        /// <summary>
        /// Palette shown in the editor, or null when nothing is selected; every handler checks it
        /// before touching the grid.
        /// </summary>
        public CFPalette m_palCur;
        /// <summary>
        /// Palettes in the same order as lbPalette's items, so a list index selects both; each
        /// palette's m_iIndex is kept equal to its position here.
        /// </summary>
        public ArrayList m_arpalList;
        /// <summary>
        /// Channel numbers that can be added to a palette, filled from outside the form; m_arsDMX
        /// holds the display name for the entry at the same index.
        /// </summary>
        public ArrayList m_arbyDMX;
        public ArrayList m_arsDMX;
        /// <summary>
        /// Channels of m_arbyDMX not used by m_palCur, kept at the same indices as lbDMXNO's items
        /// so a list selection maps straight to a channel.
        /// </summary>
        public ArrayList m_arbyDMXList;
        private Button btnSwop;
        private DataGridViewTextBoxColumn colPalName;
        /// <summary>
        /// When false, lbPalette_SelectedIndexChanged does nothing; tbPaletteName_TextChanged
        /// clears it while it rewrites a list item so the editor is not reloaded mid-edit.
        /// </summary>
        private bool m_blbPalette;

        private IContainer components;

        private DataGridView dgvActionList;

        private GroupBox groupBox1;

        private Button btnDelAction;

        private Label label4;

        private Label label2;

        private Button btnRemoveDMXNO;

        private TextBox tbPaletteName;

        private Button btnAddDMXNO;

        private ListBox lbDMXNO;

        private Label label3;

        private ListBox lbPalette;

        private Button btnDelete;

        private Button btnNew;

        private ImageList imageList1;

        private Label labPalList;

        /// <summary>
        /// Column 0 is inserted ahead of the designer's name column, so column 0 holds the row
        /// number (0 to 255), column 1 the name, and columns from 2 up the channel values. Row 0 at
        /// this point is the grid's placeholder row for new entries. If setup throws, the form is
        /// disposed before the exception is rethrown.
        /// </summary>
        public PaletteEdit()
        {
            try
            {
                this.InitializeComponent();
                this.m_arbyDMX = new ArrayList();
                this.m_arpalList = new ArrayList();
                this.m_arsDMX = new ArrayList();
                this.m_arbyDMXList = new ArrayList();
                this.m_blbPalette = true;
                this.dgvActionList.Rows[0].Height = 35;
                DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn column = new DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn();
                column.HeaderText = "素材编号";
                column.ReadOnly = true;
                column.Maximum = 255;
                this.dgvActionList.Columns.Insert(0, column);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Frees the designer container. Dispose calls it before the base class cleans up.
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.dgvActionList = new DataGridView();
            this.colPalName = new DataGridViewTextBoxColumn();
            this.groupBox1 = new GroupBox();
            this.btnSwop = new Button();
            this.btnDelAction = new Button();
            this.label4 = new Label();
            this.label2 = new Label();
            this.btnRemoveDMXNO = new Button();
            this.tbPaletteName = new TextBox();
            this.btnAddDMXNO = new Button();
            this.lbDMXNO = new ListBox();
            this.label3 = new Label();
            this.lbPalette = new ListBox();
            this.btnDelete = new Button();
            this.btnNew = new Button();
            this.imageList1 = new ImageList(this.components);
            this.labPalList = new Label();
            ((ISupportInitialize)this.dgvActionList).BeginInit();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.dgvActionList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.dgvActionList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvActionList.Columns.AddRange(new DataGridViewColumn[]
            {
                this.colPalName
            });
            this.dgvActionList.Enabled = false;
            this.dgvActionList.Location = new Point(227, 84);
            this.dgvActionList.MultiSelect = false;
            this.dgvActionList.Name = "dgvActionList";
            this.dgvActionList.RowTemplate.Height = 35;
            this.dgvActionList.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dgvActionList.Size = new Size(442, 281);
            this.dgvActionList.TabIndex = 87;
            this.dgvActionList.RowsAdded += new DataGridViewRowsAddedEventHandler(this.dgvActionList_RowsAdded);
            this.dgvActionList.CellEndEdit += new DataGridViewCellEventHandler(this.dgvActionList_CellEndEdit);
            this.colPalName.HeaderText = "名称";
            this.colPalName.Name = "colPalName";
            this.colPalName.Resizable = DataGridViewTriState.True;
            this.colPalName.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.groupBox1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.groupBox1.BackColor = Color.Silver;
            this.groupBox1.Controls.Add(this.btnSwop);
            this.groupBox1.Controls.Add(this.dgvActionList);
            this.groupBox1.Controls.Add(this.btnDelAction);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnRemoveDMXNO);
            this.groupBox1.Controls.Add(this.tbPaletteName);
            this.groupBox1.Controls.Add(this.btnAddDMXNO);
            this.groupBox1.Controls.Add(this.lbDMXNO);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new Point(172, 15);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(680, 422);
            this.groupBox1.TabIndex = 83;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "编辑调色盘";
            this.btnSwop.Enabled = false;
            this.btnSwop.Location = new Point(165, 198);
            this.btnSwop.Name = "btnSwop";
            this.btnSwop.Size = new Size(55, 55);
            this.btnSwop.TabIndex = 88;
            this.btnSwop.Text = "<<\r\n>>";
            this.btnSwop.UseVisualStyleBackColor = true;
            this.btnSwop.Click += new EventHandler(this.btnSwop_Click);
            this.btnDelAction.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.btnDelAction.Enabled = false;
            this.btnDelAction.Location = new Point(227, 372);
            this.btnDelAction.Name = "btnDelAction";
            this.btnDelAction.Size = new Size(146, 40);
            this.btnDelAction.TabIndex = 85;
            this.btnDelAction.Text = "删除素材";
            this.btnDelAction.UseVisualStyleBackColor = true;
            this.btnDelAction.Click += new EventHandler(this.btnDelAction_Click);
            this.label4.AutoSize = true;
            this.label4.Location = new Point(224, 62);
            this.label4.Name = "label4";
            this.label4.Size = new Size(56, 18);
            this.label4.TabIndex = 78;
            this.label4.Text = "调色盘";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(6, 30);
            this.label2.Name = "label2";
            this.label2.Size = new Size(88, 18);
            this.label2.TabIndex = 71;
            this.label2.Text = "调色盘名称";
            this.btnRemoveDMXNO.Enabled = false;
            this.btnRemoveDMXNO.Location = new Point(165, 141);
            this.btnRemoveDMXNO.Name = "btnRemoveDMXNO";
            this.btnRemoveDMXNO.Size = new Size(55, 55);
            this.btnRemoveDMXNO.TabIndex = 77;
            this.btnRemoveDMXNO.Text = "<<";
            this.btnRemoveDMXNO.UseVisualStyleBackColor = true;
            this.btnRemoveDMXNO.Click += new EventHandler(this.btnRemoveDMXNO_Click);
            this.tbPaletteName.Enabled = false;
            this.tbPaletteName.Location = new Point(101, 26);
            this.tbPaletteName.Name = "tbPaletteName";
            this.tbPaletteName.Size = new Size(139, 26);
            this.tbPaletteName.TabIndex = 72;
            this.tbPaletteName.TextChanged += new EventHandler(this.tbPaletteName_TextChanged);
            this.btnAddDMXNO.Enabled = false;
            this.btnAddDMXNO.Location = new Point(165, 84);
            this.btnAddDMXNO.Name = "btnAddDMXNO";
            this.btnAddDMXNO.Size = new Size(55, 55);
            this.btnAddDMXNO.TabIndex = 76;
            this.btnAddDMXNO.Text = ">>";
            this.btnAddDMXNO.UseVisualStyleBackColor = true;
            this.btnAddDMXNO.Click += new EventHandler(this.btnAddDMXNO_Click);
            this.lbDMXNO.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
            this.lbDMXNO.Enabled = false;
            this.lbDMXNO.FormattingEnabled = true;
            this.lbDMXNO.ItemHeight = 18;
            this.lbDMXNO.Location = new Point(9, 84);
            this.lbDMXNO.Name = "lbDMXNO";
            this.lbDMXNO.Size = new Size(150, 328);
            this.lbDMXNO.TabIndex = 73;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(6, 62);
            this.label3.Name = "label3";
            this.label3.Size = new Size(72, 18);
            this.label3.TabIndex = 74;
            this.label3.Text = "通道列表";
            this.lbPalette.FormattingEnabled = true;
            this.lbPalette.ItemHeight = 18;
            this.lbPalette.Location = new Point(16, 36);
            this.lbPalette.Name = "lbPalette";
            this.lbPalette.Size = new Size(138, 292);
            this.lbPalette.TabIndex = 79;
            this.lbPalette.SelectedIndexChanged += new EventHandler(this.lbPalette_SelectedIndexChanged);
            this.btnDelete.BackColor = Color.RoyalBlue;
            this.btnDelete.Cursor = Cursors.Hand;
            this.btnDelete.ForeColor = Color.White;
            this.btnDelete.Location = new Point(13, 392);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(141, 45);
            this.btnDelete.TabIndex = 82;
            this.btnDelete.Text = "删除调色盘";
            this.btnDelete.UseVisualStyleBackColor = false;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnNew.BackColor = Color.RoyalBlue;
            this.btnNew.Cursor = Cursors.Hand;
            this.btnNew.ForeColor = Color.White;
            this.btnNew.Location = new Point(13, 341);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new Size(141, 45);
            this.btnNew.TabIndex = 81;
            this.btnNew.Text = "新建调色盘";
            this.btnNew.UseVisualStyleBackColor = false;
            this.btnNew.Click += new EventHandler(this.btnNew_Click);
            this.imageList1.ColorDepth = ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new Size(1, 32);
            this.imageList1.TransparentColor = Color.Transparent;
            this.labPalList.AutoSize = true;
            this.labPalList.Location = new Point(13, 15);
            this.labPalList.Name = "labPalList";
            this.labPalList.Size = new Size(88, 18);
            this.labPalList.TabIndex = 80;
            this.labPalList.Text = "调色盘列表";
            base.AutoScaleMode = AutoScaleMode.None;
            base.BackColor = Color.Silver;
            base.ClientSize = new Size(865, 453);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.lbPalette);
            base.Controls.Add(this.btnDelete);
            base.Controls.Add(this.btnNew);
            base.Controls.Add(this.labPalList);
            base.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.Margin = new Padding(4);
            base.Name = "PaletteEdit";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "调色盘编辑器";
            base.FormClosing += new FormClosingEventHandler(this.PaletteEdit_FormClosing);
            ((ISupportInitialize)this.dgvActionList).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Rebuilds m_palCur.m_arVal row by row, in grid order. Each numbered row adds one byte per
        /// channel, read from columns 2 onward. For example, 2 numbered rows with 3 channels give 6
        /// values, with row 1 at positions 3 to 5. Rows with no number, such as the placeholder,
        /// add nothing. Callers change the grid columns first, so column j+2 lines up with
        /// m_arDMX[j].
        /// </summary>
        private void fnWriteDMXPro()
        {
            if (this.m_palCur != null)
            {
                this.m_palCur.m_arVal.Clear();
                int i = 0;
                if (0 < this.dgvActionList.Rows.Count)
                {
                    do
                    {
                        if (this.dgvActionList.Rows[i].Cells[0].Value != null)
                        {
                            int j = 0;
                            if (0 < this.m_palCur.m_arDMX.Count)
                            {
                                do
                                {
                                    byte value = byte.Parse(this.dgvActionList.Rows[i].Cells[j + 2].Value.ToString());
                                    this.m_palCur.m_arVal.Add(value);
                                    j = j + 1;
                                }
                                while (j < this.m_palCur.m_arDMX.Count);
                            }
                        }
                        i = i + 1;
                    }
                    while (i < this.dgvActionList.Rows.Count);
                }
            }
        }

        /// <summary>
        /// A close by the user is cancelled and the form is only hidden, so its palettes stay
        /// loaded. Clearing the selection resets the editor through lbPalette_SelectedIndexChanged.
        /// Other close reasons go ahead.
        /// </summary>
        private void PaletteEdit_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
                this.lbPalette.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// The new palette starts with empty lists. Its m_iIndex is the item count before the add,
        /// which is the position it takes. Selecting it loads it into the editor.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            CFPalette cfPalette = new CFPalette();
            cfPalette.m_arDMX = new ArrayList();
            cfPalette.m_arName = new ArrayList();
            cfPalette.m_arPal = new ArrayList();
            cfPalette.m_arVal = new ArrayList();
            cfPalette.m_sName = "新调色盘";
            cfPalette.m_iIndex = this.lbPalette.Items.Count;
            this.m_arpalList.Add(cfPalette);
            this.lbPalette.Items.Add(cfPalette.m_sName);
            this.lbPalette.SelectedIndex = cfPalette.m_iIndex;
        }

        /// <summary>
        /// The selection is cleared first, which empties the editor while the index is still valid.
        /// After the removal, every later palette's m_iIndex is renumbered to match its new
        /// position. For example, deleting item 1 of 4 turns the old indices 2 and 3 into 1 and 2.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (this.lbPalette.SelectedIndex >= 0)
            {
                int index = this.lbPalette.SelectedIndex;
                this.lbPalette.SelectedIndex = -1;
                this.lbPalette.Items.RemoveAt(index);
                this.m_arpalList.RemoveAt(index);
                int i = index;
                if (index < this.m_arpalList.Count)
                {
                    do
                    {
                        ((CFPalette)this.m_arpalList[i]).m_iIndex = i;
                        i = i + 1;
                    }
                    while (i < this.m_arpalList.Count);
                }
            }
        }

        /// <summary>
        /// A valid index loads that palette. Its name goes in first, which also runs
        /// tbPaletteName_TextChanged; then the channel columns are built, then the rows. Index -1
        /// disables the editor and strips the grid back to the number and name columns.
        /// </summary>
        private void lbPalette_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_blbPalette)
            {
                if (this.lbPalette.SelectedIndex >= 0)
                {
                    this.m_palCur = (CFPalette)this.m_arpalList[this.lbPalette.SelectedIndex];
                    if (!(this.tbPaletteName.Enabled))
                    {
                        this.tbPaletteName.Enabled = true;
                        this.lbDMXNO.Enabled = true;
                        this.btnAddDMXNO.Enabled = true;
                        this.btnRemoveDMXNO.Enabled = true;
                        this.btnSwop.Enabled = true;
                        this.dgvActionList.Enabled = true;
                        this.btnDelAction.Enabled = true;
                    }
                    this.tbPaletteName.Text = this.m_palCur.m_sName;
                    this.fnSetDMXList();
                    this.fnSetDataGridViewCellEnable();
                }
                else
                {
                    this.m_palCur = null;
                    this.tbPaletteName.Enabled = false;
                    this.tbPaletteName.Text = "";
                    this.lbDMXNO.Enabled = false;
                    this.lbDMXNO.Items.Clear();
                    this.btnAddDMXNO.Enabled = false;
                    this.btnRemoveDMXNO.Enabled = false;
                    this.btnSwop.Enabled = false;
                    this.dgvActionList.Enabled = false;
                    this.dgvActionList.Rows.Clear();
                    if (2 < this.dgvActionList.Columns.Count)
                    {
                        do
                        {
                            this.dgvActionList.Columns.RemoveAt(2);
                        }
                        while (2 < this.dgvActionList.Columns.Count);
                    }
                    this.btnDelAction.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Adds one grid row per entry in m_arPal. Each row takes its channel values from m_arVal,
        /// with the offset growing by the channel count per row; with 3 channels, row 2 reads
        /// m_arVal[6] to [8]. Each added row has all its cells opened again, because RowsAdded
        /// locks the last row's cells.
        /// </summary>
        private void fnSetDataGridViewCellEnable()
        {
            if (this.m_palCur != null)
            {
                int count = this.m_palCur.m_arDMX.Count;
                int i = 0;
                if (0 < this.m_palCur.m_arPal.Count)
                {
                    int offset = 0;
                    do
                    {
                        object[] row = new object[this.m_palCur.m_arDMX.Count + 2];
                        row[0] = (byte)this.m_palCur.m_arPal[i];
                        row[1] = (string)this.m_palCur.m_arName[i];
                        int j = 0;
                        if (0 < count)
                        {
                            do
                            {
                                byte value = (byte)this.m_palCur.m_arVal[offset + j];
                                row[j + 2] = value;
                                j = j + 1;
                            }
                            while (j < count);
                        }
                        this.dgvActionList.Rows.Add(row);
                        int k = 0;
                        if (0 < this.dgvActionList.Columns.Count)
                        {
                            do
                            {
                                this.dgvActionList.Rows[i].Cells[k].ReadOnly = false;
                                k = k + 1;
                            }
                            while (k < this.dgvActionList.Columns.Count);
                        }
                        i = i + 1;
                        offset = count + offset;
                    }
                    while (i < this.m_palCur.m_arPal.Count);
                }
                // A palette with no channels gets its number and name columns locked, so no row
                // can be started until a channel exists.
                if (this.m_palCur.m_arDMX.Count == 0)
                {
                    this.dgvActionList.Columns[0].ReadOnly = true;
                    this.dgvActionList.Columns[1].ReadOnly = true;
                }
                else
                {
                    this.dgvActionList.Columns[0].ReadOnly = false;
                    this.dgvActionList.Columns[1].ReadOnly = false;
                }
                // Mono raises no RowsAdded for the placeholder of a table with no rows, and opening the
                // name column opens its name cell
                this.dgvActionList_RowsAdded(this.dgvActionList, new DataGridViewRowsAddedEventArgs(this.dgvActionList.NewRowIndex, 1));
            }
        }

        /// <summary>
        /// Rebuilds both halves of the channel editor for m_palCur. Channels in m_arbyDMX that the
        /// palette does not use are listed in lbDMXNO and m_arbyDMXList in their original order.
        /// The grid loses its rows and every channel column. Then each palette channel gets a
        /// read-only column in m_arDMX order.
        /// </summary>
        private void fnSetDMXList()
        {
            this.m_arbyDMXList.Clear();
            this.lbDMXNO.Items.Clear();
            if (this.m_palCur != null)
            {
                if (0 < this.m_arbyDMX.Count)
                {
                    int i = 0;
                    byte fixtureChannel;
                    do
                    {
                        fixtureChannel = (byte)this.m_arbyDMX[i];
                        bool used = false;
                        int j = 0;
                        if (0 < this.m_palCur.m_arDMX.Count)
                        {
                            byte tableChannel;
                            do
                            {
                                tableChannel = (byte)this.m_palCur.m_arDMX[j];
                                if (fixtureChannel == tableChannel)
                                {
                                    used = true;
                                    break;
                                }
                                j = j + 1;
                            }
                            while (j < this.m_palCur.m_arDMX.Count);
                        }
                        if (!used)
                        {
                            this.lbDMXNO.Items.Add(fixtureChannel + ":" + this.m_arsDMX[i]);
                            this.m_arbyDMXList.Add(fixtureChannel);
                        }
                        i = i + 1;
                    }
                    while (i < this.m_arbyDMX.Count);
                }
                this.dgvActionList.Rows.Clear();
                if (2 < this.dgvActionList.Columns.Count)
                {
                    do
                    {
                        this.dgvActionList.Columns.RemoveAt(2);
                    }
                    while (2 < this.dgvActionList.Columns.Count);
                }
                int index = 0;
                if (0 < this.m_palCur.m_arDMX.Count)
                {
                    do
                    {
                        byte tableChannel = (byte)this.m_palCur.m_arDMX[index];
                        bool notFound = true;
                        int j = 0;
                        if (0 < this.m_arbyDMX.Count)
                        {
                            byte fixtureChannel;
                            do
                            {
                                fixtureChannel = (byte)this.m_arbyDMX[j];
                                if (tableChannel == fixtureChannel)
                                {
                                    notFound = false;
                                    break;
                                }
                                j = j + 1;
                            }
                            while (j < this.m_arbyDMX.Count);
                        }
                        DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn column = new DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn();
                        // A palette channel missing from m_arbyDMX gets a red column whose header
                        // starts with the character that btnRemoveDMXNO_Click and btnSwop_Click
                        // test for. A channel that is found uses the name at the index j where the
                        // search stopped.
                        if (notFound)
                        {
                            column.HeaderText = "未找到 : " + tableChannel;
                            column.DefaultCellStyle.BackColor = Color.Red;
                            column.DefaultCellStyle.ForeColor = Color.White;
                        }
                        else
                        {
                            column.HeaderText = tableChannel + ":" + this.m_arsDMX[j];
                        }
                        column.ReadOnly = true;
                        column.Maximum = 255;
                        this.dgvActionList.Columns.Add(column);
                        index = index + 1;
                    }
                    while (index < this.m_palCur.m_arDMX.Count);
                }
            }
        }

        /// <summary>
        /// Each semicolon, double quote or apostrophe becomes an underscore. Assigning Text raises
        /// this handler again, and the nested call does the same work on the cleaned text.
        /// </summary>
        private void tbPaletteName_TextChanged(object sender, EventArgs e)
        {
            int size = 0;
            if (this.m_palCur != null)
            {
                if (this.tbPaletteName.Text.Contains(";") || this.tbPaletteName.Text.Contains("\"") || this.tbPaletteName.Text.Contains("'"))
                {
                    this.tbPaletteName.Text = this.tbPaletteName.Text.Replace(';', '_');
                    this.tbPaletteName.Text = this.tbPaletteName.Text.Replace('"', '_');
                    this.tbPaletteName.Text = this.tbPaletteName.Text.Replace('\'', '_');
                }
                // Characters above 255 count as 2 and all others as 1. At the first character that
                // pushes the total past 32, the text is cut just before it. For example, 31 ASCII
                // characters followed by one CJK character total 33, so 31 are kept.
                int i = 0;
                if (0 < this.tbPaletteName.Text.Length)
                {
                    do
                    {
                        if (this.tbPaletteName.Text[i] > 255)
                        {
                            size += 2;
                        }
                        else
                        {
                            size++;
                        }
                        if (size > 32)
                        {
                            this.tbPaletteName.Text = this.tbPaletteName.Text.Substring(0, i);
                            MessageBox.Show("字符串长度必须小于 32");
                            break;
                        }
                        i++;
                    }
                    while (i < this.tbPaletteName.Text.Length);
                }
                // The list item is found through m_iIndex, so that value must match the palette's
                // position in lbPalette.
                this.m_palCur.m_sName = this.tbPaletteName.Text;
                this.m_blbPalette = false;
                this.lbPalette.Items[this.m_palCur.m_iIndex] = this.m_palCur.m_sName;
                this.m_blbPalette = true;
                // Assigning Text moves the caret, so it is put back at the end while the user
                // types.
                this.tbPaletteName.SelectionStart = this.tbPaletteName.Text.Length;
            }
        }

        /// <summary>
        /// Moves the selected offered channel into the palette as the last column. The name loop
        /// keeps the last match in m_arbyDMX. The lbDMXNO selection is cleared before the item is
        /// removed.
        /// </summary>
        private void btnAddDMXNO_Click(object sender, EventArgs e)
        {
            if (this.m_palCur != null && this.lbDMXNO.SelectedIndex >= 0)
            {
                int selectedIndex = this.lbDMXNO.SelectedIndex;
                this.lbDMXNO.SelectedIndex = -1;
                byte channel = (byte)this.m_arbyDMXList[selectedIndex];
                this.m_palCur.m_arDMX.Add(channel);
                DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn column = new DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn();
                string text = "";
                int i = 0;
                if (0 < this.m_arbyDMX.Count)
                {
                    do
                    {
                        if (channel == (byte)this.m_arbyDMX[i])
                        {
                            text = (string)this.m_arsDMX[i];
                        }
                        i = i + 1;
                    }
                    while (i < this.m_arbyDMX.Count);
                }
                this.m_arbyDMXList.RemoveAt(selectedIndex);
                this.lbDMXNO.Items.RemoveAt(selectedIndex);
                column.HeaderText = channel + ":" + text;
                column.Maximum = 255;
                column.ReadOnly = true;
                // Mono leaves the placeholder out of a new column while the current cell is in it
                this.dgvActionList.CurrentCell = null;
                this.dgvActionList.Columns.Add(column);
                this.dgvActionList.Columns[0].ReadOnly = false;
                this.dgvActionList.Columns[1].ReadOnly = false;
                // Opening the name column opens the placeholder's name cell too, so it is locked again
                this.dgvActionList_RowsAdded(this.dgvActionList, new DataGridViewRowsAddedEventArgs(this.dgvActionList.NewRowIndex, 1));
                // The new column's index is m_arDMX.Count + 1 because the count already includes
                // the new channel; for example, a third channel lands in column 4. Numbered rows
                // get 0 in the new cell. Rows with no number, such as the placeholder, get it
                // cleared and locked.
                int j = 0;
                if (0 < this.dgvActionList.Rows.Count)
                {
                    do
                    {
                        if (this.dgvActionList.Rows[j].Cells[0].ReadOnly)
                        {
                            this.dgvActionList.Rows[j].Cells[0].ReadOnly = false;
                        }
                        if (this.dgvActionList.Rows[j].Cells[0].Value == null)
                        {
                            if (this.dgvActionList.Rows[j].Cells[this.m_palCur.m_arDMX.Count + 1].Value != null)
                            {
                                this.dgvActionList.Rows[j].Cells[this.m_palCur.m_arDMX.Count + 1].Value = null;
                            }
                            this.dgvActionList.Rows[j].Cells[this.m_palCur.m_arDMX.Count + 1].ReadOnly = true;
                        }
                        else
                        {
                            this.dgvActionList.Rows[j].Cells[this.m_palCur.m_arDMX.Count + 1].ReadOnly = false;
                            this.dgvActionList.Rows[j].Cells[this.m_palCur.m_arDMX.Count + 1].Value = (byte)0;
                        }
                        j = j + 1;
                    }
                    while (j < this.dgvActionList.Rows.Count);
                }
                // Rebuilds the values so each numbered row now holds one more byte. For example, 2
                // rows go from 4 values to 6, with each row ending in the new 0.
                this.fnWriteDMXPro();
            }
        }

        /// <summary>
        /// Removes the channel column that holds the first selected cell; columns 0 and 1 are
        /// ignored. A channel whose header marks it as not found is not offered again, since it is
        /// not in m_arbyDMX. Any other channel goes back to the end of lbDMXNO.
        /// </summary>
        private void btnRemoveDMXNO_Click(object sender, EventArgs e)
        {
            if (this.m_palCur != null && this.dgvActionList.SelectedCells.Count > 0)
            {
                int columnIndex = this.dgvActionList.SelectedCells[0].ColumnIndex;
                if (columnIndex > 1)
                {
                    byte channel = (byte)this.m_palCur.m_arDMX[columnIndex - 2];
                    if (!(this.dgvActionList.Columns[columnIndex].HeaderText.Substring(0, 1).Equals("未")))
                    {
                        this.m_arbyDMXList.Add(channel);
                        int i = 0;
                        if (0 < this.m_arbyDMX.Count)
                        {
                            do
                            {
                                if ((byte)this.m_arbyDMX[i] == channel)
                                {
                                    this.lbDMXNO.Items.Add(channel + ":" + this.m_arsDMX[i]);
                                    break;
                                }
                                i = i + 1;
                            }
                            while (i < this.m_arbyDMX.Count);
                        }
                    }
                    // The column is removed before m_arVal is rebuilt, so each grid column again
                    // lines up with its m_arDMX entry.
                    this.dgvActionList.Columns.RemoveAt(columnIndex);
                    this.m_palCur.m_arDMX.RemoveAt(columnIndex - 2);
                    this.m_palCur.m_arVal.Clear();
                    // With no channels left, every row and per-row entry is dropped. After the
                    // clear only the placeholder remains as row 0, and its number and name cells
                    // are locked.
                    if (this.m_palCur.m_arDMX.Count == 0)
                    {
                        this.dgvActionList.Rows.Clear();
                        this.m_palCur.m_arPal.Clear();
                        this.m_palCur.m_arName.Clear();
                        this.dgvActionList.Rows[0].Cells[0].ReadOnly = true;
                        this.dgvActionList.Rows[0].Cells[1].ReadOnly = true;
                    }
                    else
                    {
                        this.fnWriteDMXPro();
                    }
                }
            }
        }

        /// <summary>
        /// Locks every cell except the number cell in the grid's last row, which is the placeholder
        /// while the grid shows one. A row can only be filled in after it has a number. The event's
        /// row range is not used.
        /// </summary>
        private void dgvActionList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            int i = 1;
            if (1 < this.dgvActionList.Columns.Count)
            {
                do
                {
                    this.dgvActionList.Rows[this.dgvActionList.Rows.Count - 1].Cells[i].ReadOnly = true;
                    i = i + 1;
                }
                while (i < this.dgvActionList.Columns.Count);
            }
        }

        /// <summary>
        /// When NewRowEdit.fnDefer returns true, this handler stops there. Otherwise the edited
        /// column decides which palette list is updated, using the row index as the position in
        /// m_arPal and m_arName.
        /// </summary>
        private void dgvActionList_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (NewRowEdit.fnDefer(this.dgvActionList, e, dgvActionList_RowsAdded, dgvActionList_CellEndEdit))
                return;
            if (this.m_palCur != null)
            {
                DataGridViewRow row = this.dgvActionList.Rows[e.RowIndex];
                if (e.ColumnIndex == 0)
                {
                    if (row.Cells[0].Value != null)
                    {
                        // 输入素材编号后开放本行其余单元格, 只给新开放的单元格填入初值
                        int i = 1;
                        do
                        {
                            if (row.Cells[i].ReadOnly)
                            {
                                row.Cells[i].ReadOnly = false;
                                row.Cells[i].Value = (i == 1) ? (object)"" : (object)(byte)0;
                            }
                            i = i + 1;
                        }
                        while (i < this.dgvActionList.Columns.Count);
                        // A row past the end of m_arPal is new, because rows are only added
                        // through the placeholder at the end; it is appended with an empty name.
                        // Clearing the number cell changes nothing.
                        byte number = byte.Parse(row.Cells[0].Value.ToString());
                        if (e.RowIndex < this.m_palCur.m_arPal.Count)
                        {
                            this.m_palCur.m_arPal[e.RowIndex] = number;
                        }
                        else
                        {
                            this.m_palCur.m_arPal.Add(number);
                            this.m_palCur.m_arName.Add("");
                        }
                        this.fnWriteDMXPro();
                    }
                }
                else if (e.ColumnIndex == 1)
                {
                    int size = 0;
                    string text = (row.Cells[1].Value == null) ? "" : row.Cells[1].Value.ToString();
                    // 禁止出现非法字符, 并截掉大于32个半角英文长度的字符串
                    text = text.Replace(';', '_').Replace('"', '_').Replace('\'', '_');
                    int i = 0;
                    while (i < text.Length)
                    {
                        size += (text[i] > 255) ? 2 : 1;
                        if (size > 32)
                        {
                            text = text.Substring(0, i);
                            MessageBox.Show("字符串长度必须小于 32");
                            break;
                        }
                        i++;
                    }
                    row.Cells[1].Value = text;
                    this.m_palCur.m_arName[e.RowIndex] = text;
                }
                else
                {
                    // Values are stored row by row. For example, with 3 channels, row 1 column 4
                    // writes m_arVal[1 * 3 + 4 - 2], which is m_arVal[5].
                    this.m_palCur.m_arVal[e.RowIndex * this.m_palCur.m_arDMX.Count + e.ColumnIndex - 2] = byte.Parse(row.Cells[e.ColumnIndex].Value.ToString());
                }
            }
        }

        /// <summary>
        /// Only a numbered row is deleted; a selected cell in the placeholder or in a row with no
        /// number does nothing. The grid row and its m_arPal and m_arName entries are removed at
        /// the same index, and then the values are rebuilt.
        /// </summary>
        private void btnDelAction_Click(object sender, EventArgs e)
        {
            if (this.m_palCur != null && this.dgvActionList.SelectedCells.Count > 0)
            {
                int rowIndex = this.dgvActionList.SelectedCells[0].RowIndex;
                if (this.dgvActionList.Rows[rowIndex].Cells[0].Value != null)
                {
                    this.dgvActionList.Rows.RemoveAt(rowIndex);
                    this.m_palCur.m_arPal.RemoveAt(rowIndex);
                    this.m_palCur.m_arName.RemoveAt(rowIndex);
                    this.fnWriteDMXPro();
                }
            }
        }

        /// <summary>
        /// Empties the palette list and lbPalette together so their indices stay aligned.
        /// </summary>
        public void fnClearAll()
        {
            this.m_arpalList.Clear();
            this.lbPalette.Items.Clear();
        }

        /// <summary>
        /// Appends in step with lbPalette but leaves the palette's m_iIndex as it arrives, and
        /// renaming relies on that value.
        /// </summary>
        public void fnAddPTable(CFPalette _palette)
        {
            this.lbPalette.Items.Add(_palette.m_sName);
            this.m_arpalList.Add(_palette);
        }

        /// <summary>
        /// Puts the selected offered channel in place of the selected channel column and keeps that
        /// column's values. The old channel is returned to the end of the offered lists, unless its
        /// header marks it as not found; in that case only the red styling is reset.
        /// </summary>
        private void btnSwop_Click(object sender, EventArgs e)
        {
            if (this.m_palCur != null && this.lbDMXNO.SelectedIndex >= 0 && this.dgvActionList.SelectedCells.Count > 0)
            {
                int columnIndex = this.dgvActionList.SelectedCells[0].ColumnIndex;
                if (columnIndex > 1)
                {
                    byte oldChannel = (byte)this.m_palCur.m_arDMX[columnIndex - 2];
                    if (this.dgvActionList.Columns[columnIndex].HeaderText.Substring(0, 1).Equals("未"))
                    {
                        this.dgvActionList.Columns[columnIndex].DefaultCellStyle.BackColor = this.dgvActionList.DefaultCellStyle.BackColor;
                        this.dgvActionList.Columns[columnIndex].DefaultCellStyle.ForeColor = this.dgvActionList.DefaultCellStyle.ForeColor;
                    }
                    else
                    {
                        this.m_arbyDMXList.Add(oldChannel);
                        int i = 0;
                        if (0 < this.m_arbyDMX.Count)
                        {
                            do
                            {
                                if ((byte)this.m_arbyDMX[i] == oldChannel)
                                {
                                    this.lbDMXNO.Items.Add(oldChannel + ":" + this.m_arsDMX[i]);
                                    break;
                                }
                                i = i + 1;
                            }
                            while (i < this.m_arbyDMX.Count);
                        }
                    }
                    // The returned channel was appended at the end, so the selected index read
                    // here still points to the chosen entry.
                    int selectedIndex = this.lbDMXNO.SelectedIndex;
                    this.lbDMXNO.SelectedIndex = -1;
                    byte newChannel = (byte)this.m_arbyDMXList[selectedIndex];
                    this.m_palCur.m_arDMX[columnIndex - 2] = newChannel;
                    string text = "";
                    int j = 0;
                    if (0 < this.m_arbyDMX.Count)
                    {
                        do
                        {
                            if (newChannel == (byte)this.m_arbyDMX[j])
                            {
                                text = (string)this.m_arsDMX[j];
                            }
                            j = j + 1;
                        }
                        while (j < this.m_arbyDMX.Count);
                    }
                    this.m_arbyDMXList.RemoveAt(selectedIndex);
                    this.lbDMXNO.Items.RemoveAt(selectedIndex);
                    this.dgvActionList.Columns[columnIndex].HeaderText = newChannel + ":" + text;
                }
            }
        }

        /// <summary>
        /// The finally block makes sure the base form is disposed even if disposing the designer
        /// components throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
