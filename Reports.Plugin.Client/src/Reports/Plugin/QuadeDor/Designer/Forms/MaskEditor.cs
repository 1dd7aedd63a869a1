/*
 * Runs a modal editor for a Mask. The user picks a data type, picks a ready-made format or types a
 * custom one, sets the active flag and enters a preview value, and gets back an edited copy.
 * Execute loads a clone into the form. Each change handler writes into that clone and then calls
 * UpdateControls, which rebuilds every control from the mask. sampleValue keeps the last preview
 * value across handlers, so the sample text can be recomputed when the format changes. The format
 * lists and their captions come from Mask.GetMaskTypes and Mask.GetString.
 */
using QuadeDor.Items;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using Reports.Plugin.QuadeDor.Items.Service;

namespace Reports.Plugin.QuadeDor.Designer.Forms
{
	/// <summary>
	/// Диалоговое окно редактора маски выражения
	/// </summary>
	public class MaskEditor : BaseControls.IxsafenForm
	{
		/// <summary>
		/// Открытие окна редактирования маски
		/// </summary>
		public static Mask Execute(Mask mask, DocumentItem diDoc, bool bFixedMaskType = false)
		{
			// The dialog edits a clone, so Cancel leaves the caller's mask untouched. The result
			// on OK is a new object, and null means cancelled.
			using (MaskEditor rege = new MaskEditor() { bFixedType = bFixedMaskType })
			{
				rege.Mask = mask.Clone() as Mask;
				rege.Document = diDoc;
				DialogResult res = rege.ShowDialog();
				if (res == DialogResult.OK)
				{
					return rege.Mask.Clone() as Mask;
				}
				return null;
			}
		}

        Mask mask;

		/// <summary>
		/// Редактируемая маска
		/// </summary>
		public Mask Mask
		{
			get { return mask; }
			set
			{
				// Assigning a mask refreshes every control at once.
				mask = value;
				UpdateControls();
			}
		}
        
		/// <summary>
		/// Обновление элементов управления
		/// </summary>
		private void UpdateControls()
		{
			// Setting SelectedIndex and Text below raises the change handlers; this flag makes
			// them return early instead of re-entering.
			if (updating) return;
			updating = true;

			// The lists are cleared before they are refilled because UpdateControls runs after
			// every edit; without Clear the entries would pile up.
			Array enums = Enum.GetValues(typeof(MaskType));
			cbDataType.Properties.Items.Clear();

			//fill datatypes
			foreach (Enum item in enums)
			{
				cbDataType.Properties.Items.Add(global::Service.EnumCustomConverter.GetEnumDescription(item));
			}
			// Combo index equals the enum value minus one, so MaskType values must start at 1 and
			// follow declaration order with no gaps.
			cbDataType.SelectedIndex = (int)Mask.MaskType - 1;

			cbMaskType.Properties.Items.Clear();
			// For Number this gives four entries (separators, currency, percent, custom), so a
			// custom number mask sits at index 3.
			List<MaskString> masks = Mask.GetMaskTypes(Mask.MaskType);
			foreach (MaskString item in masks)
			{
				cbMaskType.Properties.Items.Add(item.Caption);
			}
			
			// Matched by Caption, so every user-typed mask selects the custom entry. No match
			// gives -1, which clears the selection.
			int ind = masks.FindIndex(FindMask);
			cbMaskType.SelectedIndex = ind;


			// Refreshing overwrites tbMask. Text typed there but not yet validated is replaced
			// when another control triggers an update.
			tbMask.Text = Mask.MaskString.Mask;
			lSample.Text = Mask.MaskString.Sample;

			// The three preview editors share one position, and exactly one is shown for each data
			// type, so the preview input matches the value kind being formatted.
			textEditNumber.Visible = Mask.MaskType == MaskType.Number;
			textEditDate.Visible = Mask.MaskType == MaskType.DateTime;
			textEditString.Visible = Mask.MaskType == MaskType.Text;

			ixsafenCheckBox1.Checked = Mask.Active;

			// bFixedType is set in Execute's object initializer before Mask is assigned, so the
			// first refresh already locks the data type.
			cbDataType.Enabled = !bFixedType;

			updating = false;
		}

		private bool FindMask(MaskString obj)
		{
			// A numeric mask "0.00" gets the custom caption from GetString, so it matches the last
			// list entry.
			if (obj.Caption == Mask.MaskString.Caption)
			{ return true; }
			return false;
		}

