/*
 * Edits one ChapterContext. Assigning SelectedChapter binds the name and caption text boxes to the
 * chapter, hands its Permissions to the permissions list and passes the chapter itself as the
 * context of the chapters list. The constructor builds these child controls in
 * InitializeComponent, so they exist before any chapter is bound.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Service;

namespace Calculation.Configurator.Controls
{
    public class ChapterContextPropertiesControl : UserControl
    {
        ChapterContext selectedChapter;

        PropertyTextBox propertyTextBoxCaption;
        PropertyTextBox propertyTextBoxName;

        BaseControls.IxsafenGroupControl ixsafenGroupControl6;
        PermissionsListControl permissionsListControl1;
        ChaptersContextListControl chaptersListControl1;

        /// <summary>
        /// Set while UpdateControls is binding, so any call that arrives during binding returns
        /// without binding again.
        /// </summary>
        bool updateControls = false;

        private System.ComponentModel.IContainer components = null;

        public ChapterContextPropertiesControl()
        {
            InitializeComponent();
        }

        public ChapterContext SelectedChapter 
        {
            get { return selectedChapter; }

            set
            {
                selectedChapter = value;

                UpdateControls();
            }
        }

        void UpdateControls()
        {
            if (updateControls) return;
            // A null chapter leaves the child controls showing whatever they were last bound to.
            if (SelectedChapter == null) return;

            updateControls = true;

            propertyTextBoxName.SetObject(SelectedChapter);
            propertyTextBoxCaption.SetObject(SelectedChapter);

            permissionsListControl1.List = SelectedChapter.Permissions;
            
            chaptersListControl1.Context = SelectedChapter;

            updateControls = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.propertyTextBoxCaption = new Calculation.BaseControls.PropertyTextBox();
            this.propertyTextBoxName = new Calculation.BaseControls.PropertyTextBox();
            this.ixsafenGroupControl6 = new Calculation.BaseControls.IxsafenGroupControl();
            this.permissionsListControl1 = new PermissionsListControl();
            this.chaptersListControl1 = new ChaptersContextListControl();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl6)).BeginInit();
            this.ixsafenGroupControl6.SuspendLayout();
            this.SuspendLayout();
            // 
            // propertyTextBoxCaption
            // 
            this.propertyTextBoxCaption.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBoxCaption.Location = new System.Drawing.Point(15, 40);
            this.propertyTextBoxCaption.Name = "propertyTextBoxCaption";
            this.propertyTextBoxCaption.PropName = "Caption";
            this.propertyTextBoxCaption.Size = new System.Drawing.Size(635, 20);
            this.propertyTextBoxCaption.TabIndex = 6;
            // 
            // propertyTextBoxName
            // 
            this.propertyTextBoxName.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBoxName.Location = new System.Drawing.Point(15, 14);
            this.propertyTextBoxName.Name = "propertyTextBoxName";
            this.propertyTextBoxName.PropName = "Name";
            this.propertyTextBoxName.Size = new System.Drawing.Size(635, 20);
            this.propertyTextBoxName.TabIndex = 5;
            // 
            // ixsafenGroupControl6
            // 
            this.ixsafenGroupControl6.Controls.Add(this.permissionsListControl1);
            this.ixsafenGroupControl6.Location = new System.Drawing.Point(15, 66);
            this.ixsafenGroupControl6.Name = "ixsafenGroupControl6";
            this.ixsafenGroupControl6.Size = new System.Drawing.Size(637, 201);
            this.ixsafenGroupControl6.TabIndex = 14;
            this.ixsafenGroupControl6.Text = "Разрешения";
            // 
            // permissionsListControl1
            // 
            this.permissionsListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.permissionsListControl1.List = null;
            this.permissionsListControl1.Location = new System.Drawing.Point(2, 20);
            this.permissionsListControl1.Name = "permissionsListControl1";
            this.permissionsListControl1.Object = null;
            this.permissionsListControl1.Size = new System.Drawing.Size(633, 179);
            this.permissionsListControl1.TabIndex = 0;
            // 
            // chaptersListControl1
            // 
            this.chaptersListControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.chaptersListControl1.Context = null;
            this.chaptersListControl1.Location = new System.Drawing.Point(658, 14);
            this.chaptersListControl1.Name = "chaptersListControl1";
            this.chaptersListControl1.Size = new System.Drawing.Size(344, 386);
            this.chaptersListControl1.TabIndex = 15;
            // 
            // ChapterContextPropertiesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chaptersListControl1);
            this.Controls.Add(this.ixsafenGroupControl6);
            this.Controls.Add(this.propertyTextBoxCaption);
            this.Controls.Add(this.propertyTextBoxName);
            this.Name = "ChapterContextPropertiesControl";
            this.Size = new System.Drawing.Size(1005, 403);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl6)).EndInit();
            this.ixsafenGroupControl6.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
