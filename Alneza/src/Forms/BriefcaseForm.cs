/*
 * A dockable tool window lists the objects held in the shared BriefcaseManager.Instance.Objs
 * collection and lets the user open, import, export, inspect, remove or clear them. UpdateForm
 * rebuilds the list box from that collection, tags each row with its object and an icon taken from
 * the object, and sets which toolbar buttons are enabled. The static Instance field holds the live
 * window: the constructor sets it, OnClosed clears it, and static Execute either creates and docks
 * a new window or shows the existing one before refreshing it. Toolbar clicks arrive in
 * barManager1_ItemClick, while Execute(ICommand) and Status answer the host's Refresh and
 * clipboard commands.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Controls.Service;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Properties;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Service;

namespace Calculation.Forms
{
	public class BriefcaseForm : IxsafenToolWindow
	{
		private IxsafenListBox ixsafenListBox;
		private BarManager barManager1;
		private Bar bar1;
		private BarButtonItem bExport;
        private BarButtonItem bOpen;
		private BarButtonItem bImport;
        private BarDockControl barDockControl5;
        private BarDockControl barDockControl6;
        private BarDockControl barDockControl7;
        private BarDockControl barDockControl8;
		private BarButtonItem bCard;
        private BarButtonItem bDelete;
		private BarButtonItem bClean;
        /// <summary>
        /// Holds the current window; a non-null value tells static Execute to reuse it instead of
        /// creating another.
        /// </summary>
        public static BriefcaseForm Instance;
        private System.ComponentModel.IContainer components = null;

		public BriefcaseForm( BaseForm form ) : base( form )
		{
			InitializeComponent();

            this.DockableAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;

            // Skipping the resource load at design time keeps the designer from running image
            // loading code.
            if ( !this.DesignMode )
            {
                Bitmap bitmap =
                        ImageHelper.LoadImage(this.GetType(), "Calculation.Resources.briefcase16.png");
                this.Image = bitmap;
            }
            // Set before docking so that Execute can call UpdateForm on the new window right away.
            Instance = this;
        }

        protected override void OnSizeChanged( EventArgs e )
        {
            base.OnSizeChanged( e );
        }

        protected override void OnClosed( EventArgs e )
        {
            Instance = null;
            base.OnClosed( e );
        }

        /// <summary>
        /// The selection is kept by position, not by object, so after a removal another object may
        /// end up selected at the same index.
        /// </summary>
        public void UpdateForm()
        {
	        var selectedIndex = this.ixsafenListBox.SelectedIndex;
            this.ixsafenListBox.Items.Clear();
            // Images are cleared together with the items so that the indexes returned by
            // Images.Add below start again from zero and match the rebuilt rows.
            var imageList = this.ixsafenListBox.ImageList as ImageList;
            if (imageList != null)
                imageList.Images.Clear();

            DBObjectList objs = null;
            objs = BriefcaseManager.Instance.Objs;

            foreach (var obj in objs)
            {
                // A failure while building one row is swallowed, so that object is left out and
                // the remaining objects are still listed.
                try
                {
                    var imgItem = new ImageListBoxItem();
                    Image image = null;
                    var tag = new IxsafenListBoxItemTag();
                    tag.DisplayText = obj.Caption;
                    if (obj is ObjectBase)
                    {
                        var objectBase = obj as ObjectBase;
                        if (objectBase.Chapter != null)
                            image = objectBase.Chapter.Image as Image;
                        // For a BaseChapter its own image replaces the chapter image picked above;
                        // objects that are not ObjectBase get no image.
                        if (objectBase is BaseChapter)
                            image = (objectBase as BaseChapter).Image as Image;
                    }
                    if (image != null) 
                        imgItem.ImageIndex = ((ImageList)this.ixsafenListBox.ImageList).Images.Add(image, Color.Transparent);
                    // The object itself is stored in the tag, which is how the Copy, Card and
                    // Delete actions get back to it.
                    tag.Value = obj;
                    imgItem.Value = tag;
                    var index = this.ixsafenListBox.Items.Add(imgItem);
                }
                catch
                {
                }
            }
            // Example: if index 2 was selected and only two rows remain, the check fails and
            // nothing is selected.
            if ( selectedIndex < this.ixsafenListBox.Items.Count ) this.ixsafenListBox.SelectedIndex = selectedIndex;
            // Export and import are offered only while a database connector exists and is
            // connected; card and delete need at least one row.
            this.bExport.Enabled = Database.DatabaseHelper.Connector != null && Database.DatabaseHelper.Connector.Connected;
		    this.bImport.Enabled = Database.DatabaseHelper.Connector != null && Database.DatabaseHelper.Connector.Connected;
		    this.bCard.Enabled = this.ixsafenListBox.Items.Count > 0;
            this.bDelete.Enabled = this.ixsafenListBox.Items.Count > 0;
        }

		public static void Execute()
		{
			if (Instance == null)
			{
				var briefcaseForm = new BriefcaseForm(ServiceManager.Instance.MainForm);
				ServiceManager.Instance.MainForm.AddDockControl(briefcaseForm,DockState.DockRight);
			}
			else
			{
			    Instance.Show();
			}
		    // Runs in both branches, so the list always reflects the collection when the window is
		    // brought up.
		    Instance.UpdateForm();
		}

        public override void LoadConfiguration( PersistStringBuilder builder )
        {
        }

		private void bClear_Click( object sender, EventArgs e )
		{
		}

		private void tOpen_Click( object sender, EventArgs e )
		{
		}

        public override bool Execute( ICommand sender )
        {
            switch ( sender.CommandName )
            {
                case "Refresh":
                    UpdateForm();
                    return true;

                case "Copy":
                    // Only SelectedValue goes into the one-element list, even though the list box
                    // allows several selected rows.
                    DBObjectList objs = new DBObjectList( new DBObject[] { this.ixsafenListBox.SelectedValue as DBObject } );

                    // The type name is passed as the clipboard format, so a paste handler must
                    // look for that same name.
                    ClipboardHelper.SetToClipboard( objs, typeof( DBObjectList ).Name );
                    return true;
            }
            return base.Execute( sender );
        }

        /// <summary>
        /// Copy is always enabled; Paste, Delete and Cut are disabled and Undo and Redo also
        /// hidden; any other command falls through to the base class.
        /// </summary>
        public override bool Status( ICommand sender )
        {
            switch ( sender.CommandName )
            {
                case "Copy":
                    sender.Enabled = true;
                    return true;

                case "Paste":
                    sender.Enabled = false;
                    return true;

                case "Undo":
                    sender.Enabled = false;
                    sender.Visible = false;
                    return true;

                case "Redo":
                    sender.Enabled = false;
                    sender.Visible = false;
                    return true;

                case "Delete":
                    sender.Enabled = false;
                    return true;

                case "Cut":
                    sender.Enabled = false;
                    return true;
            }
            return base.Status( sender );
        }

	    private void bImport_ItemClick( object sender, ItemClickEventArgs e )
	    {
        
	    }

        /// <summary>
        /// Each branch compares the clicked item with one button, so at most one branch acts on a
        /// given click.
        /// </summary>
        private void barManager1_ItemClick( object sender, ItemClickEventArgs e )
        {
            if (e.Item == this.bOpen)
            {
                using (var openFileDialog = new OpenFileDialog())
                {
                openFileDialog.Filter = "Файлы портфеля (*" + ObjectsIEManager.Extension + ")|*" +
                                                      ObjectsIEManager.Extension;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (openFileDialog.FileName != string.Empty && File.Exists(openFileDialog.FileName))
                    {
                        // Open adds the objects stored in the file to the collection and then
                        // refreshes the list.
                        var iEObject =
                                    SerializeHelper.Load(
                                                openFileDialog.FileName,typeof(IEObject)) as IEObject;
                        BriefcaseManager.Instance.Add(iEObject.Objects);
                        this.UpdateForm();
                    }
                }
                }
            }
            if ( e.Item == this.bImport )
            {
                using (var openFileDialog = new OpenFileDialog())
                {
                openFileDialog.Filter = "Файлы портфеля (*" + ObjectsIEManager.Extension + ")|*" + ObjectsIEManager.Extension;
                if ( openFileDialog.ShowDialog() == DialogResult.OK )
                {
                    // Import passes the file to BriefcaseManager with false; this handler does not
                    // call UpdateForm afterwards.
                    if ( openFileDialog.FileName != string.Empty && File.Exists( openFileDialog.FileName ) )
                        BriefcaseManager.Instance.Import( openFileDialog.FileName, false );
                }
                }
            }
            if (e.Item == this.bExport)
            {
                using (var saveFileDialog = new SaveFileDialog())
                {
                saveFileDialog.Filter = "Файлы портфеля (*" + ObjectsIEManager.Extension + ")|*" + ObjectsIEManager.Extension;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Export writes the whole collection, not only the selected rows, with no
                    // import settings.
                    var s = new ObjectsIEManager();
                    s.Export(saveFileDialog.FileName, BriefcaseManager.Instance.Objs, (ImportSettings)null);
                }
                }
            }
            // The card opens as a modal dialog for the selected object and is disposed once it
            // closes.
            if (e.Item == this.bCard && this.ixsafenListBox.SelectedItem != null)
            {
                var cardForm = new Calculation.Controls.Dialogs.CardForm();
                cardForm.UseCachedObject = true;
                cardForm.CurrentObject = (this.ixsafenListBox.SelectedValue as DBObject);
                cardForm.ShowDialog();
                cardForm.Dispose();
            }
            if (e.Item == this.bDelete)
            {
	            // The list box rows do not change until UpdateForm, so enumerating SelectedItems
	            // is not disturbed by removing objects from the collection.
	            foreach (ImageListBoxItem listBoxItem in this.ixsafenListBox.SelectedItems)
                {
	                BriefcaseManager.Instance.Objs.Remove((listBoxItem.Value as IxsafenListBoxItemTag).Value as DBObject);
                }
                this.UpdateForm();
            }
            if (e.Item == this.bClean)
            {
                    // Clean empties the entire collection without asking the user first.
                    BriefcaseManager.Instance.Objs.Clear();
                this.UpdateForm();
            }
        }

        #region Component Designer generated code
		/// <summary>
		/// Освободить все используемые ресурсы.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Disposes the designer container, which owns barManager1, before the base class
            // disposes the window.
            if( disposing && (components != null) )
			{
                components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Требуемый метод для поддержки конструктора — не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BriefcaseForm));
            this.ixsafenListBox = new Calculation.BaseControls.IxsafenListBox();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.bExport = new DevExpress.XtraBars.BarButtonItem();
            this.bOpen = new DevExpress.XtraBars.BarButtonItem();
            this.bImport = new DevExpress.XtraBars.BarButtonItem();
            this.bCard = new DevExpress.XtraBars.BarButtonItem();
            this.bDelete = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControl5 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl6 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl7 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl8 = new DevExpress.XtraBars.BarDockControl();
            this.bClean = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenListBox
            // 
            this.ixsafenListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenListBox.Location = new System.Drawing.Point(0, 39);
            this.ixsafenListBox.Name = "ixsafenListBox";
            this.ixsafenListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.ixsafenListBox.Size = new System.Drawing.Size(290, 246);
            this.ixsafenListBox.TabIndex = 3;
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
            this.barManager1.DockControls.Add(this.barDockControl5);
            this.barManager1.DockControls.Add(this.barDockControl6);
            this.barManager1.DockControls.Add(this.barDockControl7);
            this.barManager1.DockControls.Add(this.barDockControl8);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.bExport,
            this.bOpen,
            this.bImport,
            this.bCard,
            this.bDelete,
            this.bClean});
            this.barManager1.MaxItemId = 6;
            this.barManager1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barManager1_ItemClick);
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.bExport),
            new DevExpress.XtraBars.LinkPersistInfo(this.bOpen),
            new DevExpress.XtraBars.LinkPersistInfo(this.bImport),
            new DevExpress.XtraBars.LinkPersistInfo(this.bCard, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.bDelete),
            new DevExpress.XtraBars.LinkPersistInfo(this.bClean)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Tools";
            // 
            // bExport
            // 
            this.bExport.Caption = "Экспортировать";
            this.bExport.Glyph = ((System.Drawing.Image)(resources.GetObject("bExport.Glyph")));
            this.bExport.Id = 0;
            this.bExport.Name = "bExport";
            // 
            // bOpen
            // 
            this.bOpen.Caption = "Открыть";
            this.bOpen.Glyph = global::Calculation.Properties.Resources.Open2;
            this.bOpen.Id = 1;
            this.bOpen.Name = "bOpen";
            // 
            // bImport
            // 
            this.bImport.Caption = "Импортировать";
            this.bImport.Glyph = ((System.Drawing.Image)(resources.GetObject("bImport.Glyph")));
            this.bImport.Id = 2;
            this.bImport.Name = "bImport";
            this.bImport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bImport_ItemClick);
            // 
            // bCard
            // 
            this.bCard.Caption = "Карточка";
            this.bCard.Glyph = global::Calculation.Properties.Resources.Card24;
            this.bCard.Id = 3;
            this.bCard.Name = "bCard";
            // 
            // bDelete
            // 
            this.bDelete.Caption = "Удалить из списка";
            this.bDelete.Glyph = ((System.Drawing.Image)(resources.GetObject("bDelete.Glyph")));
            this.bDelete.Id = 4;
            this.bDelete.Name = "bDelete";
            // 
            // barDockControl5
            // 
            this.barDockControl5.CausesValidation = false;
            this.barDockControl5.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControl5.Location = new System.Drawing.Point(0, 0);
            this.barDockControl5.Size = new System.Drawing.Size(290, 39);
            // 
            // barDockControl6
            // 
            this.barDockControl6.CausesValidation = false;
            this.barDockControl6.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControl6.Location = new System.Drawing.Point(0, 285);
            this.barDockControl6.Size = new System.Drawing.Size(290, 0);
            // 
            // barDockControl7
            // 
            this.barDockControl7.CausesValidation = false;
            this.barDockControl7.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControl7.Location = new System.Drawing.Point(0, 39);
            this.barDockControl7.Size = new System.Drawing.Size(0, 246);
            // 
            // barDockControl8
            // 
            this.barDockControl8.CausesValidation = false;
            this.barDockControl8.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControl8.Location = new System.Drawing.Point(290, 39);
            this.barDockControl8.Size = new System.Drawing.Size(0, 246);
            // 
            // bClean
            // 
            this.bClean.Caption = "Очистить";
            this.bClean.Glyph = ((System.Drawing.Image)(resources.GetObject("bClean.Glyph")));
            this.bClean.Id = 5;
            this.bClean.Name = "bClean";
            // 
            // BriefcaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(290, 285);
            this.Controls.Add(this.ixsafenListBox);
            this.Controls.Add(this.barDockControl7);
            this.Controls.Add(this.barDockControl8);
            this.Controls.Add(this.barDockControl6);
            this.Controls.Add(this.barDockControl5);
            this.Name = "BriefcaseForm";
            this.TabText = "Портфель";
            this.Text = "Портфель";
            this.Controls.SetChildIndex(this.barDockControl5, 0);
            this.Controls.SetChildIndex(this.barDockControl6, 0);
            this.Controls.SetChildIndex(this.barDockControl8, 0);
            this.Controls.SetChildIndex(this.barDockControl7, 0);
            this.Controls.SetChildIndex(this.ixsafenListBox, 0);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
