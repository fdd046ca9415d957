namespace PersonalityEditor
{
    partial class RangeEdit
    {
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView dgvActionList;
        private System.Windows.Forms.Button btnDelLine;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDisplay;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFormula;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RangeEdit));
            this.label1 = new System.Windows.Forms.Label();
            this.dgvActionList = new System.Windows.Forms.DataGridView();
            this.colDisplay = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFormula = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnDelLine = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvActionList)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(590, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(357, 294);
            this.label1.TabIndex = 89;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // dgvActionList
            // 
            this.dgvActionList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvActionList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvActionList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDisplay,
            this.colFormula});
            this.dgvActionList.Location = new System.Drawing.Point(7, 12);
            this.dgvActionList.Name = "dgvActionList";
            this.dgvActionList.RowTemplate.Height = 35;
            this.dgvActionList.Size = new System.Drawing.Size(580, 429);
            this.dgvActionList.TabIndex = 88;
            this.dgvActionList.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgvActionList_RowsAdded);
            this.dgvActionList.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvActionList_CellEndEdit);
            this.dgvActionList.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvActionList_RowsRemoved);
            // 
            // colDisplay
            // 
            this.colDisplay.HeaderText = "显示文本";
            this.colDisplay.Name = "colDisplay";
            this.colDisplay.ReadOnly = true;
            this.colDisplay.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colDisplay.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colDisplay.Width = 150;
            // 
            // colFormula
            // 
            this.colFormula.HeaderText = "公式";
            this.colFormula.Name = "colFormula";
            this.colFormula.ReadOnly = true;
            this.colFormula.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colFormula.Width = 150;
            // 
            // btnDelLine
            // 
            this.btnDelLine.Location = new System.Drawing.Point(591, 331);
            this.btnDelLine.Name = "btnDelLine";
            this.btnDelLine.Size = new System.Drawing.Size(136, 40);
            this.btnDelLine.TabIndex = 90;
            this.btnDelLine.Text = "删除";
            this.btnDelLine.UseVisualStyleBackColor = true;
            this.btnDelLine.Click += new System.EventHandler(this.btnDelLine_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(591, 377);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(136, 40);
            this.btnClear.TabIndex = 91;
            this.btnClear.Text = "清空";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // RangeEdit
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(951, 453);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnDelLine);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dgvActionList);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "RangeEdit";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "智能显示编辑器";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RangeEdit_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dgvActionList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
