/*
 * Processes a batch of events: a script named by the row's ScriptName column runs first, and
 * unless it returns true, a mail is sent to the users linked to this row. The recipient list
 * starts from the "Users" chapter links; a script offering GetUsers may replace it, and it can be
 * narrowed by subdivision. The mail body is the row's MessageText, then the main data's text and
 * objects, then each event's text and objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calculation.Database;
using Interfaces;
using Service;
using Calculation.Database.Interfaces;


namespace Calculation.Database
{
    public class EventRow : Row, Calculation.Interfaces.IType
    {
        int Calculation.Interfaces.IType.TypeId
        {
            get
            {
                return 1027;
            }
        }

        /// <summary>
        /// Returns false only for an empty event list; otherwise true, whether the script handled
        /// the events or a mail was sent.
        /// </summary>
        public bool DoAction(MainEventData mainData,List<EventData> events)
        {
            if (events.Count == 0)
                return false;
#region GetScriptEvent
            // If the found script is not an IScript1, script is null and the mail path runs.
            IScript1 script = Chapter.Connector.ConnectorData.ScriptManager.GetScriptByName(Convert.ToString(this["ScriptName"]),true) as IScript1;
            IScript2 script2 = script as IScript2;
            bool ret=false;
            if (script != null)
                ret = (bool)script.Execute1(events);

            if (!ret)
            {
                #region SendMail
                ObjectBaseList init = OwnLinks.FindChapterLinks("Users").ToObjectsList();
                // GetUsers gets the default recipient list along with the event data, and its
                // result replaces that list.
                if (script2 != null && script2.HasMethod("GetUsers"))
                {
                    init = script2.ExecuteMethod("GetUsers", mainData,events ,init) as ObjectBaseList;
                }
                IMailManager mailManager = ServiceProvider.GetService<IMailManager>();
                IMail mail = mailManager.GetMail(this.Connector);

                List<string> emails = new List<string>();
                foreach (dynamic item in init)
                {
                    string email = null;
                    // In PodrazdMode, users with no Sotrudnik or Uchastok stay in; others stay
                    // only when their Uchastok or its Podrazd equals mainData.Podrazd.
                    if (((dynamic)this).PodrazdMode && mainData != null && mainData.Podrazd != null)
                    {
                        dynamic sotrudnik = item.GetSotrudnik();
                        if (sotrudnik == null || sotrudnik.Uchastok == null)
                            email = item.UserName;
                        else if (sotrudnik.Uchastok == mainData.Podrazd || sotrudnik.Uchastok.Podrazd == mainData.Podrazd)
                            email = item.UserName;
                    }
                    else
                        email = item.UserName;
                    // Users whose UserName is null add no address.
                    if (email != null)
                        emails.Add(email);
                }

                string t = ((dynamic)this).MessageText;

                if (mainData != null)
                {
                    if(mainData.Text != null)
                    {
                        // Each text is joined with a leading space, each object goes on a new
                        // line, and a new line closes each block.
                        t += $" {mainData.Text}";
                    }
                    foreach(Row item in mainData.Objects)
                    {
                        t += mail.GetNewLine();
                        t += mail.GetObjectText(item);
                    }
                    t += mail.GetNewLine();
                }

                foreach (var ev in events)
                {
                    var objs = ev.Objects;
                    if (ev.Text != null)
                    {
                        t += $" {ev.Text}";
                    }
                    foreach (Row item in objs)
                    {
                        t += mail.GetNewLine();
                        t += mail.GetObjectText(item);
                    }
                    t += mail.GetNewLine();

                }
                string caption = ((dynamic)this).MessageCaption;
                if (mainData != null && mainData.Caption != null)
                    caption += $" {mainData.Caption}";
                mail.SendMail(caption, emails.ToArray(), t, true);
                #endregion
            }
#endregion
            return true;
        }
    }
}
