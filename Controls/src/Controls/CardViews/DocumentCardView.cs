/*
 * Displays, through the FormCardView base, the document linked to the selected object instead of
 * the object itself. CanShowView accepts only one object with a non-empty DocumentID and builds
 * the caption from the chapter found for its DocumentType. ShowView then replaces objectsForForm
 * with the document rows returned by API.Documents.GetDocument before calling the base ShowView,
 * and the ObjectsForForm override hands that list to the base. Setting objects to null also clears
 * objectsForForm.
 */
using System;
using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Controls.CardViews
{
    public class DocumentCardView : FormCardView
    {
        /// <summary>
        /// Documents shown by the form; rebuilt on every ShowView and set to null when objects is
        /// set to null, in which case ObjectsForForm returns null.
        /// </summary>
        private ObjectBaseList objectsForForm = new ObjectBaseList();

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public DocumentCardView(Card card, ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            if (init)
            {
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.DoubleBuffer, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.UserPaint, true);
                // This call is required by the Windows Form Designer.
                InitializeComponent();
            }

            // Формы для документов принадлежат разным разделам, но использовать для этого множественное отображение не хочется
            // Также в любом случае выбирается максимум одна форма
            ViewCount = 1;
            Order = 11;
        }

        #region Component Designer generated code

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(caption)) return caption; else
            return "Документ";
        }

        /// <summary>Designer support constructor.</summary>
        public DocumentCardView()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        protected override bool CanShowView()
        {
            bool b = true;
            if (b)
            {
                // Example: one object whose DocumentID is Guid.Empty gives false, as do zero or
                // two objects; one object with a document gives true even if no chapter matches
                // DocumentType, and caption is then left unchanged.
                if (Objects != null && Objects.Count == 1 && Objects[0].DocumentID != System.Guid.Empty)
                        {
                    BaseChapter c = Part.ActivePart.FindChapter(Objects[0].DocumentType);
                    if (c != null) caption = String.Format("Документ '{0}'", c.Caption);
                    return true;
                }
                else
                {
                    return false;
                }
                   
            } else
            return b;
        }


        protected override ObjectBaseList ObjectsForForm
        {
            get
            {
                return objectsForForm;
            }
        }

        public override void ShowView()
        {
            objectsForForm = new ObjectBaseList();
            // The foreach casts every element to Row, so a selected object that is not a Row
            // throws InvalidCastException.
            foreach (Row row in Objects)
            {
                Row objectForForm = API.Documents.GetDocument(row);
                // Cleared for each row, so ToString falls back to the default text until
                // CanShowView runs again.
                caption = null;
                // Если объекта нет, то нет и документа
                if (objectForForm != null)
                {
                    // Objects without a document are skipped, so the form can receive fewer
                    // entries than Objects, or none.
                    objectsForForm.Add(objectForForm);
                }
            }
            base.ShowView();
        }

        protected override Calculation.Database.ObjectBaseList objects
        {
            get
            {
                return base.objects;
            }
            set
            {
                base.objects = value;
                // A non-null value keeps the previous objectsForForm until the next ShowView
                // rebuilds it.
                if (objects != null)
                {
                }
                else
                    objectsForForm = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // DocumentCardView
            // 
            this.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.Appearance.Options.UseBackColor = true;
            this.Name = "DocumentCardView";
            this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
            this.Size = new System.Drawing.Size(382, 296);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
