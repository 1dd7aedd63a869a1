/*
 * Card view that shows the discussion attached to the card's first object as an HTML page, and
 * lets the user post, edit, delete and quote messages. ShowView loads that object's forum rows,
 * newest first, into Rows, and LoadMessages renders them in the embedded browser. Page links use
 * the changemessage, deletemessage and answermessage schemes, which the Navigating handler
 * intercepts and cancels. Editing and answering only fill the message editor, and curRow decides
 * whether Send creates a new row or saves the edited one. After every change the page is rebuilt
 * from Rows.
 */
using System;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.CardViews;
using Calculation.Controls.CommonControls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using System.Drawing;
using Mail.Plugin.Server;
using Calculation.BaseControls;
using Service;
using Calculation.Controls.FormsDesigner.Designer;

namespace Mail.Plugin
{
    public partial class ForumCardView : BaseCardView
    {
        /// <summary>
        /// Null until ShowView runs, and every handler and LoadMessages read it.
        /// </summary>
        ObjectBaseList Rows = null;
        /// <summary>
        /// A quote is stored as "[cit=&lt;guid&gt;[/cit]". The start marker plus "=" is five
        /// characters, which gives the offset 5 in ParseCit.
        /// </summary>
        string citStart = "[cit";
        string citEnd = "[/cit]";
        /// <summary>
        /// These colours are first taken at construction and then reread from the options on every
        /// LoadMessages.
        /// </summary>
        Color ForumMessageBkColor = MailPlugin.Instance.Options.ForumMessageBkColor;
        Color ForumCaptionBkColor = MailPlugin.Instance.Options.ForumCaptionBkColor;
        Color ForumCaptionColor = MailPlugin.Instance.Options.ForumCaptionColor;
        Color ForumMessageColor = MailPlugin.Instance.Options.ForumMessageColor;
        /// <summary>
        /// The row being edited. Null means Send creates a new message.
        /// </summary>
        ForumRow curRow = null;

        public ForumCardView()
        {
            InitializeComponent();
        }

        public ForumCardView(Card card, ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            // When init is false, InitializeComponent is not called, so the browser, editor and
            // buttons stay null.
            if (init)
            {
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.DoubleBuffer, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.UserPaint, true);
                InitializeComponent();
            }
        }

        public override string ToString()
        {
            return "Обсуждение";
        }


        /// <summary>
        /// ShowView reads Objects[0], so the view needs at least one object as well as the forum
        /// chapter.
        /// </summary>
        protected override bool CanShowView()
        {
            return ForumChapter.Instance != null && Objects != null && Objects.Count > 0;
        }
        public override void ShowView()
        {
            base.ShowView();
            // Selects forum rows whose ForumObjectId equals the first object. They are sorted by
            // CreationTime descending, matching the Rows.Insert(0, ...) in bSend_Click.
            PropertyCondition[] pc = new PropertyCondition[1];
            pc[0] = new PropertyCondition("ForumObjectId", Objects[0].ObjectId, LogicalOperators.And, RelationalOperators.Equal);

            SortCondition[] sort = new SortCondition[1];
            sort[0] = new SortCondition(Fields.CreationTime, SortOrders.Descending);

            Query q = new Query(null, pc, sort, ObjectType.Forum);
            q.ChapterGuid = ForumChapter.Instance.ProductId;
            q.PartId = ((DBObject)ForumChapter.Instance).PartId;
            Rows = ForumChapter.Instance.LoadRows(q);
            ReloadForum();
        }

