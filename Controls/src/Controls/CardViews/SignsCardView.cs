/*
 * Shows the signatures of one object as a grid in a card. CanShowView admits exactly one object.
 * ShowView asks SignHelper for that object's signs, builds an in-memory chapter that defines four
 * columns, and turns each sign into a row of a type generated from that chapter. Only the
 * "VersionOpenCard" command is handled: it is available when one grid row is selected and opens
 * that row in a separate CardForm.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Controls.Dialogs;

namespace Calculation.Controls.CardViews
{
    public class SignsCardView : BaseCardView
    {
        #region Controls

        /// <summary>
        /// Created only in InitializeComponent. If the three-argument constructor gets init false,
        /// that method is not run and Grid stays null.
        /// </summary>
        IxsafenDataGridView Grid;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructors

        public SignsCardView(Card card, ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            if (init)
            {
                this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
                this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
                this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
                InitializeComponent();
            }
            // Set whatever the value of init, unlike the styles and child controls above.
            Order = 110;
        }

        public SignsCardView()
            : base()
        {
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            InitializeComponent();
        }

        #endregion

        #region Base implementations
        
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        /// <summary>
        /// Можем ли мы отобразить этот вид для данного списка объектов
        /// </summary>
        /// <returns>True - объекты подходящие, False - объекты неподходящие</returns>
        protected override bool CanShowView()
        {
            // Null, empty or multi-object lists are all refused, so ShowView can read Objects[0]
            // only after this has passed with a count of exactly one.
            if (Objects == null || Objects.Count > 1) return false;
            else if (Objects.Count == 1) return true;
            else return false;
        }
         /// <summary>
        /// Отображает объект в карточке
        /// Object имеет уже установленное значение
        /// </summary>
        public override void ShowView()
        {
            base.ShowView();

            List<Sign> signs = SignHelper.Instance.GetSigns(Objects[0], false);


            // A new chapter with a fresh Guid is built on every ShowView and flagged Cached. It
            // exists only to describe the grid's columns and row type.
            ChapterElement ch = new ChapterElement();
            ch.ViewIndex = 0;
            ch.ObjectId = Guid.NewGuid();
            ch.SetFlag(ObjectFlags.Cached);
            ch.ParentChapter = Part.ActivePart.Config.AllChapters;
            ch.Part = Part.ActivePart;
            // These property names are the keys the row indexer uses below. Renaming one here
            // without changing the matching row assignment breaks the mapping.
            ch.Properties.Add(new PropertyTemplate("Date", "Дата") { Type = PropertyType.DateTime });
            ch.Properties.Add(new PropertyTemplate("Signer", "Подписавший") { Type = PropertyType.Text });
            ch.Properties.Add(new PropertyTemplate("SignGraph", "Графа") { Type = PropertyType.Text });
            ch.Properties.Add(new PropertyTemplate("ActualS", "Актуальность") { Type = PropertyType.Text });

            // Names SignGraph as the sort property, so rows are ordered by the signed column
            // rather than by time.
            ch.SortName = "SignGraph";
            // The visible fields are added in a different order from the properties: Signer,
            // SignGraph, Date, ActualS.
            ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("Signer", false));
            ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("SignGraph", false));
            ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("Date", false));
            ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("ActualS", false));


            var list = new ObjectBaseList();
            // When no code type can be produced, the loop is skipped and the grid receives an
            // empty list.
            Type type = DBWrapperCreator.GetCodeType(ch);
            if (type != null)
            {
                foreach (var sign in signs)
                {
                    // Part and Chapter are set before InitNew, so the new row is initialised
                    // against this temporary chapter.
                    var row = Activator.CreateInstance(type) as Row;
                    row.Part = ch.Part;
                    row.Chapter = ch;
                    row.InitNew();
                    // Each sign fills one row. For example, two signs give two rows, each with a
                    // date, a signer caption, a column caption and an actuality state.
                    row["Date"] = sign.Time;
                    row["Signer"] = sign.Signer.Caption;
                    row["SignGraph"] = sign.SignedGraph.Caption;
                    row["ActualS"] = sign.ActualState;
                    list.Add(row);
                }
            }
            // Assigned even when empty, which replaces any rows shown before.
            Grid.RowSource = list;
        }

        /// <summary>
        /// Имя вида
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Подписи";
        }
        /// <summary>
        /// Можем ли мы применить к объекту выполнение выбранной команды.
        /// Используется в контекстных меню.
        /// Параметры команды стоит заполнять при вызове Status, так как при Execute заново формировать объект команды не будут
        /// </summary>
        /// <param name="sender">Команда</param>
        /// <returns>True - команда доступна, False - команда недоступна</returns>
        public override bool CanShowInContextMenu(global::Calculation.Interfaces.ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "VersionOpenCard":
                    // Only one selected row makes the command appear, matching the check in
                    // Status.
                    return Grid.Selected.Count == 1;
                default: return false;
            }
        }
        /// <summary>
        /// Выполняет зaпрошенную функцию. Текущий стэк команд генерируемый
        /// из основной программы передается в качестве параметра
        /// </summary>
        /// <param name="sender">Команда</param>
        /// <returns></returns>
        public override bool Status(global::Calculation.Interfaces.ICommand sender)
        {
            switch (sender.CommandName)
            {
              case "VersionOpenCard":
                // Returning true marks the command as handled. Enabled carries the real
                // availability.
                sender.Enabled = Grid.Selected.Count == 1;
                return true;
              default: return false;
            }
        }
        /// <summary>
        /// Выполняет зaпрошенную функцию. Текущий стэк команд генерируемый
        /// из основной программы передается в качестве параметра
        /// </summary>
        /// <param name="sender">Команда</param>
        /// <returns></returns>
        public override bool Execute(global::Calculation.Interfaces.ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "VersionOpenCard":
                    {
                        // Depends on Status having enabled the command only for a single
                        // selection; with nothing selected this index would fail.
                        DBObject obj = Grid.Selected[0];
                        CardForm form = new CardForm();
                        form.CurrentObject = obj;
                        // Show is used rather than ShowDialog, so the card opens without blocking
                        // this view.
                        form.Show();
                        return true;
                    }
                default: return false;
            }
        }
        void Grid_SelectionChanged(object sender, EventArgs e)
        {

        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal, not from a finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Grid = new Calculation.Controls.IxsafenDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // Grid
            // 
            this.Grid.Chapter = null;
            this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid.Location = new System.Drawing.Point(0, 0);
            this.Grid.MultiSelect = false;
            this.Grid.Name = "Grid";
            this.Grid.NeedCreateGridRowSource = true;
            this.Grid.OpenCardForAllSelected = false;
            this.Grid.OpenCardModal = true;
            this.Grid.PlainGrid = false;
            this.Grid.ShowActualVersions = false;
            this.Grid.ShowBaseVersions = false;
            this.Grid.ShowHaveParent = false;
            this.Grid.ShowNonActualVersions = true;
            this.Grid.ShowStatus = true;
            this.Grid.ShowToolbar = false;
            this.Grid.Size = new System.Drawing.Size(644, 350);
            this.Grid.TabIndex = 4;
            this.Grid.UseCachedObject = false;
            this.Grid.VisibleCommands = Calculation.Controls.VisibleDataControlCommandEnum.All;
            this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
            // 
            // SignsCardView
            // 
            this.Controls.Add(this.Grid);
            this.Name = "SignsCardView";
            this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
            this.Size = new System.Drawing.Size(644, 350);
            this.Controls.SetChildIndex(this.Grid, 0);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
