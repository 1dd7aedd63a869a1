/*
 * Brings a generated C# event class up to date with the script names configured on a chapter
 * element, editing the class in place as a list of source lines. UpdateEvents walks the element,
 * its link templates and all their property templates. For each non-blank script name it calls
 * UpdateEvent, which picks the method signature for that event type. ReplaceText then either
 * rewrites the matching method's signature line and makes sure an EventType attribute sits above
 * it, or inserts an empty stub with the attribute near the end of the class. All calls share one
 * list, so each edit changes the line positions that later searches see.
 */
namespace Calculation.Controls.CommonControls.Updater {
    using System;
    using System.Collections.Generic;

    public class EventsUpdater {
        /// <summary>
        /// Checks the element's ten before/after scripts, then Options.CreationObjectScript and
        /// CommitScript, skipping names that are null or only whitespace. It then recurses into
        /// each LinkTemplate in ConsistedChapters and each PropertyTemplate in Properties, all
        /// writing into the same lines list.
        /// </summary>
        public static void UpdateEvents(Calculation.Database.ChapterElement ch, List<string> list)
        {
            if (ch.BeforeSave != null && ch.BeforeSave.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.BeforeSave, ch.BeforeSave, list);

            if (ch.BeforeDelete != null && ch.BeforeDelete.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.BeforeDelete, ch.BeforeDelete, list);

            if (ch.BeforeCreate != null && ch.BeforeCreate.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.BeforeCreate, ch.BeforeCreate, list);

            if (ch.BeforeCheckIn != null && ch.BeforeCheckIn.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.BeforeCheckIn, ch.BeforeCheckIn, list);

            if (ch.BeforeCalculate != null && ch.BeforeCalculate.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.BeforeCalculate, ch.BeforeCalculate, list);

            if (ch.AfterSave != null && ch.AfterSave.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.AfterSave, ch.AfterSave, list);

            if (ch.AfterDelete != null && ch.AfterDelete.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.AfterDelete, ch.AfterDelete, list);

            if (ch.AfterCreate != null && ch.AfterCreate.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.AfterCreate, ch.AfterCreate, list);

            if (ch.AfterCheckIn != null && ch.AfterCheckIn.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.AfterCheckIn, ch.AfterCheckIn, list);

            if (ch.AfterCalculate != null && ch.AfterCalculate.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.AfterCalculate, ch.AfterCalculate, list);

            if (ch.Options.CreationObjectScript != null && ch.Options.CreationObjectScript.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.CreationObject, ch.Options.CreationObjectScript, list);

            if (ch.CommitScript != null && ch.CommitScript.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.Commit, ch.CommitScript, list);
            foreach (Calculation.Database.LinkTemplate item in ch.ConsistedChapters)
            {
                UpdateEvents(item, list);
            }
            foreach (Calculation.Database.PropertyTemplate item2 in ch.Properties)
            {
                UpdateEvents(item2, list);
            }
        }
        
        /// <summary>
        /// A property template adds only two scripts, CreateFormula and Formula. Both map to
        /// methods that take a Property and return object.
        /// </summary>
        private static void UpdateEvents(Calculation.Database.PropertyTemplate pt, List<string> list)
        {
            if (pt.CreateFormula != null && pt.CreateFormula.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.FormulaCreate, pt.CreateFormula, list);

            if (pt.Formula != null && pt.Formula.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.Formula, pt.Formula, list);
        }

        /// <summary>
        /// A link template maps its four save/delete scripts to the link-specific event types, then
        /// walks its own property templates. So a property's formulas are found whether it belongs
        /// to the element or to one of its links.
        /// </summary>
        private static void UpdateEvents(Calculation.Database.LinkTemplate lt, List<string> list)
        {
            if (lt.BeforeSave != null && lt.BeforeSave.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.BeforeSaveLink, lt.BeforeSave, list);
            if (lt.BeforeDelete != null && lt.BeforeDelete.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.BeforeDeleteLink, lt.BeforeDelete, list);

            if (lt.AfterDelete != null && lt.AfterDelete.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.AfterDeleteLink, lt.AfterDelete, list);
            if (lt.AfterSave != null && lt.AfterSave.Trim() != string.Empty)
                UpdateEvent(Calculation.Database.Service.EventType.AfterSaveLink, lt.AfterSave, list);
            foreach (Calculation.Database.PropertyTemplate item in lt.Properties)
            {
                UpdateEvents(item, list);
            }
        }

