/*
 * Lists in the output window the property templates that match a name, a caption or a type, across
 * the configuration and the forms of the active part. Find first walks each configuration chapter
 * that is a ChapterElement and checks its own properties and those of each linked child chapter.
 * It then visits each row of the Forms chapter once. A row is opened through DialogManager for the
 * Dialogs chapter and through FormManager otherwise, and both the form chapter and every form row
 * are checked. FindProperty does the matching and PrintProperty writes one line per hit, prefixed
 * with where it was found.
 */
using System;
using System.Linq;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Service;

namespace Calculation.HelperClasses
{
    public class FindPropertyInMetadataHelper
    {
        private ObjectBaseList forms = null;

        public FindPropertyInMetadataHelper()
        {
        }

        public void Find(ObjectBaseList rows, string propertyName, string propertyCaption, PropertyType? type)
        {
            // Stores the rows and then runs the same search as the three-argument overload.
            forms = rows;
            Find(propertyName, propertyCaption,type);
        }

        public void Find(string propertyName, string propertyCaption, PropertyType? type)
        {
            Wait.ShowWaitForm();
            try
            {
                BaseChapterList allChapters = Part.ActivePart.Config.AllChapters.GetAllChapters();
                foreach (BaseChapter chapter in allChapters)
                {
                    ChapterElement element = chapter as ChapterElement;
                    if (element != null)
                    {
                        // Configuration hits are labelled Config.<element type> or
                        // Config.Link.<element type>.<child type>.
                        PropertyTemplateList list = FindProperty(element.Properties, propertyName, propertyCaption, type);
                        PrintProperty("Config." + element.Type, list);
                        foreach (LinkTemplate link in element.ConsistedChapters)
                        {
                             list = FindProperty(link.Properties, propertyName, propertyCaption, type);
                            PrintProperty("Config.Link." + element.Type + "." + link.ChildChapter.Type, list);
                        }
                    }
                }

                BaseChapter forms = Part.ActivePart.FindChapter("Forms");
                BaseChapterList chapters = forms.GetAllChapters();
                ObjectBaseList rows = new ObjectBaseList();
                foreach (BaseChapter chapt in chapters)
                {
                    ObjectBaseList fs = chapt.GetRows();
                    foreach (ObjectBase row in fs)
                    {
                        var form = row as DataForm;
                        // Rows are tracked so a form listed under several chapters is reported
                        // once.
                        if (rows.Contains(row))
                            continue;
                        rows.Add(row);
                        // Rows of the Dialogs chapter are opened as dialogs, whose chapter and
                        // rows sit under UserControl; all other rows are opened as forms.
                        if (chapt.Type == "Dialogs")
                        {
                            // Any exception while opening or scanning one form is swallowed, so
                            // the search moves on to the next row.
                            try
                            {
                                var dialog = DialogManager.Instance.GetDialogByName(form.Name, false);
                                if (dialog != null)
                                {
                                    PropertyTemplateList list = FindProperty(dialog.UserControl.Chapter.Properties, propertyName, propertyCaption, type);
                                    PrintProperty(form.Name, list);
                                    foreach (FormRow formRow in dialog.UserControl.FormRows)
                                    {
                                        list = FindProperty(formRow.Chapter.Properties, propertyName, propertyCaption, type);
                                        PrintProperty(form.Name + ".Row." + formRow.ChapterName, list);
                                    }
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {
                                var dialog = FormManager.Instance.GetFormByName(form.Name);
                                if (dialog != null)
                                {
                                    PropertyTemplateList list = FindProperty(dialog.Chapter.Properties, propertyName, propertyCaption, type);
                                    PrintProperty(form.Name, list);
                                    foreach (FormRow formRow in dialog.FormRows)
                                    {
                                        list = FindProperty(formRow.Chapter.Properties, propertyName, propertyCaption, type);
                                        PrintProperty(form.Name + ".Row." + formRow.ChapterName, list);
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            finally
            {
                Wait.HideWaitForm();
            }
        }
        

        private void PrintProperty(string name, PropertyTemplateList props)
        {
            foreach (PropertyTemplate prop in props)
            {
                // Each hit prints as <location>: <name>-<caption>-<type>.
                API.PrintOutput(string.Format("{0}: {1}-{2}-{3}", name, prop.Name, prop.Caption, prop.Type));
            }
        }

        public PropertyTemplateList FindProperty(PropertyTemplateList props, string propertyName, string propertyCaption, PropertyType? type)
        {
            PropertyTemplateList list = new PropertyTemplateList();
            foreach (PropertyTemplate prop in props)
            {
                // Each criterion is checked separately and null criteria are skipped. A property
                // is added once per criterion it matches, so if both name and caption match it
                // appears twice in the result and in the output.
                if (propertyName != null && propertyName == prop.Name)
                    list.Add(prop);
                // propertyName is compared with both Name and Name1.
                if (propertyName != null && propertyName == prop.Name1)
                    list.Add(prop);
                if (propertyCaption != null && propertyCaption == prop.Caption)
                    list.Add(prop);
                // type is nullable so that passing null leaves the type out of the search.
                if (type != null && type == prop.Type)
                    list.Add(prop);
            }
            return list;
        }

    }
}
