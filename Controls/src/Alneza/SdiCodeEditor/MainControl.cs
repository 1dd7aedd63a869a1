using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace Alneza.SdiCodeEditor
{
  /// <summary>
  /// WPF C# editor hosted by the code editor control: Ctrl+Space lists the snippets and the host's
  /// completion items, a right click asks the host for its context menu, and Backspace or Delete
  /// next to an object link removes the whole link.
  /// </summary>
  public class MainControl : UserControl, IDisposable
  {
    /// <summary>
    /// Marks that open and close an object link in the text; set by the host.
    /// </summary>
    public static string LinkCharS;
    public static string LinkCharE;

    /// <summary>
    /// Tag of a completion item whose choice is handled by Delegate instead of inserting its
    /// text.
    /// </summary>
    public class CompletionTag
    {
      public Func<ICompletionItem, bool> Delegate { get; set; }

      public object Tag { get; set; }
    }

    private SyntaxEditor editor;
    private CSharpProjectAssembly projectAssembly;
    private List<CompletionItem> snippets = new List<CompletionItem>();
    private List<CompletionItem> completitionItems = new List<CompletionItem>();
    private Action executeContextMenu;

    /// <summary>
    /// Starts the parser and the assembly cache shared by all editors; the cache is kept in the
    /// given folder.
    /// </summary>
    public static void Start(string repositoryPath)
    {
      AmbientParseRequestDispatcherProvider.Dispatcher = new ThreadedParseRequestDispatcher();
      AmbientAssemblyRepositoryProvider.Repository = new FileBasedAssemblyRepository(repositoryPath);
    }

    public static void Stop()
    {
      IParseRequestDispatcher dispatcher = AmbientParseRequestDispatcherProvider.Dispatcher;
      AmbientParseRequestDispatcherProvider.Dispatcher = null;
      AmbientAssemblyRepositoryProvider.Repository = null;
      if (dispatcher != null)
        dispatcher.Dispose();
    }

    public MainControl()
    {
      editor = new SyntaxEditor();
      projectAssembly = new CSharpProjectAssembly("SdiCodeEditor");
      projectAssembly.AssemblyReferences.AddMsCorLib();
      CSharpSyntaxLanguage language = new CSharpSyntaxLanguage();
      language.RegisterProjectAssembly(projectAssembly);
      editor.Document.Language = language;
      editor.PreviewMouseRightButtonUp += Editor_PreviewMouseRightButtonUp;
      editor.PreviewKeyDown += Editor_PreviewKeyDown;
      Content = editor;
    }

    public SyntaxEditor Editor
    {
      get { return editor; }
    }

    public Action ExecuteContextMenu
    {
      get { return executeContextMenu; }
      set { executeContextMenu = value; }
    }

    public List<CompletionItem> CompletitionItems
    {
      get { return completitionItems; }
      set { completitionItems = value ?? new List<CompletionItem>(); }
    }

    /// <summary>
    /// Assemblies whose types the C# language resolves, besides mscorlib.
    /// </summary>
    public void SetReferences(string[] paths)
    {
      projectAssembly.AssemblyReferences.Clear();
      projectAssembly.AssemblyReferences.AddMsCorLib();
      foreach (string path in paths)
        projectAssembly.AssemblyReferences.AddFrom(path);
    }

    /// <summary>
    /// Loads code snippets (Visual Studio .snippet files) from resources of the assembly; names
    /// without a resource are skipped.
    /// </summary>
    public void SetSnippets(Assembly assembly, string[] names)
    {
      snippets.Clear();
      foreach (string name in names)
      {
        Stream stream = assembly.GetManifestResourceStream(name);
        if (stream == null)
          continue;
        using (stream)
        {
          XmlDocument doc = new XmlDocument();
          doc.Load(stream);
          XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
          ns.AddNamespace("s", doc.DocumentElement.NamespaceURI);
          foreach (XmlNode snippet in doc.SelectNodes("//s:CodeSnippet", ns))
          {
            XmlNode shortcut = snippet.SelectSingleNode("s:Header/s:Shortcut", ns);
            XmlNode title = snippet.SelectSingleNode("s:Header/s:Title", ns);
            XmlNode code = snippet.SelectSingleNode("s:Snippet/s:Code", ns);
            if (shortcut == null || code == null)
              continue;
            string text = code.InnerText;
            foreach (XmlNode literal in snippet.SelectNodes("s:Snippet/s:Declarations/s:Literal", ns))
            {
              XmlNode id = literal.SelectSingleNode("s:ID", ns);
              XmlNode def = literal.SelectSingleNode("s:Default", ns);
              if (id != null)
                text = text.Replace("$" + id.InnerText + "$", def != null ? def.InnerText : "");
            }
            text = text.Replace("$end$", "").Replace("$selected$", "");
            snippets.Add(new CompletionItem(shortcut.InnerText, null,
              new DirectContentProvider(title != null ? title.InnerText : shortcut.InnerText), null, null,
              new CompletionTag() { Delegate = InsertSnippet, Tag = text }));
          }
        }
      }
    }

    private bool InsertSnippet(ICompletionItem item)
    {
      string text = (item.Tag as CompletionTag).Tag as string;
      editor.Document.InsertText(TextChangeTypes.Paste, editor.Caret.Offset, text);
      return true;
    }

    private void Editor_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (executeContextMenu != null)
      {
        executeContextMenu();
        e.Handled = true;
      }
    }

    private void Editor_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Space && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
      {
        ShowCompletion();
        e.Handled = true;
      }
      else if (e.Key == Key.Back || e.Key == Key.Delete)
        e.Handled = DeleteLinkAtCaret(e.Key == Key.Back);
    }

    private void ShowCompletion()
    {
      CompletionSession session = new CompletionSession();
      foreach (CompletionItem item in snippets)
        session.Items.Add(item);
      foreach (CompletionItem item in completitionItems)
        session.Items.Add(item);
      session.Committed += Session_Committed;
      session.Open(editor.ActiveView);
    }

    private void Session_Committed(object sender, EventArgs e)
    {
      ICompletionItem item = (sender as CompletionSession).Selection;
      CompletionTag tag = item.Tag as CompletionTag;
      if (tag != null && tag.Delegate != null)
      {
        tag.Delegate(item);
        return;
      }
      CompletionItem full = item as CompletionItem;
      string text = (full != null ? full.AutoCompletePreText : null) + item.Text;
      editor.Document.InsertText(TextChangeTypes.Paste, editor.Caret.Offset, text);
      if (full != null && !string.IsNullOrEmpty(full.AutoCompletePostText))
      {
        int offset = editor.Caret.Offset;
        editor.Document.InsertText(TextChangeTypes.Paste, offset, full.AutoCompletePostText);
        editor.Caret.Offset = offset;
      }
    }

    /// <summary>
    /// A link is removed as a whole when the caret is inside it, or just after it for Backspace,
    /// or just before it for Delete, so that no half of a link caption stays in the text.
    /// </summary>
    private bool DeleteLinkAtCaret(bool back)
    {
      if (string.IsNullOrEmpty(LinkCharS) || string.IsNullOrEmpty(LinkCharE))
        return false;
      ITextSnapshotLine line = editor.ActiveView.CurrentSnapshot.Lines[editor.Caret.Position.Line];
      int caret = editor.Caret.Position.Character;
      string pattern = Regex.Escape(LinkCharS) + ".*?" + Regex.Escape(LinkCharE);
      foreach (Match match in Regex.Matches(line.Text, pattern))
      {
        int end = match.Index + match.Length;
        bool inside = caret > match.Index && caret < end;
        if (inside || (back && caret == end) || (!back && caret == match.Index))
        {
          editor.Document.DeleteText(TextChangeTypes.Delete, line.StartOffset + match.Index, match.Length);
          return true;
        }
      }
      return false;
    }

    public void Dispose()
    {
      editor.PreviewMouseRightButtonUp -= Editor_PreviewMouseRightButtonUp;
      editor.PreviewKeyDown -= Editor_PreviewKeyDown;
      executeContextMenu = null;
      Content = null;
    }
  }
}
