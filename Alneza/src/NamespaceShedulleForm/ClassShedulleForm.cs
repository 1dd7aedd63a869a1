/*
 * Sets up a form that manages two child-object grids, each given the same three "add" commands,
 * plus three commands at the form level. Status controls whether "CheckCompleted" is visible based
 * on the current row's edit rights and passes every other command to the base form. CreateDocument
 * builds new documents of two named types and fills in their dates, and for one type also the
 * section and shift. Before a grid creates an object, a handler fills its Zakaz, Izdelie and Oper
 * from a selection dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Interfaces;
using Calculation.Database;
using Calculation.Controls;
using Service;
using Calculation.Controls.FormsDesigner.Controls;

namespace NamespaceShedulleForm
{
	public partial class ClassShedulleForm : FormUserControl
	{
        private FormLayoutControl formLayoutControl1;
        private FormChildObjectsGrid formChildObjectsGrid2;
        private FormObjectControl formObjectControl3;
        private FormObjectControl formObjectControl2;
        private FormDate formDate2;
        private FormDate formDate1;
        private FormObjectControl formObjectControl1;
        private FormChildObjectsGrid formChildObjectsGrid1;
        private FormTextBox formTextBox1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.TabbedControlGroup tabbedControlGroup1;
        private FormLayoutGroup formLayoutGroup1;
        private FormLayoutControlItem formLayoutControlItem1;
        private FormLayoutControlItem formLayoutControlItem3;
        private FormLayoutControlItem formLayoutControlItem4;
        private FormLayoutControlItem formLayoutControlItem5;
        private FormLayoutControlItem formLayoutControlItem8;
        private FormLayoutControlItem formLayoutControlItem6;
        private FormLayoutControlItem formLayoutControlItem7;
        private FormLayoutGroup formLayoutGroup2;
        private FormLayoutControlItem formLayoutControlItem10;

        protected override void Init()
        {
            // Each command uses the image of the matching chapter, "Oper", "Izdelie" or "Zakaz".
            // Its Manager is then set to this form. The same three command names are repeated on
            // the second grid below, so both grids offer identical add actions.
            Command cmdAddOper = formChildObjectsGrid1.InsertCommand("AddOper", "Добавить операцию", Part.GetChapter("Oper").Image as Image, "AddNew", true, false, false);
            cmdAddOper.Manager = this;

            Command cmdAddIzdelie = formChildObjectsGrid1.InsertCommand("AddIzdelie", "Добавить изделие", Part.GetChapter("Izdelie").Image as Image, "AddNew", true, false, false);
            cmdAddIzdelie.Manager = this;

            Command cmdAddZakaz = formChildObjectsGrid1.InsertCommand("AddZakaz", "Добавить заказ", Part.GetChapter("Zakaz").Image as Image, "AddNew", true, false, false);
            cmdAddZakaz.Manager = this;


            Command cmdAddOper2 = formChildObjectsGrid2.InsertCommand("AddOper", "Добавить операцию", Part.GetChapter("Oper").Image as Image, "AddNew", true, false, false);
            cmdAddOper2.Manager = this;

            Command cmdAddIzdelie2 = formChildObjectsGrid2.InsertCommand("AddIzdelie", "Добавить изделие", Part.GetChapter("Izdelie").Image as Image, "AddNew", true, false, false);
            cmdAddIzdelie2.Manager = this;

            Command cmdAddZakaz2 = formChildObjectsGrid2.InsertCommand("AddZakaz", "Добавить заказ", Part.GetChapter("Zakaz").Image as Image, "AddNew", true, false, false);
            cmdAddZakaz2.Manager = this;

            // These are form-level commands. Status gives special handling only to
            // "CheckCompleted"; the other two fall through to the base behaviour.
            AddCommand("CheckCompleted", "Обновить завершенные", null, true);

            AddCommand("Calculate", "Рассчитать", null, true);

            AddCommand("Open", "Открыть", null, true);
        }//Init

        /// <summary>
        /// LayoutVisibility.Never keeps both layout items hidden, and the layout reclaims their
        /// space instead of leaving a gap.
        /// </summary>
        public void HideButtons()
        {
            formLayoutControlItem4.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            formLayoutControlItem3.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        }

        /// <summary>
        /// Returning true signals that this form handled "CheckCompleted". When there is no current
        /// Row, the command is hidden rather than calling CanEdit on null.
        /// </summary>
        public override bool Status(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "CheckCompleted":
                    sender.Visible = (Row != null) ? Row.CanEdit() : false;
                    return true;

                default:
                    return base.Status(sender);
            }
        }

        public override void Execute(params object[] values)
        {
        }

        public override object GetValue(Property prop)
        {
            return null;
        }

        /// <summary>
        /// Any document type other than the two checked here gets null.
        /// </summary>
        public override Row CreateDocument(ChapterElement docType, ObjectBase obj)
        {
            if (docType.Type == "ReportUchastokDocDayPlane")
            {
                dynamic r = docType.CreateObject();
                dynamic o = obj;
                // The "as Row" cast skips the assignment when Podrazd is null or not a Row. The
                // section is copied only when Podrazd's chapter type is "Uchastok". Because obj is
                // read dynamically, a missing Podrazd member fails at run time instead of at
                // compile time.
                if ((o.Podrazd as Row) != null && (o.Podrazd as Row).ChapterElement.Type == "Uchastok")
                    r.Uchastok = o.Podrazd;
                // Both bounds are set to today's date, so the new document covers a single day.
                r.CreationDate = IxsafenDateTime.CurrentTime.Date;
                r.CreationDateTo = IxsafenDateTime.CurrentTime.Date;
                // The shift comes from the default common work calendar at the current time. If no
                // period type applies, Smena keeps whatever value the new object was created with.
                WorkPeriodType? periodType = WorkCalendar.CommonWorkCalendar.DefaultItem.GetPeriodType(IxsafenDateTime.CurrentTime);
                if (periodType != null)
                    r.Smena = (int)periodType.Value;

                return r;
            }
            else if (docType.Type == "DocDayPlane")
            {
                dynamic r = docType.CreateObject();
                r.CreationDate = IxsafenDateTime.CurrentTime.Date;
                r.CreationDateTo = IxsafenDateTime.CurrentTime.Date;
                return r;
            }
            return null;
        }

        /// <summary>
        /// The three selections are copied onto the new object only when the dialog's Execute
        /// returns true. If it returns false, the object is created without Zakaz, Izdelie or Oper.
        /// </summary>
        private void handler_formChildObjectsGrid1_BeforeObjectCreated(object sender, Calculation.Controls.ObjectEventArgs e)
        {
            dynamic docDayPlaneDoc = Calculation.Controls.DialogManager.Instance.GetDialogByName("SelectZakaz.Izdelie.Oper", false);
            if (docDayPlaneDoc.Execute())
            {
                ((dynamic)e.Object).Zakaz = docDayPlaneDoc.SelectedZakaz;
                ((dynamic)e.Object).Izdelie = docDayPlaneDoc.SelectedIzdelie;
                ((dynamic)e.Object).Oper = docDayPlaneDoc.SelectedOper;
            }
        }

        private void handler_formChildObjectsGrid1_BeforeObjectSelectedForAdd(object sender, Calculation.Controls.ObjectEventArgs e)
        {

        }

	}
}
