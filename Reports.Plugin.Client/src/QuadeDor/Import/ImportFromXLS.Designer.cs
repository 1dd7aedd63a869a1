using System.Drawing;
using System.Windows.Forms;

namespace QuadeDor.Import {
	public partial class ImportFromXLS : Form
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)  {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rTextBoxes = new System.Windows.Forms.RadioButton();
			this.rPage = new System.Windows.Forms.RadioButton();
			this.rTextBox = new System.Windows.Forms.RadioButton();
			this.rColumns = new System.Windows.Forms.RadioButton();
			this.rTableRow = new System.Windows.Forms.RadioButton();
			this.rTable = new System.Windows.Forms.RadioButton();
			this.rCommon = new System.Windows.Forms.RadioButton();
			this.bAdd = new Calculation.BaseControls.IxsafenButton();
			this.button1 = new System.Windows.Forms.Button();
			this.cbZoom = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rTextBoxes);
			this.groupBox1.Controls.Add(this.rPage);
			this.groupBox1.Controls.Add(this.rTextBox);
			this.groupBox1.Controls.Add(this.rColumns);
			this.groupBox1.Controls.Add(this.rTableRow);
			this.groupBox1.Controls.Add(this.rTable);
			this.groupBox1.Controls.Add(this.rCommon);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(306, 122);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Тип элемента";
			// 
			// rTextBoxes
			// 
			this.rTextBoxes.Checked = true;
			this.rTextBoxes.Location = new System.Drawing.Point(184, 19);
			this.rTextBoxes.Name = "rTextBoxes";
			this.rTextBoxes.Size = new System.Drawing.Size(101, 20);
			this.rTextBoxes.TabIndex = 4;
			this.rTextBoxes.Text = "Массив ячеек";
			// 
			// rPage
			// 
			this.rPage.Location = new System.Drawing.Point(98, 44);
			this.rPage.Name = "rPage";
			this.rPage.Size = new System.Drawing.Size(77, 20);
			this.rPage.TabIndex = 3;
			this.rPage.Text = "Страница";
			// 
			// rTextBox
			// 
			this.rTextBox.Checked = true;
			this.rTextBox.Location = new System.Drawing.Point(98, 19);
			this.rTextBox.Name = "rTextBox";
			this.rTextBox.Size = new System.Drawing.Size(52, 20);
			this.rTextBox.TabIndex = 2;
			this.rTextBox.Text = "Текст";
			// 
			// rColumns
			// 
			this.rColumns.Location = new System.Drawing.Point(17, 97);
			this.rColumns.Name = "rColumns";
			this.rColumns.Size = new System.Drawing.Size(189, 20);
			this.rColumns.TabIndex = 1;
			this.rColumns.Text = "Строка таблицы с колонками";
			this.rColumns.Visible = false;
			// 
			// rTableRow
			// 
			this.rTableRow.Location = new System.Drawing.Point(17, 71);
			this.rTableRow.Name = "rTableRow";
			this.rTableRow.Size = new System.Drawing.Size(115, 20);
			this.rTableRow.TabIndex = 0;
			this.rTableRow.Text = "Строки таблицы";
			// 
			// rTable
			// 
			this.rTable.Location = new System.Drawing.Point(17, 45);
			this.rTable.Name = "rTable";
			this.rTable.Size = new System.Drawing.Size(70, 20);
			this.rTable.TabIndex = 0;
			this.rTable.Text = "Таблица";
			// 
			// rCommon
			// 
			this.rCommon.Location = new System.Drawing.Point(17, 19);
			this.rCommon.Name = "rCommon";
			this.rCommon.Size = new System.Drawing.Size(63, 20);
			this.rCommon.TabIndex = 0;
			this.rCommon.Text = "Общие";
			// 
			// bAdd
			// 
			this.bAdd.Location = new System.Drawing.Point(12, 176);
			this.bAdd.Name = "bAdd";
			this.bAdd.Size = new System.Drawing.Size(90, 25);
			this.bAdd.TabIndex = 1;
			this.bAdd.Values.Text = "Добавить";
			this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(196, 178);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 2;
			this.button1.Text = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// cbZoom
			// 
			this.cbZoom.AutoSize = true;
			this.cbZoom.Location = new System.Drawing.Point(12, 153);
			this.cbZoom.Name = "cbZoom";
			this.cbZoom.Size = new System.Drawing.Size(129, 17);
			this.cbZoom.TabIndex = 3;
			this.cbZoom.Text = "Учитывать масштаб";
			this.cbZoom.UseVisualStyleBackColor = true;
			this.cbZoom.CheckedChanged += new System.EventHandler(this.cbZoom_CheckedChanged);
			// 
			// ImportFromXLS
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(323, 212);
			this.Controls.Add(this.cbZoom);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.bAdd);
			this.Controls.Add(this.groupBox1);
			this.Name = "ImportFromXLS";
			this.Text = "ImportFromXLS";
			this.TopMost = true;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
