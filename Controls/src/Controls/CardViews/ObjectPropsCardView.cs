/*
 * Shows the card's objects in a property grid and, unless the card uses cached objects, lets the
 * user apply or cancel edits through two toolbar buttons added to the grid. ShowView reloads
 * non-lazy objects from the database or clones lazy ones, then hands the result to the grid. A
 * changed value reveals the buttons; on cached cards it is reported to the card instead. Apply
 * saves each object, checking it out and back in around the save, then calls ShowView so the grid
 * shows stored data. Cancel only calls ShowView, which discards the edited copies.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Database.Service;
using Service;

namespace Calculation.Controls.CardViews
{
    public class ObjectPropsCardView : BaseCardView
    {
        private ToolStripButton ApplyButton;
        private ToolStripButton CancelButton;
        private System.ComponentModel.IContainer components = null;
        public IxsafenPropertyGrid pgProps;

        /// <summary>
        /// When init is false, no styles, child controls, buttons or handlers are set up, and only
        /// Order is assigned. The Apply and Cancel buttons are created only for cards that do not
        /// use cached objects, and they start hidden until an edit happens.
        /// </summary>
        public ObjectPropsCardView(Card card, ObjectBaseList obj, bool init) : base(card, obj, init)
        {
            if (init)
            {
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.UserPaint, true);
                InitializeComponent();
                if (!this.card.UseCachedObject)
                {
                    ApplyButton = this.pgProps.AddButton("Применить", "Применить изменения", null, true);
                    ApplyButton.Click += new EventHandler(ApplyButton_Click);
                    ApplyButton.Visible = false;
                    CancelButton = this.pgProps.AddButton("Отменить", "Отменить изменения", null, false);
                    CancelButton.Click += new EventHandler(CancelButton_Click);
                    CancelButton.Visible = false;
                }
                pgProps.PropertyValueChanged += new PropertyValueChangedEventHandler(pgProps_PropertyValueChanged);
            }
            Order = 20;
        }

        /// <summary>
        /// Setting the flag also shows or hides both buttons to match its new value.
        /// </summary>
        public override bool changed
        {
            get
            {
                return base.changed;
            }
            set
            {
                base.changed = value;
                CancelButton.Visible = changed;
                ApplyButton.Visible = changed;
            }
        }

        private void pgProps_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // An edit counts only when the old value was null or is not Equal to the new value, so
            // re-entering the same value leaves the buttons and the card untouched.
            if (e.OldValue == null || !e.OldValue.Equals(e.ChangedItem.Value))
            {
                if (!card.UseCachedObject)
                {
                    CancelButton.Visible = true;
                    ApplyButton.Visible = true;
                }
                else
                {
                    // Cached cards have no buttons, so the change goes to the card instead.
                    card.OnChanged();
                }

                pgProps.Refresh();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Discarding edits needs no database write, because ShowView rebuilds the grid's
            // objects from the database or from fresh clones.
            changed = false;
            ShowView();
            CancelButton.Visible = false;
            ApplyButton.Visible = false;
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // The matching Unlock is in the outer finally, so an exception from any save still
            // releases the lock and refreshes the view.
            DBMessagesService.Lock(false);
            changed = false;
            try
            {
                foreach (ObjectBase obj in Objects)
                {
                    if (!this.card.UseCachedObject)
                    {
                        // Records whether this method did the checkout, so that the finally block
                        // checks the object back in only in that case and leaves objects checked
                        // out elsewhere as they were.
                        bool checkout = false;
                        if (obj.CanCheckOut())
                        {
                            DatabaseHelper.Connector.CheckOut(obj);
                            obj.SetCheckOut();
                            checkout = true;
                        }

                        try
                        {
                            DatabaseHelper.Connector.SaveRow(obj);
                            // Rows keep extra properties apart from the row itself, so those are
                            // saved after the row.
                            if (obj is Row)
                                (obj as Row).RowPropertyHelper.SaveAdditionalProperties();
                        }
                        finally
                        {
                            if (checkout)
                            {
                                DatabaseHelper.Connector.CheckIn(obj, true);
                                obj.SetCheckIn();
                            }
                        }
                    }
                }
            }
            finally
            {
                DBMessagesService.Unlock();
                // ShowView replaces the edited objects with freshly loaded ones, whether or not
                // every save succeeded.
                ShowView();
                CancelButton.Visible = false;
                ApplyButton.Visible = false;
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// This constructor builds only the grid, with no Apply or Cancel buttons and no
        /// value-changed handler, so edits made here are neither tracked nor saved.
        /// </summary>
        public ObjectPropsCardView()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            InitializeComponent();

            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
        }

        public override string ToString()
        {
            return "Свойства";
        }

        protected override bool CanShowView()
        {
            // A null or empty object list means there is nothing to show.
            return Objects != null && Objects.Count > 0;
        }

        public override void ShowView()
        {
            base.ShowView();
            if (!card.UseCachedObject)
            {
                // Non-lazy objects are reloaded from the database, so the grid edits fresh copies;
                // lazy objects are cloned instead. An object that fails to load is dropped, so the
                // list can shrink. If no object remains, the grid is cleared.
                ObjectBaseList objects = new ObjectBaseList();
                foreach (ObjectBase obj in Objects)
                {
                    if (!obj.FlagExist(ObjectFlags.Lazy))
                    {
                        var ob = (ObjectBase)DatabaseHelper.Connector.LoadObject(obj.Id, obj.GetType(), true, obj.ObjectType, obj.Chapter); ;
                        if (ob != null)
                        {
                            ob.Chapter = obj.Chapter;
                            objects.Add(ob);
                        }
                    }
                    else
                    {
                        objects.Add(obj.Clone(false, true) as DBObject);
                    }
                }
                Objects = objects;
                if (Objects.Count == 0)
                {
                    pgProps.SelectedObject = null;
                    return;
                }
            }

            // Only the first object's extra properties are loaded, even when several objects are
            // selected.
            var r = Objects[0] as Row;

            if (r != null)
                r.RowPropertyHelper.LoadAdditionalProperties();
            // One object goes to SelectedObject, and several go to SelectedObjects as an array.
            if (Objects.Count == 1)
                pgProps.SelectedObject = Objects[0];
            else
                pgProps.SelectedObjects = Objects.ToArray();

            // The null checks are needed because the buttons exist only for cards that do not use
            // cached objects, and only when the view was built with init set.
            if (ApplyButton != null)
                ApplyButton.Visible = false;
            if (CancelButton != null)
                CancelButton.Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Обязательные методы

        /// <summary>
        /// The grid is anchored on all four sides and starts at the view's own size of 382 by 296,
        /// so it fills the view and resizes with it.
        /// </summary>
        private void InitializeComponent()
        {
            pgProps = new IxsafenPropertyGrid();
            SuspendLayout();
            // 
            // pgProps
            // 
            pgProps.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            pgProps.BackColor = Color.FromArgb(((int)(((byte)191))), ((int)(((byte)219))), ((int)(((byte)255))));
            pgProps.HelpBackColor = Color.FromArgb(191, 219, 255);
            pgProps.Location = new Point(0, 0);
            pgProps.Name = "pgProps";
            pgProps.Size = new Size(382, 296);
            pgProps.SpliterSet = false;
            pgProps.TabIndex = 0;
            // 
            // ObjectPropsCardView
            // 
            Controls.Add(pgProps);
            Name = "ObjectPropsCardView";
            Size = new Size(382, 296);
            ResumeLayout(false);
        }

        #endregion Обязательные методы
    }
}