        /// <summary>
        /// Read only when switching to the number type. When it is null, that switch uses the first
        /// number list entry instead.
        /// </summary>
        private DocumentItem Document = null;
        bool bFixedType;
		bool updating = false;
		/// <summary>
		/// Holds the user's last preview value. It is null until one is entered, and while it is
		/// null, format changes keep the sample that GetString built.
		/// </summary>
		object sampleValue = null;
		private IContainer components = null;
		private Calculation.BaseControls.IxsafenComboBox cbDataType;
		private Calculation.BaseControls.IxsafenComboBox cbMaskType;
		private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
		private Calculation.BaseControls.IxsafenLabel ixsafenLabel2;
		private Calculation.BaseControls.IxsafenTextBox tbMask;
		private Calculation.BaseControls.IxsafenLabel lSample;
		private Calculation.BaseControls.IxsafenLabel ixsafenLabel4;
		private Calculation.BaseControls.IxsafenLabel ixsafenLabel5;
		private Calculation.BaseControls.OKCancelBar okCancelBar1;
		private DevExpress.XtraEditors.TextEdit textEditDate;
		private DevExpress.XtraEditors.TextEdit textEditString;
		private DevExpress.XtraEditors.TextEdit textEditNumber;
		private Calculation.BaseControls.IxsafenCheckBox ixsafenCheckBox1;

		/// <summary>
		/// Создает экземпляр окна редактора маски
		/// </summary>
		public MaskEditor()
		{
			InitializeComponent();
		}

		private void cbDataType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updating) return;

