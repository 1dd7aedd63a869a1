/*
 * Searches, and optionally replaces, text in the scripts of the forms in the active part's Forms
 * chapter, then passes the same operation to the registered IFindInReport service. Find(oper,
 * manager) visits each row once and decodes both ScriptBody and ScriptText of each DataForm as
 * UTF-16. It runs MainContent_FindText on each script. That method works line by line, prints each
 * matching line to the output and returns the rewritten text through its ref parameter. On
 * replace, changed forms are checked out and saved.
 */
using System;
using System.Linq;
using Calculation.Database;
using System.Text;
using System.Text.RegularExpressions;
using Calculation.Controls;
using Calculation.BaseControls;
using Calculation.Forms;

namespace Calculation.HelperClasses
{
    public class FindInMetadataHelper : Calculation.Controls.IFind
    {
        private ObjectBaseList forms = null;

        public FindInMetadataHelper()
        {
        }

        public void Find(ObjectBaseList rows)
        {
            forms = rows;

            // The find form receives this helper as its IFind implementation.
            IxsafenFindForm form = new IxsafenFindForm(this);
            form.Show();
        }

        public bool MainContent_FindText(ObjectBase obj, ref string editscript, IxsafenFindReplaceManager manager, FindOperation oper)
        {
            bool replace = ((oper == FindOperation.Replace) || (oper == FindOperation.ReplaceAll));
            // Only replace operations require both texts, so an empty replacement is refused,
            // while a plain find with an empty FindWhat is not rejected here.
            if ((oper == FindOperation.Replace) || (oper == FindOperation.ReplaceAll))
            {
                if (string.IsNullOrEmpty(manager.FindWhat))
                {
                    throw new Exception("Не задан текст для поиска");
                }

                if (string.IsNullOrEmpty(manager.ReplaceWith))
                {
                    throw new Exception("Не задан текст для замены");
                }
            }

            bool res = false;
            string findText = manager.FindWhat;
            // "\r\n" comes before "\r" and "\n" so a Windows line break counts as one separator
            // and line numbers stay correct. The text is rejoined with Environment.NewLine, which
            // turns every break into the same form.
            string[] lines = editscript.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                var s = lines[i];
                // Case is folded only when searching, and replacement is always case-sensitive,
                // which keeps findText equal to FindWhat for the plain Replace call. When folding,
                // the lowercased copy is what gets printed, but a find never writes it back.
                if ((!manager.MatchCase) && (!replace))
                {
                    s = s.ToLower();
                    findText = findText.ToLower();
                }

                if (manager.MatchWholeWord)
                {
                    if (Regex.IsMatch(s, $@"\b{Regex.Escape(findText)}\b"))
                    {
                        if (replace)
                        {
                            // The match evaluator inserts ReplaceWith literally, so characters
                            // such as $ in it are not read as substitution patterns.
                            s = Regex.Replace(s, $@"\b{Regex.Escape(findText)}\b", m => manager.ReplaceWith);
                        }
                        API.PrintOutput($"{obj.Caption}:  строка {i} : {s}");
                        res = true;
                    }
                }
                else
                {
                    if (s.Contains(findText))
                    {
                        if (replace)
                        {
                            s = s.Replace(manager.FindWhat, manager.ReplaceWith);
                        }
                        API.PrintOutput($"{obj.Caption}:  строка {i} : {s}");
                        res = true;
                    }
                }
                lines[i] = s;
            }

            editscript = string.Join(Environment.NewLine, lines);

            return res;
        }

        public void Find(FindOperation oper, IxsafenFindReplaceManager manager)
        {
            Wait.ShowWaitForm();
            try
            {
                bool replace = ((oper == FindOperation.Replace) || (oper == FindOperation.ReplaceAll));
                BaseChapter forms = Part.ActivePart.FindChapter("Forms");
                BaseChapterList chapters = forms.GetAllChapters();
                ObjectBaseList rows = new ObjectBaseList();
                foreach (BaseChapter chapter in chapters)
                {
                    ObjectBaseList fs = chapter.GetRows();
                    foreach (ObjectBase row in fs)
                    {
                        // A row reached through more than one chapter is scanned once.
                        if (rows.Contains(row))
                            continue;

                        DataForm form = row as DataForm;
                        if (form != null)
                        {
                            rows.Add(row);
                            string sourse = UTF8Encoding.Unicode.GetString(form.ScriptBody);
                            bool hasText = MainContent_FindText(form, ref sourse, manager, oper);
                            bool finalResult = hasText;
                            if (hasText && replace)
                                form.ScriptBody = UTF8Encoding.Unicode.GetBytes(sourse);
                            // nothing writes ScriptText but this replace: a form without it has no text there
                            sourse = form.ScriptText != null ? UTF8Encoding.Unicode.GetString(form.ScriptText) : "";
                            hasText = MainContent_FindText(form, ref sourse, manager, oper);
                            finalResult |= hasText;
                            if (hasText && replace)
                                form.ScriptText = UTF8Encoding.Unicode.GetBytes(sourse);
                            // A form is checked out and saved once, even when both of its scripts
                            // changed.
                            if (replace && finalResult)
                            {
                                form.CheckOut();
                                form.Save(true);
                            }

                        }
                    }
                }
                // The report search runs after the form scan, with the same operation and
                // settings.
                var obj = global::Service.ServiceProvider.GetService(typeof(Controls.Interfaces.IFindInReport)) as Controls.Interfaces.IFindInReport;
                obj.Find(oper, manager);
            }
            finally
            {
                Wait.HideWaitForm();
            }
        }

    }
}