        /// <summary>
        /// Maps the event type to the full signature line that the script method must have. For
        /// example, BeforeSave with eventName "Check" gives "public void Check(ObjectBase row)". An
        /// event type with no case here leaves lines untouched.
        /// </summary>
        public static void UpdateEvent(Calculation.Database.Service.EventType eventType, string eventName, List<string> lines)
        {
            switch (eventType)
            {
                case Calculation.Database.Service.EventType.BeforeSave:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ObjectBase row)", lines);
                    break;
                case Calculation.Database.Service.EventType.BeforeDelete:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ObjectBase row)", lines);
                    break;
                case Calculation.Database.Service.EventType.BeforeCreate:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ObjectBase row)", lines);
                    break;
                case Calculation.Database.Service.EventType.BeforeCheckIn:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ObjectBase row)", lines);
                    break;
                case Calculation.Database.Service.EventType.BeforeCalculate:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ICalculatable obj, DBObject activeObj)", lines);
                    break;

                case Calculation.Database.Service.EventType.AfterSave:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ObjectBase row)", lines);
                    break;
                case Calculation.Database.Service.EventType.AfterDelete:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ObjectBase row)", lines);
                    break;
                case Calculation.Database.Service.EventType.AfterCreate:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ObjectBase row)", lines);
                    break;
                case Calculation.Database.Service.EventType.AfterCheckIn:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ObjectBase row)", lines);
                    break;
                case Calculation.Database.Service.EventType.AfterCalculate:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ICalculatable obj, DBObject activeObj)", lines);
                    break;

                case Calculation.Database.Service.EventType.CreationObject:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(ObjectBase row)", lines);
                    break;

                case Calculation.Database.Service.EventType.Commit:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(Row document, bool commit, CancelEventArgs e)", lines);
                    break;                    
                case Calculation.Database.Service.EventType.BeforeSaveLink:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(BaseLink link)", lines);
                    break;
                case Calculation.Database.Service.EventType.BeforeDeleteLink:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(BaseLink link)", lines);
                    break;
                case Calculation.Database.Service.EventType.AfterSaveLink:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(BaseLink link)", lines);
                    break;
                case Calculation.Database.Service.EventType.AfterDeleteLink:
                    ReplaceText(eventName, eventType, "public void " + eventName + "(BaseLink link)", lines);
                    break;

                case Calculation.Database.Service.EventType.FormulaCreate:
                    ReplaceText(eventName, eventType, "public object " + eventName + "(Property pr)", lines);
                    break;                    
                case Calculation.Database.Service.EventType.Formula:
                    ReplaceText(eventName, eventType, "public object " + eventName + "(Property pr)", lines);
                    break;
            }
        }

        private static void ReplaceText(string methodName, Calculation.Database.Service.EventType type, string methodText, List<string> lines)
        {
            // An existing method is the first line containing both "public" and a space, the name
            // and an opening parenthesis. So a name that is a prefix of another, such as Check
            // against CheckAll, does not match it.
            int index = lines.FindIndex(x => x.Contains("public") && x.Contains(" " + methodName + "("));
            if (index == -1)
            {
                // With no match, the insertion point is found by scanning upward and keeping a
                // running count of every '}' character seen. The first line where that total
                // exceeds one is taken. For a list ending in "    }" then "}", the last line gives
                // 1 and the line above gives 2, so the stub goes before the class's closing brace,
                // inside the namespace.
                int cnt = 0;
                for (int i=lines.Count - 1;i >= 0;i--)
                {
                    int j = -1;
                    do
                    {
                        j = lines[i].IndexOf('}', j + 1);
                        if (j != -1)
                            cnt++;
                    }
                    while (j != -1);
                    if (cnt > 1)
                    {
                        index = i;
                        break;
                    }
                }

                // With fewer than two '}' characters in all lines there is no insertion point, and
                // a plain Exception is thrown.
                if (index == -1)
                    throw new Exception("Не найдено окончание класса");

                // The stub is four lines: the EventType attribute naming the enum member via
                // ToString, the signature, and an empty body. InsertRange puts them before the
                // found line, which moves that line down by four.
                List<string> l = new List<string>();
                l.Add("[Calculation.Database.Service.EventType(Calculation.Database.Service.EventType." + type.ToString() + ")]");
                l.Add(methodText);
                l.Add("{");
                l.Add("}");
                lines.InsertRange(index, l);
            }
            else
            {
                // Keeps the parameter name "prop" when the existing line already uses it. Only the
                // parameter "pr" is renamed, so the method name is left as configured.
                if (lines[index].Contains("prop"))
                    methodText = methodText.Replace("(Property pr)", "(Property prop)");
                // The whole line is overwritten by the signature text, so anything else it held,
                // indentation included, is dropped. The method body below it is kept.
                lines[index] = methodText;
                // The attribute is added only when the line directly above lacks "EventType".
                // Inserting at index pushes the signature down one, so the attribute lands right
                // above it.
                if (!lines[index - 1].Contains("EventType"))
                    lines.Insert(index, "[Calculation.Database.Service.EventType(Calculation.Database.Service.EventType." + type.ToString() + ")]");
            }
        }
    }
}
