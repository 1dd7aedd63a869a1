/*
 * Finds or creates the day-plan document that a work place should write into on the current
 * schedule. GetDocPlane takes the work place, decides whether to look for an existing plan or go
 * straight to a new one, and may widen the owner to the work place's section and group. It
 * searches the schedule's DocPlanes for a matching plan that is still open or covers today. If
 * nothing matches, it fills a new plan from the current schedule, master and date, then saves it
 * only when AutoSave is on and the call is not virtual.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Proizvodstvo.Plugin.Client;
using Proizvodstvo.Plugin.Server;

using Service;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {
        public Row GetDocPlane(Row rabMesto, bool isVirtual = false, bool? createNewDocument = null)
        {
            var time = IxsafenDateTime.CurrentTime;
            // An explicit createNewDocument argument overrides the plugin option, so callers can
            // force either behaviour.
            var createNew = ProizvodstvoPlugin.Instance.Options.CreateNewDocPlane;
            if (createNewDocument != null)
            {
                createNew = (bool)createNewDocument;
            }

            Row curDoc = null;
            var onlyOne = false;
            Row podrazd = null;
            Row rabMestoGroup = null;

            // Virtual calls and create-new mode skip the search, so they always get a fresh
            // unsaved-or-saved object.
            if (!isVirtual)
            {
                if (!createNew)
                {
                    if (onlyOne)
                    {
                        curDoc = sd.PSchedule.DocPlanes.Find(delegate (DBObject x) { return !((ObjectBase)x).FlagExist(ObjectFlags.Deleted) && ((dynamic)x).CreationDate == IxsafenDateTime.CurrentTime.Date && ((dynamic)x).Smena == CurrentSmena && ((dynamic)x).RabMesto == rabMesto; }) as Row;
                    }
                    else
                    {
                        podrazd = ((dynamic)rabMesto).Uchastok;
                        rabMestoGroup = ((dynamic)rabMesto).RabMestoGroup;

                        // When both the plugin option and the section's own flag are set, rabMesto
                        // becomes null so one plan is shared by the whole section. The group is
                        // kept only if the group also has the flag.
                        if (podrazd != null)
                        {
                            if (ProizvodstvoPlugin.Instance.Options.CreateDocDayPlane)
                            {
                                if (((dynamic)podrazd).CreateDocDayPlane)
                                {
                                    rabMesto = null;
                                    if (rabMestoGroup != null && (!((dynamic)rabMestoGroup).CreateDocDayPlane))
                                    {
                                        rabMestoGroup = null;
                                    }
                                }
                            }
                        }

                        // A plan matches when it is not deleted and has the same work place and
                        // section. The group must match only when rabMesto is null. It must be
                        // either not completed, or completed with a range that spans now, for
                        // example CreationDate this morning and CreationDateTo today.
                        List<DBObject> docs = sd.PSchedule.DocPlanes.FindAll(delegate (DBObject x) { return !((ObjectBase)x).FlagExist(ObjectFlags.Deleted) && ((dynamic)x).RabMesto == rabMesto && ((dynamic)x).Podrazd == podrazd && (((dynamic)x).RabMestoGroup == rabMestoGroup || rabMesto != null) && (!((dynamic)x).Completed || (((dynamic)x).CreationDateTo >= time.Date && ((dynamic)x).CreationDate <= time)); });

                        if ((docs != null) && (docs.Count > 0))
                        {
                            // Highest DocNumber first, so the newest matching plan wins.
                            IOrderedEnumerable<DBObject> sortedDocs = docs.OrderByDescending(x => ((dynamic)x).DocNumber);

                            foreach (Row doc in sortedDocs)
                            {
                                if (!((dynamic)doc).Completed)
                                {
                                    curDoc = doc;
                                    break;
                                }

                                // A completed plan is reused only if none of its child rows is
                                // still uncompleted. A plan with no child rows also qualifies.
                                if (doc.ChildRows.Find(delegate (DBObject x) { return ((dynamic)x).Completed == false; }) == null) { curDoc = doc; break; }
                            }
                        }
                    }
                }
            }

            if (curDoc == null) curDoc = Part.GetChapter("DocDayPlane").CreateObject() as Row;

            if (curDoc.IsNew)
            {
                var form = FormManager.Instance.GetFormByName("Form.DocDayPlane");

                curDoc.Document = sd.PSchedule.Row;

                dynamic newDoc = curDoc;
                newDoc.Shedule = sd.PSchedule.Row;
                newDoc.RabMesto = rabMesto;
                newDoc.Podrazd = podrazd;
                newDoc.RabMestoGroup = rabMestoGroup;
                // A new plan covers a single day, from today to today.
                newDoc.CreationDate = time.Date;
                newDoc.CreationDateTo = time.Date;

                if (onlyOne)
                {
                    newDoc.Smena = CurrentSmena;
                }

                newDoc.Master = CurrentMaster;
                form.SetObjects(newDoc);
                // Child rows are emptied after the form has been bound, so the new plan starts
                // with no lines.
                curDoc.ChildRows.Clear();
                // Virtual plans are never persisted here. Callers receive an object that is still
                // IsNew.
                if (AutoSave && !isVirtual) curDoc.Create(true);
            }

            return curDoc;
        }
    }
}