            // Reverses the index mapping used in UpdateControls.
            Mask.MaskType = (MaskType)cbDataType.SelectedIndex + 1;
            if (Mask.MaskType == MaskType.Number && Document != null)
            {
                // A number type starts from the document's default number mask when a document is
                // given, rather than from the first list entry.
                Mask.MaskString = Document.NumMask.MaskString;
            }
            else
            {
                //fill mask types
                var masks = Mask.GetMaskTypes(Mask.MaskType);
                // Every data type's list has at least one entry, so index 0 exists. For Text that
                // entry is the custom one with an empty mask.
                Mask.MaskString = masks[0];
            }
		    // An old sample value belongs to the previous data type, so it is dropped.
		    sampleValue = null;
			UpdateControls();
		}

		private void cbMaskType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updating) return;
			List<MaskString> masks = Mask.GetMaskTypes(Mask.MaskType);
			// The selected index lines up with the GetMaskTypes order that filled the combo box.
			Mask.MaskString = masks[cbMaskType.SelectedIndex];
			if (sampleValue != null)
				Mask.MaskString.Sample = Mask.GetMaskedText(Mask, sampleValue, null);

			UpdateControls();
		}

		private void tbSample_TextChanged(object sender, EventArgs e)
		{
			if (updating) return;
			UpdateControls();
		}
		private void tbMask_TextChanged(object sender, EventArgs e)
		{
		}

		private void tbSample_Validated(object sender, EventArgs e)
		{
		}


		private void tbMask_Validated(object sender, EventArgs e)
		{
			if (updating) return;
			// The typed mask is applied only after the field is validated, not on each keystroke;
			// GetString picks the caption for known formats.
			Mask.MaskString = Mask.GetString(tbMask.Text, Mask.MaskType);
			if (sampleValue != null)
				Mask.MaskString.Sample = Mask.GetMaskedText(Mask, sampleValue, null);

			UpdateControls();
		}

		private void textEditString_EditValueChanging(object sender, ChangingEventArgs e)
		{
			if (updating) return;
			// The incoming value is used because EditValue has not changed yet while this event
			// runs.
			sampleValue = e.NewValue;
			// No item is passed, so page-number tags in the mask are not replaced in the preview.
			Mask.MaskString.Sample = Mask.GetMaskedText(Mask, sampleValue, null);
			UpdateControls();
		}

		private void textEditDate_EditValueChanging(object sender, ChangingEventArgs e)
		{
			if (updating) return;
			sampleValue = e.NewValue;
			Mask.MaskString.Sample = Mask.GetMaskedText(Mask, sampleValue, null);
			UpdateControls();
		}

		private void calcEditNumber_EditValueChanging(object sender, ChangingEventArgs e)
		{
		}

		private void calcEditNumber_EditValueChanged(object sender, EventArgs e)
		{
			if (updating) return;
			// Fires after the change, so EditValue already holds the new number.
			sampleValue = textEditNumber.EditValue;
			Mask.MaskString.Sample = Mask.GetMaskedText(Mask, sampleValue, null);
			UpdateControls();
		}

		private void textEditNumber_EditValueChanged(object sender, EventArgs e)
		{
			sampleValue = textEditNumber.EditValue;
			Mask.MaskString.Sample = Mask.GetMaskedText(Mask, sampleValue, null);
			UpdateControls();
		}

		private void textEditNumber_EditValueChanging(object sender, ChangingEventArgs e)
		{
		}

        private void ixsafenCheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (updating) return;
            // No refresh follows, because no other control on the form depends on Active.
            Mask.Active = ixsafenCheckBox1.Checked;
        }

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Both combo boxes disable text entry, so only list entries can be chosen and
		/// SelectedIndex always refers to the GetMaskTypes order.
		/// </summary>
		private void InitializeComponent()
		{
            this.cbDataType = new Calculation.BaseControls.IxsafenComboBox();
            this.cbMaskType = new Calculation.BaseControls.IxsafenComboBox();
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel2 = new Calculation.BaseControls.IxsafenLabel();
            this.tbMask = new Calculation.BaseControls.IxsafenTextBox();
            this.lSample = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel4 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel5 = new Calculation.BaseControls.IxsafenLabel();
            this.okCancelBar1 = new Calculation.BaseControls.OKCancelBar();
            this.textEditDate = new DevExpress.XtraEditors.TextEdit();
            this.textEditString = new DevExpress.XtraEditors.TextEdit();
            this.textEditNumber = new DevExpress.XtraEditors.TextEdit();
            this.ixsafenCheckBox1 = new Calculation.BaseControls.IxsafenCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.cbDataType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMaskType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbMask.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditString.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditNumber.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cbDataType
            // 
            this.cbDataType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbDataType.Location = new System.Drawing.Point(12, 38);
            this.cbDataType.Name = "cbDataType";
            this.cbDataType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbDataType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbDataType.Size = new System.Drawing.Size(307, 20);
            this.cbDataType.TabIndex = 0;
            this.cbDataType.SelectedIndexChanged += new System.EventHandler(this.cbDataType_SelectedIndexChanged);
            // 
            // cbMaskType
            // 
            this.cbMaskType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbMaskType.Location = new System.Drawing.Point(12, 84);
            this.cbMaskType.Name = "cbMaskType";
            this.cbMaskType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbMaskType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbMaskType.Size = new System.Drawing.Size(307, 20);
            this.cbMaskType.TabIndex = 0;
            this.cbMaskType.SelectedIndexChanged += new System.EventHandler(this.cbMaskType_SelectedIndexChanged);
            // 
            // ixsafenLabel1
            // 
            this.ixsafenLabel1.Location = new System.Drawing.Point(12, 13);
            this.ixsafenLabel1.Name = "ixsafenLabel1";
            this.ixsafenLabel1.Size = new System.Drawing.Size(60, 13);
            this.ixsafenLabel1.TabIndex = 1;
            this.ixsafenLabel1.Text = "Тип данных";
            // 
            // ixsafenLabel2
            // 
            this.ixsafenLabel2.Location = new System.Drawing.Point(12, 65);
            this.ixsafenLabel2.Name = "ixsafenLabel2";
            this.ixsafenLabel2.Size = new System.Drawing.Size(50, 13);
            this.ixsafenLabel2.TabIndex = 2;
            this.ixsafenLabel2.Text = "Тип маски";
            // 
            // tbMask
            // 
            this.tbMask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMask.Location = new System.Drawing.Point(12, 139);
            this.tbMask.Name = "tbMask";
            this.tbMask.Size = new System.Drawing.Size(303, 20);
            this.tbMask.TabIndex = 3;
            this.tbMask.TextChanged += new System.EventHandler(this.tbMask_TextChanged);
            this.tbMask.Validated += new System.EventHandler(this.tbMask_Validated);
            // 
            // lSample
            // 
            this.lSample.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lSample.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lSample.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.lSample.Location = new System.Drawing.Point(12, 241);
            this.lSample.Name = "lSample";
            this.lSample.Size = new System.Drawing.Size(303, 88);
            this.lSample.TabIndex = 2;
            this.lSample.Text = "ixsafenLabel2";
            // 
            // ixsafenLabel4
            // 
            this.ixsafenLabel4.Location = new System.Drawing.Point(12, 119);
            this.ixsafenLabel4.Name = "ixsafenLabel4";
            this.ixsafenLabel4.Size = new System.Drawing.Size(31, 13);
            this.ixsafenLabel4.TabIndex = 2;
            this.ixsafenLabel4.Text = "Маска";
            // 
            // ixsafenLabel5
            // 
            this.ixsafenLabel5.Location = new System.Drawing.Point(12, 166);
            this.ixsafenLabel5.Name = "ixsafenLabel5";
            this.ixsafenLabel5.Size = new System.Drawing.Size(93, 13);
            this.ixsafenLabel5.TabIndex = 2;
            this.ixsafenLabel5.Text = "Текст для вывода";
            // 
            // okCancelBar1
            // 
            this.okCancelBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelBar1.Location = new System.Drawing.Point(0, 345);
            this.okCancelBar1.Name = "okCancelBar1";
            this.okCancelBar1.SetDefaultButtons = true;
            this.okCancelBar1.ShowAdd = false;
            this.okCancelBar1.ShowApply = false;
            this.okCancelBar1.Size = new System.Drawing.Size(327, 49);
            this.okCancelBar1.TabIndex = 4;
            this.okCancelBar1.YPos = -1;
            // 
            // textEditDate
            // 
            this.textEditDate.Location = new System.Drawing.Point(12, 185);
            this.textEditDate.Name = "textEditDate";
            this.textEditDate.Properties.Mask.EditMask = "G";
            this.textEditDate.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
            this.textEditDate.Size = new System.Drawing.Size(303, 20);
            this.textEditDate.TabIndex = 6;
            this.textEditDate.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.textEditDate_EditValueChanging);
            // 
            // textEditString
            // 
            this.textEditString.Location = new System.Drawing.Point(12, 185);
            this.textEditString.Name = "textEditString";
            this.textEditString.Size = new System.Drawing.Size(303, 20);
            this.textEditString.TabIndex = 7;
            this.textEditString.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.textEditString_EditValueChanging);
            // 
            // textEditNumber
            // 
            this.textEditNumber.Location = new System.Drawing.Point(12, 186);
            this.textEditNumber.Name = "textEditNumber";
            this.textEditNumber.Properties.Mask.EditMask = "##################,0.########";
            this.textEditNumber.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.textEditNumber.Size = new System.Drawing.Size(303, 20);
            this.textEditNumber.TabIndex = 7;
            this.textEditNumber.EditValueChanged += new System.EventHandler(this.textEditNumber_EditValueChanged);
            this.textEditNumber.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.textEditNumber_EditValueChanging);
            // 
            // ixsafenCheckBox1
            // 
            this.ixsafenCheckBox1.Location = new System.Drawing.Point(10, 216);
            this.ixsafenCheckBox1.Name = "ixsafenCheckBox1";
            this.ixsafenCheckBox1.Properties.Caption = "Активная маска";
            this.ixsafenCheckBox1.Size = new System.Drawing.Size(305, 19);
            this.ixsafenCheckBox1.TabIndex = 8;
            this.ixsafenCheckBox1.CheckedChanged += new System.EventHandler(this.ixsafenCheckBox1_CheckedChanged);
            // 
            // MaskEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(327, 394);
            this.Controls.Add(this.ixsafenCheckBox1);
            this.Controls.Add(this.textEditNumber);
            this.Controls.Add(this.textEditString);
            this.Controls.Add(this.textEditDate);
            this.Controls.Add(this.okCancelBar1);
            this.Controls.Add(this.tbMask);
            this.Controls.Add(this.lSample);
            this.Controls.Add(this.ixsafenLabel5);
            this.Controls.Add(this.ixsafenLabel4);
            this.Controls.Add(this.ixsafenLabel2);
            this.Controls.Add(this.ixsafenLabel1);
            this.Controls.Add(this.cbMaskType);
            this.Controls.Add(this.cbDataType);
            this.MinimumSize = new System.Drawing.Size(343, 403);
            this.Name = "MaskEditor";
            this.Text = "Маска вывода";
            ((System.ComponentModel.ISupportInitialize)(this.cbDataType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMaskType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbMask.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditString.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditNumber.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
