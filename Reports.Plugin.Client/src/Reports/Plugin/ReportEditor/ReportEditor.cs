/*
 * Connects report templates to the editor framework. One shared ReportEditor decides which
 * database objects may be viewed or edited. Edit first asks FindEditor to search the main form's
 * open document windows by template name, and builds, docks and loads a new form only when none is
 * found.
 */
namespace Reports.Plugin.ReportEditor
{
    using System.Windows.Forms;
	using Calculation.Database;

    using Calculation.Editors;


	class ReportEditor:EditorBase
	{
        /// <summary>
        /// Filled on the first read of Instance and returned on every later read.
        /// </summary>
        static ReportEditor instance;		

        public static ReportEditor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ReportEditor();
                }
                return instance;
            }
        }

        /// <summary>
        /// Editing needs both a report template and permission from CanModify; anything else falls
        /// back to the base rule.
        /// </summary>
        public override bool CanEdit(DBObject obj)
        {
            if ((obj is Server.ReportTemplate) && (obj.CanModify()))
            {
                return true;
            }
            return base.CanEdit(obj);
        }

        /// <summary>
        /// Any report template may be viewed, whatever CanModify returns.
        /// </summary>
        public override bool CanView(DBObject obj)
        {
            if ((obj is Server.ReportTemplate))
            {
                return true;
            }
            return base.CanView(obj);
        }

        /// <summary>
        /// Opens the template in a report editor window, or brings forward the one already open on it.
        /// </summary>
        public override void Edit(DBObject obj)
        {
            // Matching is by template name, so a different template object with the same name
            // reuses the window already open.
            ReportEditorForm form = FindEditor((obj as Server.ReportTemplate).Name);
            if (form == null)
            {
                form = new ReportEditorForm(Calculation.Controls.ServiceManager.Instance.MainForm);
                Calculation.Controls.ServiceManager.Instance.MainForm.AddDockControl(form, Calculation.Controls.DockState.Document);
                form.LoadQuadeDor(obj as Server.ReportTemplate);
            }
            else
            {
                form.Activate();
            }
        }

        public override void View(DBObject obj)
        {
            ;
        }

        /// <summary>
        /// Returns the first open ReportEditorForm whose template name equals reportName, or null
        /// when none is open; document windows of other kinds are skipped.
        /// </summary>
        public static ReportEditorForm FindEditor(string reportName)
        {
            //форма с запрашивемым документом уже может быть открыта
            foreach (Calculation.Controls.IxsafenToolWindow control in Calculation.Controls.ServiceManager.Instance.AllDocumentWindows)
            {
                if (control is ReportEditorForm)
                {
                    if ((control as ReportEditorForm).ReportTemplate.Name == reportName)
                    {
                        return control as ReportEditorForm;
                    }
                }
            }
            return null;
        }
	}
}
