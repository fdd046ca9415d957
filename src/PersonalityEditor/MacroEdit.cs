/*
 * Runs a dialog for editing a list of macros, each of which holds a name, a list of DMX channel
 * numbers and a byte program. The caller loads macros through fnClearAll and fnAddMacro and fills
 * m_arbyDMX and m_arsDMX with the channels that can be chosen. Selecting a macro sets m_macCur.
 * fnSetDMXList then builds the unused-channel list and one numeric grid column per macro channel,
 * and fnSetDataGridViewCellEnable decodes the program into grid rows. Grid edits write back either
 * one byte in place or by rebuilding the whole program through fnWriteDMXPro. In the program, a
 * data step is 0 followed by one byte per channel, and a delay step is 1 followed by one byte.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DataGridViewNumericUpDownElements;
using System.Collections;

namespace PersonalityEditor
{
	/// <summary>
	/// MacroEdit 的摘要说明。
	/// </summary>
	public class MacroEdit : System.Windows.Forms.Form
	{
		public CFMacro m_macCur;					// 当前编辑的宏命令
		
		/// <summary>
		/// The index in this list must equal the macro's m_iIndex and its row in lbMacro; lookups
		/// by selected index depend on all three staying in step.
		/// </summary>
		public ArrayList m_armacList;				// 宏命令列表		
		/// <summary>
		/// This is parallel to m_arsDMX: entry i of m_arsDMX names channel m_arbyDMX[i]. Channels
		/// are matched by value, and a name is found through the matching index.
		/// </summary>
		public ArrayList m_arbyDMX;					// 已使用的DMX通道
		public ArrayList m_arsDMX;					// 已使用DMX通道对应的名称
		
		/// <summary>
		/// This is kept in step with lbDMXNO.Items, so the selected index of lbDMXNO also indexes
		/// the channel byte here.
		/// </summary>
		public ArrayList m_arbyDMXList;				// 未使用的DMX通道
		private bool m_blbMacro;					// 为真时才执行宏命令项目选择事件

		private System.Windows.Forms.Button btnSwop;
		private System.Windows.Forms.DataGridViewComboBoxColumn colAction;
		private bool m_bgvdRemove;					// 如果为真则表示当前的删除操作是由程序执行的
		private System.Windows.Forms.ListBox lbMacro;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnNew;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbMacroName;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ListBox lbDMXNO;
		private System.Windows.Forms.Button btnAddDMXNO;
		private System.Windows.Forms.Button btnRemoveDMXNO;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button btnDelAction;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.DataGridView dgvActionList;
		private System.ComponentModel.IContainer components;

		public MacroEdit()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			
			m_arbyDMX		= new System.Collections.ArrayList();

			m_armacList		= new System.Collections.ArrayList();
			m_arsDMX		= new System.Collections.ArrayList();

			m_arbyDMXList		= new System.Collections.ArrayList();

			// Selection handling is on from the start; the rename handler turns it off only
			// briefly.
			m_blbMacro 			= true;		
		
			// 使数据表项目行高
			dgvActionList.Rows[0].Height = 35;
		}

		/// <summary>
		/// 设计器支持所需的方法。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lbMacro = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnNew = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.tbMacroName = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.lbDMXNO = new System.Windows.Forms.ListBox();
			this.btnAddDMXNO = new System.Windows.Forms.Button();
			this.btnRemoveDMXNO = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnSwop = new System.Windows.Forms.Button();
			this.dgvActionList = new System.Windows.Forms.DataGridView();
			this.colAction = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.label5 = new System.Windows.Forms.Label();
			this.btnDelAction = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvActionList)).BeginInit();
			this.SuspendLayout();
			// 
			// lbMacro
			// 
			this.lbMacro.FormattingEnabled = true;
			this.lbMacro.ItemHeight = 18;
			this.lbMacro.Location = new System.Drawing.Point(15, 37);
			this.lbMacro.Name = "lbMacro";
			this.lbMacro.Size = new System.Drawing.Size(138, 292);
			this.lbMacro.TabIndex = 0;
			this.lbMacro.SelectedIndexChanged += new System.EventHandler(this.lbMacro_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 18);
			this.label1.TabIndex = 1;
			this.label1.Text = "宏命令列表";
			// 
			// btnNew
			// 
			this.btnNew.BackColor = System.Drawing.Color.RoyalBlue;
            this.btnNew.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnNew.ForeColor = System.Drawing.Color.White;
            this.btnNew.Location = new System.Drawing.Point(12, 342);
			this.btnNew.Name = "btnNew";
			this.btnNew.Size = new System.Drawing.Size(141, 45);
			this.btnNew.TabIndex = 69;
			this.btnNew.Text = "新建宏命令";
			this.btnNew.UseVisualStyleBackColor = false;
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.BackColor = System.Drawing.Color.RoyalBlue;
			this.btnDelete.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnDelete.ForeColor = System.Drawing.Color.White;
			this.btnDelete.Location = new System.Drawing.Point(12, 393);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(141, 45);
			this.btnDelete.TabIndex = 70;
			this.btnDelete.Text = "删除宏命令";
			this.btnDelete.UseVisualStyleBackColor = false;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 30);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 18);
			this.label2.TabIndex = 71;
			this.label2.Text = "宏命令名称";
			// 
			// tbMacroName
			// 
			this.tbMacroName.Enabled = false;
			this.tbMacroName.Location = new System.Drawing.Point(108, 26);
			this.tbMacroName.Name = "tbMacroName";
			this.tbMacroName.Size = new System.Drawing.Size(139, 26);
			this.tbMacroName.TabIndex = 72;
			this.tbMacroName.TextChanged += new System.EventHandler(this.tbMacroName_TextChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(6, 62);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 18);
			this.label3.TabIndex = 74;
			this.label3.Text = "通道列表";
			// 
			// lbDMXNO
			// 
			this.lbDMXNO.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.lbDMXNO.Enabled = false;
			this.lbDMXNO.FormattingEnabled = true;
			this.lbDMXNO.ItemHeight = 18;
			this.lbDMXNO.Location = new System.Drawing.Point(9, 84);
			this.lbDMXNO.Name = "lbDMXNO";
			this.lbDMXNO.Size = new System.Drawing.Size(150, 328);
			this.lbDMXNO.TabIndex = 73;
			// 
			// btnAddDMXNO
			// 
			this.btnAddDMXNO.Enabled = false;
			this.btnAddDMXNO.Location = new System.Drawing.Point(164, 84);
			this.btnAddDMXNO.Name = "btnAddDMXNO";
			this.btnAddDMXNO.Size = new System.Drawing.Size(55, 55);
			this.btnAddDMXNO.TabIndex = 76;
			this.btnAddDMXNO.Text = ">>";
			this.btnAddDMXNO.UseVisualStyleBackColor = true;
			this.btnAddDMXNO.Click += new System.EventHandler(this.btnAddDMXNO_Click);
			// 
			// btnRemoveDMXNO
			// 
			this.btnRemoveDMXNO.Enabled = false;
			this.btnRemoveDMXNO.Location = new System.Drawing.Point(164, 141);
			this.btnRemoveDMXNO.Name = "btnRemoveDMXNO";
			this.btnRemoveDMXNO.Size = new System.Drawing.Size(55, 55);
			this.btnRemoveDMXNO.TabIndex = 77;
			this.btnRemoveDMXNO.Text = "<<";
			this.btnRemoveDMXNO.UseVisualStyleBackColor = true;
			this.btnRemoveDMXNO.Click += new System.EventHandler(this.btnRemoveDMXNO_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.BackColor = System.Drawing.Color.Silver;
			this.groupBox1.Controls.Add(this.btnSwop);
			this.groupBox1.Controls.Add(this.dgvActionList);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.btnDelAction);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.btnRemoveDMXNO);
			this.groupBox1.Controls.Add(this.tbMacroName);
			this.groupBox1.Controls.Add(this.btnAddDMXNO);
			this.groupBox1.Controls.Add(this.lbDMXNO);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Location = new System.Drawing.Point(171, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(680, 422);
			this.groupBox1.TabIndex = 78;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "编辑宏命令";
			this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
			// 
			// btnSwop
			// 
			this.btnSwop.Enabled = false;
			this.btnSwop.Location = new System.Drawing.Point(164, 198);
			this.btnSwop.Name = "btnSwop";
			this.btnSwop.Size = new System.Drawing.Size(55, 55);
			this.btnSwop.TabIndex = 88;
			this.btnSwop.Text = "<<\r\n>>";
			this.btnSwop.UseVisualStyleBackColor = true;
			this.btnSwop.Click += new System.EventHandler(this.btnSwop_Click);
			// 
			// dgvActionList
			// 
			this.dgvActionList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dgvActionList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvActionList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colAction});
			this.dgvActionList.Enabled = false;
			this.dgvActionList.Location = new System.Drawing.Point(226, 84);
			this.dgvActionList.MultiSelect = false;
			this.dgvActionList.Name = "dgvActionList";
			this.dgvActionList.RowTemplate.Height = 35;
			this.dgvActionList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dgvActionList.Size = new System.Drawing.Size(442, 260);
			this.dgvActionList.TabIndex = 87;
			this.dgvActionList.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvActionList_CellValueChanged);
			this.dgvActionList.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgvActionList_RowsAdded);
			this.dgvActionList.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvActionList_CellEndEdit);
			this.dgvActionList.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvActionList_RowsRemoved);
			// 
			// colAction
			// 
			this.colAction.Frozen = true;
			this.colAction.HeaderText = "动作";
			this.colAction.Items.AddRange(new object[] {
            "数据",
            "延迟"});
			this.colAction.Name = "colAction";
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label5.AutoSize = true;
			this.label5.ForeColor = System.Drawing.Color.Red;
			this.label5.Location = new System.Drawing.Point(223, 347);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(214, 18);
			this.label5.TabIndex = 86;
			this.label5.Text = "信息: 延迟的时间单位为0.1秒";
			// 
			// btnDelAction
			// 
			this.btnDelAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnDelAction.Enabled = false;
			this.btnDelAction.Location = new System.Drawing.Point(226, 368);
			this.btnDelAction.Name = "btnDelAction";
			this.btnDelAction.Size = new System.Drawing.Size(146, 40);
			this.btnDelAction.TabIndex = 85;
			this.btnDelAction.Text = "删除动作";
			this.btnDelAction.UseVisualStyleBackColor = true;
			this.btnDelAction.Click += new System.EventHandler(this.btnDelAction_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(223, 62);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(24, 18);
			this.label4.TabIndex = 78;
			this.label4.Text = "宏";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(1, 32);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// MacroEdit
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(863, 451);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnNew);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbMacro);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "MacroEdit";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "宏命令编辑器";
			this.Load += new System.EventHandler(this.MacroEdit_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MacroEdit_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvActionList)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	
		// 宏命令编辑器


		// 将当前选定的宏命令写为dmx数组
		private void fnWriteDMXPro()
		{
			// Rebuilds m_arPro from scratch, one record per grid row in order. Rows with no
			// action, such as the new-row placeholder, add nothing. For example, with channels
			// [5,7] and rows 数据 10 20 and 延迟 3, the result is 0,10,20,1,3.
			if (m_macCur!=null)
			{
				m_macCur.m_arPro.Clear();
				int iy = 0;
				if (iy < dgvActionList.Rows.Count)
				{
					iy=0;
					do
					{
						if (dgvActionList.Rows[iy].Cells[0].Value!=null)
						{
							if (dgvActionList.Rows[iy].Cells[0].Value.Equals("数据"))
							{
								m_macCur.m_arPro.Add((byte)0);
								int ix=0;
								if (ix < m_macCur.m_arDMX.Count)
								{
									ix=0;
									do
									{
										// Cell ix+1 holds the value for channel m_arDMX[ix],
										// because column 0 is the action column. The column
										// maximum of 255 keeps the value within byte range.
										byte o = byte.Parse(dgvActionList.Rows[iy].Cells[ix+1].Value.ToString());
										m_macCur.m_arPro.Add(o);
										ix++;
									}while(ix<m_macCur.m_arDMX.Count);
								}
							}
							else if (dgvActionList.Rows[iy].Cells[0].Value.Equals("延迟"))
							{
								m_macCur.m_arPro.Add((byte)1);
								byte o = byte.Parse(dgvActionList.Rows[iy].Cells[1].Value.ToString());
								m_macCur.m_arPro.Add(o);
							}
						}
						iy++;
					}
					while (iy < dgvActionList.Rows.Count);
				}
			}
		}
		/// <summary>
		/// Only a close started by the user is turned into a hide, so this form instance and its
		/// lists stay alive. Clearing the selection runs the empty branch of
		/// lbMacro_SelectedIndexChanged, which disables and empties the editor.
		/// </summary>
		private void MacroEdit_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel=true;
				this.Hide();
				lbMacro.SelectedIndex=-1;
			}
		}
		private void groupBox1_Enter(object sender, System.EventArgs e)
		{
		}
		private void MacroEdit_Load(object sender, System.EventArgs e)
		{
		}
		private void btnNew_Click(object sender, System.EventArgs e)
		{
			CFMacro macro	= new CFMacro();
			macro.m_arDMX	= new ArrayList();
			macro.m_arPro	= new ArrayList();
			macro.m_sName	="新命令";
			// Items.Count before the Add is the position the new macro will take, because
			// m_armacList and lbMacro grow together.
			macro.m_iIndex=lbMacro.Items.Count;
			m_armacList.Add(macro);				// 先添加到宏命令列表中 确保m_iMacroCount == 实际数量
			lbMacro.Items.Add(macro.m_sName);
		
			// Setting the selection raises lbMacro_SelectedIndexChanged, which loads the new,
			// empty macro into the editor.
			lbMacro.SelectedIndex = macro.m_iIndex;
		}

		private void lbMacro_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// This is false only while tbMacroName_TextChanged replaces a list item's text, so
			// that the replacement does not reload the editor.
			if (m_blbMacro )
			{
				if(lbMacro.SelectedIndex>=0)
				{
					m_macCur = (CFMacro) m_armacList[lbMacro.SelectedIndex];
					
					// 用户每次选择一个新的宏命令时，如果控件项目是禁用状态则启用所有项目
					if (!tbMacroName.Enabled)
					{
						tbMacroName.Enabled = true;
						lbDMXNO.Enabled = true;
						btnAddDMXNO.Enabled = true;
						btnRemoveDMXNO.Enabled = true;
						btnSwop.Enabled = true;
						dgvActionList.Enabled = true;
						btnDelAction.Enabled = true;
					}

					// 设置通道列表
					tbMacroName.Text = m_macCur.m_sName;
					// The order matters: fnSetDMXList clears the rows and rebuilds the channel
					// columns, then rows are decoded into them. Reversing these two calls would
					// wipe the decoded rows.
					fnSetDMXList();
					fnSetDataGridViewCellEnable();
				}
				else
				{
													// 禁用所有项目
					m_macCur = null;
					tbMacroName.Enabled		= false;
					tbMacroName.Text		= "";
					lbDMXNO.Enabled			= false;
					lbDMXNO.Items.Clear();
					btnAddDMXNO.Enabled		= false;
					btnRemoveDMXNO.Enabled	= false;
					btnSwop.Enabled			= false;
					dgvActionList.Enabled	= false;
					// Rows are cleared first, then every channel column is removed, leaving only
					// the action column at index 0.
					dgvActionList.Rows.Clear();
					if (dgvActionList.Columns.Count>1)
					{
						do
						{
							dgvActionList.Columns.RemoveAt(1);
						}
						while(dgvActionList.Columns.Count>1);
					}
					btnDelAction.Enabled	= false;
				}
			}
		}

		/// <summary>
		/// Cleans the typed name and copies it into the macro and its list entry. Any ; " or '
		/// becomes _.
		/// </summary>
		private void tbMacroName_TextChanged(object sender, System.EventArgs e)
		{
			if (m_macCur!=null)
			{
				string NewStr					= tbMacroName.Text;
				int i;
				int iMaxLength					= 0;

				// 禁止出现非法字符
				if (NewStr.Contains(";") || NewStr.Contains("\"") || NewStr.Contains("'"))
				{
					NewStr				= NewStr.Replace(';', '_');
					NewStr				= NewStr.Replace('"', '_');
					NewStr				= NewStr.Replace('\'', '_');
				}

				// 截掉大于32个半角英文长度的字符串
				for(i=0; i<NewStr.Length; i++)
				{
					// A character above 0xFF counts as two units and any other as one. Once the
					// total passes 32, the name is cut before that character. For example, 16 wide
					// characters make 32 units and are kept, but a 17th makes 34, so the name is
					// cut back to 16.
					if (NewStr[i]>0xff)
						iMaxLength+=2;
					else
						iMaxLength+=1;

					if (iMaxLength>32)
					{
						NewStr=NewStr.Substring(0,i);
						MessageBox.Show("字符串长度必须小于 32");
						break;
					}
				}
				tbMacroName.Text=NewStr;
				m_macCur.m_sName=NewStr;
				m_blbMacro = false;
				// The list item is addressed through m_iIndex, so that value must match the
				// macro's position.
				lbMacro.Items[m_macCur.m_iIndex] = m_macCur.m_sName;
				m_blbMacro	= true;
				// Reassigning Text moves the caret, so it is put back at the end of the text.
				tbMacroName.SelectionStart = NewStr.Length;
			}
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if (lbMacro.SelectedIndex>=0)
			{
				int	iy, iIndex = lbMacro.SelectedIndex;
				// The selection is cleared before removal, so the editor empties and m_macCur
				// becomes null while the index is still valid.
				lbMacro.SelectedIndex = -1;
				lbMacro.Items.RemoveAt(iIndex);
				m_armacList.RemoveAt(iIndex);
				iy = iIndex;
				// Macros after the removed one shift down by one, so their m_iIndex is renumbered.
				// For example, deleting index 1 of four macros turns the old 2 and 3 into 1 and 2.
				if(iIndex<m_armacList.Count)
				{
					do
					{
						((CFMacro)m_armacList[iy]).m_iIndex = iy;
						iy++;
					}
					while(iy < m_armacList.Count);
				}
			}
		}

										// 根据选定的宏命令的动作数据填充动作列表
		private void fnSetDataGridViewCellEnable()
		{
			// Decodes m_arPro into grid rows and assumes the records are well formed. i counts the
			// rows added, which match grid row indexes because fnSetDMXList has just cleared the
			// rows.
			int i, iy;
			int iIndex=0;
			i=0;
			if (m_macCur!=null)
			{
				if (m_macCur.m_arPro.Count>0)
				{
					do
					{
						byte iAct		= (byte)m_macCur.m_arPro[iIndex];
						iIndex++;
						if (iAct==0) 
						{
							object[] x = new object[m_macCur.m_arDMX.Count +1];
							x[0]="数据";
							for (iy=0;iy<m_macCur.m_arDMX.Count;iy++)
							{
								// A data record carries exactly one byte per macro channel, in the
								// order of m_arDMX.
								x[iy+1]= ((byte)m_macCur.m_arPro[iIndex]);
								iIndex++;
							}
							dgvActionList.Rows.Add(x);
							dgvActionList.Rows[i].Cells[0].ReadOnly=false;
							for (iy=0;iy<m_macCur.m_arDMX.Count;iy++)
							{
								dgvActionList.Rows[i].Cells[iy+1].ReadOnly=false;
							}
							i++;
						}
						else if (iAct==1)
						{
							object[] x = new object[2];
							x[0]="延迟";
							x[1]=((byte)m_macCur.m_arPro[iIndex]); iIndex++;
							dgvActionList.Rows.Add(x);
							dgvActionList.Rows[i].Cells[0].ReadOnly=false;
							dgvActionList.Rows[i].Cells[1].ReadOnly=false;
							if (m_macCur.m_arDMX.Count>1)
							{
								// A delay record fills only cell 1. Cells 2 through m_arDMX.Count
								// are blanked and locked.
								for (iy=2;iy-1<m_macCur.m_arDMX.Count;iy++)
								{
									dgvActionList.Rows[i].Cells[iy].Value=null;
									dgvActionList.Rows[i].Cells[iy].ReadOnly=true;
								}
							}
							i++;
						}
					}
					while (iIndex<m_macCur.m_arPro.Count);
				}
				if (m_macCur.m_arDMX.Count==0)
				{
					// The action cannot be chosen until the macro has at least one channel,
					// because neither kind of step has a cell to hold its value.
					dgvActionList.Columns[0].ReadOnly=true;
				}
				else
					dgvActionList.Columns[0].ReadOnly=false;
				dgvActionList_RowsAdded(dgvActionList, new DataGridViewRowsAddedEventArgs(dgvActionList.NewRowIndex, 1));		// Mono raises no RowsAdded for the placeholder of a macro with no steps
			}
		}


        /// <summary>
        /// Lists, in lbDMXNO and m_arbyDMXList, every channel from m_arbyDMX that the macro lacks.
        /// It then rebuilds one column per macro channel, in m_arDMX order.
        /// </summary>
        private void fnSetDMXList()
        {
            const Int32 iDMX = 255;
            byte	byDMX, byDMXList;
            int		i, iIndex;
            bool	bFound;

            m_arbyDMXList.Clear();
            lbDMXNO.Items.Clear();


            if (m_macCur != null)
            {
                for (i = 0; i < m_arbyDMX.Count; i++)
                {
                    byDMXList = (byte)m_arbyDMX[i];
                    bFound = false;
                    for (iIndex = 0; iIndex < m_macCur.m_arDMX.Count; iIndex++)
                    {
                        byDMX = (byte)m_macCur.m_arDMX[iIndex];
                        if (byDMXList == byDMX)
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (bFound)
                        continue;

					// 将此通道添加到通道列表
					lbDMXNO.Items.Add(byDMXList+":"+(string)(m_arsDMX[i]));
                    m_arbyDMXList.Add(byDMXList);
                }

                dgvActionList.Rows.Clear();

                if (dgvActionList.Columns.Count > 1)
                {// 将通道列表中的通道重新加入
                    do
                    {
                        dgvActionList.Columns.RemoveAt(1);
                    }
                    while (dgvActionList.Columns.Count > 1);
                }

                for (iIndex = 0; iIndex < m_macCur.m_arDMX.Count; iIndex++)
                {
                    byDMX = (byte)m_macCur.m_arDMX[iIndex];
                    // 搜索此通道是否出现在DMX通道列表中
                    for (i = 0; i < m_arbyDMX.Count; i++)
                    {
                        byDMXList = (byte)m_arbyDMX[i];
                        if (byDMX == byDMXList)
                            break;
                    }
                    // The search loop ends with i equal to Count when no match is found, and -1
                    // marks that case.
                    if (i >= m_arbyDMX.Count)
                        i = -1;

                    // 添加一个列项
                    DataGridViewNumericUpDownColumn Numcol = new DataGridViewNumericUpDownColumn();
 
                    if (i < 0)
                    {
                        // A header starting with 未 is the marker that btnRemoveDMXNO_Click and
                        // btnSwop_Click test to recognise a channel missing from m_arbyDMX.
                        Numcol.HeaderText = "未找到 : " + byDMX;
                        Numcol.DefaultCellStyle.BackColor = System.Drawing.Color.Red;
                        Numcol.DefaultCellStyle.ForeColor = System.Drawing.Color.White;
                    }
                    else
                        Numcol.HeaderText = byDMX.ToString() + ":" + (string)m_arsDMX[i];

                    // The column starts read-only; each row unlocks its own cells according to its
                    // action.
                    Numcol.ReadOnly = true;
                    Numcol.Maximum = iDMX;
                    dgvActionList.Columns.Add(Numcol);
                }
            }
        }


		// 向宏命令中添加一个通道					// 添加一个同名列标题
		private void btnAddDMXNO_Click(object sender, System.EventArgs e)
		{
			const Int32	iDMX	= 255;

			if (m_macCur!=null&&lbDMXNO.SelectedIndex>=0)
			{
				// Appends the chosen unused channel to the macro as a new last column and removes
				// it from the unused lists.
				int	i, iIndex = lbDMXNO.SelectedIndex;
				byte byDMX;
				lbDMXNO.SelectedIndex = -1;
				byDMX = (byte)m_arbyDMXList[iIndex];
				m_macCur.m_arDMX.Add(byDMX);	// 将数据通道添加到宏命令中
				DataGridViewNumericUpDownColumn dgvColumns = new DataGridViewNumericUpDownColumn();			// 添加一个对应列

				// 搜索并设置DMX通道名称
				string sName="";
				// The search has no break, so with duplicate channel numbers the last name found
				// wins.
				for(i=0;i<m_arbyDMX.Count;i++)
				{
					if (byDMX==((byte)m_arbyDMX[i]))
						sName = (string)m_arsDMX[i];
				}
				
				m_arbyDMXList.RemoveAt(iIndex);		// 从未使用的DMX通道中移除此通道
				lbDMXNO.Items.RemoveAt(iIndex);

				dgvColumns.HeaderText = byDMX.ToString() + ":" + sName;
				dgvColumns.Maximum = iDMX;
				dgvColumns.ReadOnly=true;
				dgvActionList.CurrentCell=null;		// Mono leaves the placeholder out of a new column while the current cell is in it
				dgvActionList.Columns.Add(dgvColumns);		// 添加一个同名列标题
				dgvActionList.Columns[0].ReadOnly=false;

				// 更新每一个项目行的单元格到正确的状态
				for (i=0;i<dgvActionList.Rows.Count;i++)
				{
					if (dgvActionList.Rows[i].Cells[0].ReadOnly)
					{
						dgvActionList.Rows[i].Cells[0].ReadOnly=false;
					}
					if (dgvActionList.Rows[i].Cells[0].Value==null)
					{
						if (dgvActionList.Rows[i].Cells[m_macCur.m_arDMX.Count].Value!=null)
						{
							dgvActionList.Rows[i].Cells[m_macCur.m_arDMX.Count].Value=null;
						}
						dgvActionList.Rows[i].Cells[m_macCur.m_arDMX.Count].ReadOnly=true;
					}
					else
					{
						if (dgvActionList.Rows[i].Cells[0].Value.Equals("延迟"))
						{
							if (m_macCur.m_arDMX.Count==1)
							{
								dgvActionList.Rows[i].Cells[m_macCur.m_arDMX.Count].ReadOnly=false;
								dgvActionList.Rows[i].Cells[m_macCur.m_arDMX.Count].Value=(byte)0;
							}
							else
							{
								dgvActionList.Rows[i].Cells[m_macCur.m_arDMX.Count].ReadOnly=true;
								dgvActionList.Rows[i].Cells[m_macCur.m_arDMX.Count].Value=null;								
							}
						}
						else
						{
							dgvActionList.Rows[i].Cells[m_macCur.m_arDMX.Count].ReadOnly=false;
							dgvActionList.Rows[i].Cells[m_macCur.m_arDMX.Count].Value=(byte)0;
						}
					}
				}
				// The rebuild gives every data record one more byte, matching the new column.
				fnWriteDMXPro();
			}
		}

		// 从宏命令中移出一个通道选择项目
		private void btnRemoveDMXNO_Click(object sender, System.EventArgs e)
		{
			if (m_macCur!=null && dgvActionList.SelectedCells.Count>0)
			{
				// The column of the first selected cell picks the channel; column 0 is the action
				// and is ignored.
				int iIndex = dgvActionList.SelectedCells[0].ColumnIndex;
				if (iIndex>0)
				{
					byte byDMX = (byte)m_macCur.m_arDMX[iIndex-1];		// 实际DMX通道
					int i;
					// A channel marked 未 is not in m_arbyDMX, so it is not returned to the unused
					// list.
					if (!dgvActionList.Columns[iIndex].HeaderText.Substring(0,1).Equals("未"))
					{	// 如果DMX号有意义 将此DMX号重新添加到未使用通道表中
						m_arbyDMXList.Add(byDMX);
						for (i=0;i<m_arbyDMX.Count;i++)
						{
							if ((byte)m_arbyDMX[i]==byDMX)
							{
								lbDMXNO.Items.Add(byDMX+":"+(string)m_arsDMX[i]);
								break;
							}
						}
					}

					// The delay value lives in column 1. Before column 1 is removed, the value is
					// copied into column 2, which becomes the new column 1.
					if (iIndex==1 && dgvActionList.Columns.Count>2)
					{// 如果要移除通道1就得把 通道2 的设置传给 通道1
						for(i=0;i<dgvActionList.Rows.Count;i++)
						{
							if (dgvActionList.Rows[i].Cells[0].Value!=null)
							{
								if(dgvActionList.Rows[i].Cells[0].Value.Equals("延迟"))
								{
									dgvActionList.Rows[i].Cells[2].Value=dgvActionList.Rows[i].Cells[1].Value;
									dgvActionList.Rows[i].Cells[2].ReadOnly=false;
								}
							}
						}
					}
					
					dgvActionList.Columns.RemoveAt(iIndex);					// 移除列板标题头
					m_macCur.m_arDMX.RemoveAt(iIndex-1);
					// With no channels left, the program stays empty and the action cell is locked
					// again. Otherwise the program is rebuilt from the remaining columns.
					m_macCur.m_arPro.Clear();
					if (m_macCur.m_arDMX.Count==0)
					{
						dgvActionList.Rows.Clear();
						dgvActionList.Rows[0].Cells[0].ReadOnly=true;
					}
					else
						fnWriteDMXPro();
				}
			}
		}

		private void dgvActionList_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
		}

		private void dgvActionList_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (NewRowEdit.fnDefer(dgvActionList, e, dgvActionList_RowsAdded, dgvActionList_CellEndEdit))
				return;
			if (m_macCur!=null)
			{
				if (e.ColumnIndex==0)
				{//动作列改变
					// Changing a row's action reshapes its cells. A data row unlocks every channel
					// cell with 0, and a delay row keeps only cell 1, then the whole program is
					// rebuilt.
					if (dgvActionList.Rows[e.RowIndex].Cells[0].Value!=null)
					{
						if(dgvActionList.Rows[e.RowIndex].Cells[0].Value.Equals("数据"))
						{// 时间数据
							int i = 1;								// 第一个数据列表
							if (i<dgvActionList.Columns.Count)
								do
								{
									if (dgvActionList.Rows[e.RowIndex].Cells[i].ReadOnly)
									{
									// 显示为数据格式
										dgvActionList.Rows[e.RowIndex].Cells[i].ReadOnly=false;
										dgvActionList.Rows[e.RowIndex].Cells[i].Value=(byte)0;
									}
									i++;
								}while(i<dgvActionList.Columns.Count);
						}
						else if (dgvActionList.Rows[e.RowIndex].Cells[0].Value.Equals("延迟"))
						{
							if (dgvActionList.Rows[e.RowIndex].Cells[1].ReadOnly)
							{
							// 显示延迟 格式
								dgvActionList.Rows[e.RowIndex].Cells[1].ReadOnly=false;
								dgvActionList.Rows[e.RowIndex].Cells[1].Value=(byte)0;
							}
							int	i = 2;					// 从第二列开始
							if (i<dgvActionList.Columns.Count)
								do
								{
									if (!dgvActionList.Rows[e.RowIndex].Cells[i].ReadOnly)
									{
									// 显示为空白
										dgvActionList.Rows[e.RowIndex].Cells[i].ReadOnly=true;
										dgvActionList.Rows[e.RowIndex].Cells[i].Value=null;
									}
									i++;
								}while(i<dgvActionList.Columns.Count);
						}
						fnWriteDMXPro();
					}
				}
				else
				{//数据改变
					// For a value edit, the byte is found in place. Record lengths of the earlier
					// rows are summed (a data row adds channels+1, a delay row adds 2), then the
					// column index is added, since the action byte is at offset 0. For example,
					// with 2 channels and rows data, delay, data, editing row 2 column 2 gives
					// 3+2+2=7.
					int iProIndex = 0,i=0;
					if (0<e.RowIndex)
					{
						do
						{
							if (dgvActionList.Rows[i].Cells[0].Value!=null)
							{
								if (dgvActionList.Rows[i].Cells[0].Value.Equals("数据"))
								{
									iProIndex+=m_macCur.m_arDMX.Count+1;
								}
								else if (dgvActionList.Rows[i].Cells[0].Value.Equals("延迟"))
								{
									iProIndex+=2;
								}
							}
							i++;
						}while(i<e.RowIndex);
					}
					iProIndex=(e.ColumnIndex)+iProIndex;
					m_macCur.m_arPro[iProIndex]=byte.Parse(dgvActionList.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
				}
			}
		}

		private void dgvActionList_RowsAdded(object sender, System.Windows.Forms.DataGridViewRowsAddedEventArgs e)
		{
			// This always locks the channel cells of the last row, the new-row placeholder, so an
			// action must be chosen before values can be typed.
			int i= 1;
			if (1<dgvActionList.Columns.Count)
				do
				{
					dgvActionList.Rows[dgvActionList.Rows.Count-1].Cells[i].ReadOnly=true;
					i++;
				}while(i<dgvActionList.Columns.Count);
		}

		private void btnDelAction_Click(object sender, System.EventArgs e)
		{
			if (m_macCur!=null && dgvActionList.SelectedCells.Count>0)
			{
				// The row of the first selected cell is removed, unless it has no action, as with
				// the placeholder. The program is then rebuilt without it.
				int i = dgvActionList.SelectedCells[0].RowIndex;
				if (dgvActionList.Rows[i].Cells[0].Value!=null)
				{
					dgvActionList.Rows.RemoveAt(i);
					fnWriteDMXPro();
				}
			}
		}

		private void dgvActionList_RowsRemoved(object sender, System.Windows.Forms.DataGridViewRowsRemovedEventArgs e)
		{

		}

		// 共有函数
		public void fnClearAll()
		{
			// Used together with fnAddMacro to reload the whole list; both collections are cleared
			// together so that indexes stay aligned.
			m_armacList.Clear();
			lbMacro.Items.Clear();
		}

		public void fnAddMacro(CFMacro _macro)
		{
			// Both collections are appended in the same order. Rename and delete rely on
			// _macro.m_iIndex equalling this position, and this method does not set it.
			lbMacro.Items.Add(_macro.m_sName);
			m_armacList.Add(_macro);
		}

										// 将未使用通道表中的相关通道移动到当前循环通道列表中
										// 如果循环列表中没有此通道则发生错误


		private void btnSwop_Click(object sender, System.EventArgs e)
		{
			// Replaces the channel of the selected column with the selected unused channel and
			// keeps the column's values. m_arPro needs no rebuild, because its bytes are
			// positional by column.
			if (m_macCur!=null && lbDMXNO.SelectedIndex>=0 && dgvActionList.SelectedCells.Count>0)
			{
				int iIndex = dgvActionList.SelectedCells[0].ColumnIndex;
				if (iIndex>0)
				{
					int i,iTmp;
					byte byDMXOld,byDMXNew;

					byDMXOld=(byte)m_macCur.m_arDMX[iIndex-1];		// 实际DMX通道
														// 将未使用的DMX通道重新放入 可选项目表中
					if (dgvActionList.Columns[iIndex].HeaderText.Substring(0,1).Equals("未"))
					{	// 无效的DMX号 恢复默认背景颜色和文字颜色
						dgvActionList.Columns[iIndex].DefaultCellStyle.BackColor = dgvActionList.DefaultCellStyle.BackColor;
						dgvActionList.Columns[iIndex].DefaultCellStyle.ForeColor = dgvActionList.DefaultCellStyle.ForeColor;
					}
					else
					{
						m_arbyDMXList.Add(byDMXOld);
						for (i=0;i<m_arbyDMX.Count;i++)
						{
							if ((byte)m_arbyDMX[i]==byDMXOld)
							{
								lbDMXNO.Items.Add(byDMXOld+":"+(string)m_arsDMX[i]);
								break;
							}
						}
					}
					// The old channel was appended at the end of the unused lists, so the selected
					// index still points at the same entry.
					iTmp = lbDMXNO.SelectedIndex;
					lbDMXNO.SelectedIndex = -1;
					byDMXNew = (byte)m_arbyDMXList[iTmp];
					m_macCur.m_arDMX[iIndex-1]=byDMXNew;
					string sName="";
					for(i=0;i<m_arbyDMX.Count;i++)
					{
						if (byDMXNew==((byte)m_arbyDMX[i]))
							sName = (string)m_arsDMX[i];
					}
					m_arbyDMXList.RemoveAt(iTmp);		// 从未使用的DMX通道中移除此通道
					lbDMXNO.Items.RemoveAt(iTmp);
					dgvActionList.Columns[iIndex].HeaderText=byDMXNew + ":" + sName;
				}
			}
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases the components container, such as imageList1, before the base form disposes
			// its controls.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
