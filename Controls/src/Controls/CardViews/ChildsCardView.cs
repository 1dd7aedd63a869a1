/*
 * Shows, in a grid, the database rows that are children of one selected row, for administrators
 * working without the card's object cache. CanShowView decides whether the view appears, and
 * ShowView fills Grid.RowSource through DatabaseHelper.Connector.LoadRows from the first selected
 * object. OnLoad registers the ChildsOpenCard command with this view as its handler.
 * CanShowInContextMenu, Status and Execute then answer for that command by name, and Execute opens
 * a CardForm for the single selected grid row.
 */
using System;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Interfaces;
using DevExpress.XtraBars;
using Calculation.Controls.Dialogs;

namespace Calculation.Controls.CardViews
{
    /// <summary>
    /// Показывает дочерние объекты
    /// </summary>
    public class ChildsCardView : BaseCardView
    {
        /// <summary>
        /// Created only in InitializeComponent, so it exists only after the designer constructor or
        /// the main constructor with init set to true; every member below that reads Grid depends
        /// on that.
        /// </summary>
        private IxsafenDataGridView Grid;
        private System.ComponentModel.IContainer components = null;

        public ChildsCardView(Card card, ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            if (init)
            {
                // Custom painting into a double buffer, with all drawing done in WM_PAINT, reduces
                // flicker when the grid redraws.
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.DoubleBuffer, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.UserPaint, true);
                // This call is required by the Windows Form Designer.
                InitializeComponent();
            }
            Order = 90;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Passing this as the last argument makes this view the handler of ChildsOpenCard; the
            // returned Command is not kept.
            Command cmd = manager.AddCommand("ChildsOpenCard", "Свойства объекта", ImageLoader.LoadImage("Card.png"), false, null, true, null, false, null, this);
        }

        /// <summary>Designer support constructor</summary>
        public ChildsCardView()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// A null list or more than one object hides the view, and a single selected object must be
        /// a Row; when these checks pass, the base class has the final say.
        /// </summary>
        protected override bool CanShowView()
        {
            // Требуется доступ
            if (!User.CurrentUser.IsAdmin)
                return false;
            // При работе через кэш не обрабатываем
            if (card.UseCachedObject)
                return false;
            // Если не выбран объект или объектов выбрано несколько - не отображается
            if (this.Objects == null || Objects.Count > 1)
                return false;
            // Если выбрано не строка из БД, то не отображается
            if (Objects.Count == 1 && !(Objects[0] is Row))
                return false;
            return base.CanShowView();
        }

        public override void ShowView()
        {
            base.ShowView();
            // Reads Objects[0], so at least one object must be selected; the child query uses its
            // ObjectId, the type id that DataTypes.GetTypeId gives for its runtime type, its
            // ObjectType and its Chapter.
            Grid.RowSource = DatabaseHelper.Connector.LoadRows(Objects[0].ObjectId, 0, DataTypes.GetTypeId(Objects[0].GetType()), Objects[0].ObjectType,
            Objects[0].Chapter);
        }

        public override string ToString()
        {
            return "Дочерние объекты";
        }


        #region ICommandManager Members

        public override bool CanShowInContextMenu(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "ChildsOpenCard":
                    // Open-card is offered only for exactly one selected grid row, since Execute
                    // reads Selected[0].
                    return Grid.Selected.Count == 1;
                default:
                    return false;
            }
        }

        public override bool Status(ICommand sender)
        {
            string cmd = sender.CommandName;
            switch (cmd)
            {
                case "ChildsOpenCard":
                    // Returns true only for its own command, after setting Enabled; any other name
                    // returns false without touching the sender.
                    sender.Enabled = Grid.Selected.Count == 1;
                    return true;
            }
            return false;
        }


        public override bool Execute(ICommand sender)
        {
            string cmd = sender.CommandName;
            switch (cmd)
            {
                case "ChildsOpenCard":
                    {
                        // Relies on Status having enabled the command only while exactly one row
                        // is selected.
                        DBObject obj1 = Grid.Selected[0];
                        CardForm cf = new CardForm();
                        cf.CurrentObject = obj1;
                        // Show opens the form modeless and returns at once; this view keeps no
                        // reference to it.
                        cf.Show();
                        return true;
                    }
                default:
                    return false;
            }
        }

        #endregion

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>Required method for Designer support - do not modify</summary>
        private void InitializeComponent()
        {
            this.Grid = new Calculation.Controls.IxsafenDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // Grid
            // 
            this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid.Location = new System.Drawing.Point(0, 0);
            this.Grid.MultiSelect = false;
            this.Grid.Name = "Grid";
            this.Grid.RowSource = null;
            this.Grid.Size = new System.Drawing.Size(644, 350);
            this.Grid.TabIndex = 4;
            this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
            // 
            // ApplicabilityCardView
            // 
            this.Controls.Add(this.Grid);
            this.Name = "ApplicabilityCardView";
            this.Size = new System.Drawing.Size(644, 350);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