        private void ixsafenWebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Each handled link is cancelled here. Other URLs fall through to IxsafenWebBrowser's
            // scheme rules once this handler returns.
            if (e.Url.Scheme == "changemessage")
            {
                EditMessage(e);
                e.Cancel = true;
                return;
            }
            if (e.Url.Scheme == "deletemessage")
            {
                DeleteMessage(e);
                e.Cancel = true;
                return;
            }
            if (e.Url.Scheme == "answermessage")
            {
                AnswerMessage(e);
                e.Cancel = true;
                return;
            }
        }

        private void DeleteMessage(WebBrowserNavigatingEventArgs e)
        {
            // For "deletemessage:<guid>", LocalPath is the GUID alone.
            System.Guid id = new System.Guid(e.Url.LocalPath);
            DBObject obj = Rows.FindByObjectId(id);
            ForumRow owned = obj as ForumRow;
            // The page shows Delete only for the user's own messages, and this check applies the
            // same rule to the link itself.
            if (owned == null || owned.OwnerId != User.CurrentUser.Id)
                return;
            obj.Delete();
            // The deleted row is also dropped from the local list, so the rebuilt page omits it
            // without a new query.
            Rows.Remove(obj);
            ReloadForum();
        }
        private void AnswerMessage(WebBrowserNavigatingEventArgs e)
        {
            // For example, answering row G replaces the editor text with "[cit=G[/cit]". curRow is
            // left as it is.
            string cit = citStart + "=" + e.Url.LocalPath + citEnd;
            newMessageControl.MessageText = cit;
        }
        private void EditMessage(WebBrowserNavigatingEventArgs e)
        {
            System.Guid id = new System.Guid(e.Url.LocalPath);
            DBObject obj = Rows.FindByObjectId(id);
            ForumRow owned = obj as ForumRow;
            if (owned == null || owned.OwnerId != User.CurrentUser.Id)
                return;

            // The CurRow setter copies the message into the editor, and the next Send saves it
            // into this row.
            CurRow = obj as ForumRow;

        }

        private void ReloadForum()
        {
            // Rebuilds the page from the rows already in Rows, without querying again.
            LoadMessages();
        }

        /// <summary>
        /// Handles only the first "[cit" and the first "[/cit]" in the text. For "x[cit=G[/cit]y",
        /// iStart is 1 and citObj is G. The marker is then cut, leaving "xy", which follows a quote
        /// table for row G in parent. The quoted message is itself parsed recursively. Returns true
        /// only when the quote was built, and callers then skip filling the cell. When G is a GUID
        /// but no loaded row has it, the marker has already been cut from parseString and false is
        /// returned.
        /// </summary>
        private bool ParseCit(ref string parseString, HtmlElement parent, HtmlDocument doc)
        {
            int iStart = parseString.IndexOf(citStart);
            int iEnd = -1;

            iEnd = parseString.IndexOf(citEnd, 0);

            if (iStart == -1 || iEnd < iStart + 5)
                return false;
            string citObj = parseString.Substring(iStart + 5, iEnd - (iStart + 5));
            if (GuidHelper.IsGuid(citObj))
            {
                parseString = parseString.Remove(iStart, iEnd + citEnd.Length - iStart);

                System.Guid id = new System.Guid(citObj);
                ForumRow forum = Rows.FindByObjectId(id) as ForumRow;
                if (forum != null)
                {
                    HtmlElement table_l = doc.CreateElement("table");
                    table_l.Style = "left: 5%; position: relative; top: 0px; border-right: black 1px solid;border-top: black 1px solid; border-left: black 1px solid; border-bottom:black 1px solid; width: 95%;font: messagebox;";
                    HtmlElement tr_l = doc.CreateElement("tr");
                    HtmlElement td_l = doc.CreateElement("td");
                    td_l.Style = "height: 10px;background-color: " + System.Drawing.ColorTranslator.ToHtml(this.ForumCaptionBkColor) + ";color: " + System.Drawing.ColorTranslator.ToHtml(this.ForumCaptionColor);
                    User u = DataSchema.Instance.AllUsers.FindById(forum.OwnerId) as User;
                    // An author missing from the user list is shown as Пользователь "<id>".
                    string owner = u != null ? u.UserCaption : string.Format("Пользователь \"{0}\"", forum.OwnerId);
                    td_l.InnerHtml = string.Format("<b>{0}</b>", owner + " (цитата)");
                    tr_l.AppendChild(td_l);
                    table_l.AppendChild(tr_l);
                    tr_l = doc.CreateElement("tr");
                    td_l = doc.CreateElement("td");
                    td_l.Style = "color: " + System.Drawing.ColorTranslator.ToHtml(this.ForumMessageColor);
                    string msg = forum.Message;
                    if (!ParseCit(ref msg, td_l, doc))
                        td_l.InnerHtml = msg;
                    tr_l.AppendChild(td_l);
                    table_l.AppendChild(tr_l);
                    parent.AppendChild(table_l);
                    tr_l = doc.CreateElement("tr");
                    td_l = doc.CreateElement("td");
                    td_l.InnerHtml = parseString;
                    td_l.Style = "color: " + System.Drawing.ColorTranslator.ToHtml(this.ForumMessageColor);
                    tr_l.AppendChild(td_l);
                    parent.AppendChild(tr_l);

                    return true;
                }
            }
            return false;
        }

        private void LoadMessages()
        {

            // Loading about:blank is the one navigation IxsafenWebBrowser lets through, and it
            // gives a document to build in. Messages are pumped until the browser is idle before
            // elements are created.
            ixsafenWebBrowser.Navigate("about:blank");
            HtmlDocument doc = ixsafenWebBrowser.Document;
            // Mono's WebBrowser has no HTML engine and gives no document: the messages are not drawn there.
            if (doc == null)
                return;
            doc.Write("<HTML><BODY></BODY></HTML>");
            do
            {
                Application.DoEvents();
            }
            while (ixsafenWebBrowser.IsBusy);

            HtmlElement table = doc.CreateElement("table");
            // The colours are reread on every render, so option changes show at the next reload.
            this.ForumMessageBkColor = MailPlugin.Instance.Options.ForumMessageBkColor;
            this.ForumCaptionBkColor = MailPlugin.Instance.Options.ForumCaptionBkColor;
            this.ForumCaptionColor = MailPlugin.Instance.Options.ForumCaptionColor;
            this.ForumMessageColor = MailPlugin.Instance.Options.ForumMessageColor;
            table.Style = "width: 100%; height: auto; background-color:" + System.Drawing.ColorTranslator.ToHtml(this.ForumMessageBkColor) + ";font: messagebox;border-top: black 1px solid; border-left: black 1px solid; border-bottom: black 1px solid;border-right: black 1px solid;";
            table.Id = "forum_table";
            // Each message becomes an outer row holding a checkbox cell and a nested table. That
            // table has a caption row (author and time, plus links) and a message row.
            for (int i = 0; i < Rows.Count; i++)
            {
                // Counts the caption cells so the message cell can span them. That is 1 for the
                // author, plus 2 for Edit and Delete on the user's own messages, plus 1 for
                // Answer, giving 4 or 2.
                int t1col = 1;
                ForumRow row = Rows[i] as ForumRow;

                HtmlElement tr1 = doc.CreateElement("tr");
                tr1.Id = string.Format("{0}", row.ObjectId);
                HtmlElement td1 = doc.CreateElement("td");
                td1.Style = "width: 16px;";
                HtmlElement chbx = doc.CreateElement("input");
                chbx.SetAttribute("type", "checkbox");
                chbx.Id = string.Format("{0}", row.ObjectId);
                td1.AppendChild(chbx);


                HtmlElement td2 = doc.CreateElement("td");
                HtmlElement table1 = doc.CreateElement("table");
                table1.Style = @"left: 35px; width: 100%; top: 15px; height: 100%;font: messagebox;
                    border-top: black 1px solid; border-left: black 1px solid; border-bottom: black 1px solid;border-right: black 1px solid;";
                HtmlElement tr2 = doc.CreateElement("tr");
                tr2.Style = "height: 10px; background-color: " + System.Drawing.ColorTranslator.ToHtml(this.ForumCaptionBkColor) + ";color: " + System.Drawing.ColorTranslator.ToHtml(this.ForumCaptionColor);
                HtmlElement td3 = doc.CreateElement("td");
                User user = DataSchema.Instance.AllUsers.FindById(row.OwnerId) as User;
                string owner = user != null ? user.UserCaption : string.Format("Пользователь \"{0}\"", row.OwnerId);
                td3.InnerHtml = string.Format("<b>{0}<br/>{1}</b>", owner, row.CreationTime);
                tr2.AppendChild(td3);


                // The Edit and Delete links appear only on the current user's messages, matching
                // the ownership checks in EditMessage and DeleteMessage.
                if (row.OwnerId == User.CurrentUser.Id)
                {
                    HtmlElement td4 = doc.CreateElement("td");
                    td4.InnerHtml = string.Format("<a href=\"changemessage:{0}\" title=\"Изменить сообщение\">Изменить<a>", row.ObjectId);
                    td4.Style = "text-align:right;width:10%";
                    tr2.AppendChild(td4);
                    t1col++;
                    HtmlElement td41 = doc.CreateElement("td");
                    td41.InnerHtml = string.Format("<a href = \"deletemessage:{0}\" title=\"Удалить сообщение\">Удалить<a>", row.ObjectId);
                    td41.Style = "text-align:right;width:10%";
                    tr2.AppendChild(td41);
                    t1col++;
                }
                HtmlElement td42 = doc.CreateElement("td");
                td42.InnerHtml = string.Format("<a href=\"answermessage:{0}\">Ответить</a>", row.ObjectId);
                td42.Style = "text-align:right;width:10%";
                tr2.AppendChild(td42);
                t1col++;

                HtmlElement tr3 = doc.CreateElement("tr");

                HtmlElement td5 = doc.CreateElement("td");
                td5.SetAttribute("colspan", t1col.ToString());
                td5.Style = "color: " + System.Drawing.ColorTranslator.ToHtml(this.ForumMessageColor);
                string msg = row.Message;
                // Without a citation, the cell shows the stored message as raw HTML.
                if (!ParseCit(ref msg, td5, doc))
                    td5.InnerHtml = row.Message;
                tr3.AppendChild(td5);

                HtmlElement tr4 = null;
                table1.AppendChild(tr2);
                table1.AppendChild(tr3);
                if (tr4 != null)
                {
                    table1.AppendChild(tr4);
                }


                td2.AppendChild(table1);

                tr1.AppendChild(td1);
                tr1.AppendChild(td2);
                table.AppendChild(tr1);
            }

            doc.Body.AppendChild(table);


            // The built DOM is serialised and loaded again as DocumentText, so what is displayed
            // is a fresh load of that markup.
            ixsafenWebBrowser.DocumentText = doc.GetElementsByTagName("HTML")[0].OuterHtml;
        }

        /// <summary>
        /// Setting a row copies its Message into the editor. Setting null clears the editor.
        /// </summary>
        public ForumRow CurRow
        {
            get
            {
                return curRow;
            }
            set
            {
                curRow = value;
                if (curRow != null)
                    newMessageControl.MessageText = curRow.Message;                
                else
                    newMessageControl.MessageText = "";
            }
        }

        private void bSend_Click(object sender, EventArgs e)
        {
            // Without an HTML engine (Mono) the editor has no document and holds the text itself.
            string Body = newMessageControl.HtmlDocument != null ? newMessageControl.HtmlDocument.GetElementsByTagName("BODY")[0].InnerHtml : newMessageControl.MessageText;

            // An empty editor posts nothing and keeps the current edit state.
            if (Body == null || Body == string.Empty)
                return;

            if (curRow == null)
            {
                curRow = ForumChapter.Instance.CreateObject() as ForumRow;
                curRow.CreationTime = IxsafenDateTime.CurrentTime;
            }
            curRow.Body = Body;
            // The row is linked to the card's first object, which is the same key ShowView filters
            // on.
            curRow["ForumObjectId"] = Objects[0];
            if (curRow.IsNew)
            {
                curRow.Create(false);
                // New rows go to the front, which keeps Rows newest first without reloading.
                Rows.Insert(0, curRow);
            }
            else
            {
                curRow.Save(false);
            }

            // Resetting curRow and the editor makes the next Send a new message.
            curRow = null;
            newMessageControl.MessageText = "";
            ReloadForum();
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            // Discards the editor text and any edit in progress without touching the database.
            newMessageControl.MessageText = "";
            curRow = null;
        }

    }


}
