/*
 * Lists, in a multi-select grid, the rows that belong to one selected database row, for
 * administrators working without the card's object cache. The main constructor builds the grid,
 * switches it to multi-select and adds an AddSelectedToBriefcase toolbar command managed by this
 * view. CanShowView requires exactly one selected Row, and ShowView loads the owned rows into
 * Grid.RowSource. Execute either hands the whole grid selection to the IBriefcaseManager service
 * or, for ApplicabilityOpenCard, opens a CardForm for a single selected row.
 */
using System;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Interfaces;
using DevExpress.XtraBars;
using Calculation.Controls.Dialogs;
using Calculation.Controls.Service;

namespace Calculation.Controls.CardViews
{
    /// <summary>
    /// Показывает дочерние объекты
    /// </summary>
    public class ChildsForParentObjectCardView : BaseCardView
    {
        private IxsafenDataGridView Grid;
        private System.ComponentModel.IContainer components = null;

        public ChildsForParentObjectCardView(Card card, ObjectBaseList obj, bool init)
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
                // Set after InitializeComponent, so these values replace the designer's
                // MultiSelect = false; several rows can then go to the briefcase at once, while
                // opening a card still needs exactly one.
                Grid.MultiSelect = true;
                Grid.UseCachedRows = false;
                Command briefcaseAdd = Grid.AddCommand("AddSelectedToBriefcase", "Добавить в портфель", ServiceManager.Instance.MainForm.LoadImage("briefcase_add.png"), true, true, false, null);
                // Makes this view receive Execute for the briefcase command.
                briefcaseAdd.Manager = this;
            }
            Order = 70;
        }

        /// <summary>Designer support constructor</summary>
        public ChildsForParentObjectCardView()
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
        /// Unlike ChildsCardView, an empty list also hides the view because exactly one object is
        /// required; that object must then be a Row before the base check runs.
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
            if (this.Objects == null || Objects.Count != 1)
                return false;
            // Если выбрано не строка из БД, то не отображается
            if (Objects.Count == 1 && !(Objects[0] is Row))
                return false;
            return base.CanShowView();
        }

        public override void ShowView()
        {
            base.ShowView();
            // Expects CanShowView's conditions: if Objects[0] is not a Row, the as-cast gives null
            // and reading Id throws; the query takes the row's Id, its ObjectType and the
            // chapter's IChapter.
            Grid.RowSource = DatabaseHelper.Connector.LoadRows((Objects[0] as Row).Id, 0, Objects[0].ObjectType,
            Objects[0].Chapter.IChapter);
        }

        public override string ToString()
        {
            return "Принадлежащие объекты";
        }


        #region ICommandManager Members

        public override bool CanShowInContextMenu(ICommand sender)
        {
            switch (sender.CommandName)
            {
                // Only ApplicabilityOpenCard is answered, and only for a single selected row;
                // AddSelectedToBriefcase and any other name get false.
                case "ApplicabilityOpenCard":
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
                // Sets Enabled only for ApplicabilityOpenCard; for AddSelectedToBriefcase and any
                // other command it returns false and leaves the sender unchanged.
                case "ApplicabilityOpenCard":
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
                case "AddSelectedToBriefcase":
                    // The service is looked up on every execution, and the full Selected list is
                    // passed in one call, so with multi-select all highlighted rows are added
                    // together; an empty selection is passed as it is.
                    IBriefcaseManager briefcaseManager = global::Service.ServiceProvider.GetService<IBriefcaseManager>();
                    briefcaseManager.Add(Grid.Selected);
                    return true;
                case "ApplicabilityOpenCard":
                    {
                        // Relies on Status having enabled this command only for exactly one
                        // selected row.
                        DBObject obj1 = Grid.Selected[0];
                        CardForm cf = new CardForm();
                        cf.CurrentObject = obj1;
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
            this.Grid.NeedCreateGridRowSource = true;
            this.Grid.PlainGrid = false;
            this.Grid.ShowActualVersions = false;
            this.Grid.ShowBaseVersions = false;
            this.Grid.ShowHaveParent = true;
            this.Grid.ShowNonActualVersions = true;
            this.Grid.ShowToolbar = true;
            this.Grid.Size = new System.Drawing.Size(644, 350);
            this.Grid.TabIndex = 4;
            this.Grid.UseCachedObject = false;
            this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
            // 
            // ChildsForParentObjectCardView
            // 
            this.Controls.Add(this.Grid);
            this.Name = "ChildsForParentObjectCardView";
            this.Size = new System.Drawing.Size(644, 350);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
