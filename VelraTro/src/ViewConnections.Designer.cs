namespace CalculationServer
{
    partial class ViewConnections
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Calculation.Controls.IxsafenPanel alnezaPanel1;
        private Calculation.BaseControls.IxsafenButton bClose;
        private Calculation.BaseControls.IxsafenButton bUpdate;
        private System.Windows.Forms.DataGridViewTextBoxColumn cGUID;
        private System.Windows.Forms.DataGridViewTextBoxColumn cName;
        private System.Windows.Forms.DataGridView Grid;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.Grid = new System.Windows.Forms.DataGridView();
            this.cGUID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.alnezaPanel1 = new Calculation.Controls.IxsafenPanel();
            this.bClose = new Calculation.BaseControls.IxsafenButton();
            this.bUpdate = new Calculation.BaseControls.IxsafenButton();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaPanel1)).BeginInit();
            this.alnezaPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Grid
            // 
            this.Grid.AllowUserToAddRows = false;
            this.Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.Grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.cGUID,
                this.cName});
            this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.Grid.Location = new System.Drawing.Point(0, 0);
            this.Grid.MultiSelect = false;
            this.Grid.Name = "Grid";
            this.Grid.RowHeadersVisible = false;
            this.Grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.Grid.Size = new System.Drawing.Size(623, 432);
            this.Grid.TabIndex = 1;
            this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
            // 
            // cGUID
            // 
            this.cGUID.HeaderText = "GUID Подключения";
            this.cGUID.Name = "cGUID";
            this.cGUID.ReadOnly = true;
            this.cGUID.Width = 200;
            // 
            // cName
            // 
            this.cName.HeaderText = "Пользователь";
            this.cName.Name = "cName";
            this.cName.ReadOnly = true;
            this.cName.Width = 200;
            // 
            // alnezaPanel1
            // 
            this.alnezaPanel1.Controls.Add(this.bClose);
            this.alnezaPanel1.Controls.Add(this.bUpdate);
            this.alnezaPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.alnezaPanel1.Location = new System.Drawing.Point(0, 432);
            this.alnezaPanel1.Name = "alnezaPanel1";
            this.alnezaPanel1.Size = new System.Drawing.Size(623, 38);
            this.alnezaPanel1.TabIndex = 2;
            // 
            // bClose
            // 
            this.bClose.Location = new System.Drawing.Point(99, 6);
            this.bClose.Name = "bClose";
            this.bClose.Size = new System.Drawing.Size(90, 25);
            this.bClose.TabIndex = 1;
            this.bClose.Values.Text = "Закрыть";
            this.bClose.Click += new System.EventHandler(this.bClose_Click);
            // 
            // bUpdate
            // 
            this.bUpdate.Location = new System.Drawing.Point(3, 6);
            this.bUpdate.Name = "bUpdate";
            this.bUpdate.Size = new System.Drawing.Size(90, 25);
            this.bUpdate.TabIndex = 0;
            this.bUpdate.Values.Text = "Обновить";
            this.bUpdate.Click += new System.EventHandler(this.bUpdate_Click);
            // 
            // ViewConnections
            // 
            this.Controls.Add(this.Grid);
            this.Controls.Add(this.alnezaPanel1);
            this.Name = "ViewConnections";
            this.Size = new System.Drawing.Size(623, 470);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaPanel1)).EndInit();
            this.alnezaPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
