/*
 * A WebBrowser that routes clicked links by URL scheme instead of following them. An obj link
 * opens the database object it names, http, https and mailto links go to the system's default
 * handler, and only about: pages load inside the control. The constructor turns off the context
 * menu and drag-and-drop.
 */
using System.Diagnostics;
using System.Windows.Forms;
using Calculation.Controls.Forms;
using Calculation.Database;
using Service;
using CalcDB = Calculation.Database;
using System;

namespace Calculation.Controls.CommonControls
{
    public class IxsafenWebBrowser : WebBrowser
    {
        public IxsafenWebBrowser()
            : base()
        {
            this.IsWebBrowserContextMenuEnabled = false;
            this.AllowWebBrowserDrop = false;
        }

        protected override void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
            if (e.Url.Scheme == "obj")
            {
                // The obj path has the form "chapterGuid.objectGuid", and both parts must be GUID
                // strings.
                string[] str = e.Url.LocalPath.Split('.');
                BaseChapter curCh = Part.ActivePart.FindChapter(new System.Guid(str[0]));
                System.Guid ObjId = new System.Guid(str[1]);

                DBObject obj = DatabaseHelper.Connector.LoadObject(ObjId, typeof(ObjectBase), true, curCh);
                if (obj != null)
                {
                    if (Mail.Plugin.MailPlugin.Instance.Options.OpenCard)
                        Dialogs.CardForm.Execute(obj, false);
                    else
                    {
                        CardViewForm form = new CardViewForm(ServiceManager.Instance.MainForm);
                        form.CurrentObject = obj;
                        CalcDB.API.AddDocument(form);
                    }

                }
                else
                    IxsafenMessage.ShowError("Объект не найден");
            }
            // The base call raises Navigating, so handlers such as ForumCardView's can set
            // e.Cancel before the scheme checks below.
            base.OnNavigating(e);

            if (e.Url.Scheme == "about")
            {
            }
            else if (e.Url.Scheme == "obj")
            {
                e.Cancel = true;
            }
            else
            {
                if (!e.Cancel && (e.Url.Scheme == Uri.UriSchemeHttp || e.Url.Scheme == Uri.UriSchemeHttps || e.Url.Scheme == Uri.UriSchemeMailto))
                    Process.Start(e.Url.AbsoluteUri);
                // Every navigation other than about: is cancelled, so the control never leaves its
                // generated page.
                e.Cancel = true;
            }
        }



    }
}
