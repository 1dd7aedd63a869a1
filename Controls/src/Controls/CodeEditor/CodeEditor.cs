/*
 * Hosts a WPF syntax editor inside a WinForms user control, next to a tree of configuration
 * chapters and their property templates, and adds a context menu of reference and file commands
 * run through a CommandHelper. Object references stored in code as `new RefToObject(...)._Object`
 * expressions are shown in the editor as delimited captions instead. RefreshText builds two
 * dictionaries, caption to reference and expression to caption. SetTextToEditor fills them when
 * text is loaded, and GetTextFromEditor uses them to turn captions back into expressions. Setting
 * OverrideType fills the completion list with overridable methods; picking one inserts an override
 * stub and re-indents the whole text with UpdateIdents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using System.Reflection;
using Alneza.SdiCodeEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using System.ComponentModel;
using Calculation.Service;
using DevExpress.XtraBars;
using Calculation.Database;
using Calculation.Controls.Dialogs;
using Calculation.Interfaces;
using Service;
using System.Text.RegularExpressions;
using System.IO;
using Calculation.BaseControls;

using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Searching;

namespace Calculation.Controls.CodeEditor
{
    public partial class CodeEditor : UserControl, IFind, ICommandManager
    {
        /// <summary>
        /// Closing delimiter of a reference caption (backtick then double quote); the caption
        /// regexes embed it unescaped, which works because neither character is special in a regex.
        /// MainControl gets a copy only when a CodeEditor is constructed.
        /// </summary>
        public static string LinkCharE = "`\"";
        /// <summary>
        /// Opening delimiter of a reference caption (double quote then backtick), so a caption
        /// looks like "`Name`" and reads as a string literal in the code.
        /// </summary>
        public static string LinkCharS = "\"`";

        /// <summary>
        /// Created in the constructor from this control, popupMenu and barManager; it builds the
        /// popup items and asks this control's ICommandManager members whether to show or run each
        /// command.
        /// </summary>
        private CommandHelper ch;
        /// <summary>
        /// Maps a caption, delimiters included, to the RefToObject it stands for; the reference's
        /// Text holds the full expression, which GetTextFromEditor writes back in place of the
        /// caption.
        /// </summary>
        private Dictionary<string, RefToObject> referencesToObjs = new Dictionary<string, RefToObject>();
        /// <summary>
        /// Maps a full reference expression to the caption chosen for it, so the same expression
        /// gets the same caption each time RefreshText runs without a reload.
        /// </summary>
        private Dictionary<string, string> referenceCaptions = new Dictionary<string, string>();

        /// <summary>
        /// Per-line state used by UpdateIdents: whether the line is an if/else header, the number
        /// of tabs it gets, whether it starts with an opening or closing brace, and whether its
        /// opening brace has already been paired.
        /// </summary>
        private class IndentStruct
        {
            private bool ifStatement = false;
            private int indent = 0;
            private BracketType openBracket = BracketType.None;
            /// <summary>
            /// Set on an opening-brace line once a later closing-brace line pairs with it, so
            /// FindPrevOpenBracket skips it and finds the next enclosing block instead.
            /// </summary>
            private bool closed = false;

            public IndentStruct()
            {
            }

            public bool IfStatement
            {
                get
                {
                    return ifStatement;
                }
                set
                {
                    ifStatement = value;
                }
            }

            public int Indent
            {
                get
                {
                    return indent;
                }
                set
                {
                    indent = value;
                }
            }

            public BracketType OpenBracket
            {
                get
                {
                    return openBracket;
                }
                set
                {
                    openBracket = value;
                }
            }

            public bool Closed
            {
                get
                {
                    return closed;
                }
                set
                {
                    closed = value;
                }
            }

        }

        /// <summary>
        /// Type whose overridable methods fill the completion list; the OverrideType setter stores
        /// it here and rebuilds that list at once.
        /// </summary>
        private System.Type overrideType;

        public CodeEditor()
        {
            InitializeComponent();
            MainControl editor = new MainControl();
            elementHost1.Child = editor;
            // Snippets are embedded resources found by manifest name, so each name here must be
            // the namespace prefix plus the file name exactly as embedded.
            string prefix = "Calculation.Controls.CodeEditor.Snippets.";
            var names = new List<string>();
            names.Add(prefix + "while.snippet");
            names.Add(prefix + "switch.snippet");
            names.Add(prefix + "if.snippet");
            names.Add(prefix + "for.snippet");
            names.Add(prefix + "forr.snippet");
            names.Add(prefix + "foreach.snippet");
            names.Add(prefix + "try.snippet");
            names.Add(prefix + "tryf.snippet");
            names.Add(prefix + "using.snippet");
            var strm = this.GetType().Assembly.GetManifestResourceStream(names[0]);
            CodeEditorControl.SetSnippets(this.GetType().Assembly, names.ToArray());
            // A context-menu request from the hosted editor is routed to ShowContextMenu, which
            // shows the DevExpress popup rather than a WPF menu.
            editor.ExecuteContextMenu = ShowContextMenu;
            MainControl.LinkCharS = LinkCharS;
            MainControl.LinkCharE = LinkCharE;
            ch = new CommandHelper(this, null, popupMenu, barManager);
            // Registers the four context commands by name; Execute and Status below switch on
            // these same strings, so a rename must be made in all three places.
            ch.AddCommand("AddRef", "Вставить ссылку на объект", null, false, null, true, null, false, null, this);
            ch.AddCommand("DeleteRef", "Удалить ссылку на объект", null, false, null, true, null, false, null, this);
            ch.AddCommand("RefCard", "Карточка ссылки", null, false, null, true, null, false, null, this);
            ch.AddCommand("AddFile", "Загрузить файл в строку", null, false, null, true, null, false, null, this);
        }

        /// <summary>
        /// Rebuilds the popup's items through the command helper, so Status runs again and the
        /// reference commands appear only when the caret is on a caption, then shows the menu at
        /// the mouse's screen position.
        /// </summary>
        private void ShowContextMenu()
        {
            ch.FillContextMenu(null);
            popupMenu.ShowPopup(Control.MousePosition);
        }

        public ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor Editor
        {
            get { return (elementHost1.Child as MainControl).Editor; }
        }

        public MainControl CodeEditorControl
        {
            get { return elementHost1.Child as MainControl; }
        }

        /// <summary>
        /// Rebuilds the tree from the active part's chapters. A new ImageList is assigned before
        /// the old one is disposed, so the tree never points at a disposed list.
        /// </summary>
        public void UpdateTree()
        {
            customTreeView1.Nodes.Clear();
            var oldImageList = customTreeView1.ImageList;
            customTreeView1.ImageList = new ImageList();
            if (oldImageList != null) oldImageList.Dispose();
            // Sorting happens inside the recursive overload, so the chapter lists of the active
            // configuration are reordered in place by this call.
            UpdateTree(Part.ActivePart.Config.AllChapters, customTreeView1.Root);
            customTreeView1.RebuildTree();
            customTreeView1.Refresh();
        }

        /// <summary>
        /// Adds one node per child of chap, labelled "Caption - Type" and tagged with the child,
        /// then recurses into it. A ChapterElement also gets one node per PropertyTemplate, added
        /// before the nested chapter nodes. The ISubChapter check is on the parent, so none of an
        /// ISubChapter's children are shown or descended into.
        /// </summary>
        private void UpdateTree(BaseChapter chap, IxsafenTreeNode parent)
        {
            chap.Chapters.Sort();
            for (int i = 0; i < chap.Count; i++)
            {
                var subChapter = chap[i];
                
                if (!(chap is ISubChapter))
                {
                    string str = chap[i].Caption;
                    str += " - " + chap[i].Type;

                    IxsafenTreeNode node = new IxsafenTreeNode(str, chap[i].Type);
                    if (chap[i].Image != null)
                    {
                        node.Image = chap[i].Image as Image;
                    }
                    node.Tag = chap[i];
                    parent.Nodes.Add(node);

                    if (subChapter is ChapterElement)
                    {
                        foreach (PropertyTemplate t in (subChapter as ChapterElement).Properties)
                        {
                            // Property nodes are given image index -1 and are tagged with the
                            // template itself; the mouse handler reads that tag to insert the
                            // property's name.
                            var n = new IxsafenTreeNode(t.ToString(), -1);
                            n.Tag = t;
                            node.Nodes.Add(n);
                        }
                    }
                    UpdateTree(chap[i], node);
                }
            }
        }

        public void UpdateIdents()
        {
            // The view and caret positions are saved before the text is replaced and restored
            // afterwards. They are line and character positions, so the caret keeps its line, but
            // its column is not adjusted for tabs added or removed.
            var firstPos = Editor.ActiveView.FirstVisiblePosition;
            var curPos = Editor.ActiveView.Selection.StartPosition;

            // Lines are split only on Environment.NewLine; text whose lines end differently comes
            // back as one line, and the loop below leaves it as it is.
            string[] strs = Editor.Document.CurrentSnapshot.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            IndentStruct[] indents = new IndentStruct[strs.Length];
            indents[0] = new IndentStruct();
            for (int i = 1; i < strs.Length; i++)
            {
                indents[i] = new IndentStruct();
                var indentsstruct = indents[i];
                // Every tab in the line is removed, not only leading ones, and leading spaces are
                // trimmed; the new indent is then made only of tabs.
                strs[i] = strs[i].Replace("\t", "");
                strs[i] = strs[i].TrimStart(' ');
                var str = strs[i];
                if (str.StartsWith("{")) { indentsstruct.OpenBracket = BracketType.Open; }
                if (str.StartsWith("}")) { indentsstruct.OpenBracket = BracketType.Close; }
                // An if header is recognised only when the line starts with "if" and ends with
                // ")", and an else header when it ends with ")" or is just "else". The following
                // non-brace line then gets one extra tab.
                if (str.StartsWith("if") && str.EndsWith(")")) { indentsstruct.IfStatement = true; }
                if (str.StartsWith("else") && (str.EndsWith(")") || str.EndsWith("else"))) { indentsstruct.IfStatement = true; }
                var indentsOpened = FindPrevOpenBracket(indents, i);

                // With no unclosed opening brace above, the line stays at indent 0. This also
                // applies to a closing brace that has no match.
                if (indentsOpened != null)
                {
                    if (indentsstruct.OpenBracket == BracketType.None || indentsstruct.OpenBracket == BracketType.Open)
                        indentsstruct.Indent = indentsOpened.Indent + 1;

                    if (indentsstruct.OpenBracket == BracketType.None)
                    {
                        if (i > 0)
                        {
                            if (indents[i - 1].IfStatement) indentsstruct.Indent++;
                        }
                    }
                    if (indentsstruct.OpenBracket == BracketType.Close)
                    {
                        indentsstruct.Indent = indentsOpened.Indent;
                        indentsOpened.Closed = true;
                    }
                }

                var strIndet = new StringBuilder();
                for (int d = 0; d < indentsstruct.Indent; d++)
                {
                    strIndet.Append("\t");
                }
                if (strIndet.Length > 0)
                    strs[i] = strs[i].Insert(0, strIndet.ToString());
            }
            string code = string.Join(Environment.NewLine, strs);
            // Window updates are locked while the whole text is swapped and the view restored, to
            // avoid repainting at each step; passing IntPtr.Zero releases the lock.
            Win32.WinLockWindowUpdate(this.Handle);
            Editor.Text = code;
            Editor.ActiveView.FirstVisiblePosition = firstPos;
            Editor.ActiveView.Selection.StartPosition = curPos;
            Win32.WinLockWindowUpdate(IntPtr.Zero);
        }

        /// <summary>
        /// Walks back from the line before index to the nearest opening-brace line that is not yet
        /// closed, which is the innermost block enclosing the line; returns null at top level.
        /// </summary>
        private IndentStruct FindPrevOpenBracket(IndentStruct[] indents, int index)
        {
            for (int i = index - 1; i >= 0; i--)
            {
                if (!indents[i].Closed && indents[i].OpenBracket == BracketType.Open)
                {
                    return indents[i];
                }
            }
            return null;
        }

        private enum BracketType
        {
            None,
            Open,
            Close
        }

        public enum AppAction
        {
            FileNew,
            FileOpen,
            FileSave,
            FileSaveAsHtml,
            FileSaveAsRtf,
            FilePrint,
            FilePageSetup,
            FilePrintPreview,

            EditCut,
            EditCutAndAppend,
            EditCopy,
            EditCopyAndAppend,
            EditPaste,
            EditDelete,
            EditUndo,
            EditRedo,
            EditFormat,
            EditUsings,
            EditIndent,
            EditOutdent,
            EditConvertTabsToSpaces,
            EditConvertSpacesToTabs,
            EditTabifySelectedLines,
            EditUntabifySelectedLines,
            EditCommentSelection,
            EditUncommentSelection,
            EditMakeLowercase,
            EditMakeUppercase,
            EditToggleCase,
            EditCapitalize,
            EditDeleteHorizontalWhitespace,
            EditTrimTrailingWhitespace,
            EditDeleteLine,
            EditDuplicateLine,
            EditDeleteBlankLines,
            EditTransposeLines,
            EditTransposeWords,
            EditTransposeCharacters,
            EditToggleBookmark,
            EditEnableBookmark,
            EditNextBookmark,
            EditPreviousBookmark,
            EditClearBookmarks,
            EditInsertFile,
            EditListMembers,
            EditParameterInfo,
            EditQuickInfo,
            EditCompleteWord,
            OutliningHideSelection,
            OutliningToggleOutliningExpansion,
            OutliningToggleAllOutlining,
            OutliningStopOutlining,
            OutliningStopHidingCurrent,
            OutliningStartAutomaticOutlining,
            SearchFindReplace,
            ToolsHighlightingStyleEditor,
            ToolsMacrosCancel,
            ToolsMacrosPause,
            ToolsMacrosRecord,
            ToolsMacrosRun,
            ToolsTextStatistics,
            ToolsSpellCheck,
            WindowNoSplits,
            WindowSplitFourWay,
            WindowSplitHorizontally,
            WindowSplitVertically
        }

        /// <summary>
        /// Maps copy, paste, delete, cut, comment and uncomment to the matching edit actions and
        /// runs the chosen action on the active view.
        /// </summary>
        public void ExecuteAppAction(AppAction action)
        {
            EditActionBase ea = new CopyToClipboardAction();
            switch (action)
            {
                case AppAction.EditCopy:
                    ea = new CopyToClipboardAction();
                    break;
                case AppAction.EditPaste:
                    ea = new PasteFromClipboardAction();
                    break;
                case AppAction.EditDelete:
                    ea = new DeleteAction();
                    break;
                case AppAction.EditCut:
                    ea = new CutToClipboardAction();
                    break;
                case AppAction.EditCommentSelection:
                    ea = new CommentLinesAction();
                    break;
                case AppAction.EditUncommentSelection:
                    ea = new UncommentLinesAction();
                    break;
                case AppAction.EditCutAndAppend:
                    break;
                case AppAction.EditCopyAndAppend:
                    break;

                default:
                    break;
            }
            Editor.ActiveView.ExecuteEditAction(ea);
        }

        /// <summary>
        /// Passes the reference assemblies to the hosted editor, leaving out any path that contains
        /// the DevExpress design-time assembly name, then rebuilds the chapter tree.
        /// </summary>
        public void SetDocument(string[] references)
        {
            var refs = new List<string>();
            foreach (var item in references)
            {
                if (!item.Contains("DevExpress.Design.v15.2"))
                    refs.Add(item);
            }
            CodeEditorControl.SetReferences(refs.ToArray());

            UpdateTree();
        }

        private void lbErrors_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            IParseError pe = null;
            if (pe != null)
            {
                Editor.ActiveView.Selection.StartPosition = pe.PositionRange.StartPosition;
                Editor.Focus();
            }
        }

        private void lbErrors_VisibleChanged(object sender, EventArgs e)
        {

        }

        private void customTreeView1_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// On a right click, a chapter node inserts its Type and a property node inserts its Name.
        /// The current selection is deleted first, then the text is inserted at the caret and focus
        /// returns to the editor.
        /// </summary>
        private void customTreeView1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            var node = customTreeView1.GetNodeAt(e.Location);
            if (node != null)
            {
                var chap = node.Tag as BaseChapter;
                if (chap != null)
                {
                    Editor.Document.DeleteText(ActiproSoftware.Text.TextChangeTypes.Delete,Editor.ActiveView.Selection.TextRange);
                    Editor.Document.InsertText(ActiproSoftware.Text.TextChangeTypes.Paste, Editor.Caret.Offset, chap.Type);
                    Editor.Focus();
                }
                
                var prop = node.Tag as PropertyTemplate;
                if (prop != null)
                {
                    Editor.Document.DeleteText(ActiproSoftware.Text.TextChangeTypes.Delete, Editor.ActiveView.Selection.TextRange);
                    Editor.Document.InsertText(ActiproSoftware.Text.TextChangeTypes.Paste, Editor.Caret.Offset, prop.Name);
                    Editor.Focus();
                }
            }
        }


        /// <summary>
        /// Searches forward from offset 0, matching case and whole words, and selects the first
        /// hit. That hit can be any use of the name, not only its declaration. An empty name
        /// returns false without searching.
        /// </summary>
        public bool GoToMethod(string name)
        {
            if (name == string.Empty) return false;
            EditorSearchOptions options = new EditorSearchOptions();
            options.FindText = name;
            options.MatchCase = true;
            options.MatchWholeWord = true;
            options.Scope = EditorSearchScope.Document;
            options.SearchUp = false;
            ISearchResultSet result = Editor.Document.CurrentSnapshot.FindNext(options, 0, false);
            if (result != null && result.Results.Count > 0)
            {
                Editor.ActiveView.Selection.SelectRange(result.Results[0].TextRange);
                return true;
            }
            else return false;
        }

        void IFind.Find(FindOperation oper, IxsafenFindReplaceManager manager)
        {
            // Searching toward the beginning starts from the lower end of the selection, so the
            // text already selected is not found again. Other directions start from the
            // selection's end.
            var pos = manager.SearchDirrection == SearchDirrection.ToBegin
                ? Math.Min(Editor.ActiveView.Selection.TextRange.StartOffset, Editor.ActiveView.Selection.TextRange.EndOffset)
                : Editor.ActiveView.Selection.EndOffset;

            EditorSearchOptions options = new EditorSearchOptions();
            options.FindText = manager.FindWhat;
            options.MatchCase = (manager.MatchCase);
            options.MatchWholeWord = manager.MatchWholeWord;
            options.Scope = EditorSearchScope.Document;
            options.SearchUp = manager.SearchDirrection == SearchDirrection.ToBegin;
            ISearchResultSet result = Editor.Document.CurrentSnapshot.FindNext(options, pos, false);
            bool found = false;
            if (result != null && result.Results.Count > 0)
            {
                Editor.ActiveView.Selection.SelectRange(result.Results[0].TextRange);
                found = true;
            }
            else
            {
                // Only the whole-document mode wraps around: a miss is retried from offset 0. A
                // miss in the other modes goes straight to the not-found message.
                if (manager.SearchDirrection == SearchDirrection.EntireDocSearch)
                {
                    result = Editor.Document.CurrentSnapshot.FindNext(options, 0, false);
                    if (result != null && result.Results.Count > 0)
                    {
                        Editor.ActiveView.Selection.SelectRange(result.Results[0].TextRange);
                        found = true;
                    }
                }
            }
            if (!found)
            {
                IxsafenMessage.ShowInformation("Искомый текст не найден");
            }
        }

        private void popupMenu_BeforePopup(object sender, CancelEventArgs e)
        {

        }

        #region ICommandManager Members

        /// <summary>
        /// Runs the command named by sender and returns true for the four names it handles, false
        /// for any other name.
        /// </summary>
        bool ICommandManager.Execute(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "AddRef":
                    // Only the first object picked in the link dialog is used, and it is inserted
                    // through CreateLink; an empty pick changes nothing.
                    var list = LinkDialog.Execute(Part.ActivePart.Config.AllChapters, false);
                    if (list.Count > 0)
                    {
                        var item = list[0] as ObjectBase;

                        CreateLink(item);
                    }
                    return true;
                case "RefCard":
                    // Relies on Status, which hides this command unless the caret is on a known
                    // caption, so a reference is normally found here.
                    var refTo = GetSelectedRef();
                    var obj = refTo.GetObject();
                    if (obj != null)
                    {
                        CardForm.Execute(obj, false);
                    }
                    else
                        IxsafenMessage.ShowInformation("Объект не найден в системе");
                    return true;
                case "DeleteRef":
                    RemoveSelectedRef();
                    return true;
                case "AddFile":
                    // Reads the chosen file's bytes, Base64-encodes them and inserts them at the
                    // caret wrapped in double quotes, so they form a string literal. Example:
                    // bytes 01 02 03 become "AQID". The selection is not replaced.
                    OpenFileDialog dlg = new OpenFileDialog();
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        using (FileStream file = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read))
                        {
                            MemoryStream memStream = new MemoryStream();
                            file.CopyTo(memStream);
                            var str = "\"" + Convert.ToBase64String(memStream.ToArray()) + "\"";
                            Editor.Document.InsertText(ActiproSoftware.Text.TextChangeTypes.Paste, Editor.Caret.Offset, str);
                        }
                    }
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Sets each reference command's visibility from the caret position each time the menu is
        /// filled. RefCard needs a caption that is known in referencesToObjs, while DeleteRef shows
        /// for any delimited text under the caret.
        /// </summary>
        bool ICommandManager.Status(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "AddRef":
                    return true;
                case "RefCard":
                    sender.Visible = GetSelectedRef() != null;
                    return true;
                case "DeleteRef":
                    sender.Visible = GetSelectedRefCaption() != null;
                    return true;
                default:
                    break;
            }
            return false;
        }

        bool ICommandManager.CanShowInContextMenu(ICommand sender)
        {
            return true;
        }

        /// <summary>
        /// Finds non-greedy matches from the opening to the closing delimiter on the caret's line
        /// and returns the one that strictly surrounds the caret column. Example: in a = "`Foo`";
        /// the match starts at 4 with length 7, so columns 5 to 10 qualify but 4 and 11 do not.
        /// </summary>
        private string GetSelectedRefCaption()
        {
            string res = null;
            string str1 = LinkCharS + ".*?" + LinkCharE;
            var line = Editor.ActiveView.CurrentSnapshot.Lines[Editor.Caret.Position.Line];
            var str = line.Text;
            var matches = Regex.Matches(str, str1);
            foreach (Match match in matches)
            {
                if (match.Index < Editor.Caret.Position.Character && match.Index + match.Length > Editor.Caret.Position.Character)
                {
                    var value = match.Value;
                    res = value;
                }
            }
            return res;
        }

        /// <summary>
        /// Uses the same caret test as GetSelectedRefCaption and, after a yes to the question,
        /// deletes the whole caption with its delimiters. The dictionary entries stay, which does
        /// no harm because GetTextFromEditor only replaces captions still in the text.
        /// </summary>
        private void RemoveSelectedRef()
        {
            string str1 = LinkCharS + ".*?" + LinkCharE;
            var line = Editor.ActiveView.CurrentSnapshot.Lines[Editor.Caret.Position.Line];
            var str = line.Text;
            var matches = Regex.Matches(str, str1);
            foreach (Match match in matches)
            {
                if (match.Index < Editor.Caret.Position.Character && match.Index + match.Length > Editor.Caret.Position.Character)
                {
                    if (IxsafenMessage.ShowQuestion("Удалить ссылку?") == MessageResult.Yes)
                        Editor.Document.DeleteText(ActiproSoftware.Text.TextChangeTypes.Delete, line.StartOffset + match.Index, match.Length);
                }
            }
        }

        /// <summary>
        /// Same caret test as GetSelectedRefCaption, but looks the caption up in referencesToObjs.
        /// It returns null when the caret is on no caption or on one not produced by RefreshText,
        /// for example one typed by hand.
        /// </summary>
        private RefToObject GetSelectedRef()
        {
            RefToObject res = null;
            string str1 = LinkCharS + ".*?" + LinkCharE;
            var line = Editor.ActiveView.CurrentSnapshot.Lines[Editor.Caret.Position.Line];
            var str = line.Text;
            var matches = Regex.Matches(str, str1);
            foreach (Match match in matches)
            {
                if (match.Index < Editor.Caret.Position.Character && match.Index + match.Length > Editor.Caret.Position.Character)
                {
                    var value = match.Value;
                    referencesToObjs.TryGetValue(value, out res);
                }
            }
            return res;
        }

        /// <summary>
        /// Inserts the full reference expression at the caret, then rewrites the whole document so
        /// the new expression appears as its caption. The caret is then placed just after that
        /// caption.
        /// </summary>
        private void CreateLink(ObjectBase obj)
        {
            // Builds the expression in the exact form RefreshText parses: part id, chapter type in
            // quotes, then a Guid constructed from its string form, followed by ._Object.
            string s = string.Format("new RefToObject({0}, \"{1}\", new Guid(\"{2}\"))._Object", obj.PartId.ToString(), obj.Chapter.IChapter.Type, obj.ObjectId.ToString());

            int offset = Editor.Caret.Offset;
            Editor.Document.InsertText(ActiproSoftware.Text.TextChangeTypes.Paste, offset, s);
            // The text read back already shows earlier references as captions, so the new
            // expression is in practice what gets replaced here; already-known expressions keep
            // their captions because no reload is asked for.
            Editor.Document.SetText(RefreshText(GetText()));
            string insertedCaption;
            // Without a caption, the object was not found or parsing failed, so the raw expression
            // stays in the text and the caret moves past its full length instead.
            if (referenceCaptions.TryGetValue(s, out insertedCaption))
                offset += insertedCaption.Length;
            else
                offset += s.Length;
            Editor.Caret.Offset = Math.Min(offset, Editor.Document.CurrentSnapshot.Text.Length);
        }

        /// <summary>
        /// Replaces each `new RefToObject ... _Object` expression with a caption and records both
        /// directions in the dictionaries. A reload clears the dictionaries first. When a match
        /// cannot be parsed, or its object cannot be resolved or looked up, that expression stays
        /// in the text unchanged.
        /// </summary>
        private string RefreshText(string text, bool reload = false)
        {
            string res = text;
            if (reload)
            {
                referencesToObjs.Clear();
                referenceCaptions.Clear();
            }

            string pattern = "new RefToObject.*?_Object";

            MatchCollection matches = Regex.Matches(text, pattern);
            foreach (Match match in matches)
            {
                try
                {
                    string matchStr = match.Value;
                    string rawStr = matchStr;
                    // Captures from just after RefToObject up to the first comma, for example
                    // "(3"; removing the first character leaves "3" for int.Parse.
                    Regex myRegex = new Regex("RefToObject(.*?),");
                    Match myMatch = myRegex.Match(rawStr);


                    string str1 = myMatch.Groups[1].Value;
                    str1 = str1.Remove(0, 1);

                    int objId = int.Parse(str1);


                    // Takes the first double-quoted value that follows a space and ends with a
                    // comma, which is the chapter type in the generated form.
                    myRegex = new Regex(" \"(.*?)\",");
                    myMatch = myRegex.Match(rawStr);
                    str1 = myMatch.Groups[1].Value;

                    string chapterType = str1;

                    // Captures from Guid up to the first dot, for example ("…")), then strips the
                    // quotes and parentheses, leaving only the guid's text.
                    myRegex = new Regex("Guid(.*?)\\.");
                    myMatch = myRegex.Match(rawStr);
                    str1 = myMatch.Groups[1].Value;
                    str1 = str1.Replace("\"", "");
                    str1 = str1.Replace("(", "");
                    str1 = str1.Replace(")", "");
                    System.Guid guid = new Guid(str1);

                    var refToObj = new RefToObject(objId, chapterType, guid);
                    refToObj.Text = matchStr;

                    var obj = refToObj.GetObject();
                    var caption = " ";
                    if (obj != null)
                    {
                        // An expression seen before keeps its earlier caption, so repeated
                        // refreshes produce the same text.
                        if (referenceCaptions.ContainsKey(matchStr))
                        {
                            caption = referenceCaptions[matchStr];
                        }
                        else
                        {
                            if (obj != null) { caption = obj.Caption; }
                            string baseCaption = caption;
                            caption = LinkCharS + caption + LinkCharE;

                            // When another expression already uses this caption, numbered forms
                            // are tried in order: either one already tied to this expression, or
                            // the first unused one. Example: two different objects named Total
                            // become "`Total`" and "`Total(1)`".
                            if (referencesToObjs.ContainsKey(caption))
                            {
                                if (referencesToObjs[caption].Text != matchStr)
                                {
                                    for (int i = 1; i < 1000; i++)
                                    {
                                        string newCaption = LinkCharS + baseCaption + "(" + i.ToString() + ")" + LinkCharE;
                                        if (referencesToObjs.ContainsKey(newCaption))
                                        {
                                            if (referencesToObjs[newCaption].Text == matchStr)
                                            {
                                                caption = newCaption;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            caption = newCaption;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Both maps must stay in step: referencesToObjs turns a caption back into
                        // the expression, and referenceCaptions keeps expression-to-caption
                        // lookups stable.
                        referenceCaptions[matchStr] = caption;
                        referencesToObjs[caption] = refToObj;
                        // Replace changes every occurrence of the expression, so repeats share one
                        // caption; later matches of the same text take the earlier-caption branch.
                        res = res.Replace(matchStr, caption);
                    }

                }
                catch
                {
                }
            }


            return res;

        }

        /// <summary>
        /// Reloads so that both dictionaries describe only the new text before it is shown.
        /// </summary>
        public void SetTextToEditor(string text)
        {
            text = RefreshText(text, true);
            Editor.Document.SetText(text);
        }

        /// <summary>
        /// Turns captions back into their stored expressions. Captions keep their full delimiters,
        /// and numbered ones put a suffix before the closing pair, so "`Total`" never occurs inside
        /// "`Total(1)`" and the order of replacement does not matter.
        /// </summary>
        public string GetTextFromEditor()
        {
            string res = GetText();
            foreach (var pair in referencesToObjs)
            {
                res = res.Replace(pair.Key, pair.Value.Text);
            }
            return res;
        }

        private string GetText()
        {
            return Editor.Document.CurrentSnapshot.Text;
        }


        public System.Type OverrideType
        {
            get { return overrideType; }
            set { overrideType = value; SetOverrideList(); }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        /// <summary>
        /// Collects two sets of methods: the public instance methods declared on OverrideType
        /// itself, plus the inherited OnClosed, OnClosing and WndProc at any visibility. It keeps
        /// the virtual ones that are not property accessors and gives the editor one completion
        /// item per method. Each item is described by its DescriptionAttribute, or by the method
        /// name when there is none.
        /// </summary>
        private void SetOverrideList()
        {
            List<CompletionItem> items = new List<CompletionItem>();

            MethodInfo[] methodInfos = OverrideType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.InvokeMethod);
            var methodList = new List<MethodInfo>(methodInfos);

            var methodInfosProt = OverrideType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
            foreach (var item in methodInfosProt)
            {
                if (item.Name == "OnClosed" || item.Name == "OnClosing" || item.Name == "WndProc")
                {
                    methodList.Add(item);
                }
            }


            foreach (var info in methodList)
            {
                if (info.IsVirtual && !info.Name.StartsWith("get_") && !info.Name.StartsWith("set_"))
                {
                    string descr = info.Name;
                    var attrbs = info.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attrbs.Length != 0)
                    {
                        var descrAttr = attrbs[0] as DescriptionAttribute;
                        descr = descrAttr.Description;
                    }
                    // Each item's tag carries the MethodInfo and ExecuteInsertItem as its
                    // callback, so choosing the item inserts that method's override stub.
                    CompletionItem item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem(info.Name,
                    new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.MethodPublic),
                    new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.DirectContentProvider(descr),
                    null,
                    null,
                    new MainControl.CompletionTag() { Delegate = ExecuteInsertItem, Tag = info });

                    items.Add(item);
                }
            }
            (elementHost1.Child as MainControl).CompletitionItems = items;
        }

        /// <summary>
        /// Builds an override stub from the method's signature that calls the base method. Example:
        /// protected void OnClosed(EventArgs e) becomes "protected override void OnClosed(EventArgs
        /// e)", then "{", "base.OnClosed(e);", "}". A method with a return value gets "return
        /// base...". Parameter types use their short names, and any method that is not public is
        /// written as protected.
        /// </summary>
        private bool ExecuteInsertItem(ICompletionItem item)
        {
            MethodInfo info = (item.Tag as MainControl.CompletionTag).Tag as MethodInfo;
            string name = item.Text;
            string res = "";
            string param = "";
            string paramnames = "";

            var pars = info.GetParameters();
            for (int i = 0; i < pars.Length; i++)
            {
                param = param + pars[i].ParameterType.Name+" "+ pars[i].Name;
                paramnames += pars[i].Name;
                if (i != pars.Length - 1)
                {
                    param += ", ";
                    paramnames += ", ";
                }
            }

            string str = info.ReturnType.ToGenericTypeString();
            string overMod = "public";
            if (!info.IsPublic) overMod = "protected";
            string descr = string.Format("{3} override {2} {0}({1})", name, param, str, overMod);
            res += descr;
            res += Environment.NewLine;
            res += "{";
            res += Environment.NewLine;
            if (info.ReturnType==typeof(void))
            { 
                res += string.Format("base.{0}({1});", name, paramnames);
            }
            else
            {
                res += string.Format("return base.{0}({1});", name, paramnames);
            }
            res += Environment.NewLine;
            res += "}";
            // The primitive type names come out of reflection as Void, Int32 and Double; these
            // three are changed to their C# keywords, and other types keep their reflection names.
            res = res.Replace("Void", "void");
            res = res.Replace("Int32", "int");
            res = res.Replace("Double", "double");

            // Deletes from the caret back to the line start, removing what was typed to open the
            // completion, before inserting the stub at the caret.
            Editor.ActiveView.Selection.SelectToLineStart();
            Editor.ActiveView.DeleteSelectedText(TextChangeTypes.Delete);

            Editor.Document.InsertText(ActiproSoftware.Text.TextChangeTypes.Paste, Editor.Caret.Offset, res);
            // The stub is inserted without indentation, so the whole document is re-indented
            // afterwards to fit it into the surrounding blocks.
            this.UpdateIdents();
            return true;
        }
        #endregion

    }
}
