/*
 * Searches a tree list for cell text and selects the match. FindReplaceManager stores search
 * options and a history list shared by all instances. Its Find method runs a
 * TreeListOperationFindNodes over every node, with the options taken from the manager passed in.
 * The operation starts comparing only after the selected node and stops iterating once it finds a
 * match. Find then selects and focuses that node or shows a message. TestLinkTree is a virtual
 * tree whose callbacks give each node three children and the same cell text in one fixed-width
 * column.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Service;
using Calculation.BaseControls;
using DevExpress.XtraTreeList.Nodes.Operations;
using Calculation.Database;
using DevExpress.XtraEditors;

namespace Calculation.Controls.DataGrid
{
  public class FindReplaceManager : IFind
  {
    /// <summary>
    /// Handed to the operation as Col, but the text comparison reads the tree's focused column.
    /// </summary>
    internal TreeListColumn Column;
    private BaseLinkTree docControl;
    private string findWhat;
    private string replaceWith;
    private string[] possibleSearchPlaces;
    private int selectedSearchPlace;
    private bool matchCase = false;//учитывать регистр
    private bool matchWholeWord = false;//только слово целиком
    private SearchDirrection searchDirrection;
    private bool initialized = false;
    public FindReplaceManager(BaseLinkTree docControl)
    {
      SelectedSearchPlace = 0;
      this.SearchDirrection = SearchDirrection.ToEnd;
      this.docControl = docControl;
    }
    /// <summary>
    /// Static, so every manager shares and can replace the same history list; Find does not touch
    /// it.
    /// </summary>
    private static List<String> historyFind = new List<string>();

    public static List<string> HistoryFind
    {
      get { return FindReplaceManager.historyFind; }
      set { FindReplaceManager.historyFind = value; }
    }
    public bool Initialized
    {
      get { return initialized; }
      set { initialized = value; }
    }
    public BaseLinkTree DocumentControl
    {
      get { return docControl; }
      set { docControl = value; }
    }
    #region IFind Members

    public string FindWhat
    {
      get { return findWhat; }
      set { findWhat = value; }
    }

    public string ReplaceWith
    {
      get { return replaceWith; }
      set { replaceWith = value; }
    }

    public string[] PossibleSearchPlaces
    {
      get { return possibleSearchPlaces; }
      set { possibleSearchPlaces = value; }
    }

    public int SelectedSearchPlace
    {
      get { return selectedSearchPlace; }
      set { selectedSearchPlace = value; }
    }

    internal SearchDirrection SearchDirrection
    {
      get { return searchDirrection; }
      set { searchDirrection = value; }
    }
    public bool MatchCase
    {
      get { return matchCase; }
      set { matchCase = value; }
    }
    public bool MatchWholeWord
    {
      get { return matchWholeWord; }
      set { matchWholeWord = value; }
    }
    #endregion
    /// <summary>
    /// The search text, case and whole-word options come from the manager argument, not from this
    /// instance's properties. BeginUpdate and EndUpdate are paired through finally, so a failed
    /// search still ends the update.
    /// </summary>
    public void Find(FindOperation oper,IxsafenFindReplaceManager manager)
    {
      TreeListNode result = null;
        DocumentControl.BeginUpdate();
      try
      {
        TreeListOperationFindNodes ft = new TreeListOperationFindNodes(true,manager);
        ft.Col = Column;
        DocumentControl.NodesIterator.DoOperation(ft);
        result = ft.Result;
        if (result != null)
        {
          // Replacing the selection with just the match makes the next Find start after it.
          DocumentControl.Selection.Set(new TreeListNode[] { result });
          DocumentControl.FocusedNode = result;
        }
        else
        {
          IxsafenMessage.ShowInformation("Слово не найдено");
        }
      }
        finally
      {
          DocumentControl.EndUpdate();
        DocumentControl.Refresh( );
      }
    }

  }
  /// <summary>
  /// Tree list operation that records each visited node and keeps the first node after the current
  /// selection whose display text matches.
  /// </summary>
  internal class TreeListOperationFindNodes : TreeListOperation
  {
    /// <summary>
    /// Every visited node in iteration order, up to the node where iteration stopped.
    /// </summary>
    List<TreeListNode> nodesCore = new List<TreeListNode>();
    private Object productIDCore;
    private Object countryIDCore;
    private bool isNullCore;

    IxsafenFindReplaceManager manager;
    private bool isCheck = true;

    public TreeListColumn Col
    {
      get { return col; }
      set { col = value; }
    }
    private TreeListColumn col;

    public TreeListNode Result
    {
      get { return result; }
    }
    private TreeListNode result = null;

    public TreeListOperationFindNodes(bool check, IxsafenFindReplaceManager manager)
    {
      this.manager = manager;
      isCheck = check;
    }
    bool startSearch = false;
    public override void Execute(TreeListNode node)
    {
      var tree = node.TreeList;
      bool res = node.Expanded;
      // Expands the node before recording it, then restores its original expanded state.
      node.Expanded = true;
      nodesCore.Add(node);//во первых записываем какие узлы есть
      node.Expanded = res;
      // The selected node only switches searching on and is never tested itself. Example: with
      // nodes A, B, C and B selected, A is skipped, B starts the search and C is compared. With no
      // selection, the first node starts the search untested.
      if (startSearch)
      {
        String text = node.GetDisplayText(tree.FocusedColumn);
        string s_find = manager.FindWhat;
       
        // Case-insensitive matching compares upper-cased copies: "Abc" contains "aB" because "ABC"
        // contains "AB".
        if (!manager.MatchCase)
        {
          text = text.ToUpper();
          s_find = s_find.ToUpper();
        }
        // Whole-word mode means the entire cell text must equal the search text, so "cat" matches
        // "cat" but not "cat food".
        if (manager.MatchWholeWord)
        {
          if (text == s_find)
          {
            result = node;
          }
        }
        else
        {
          if (text.Contains(s_find))
          {
            result = node;
          }
        }
      }
      else
      {
        if (tree.Selection.Count == 0 || tree.Selection[0] == node)
        {
          startSearch = true;
        }
      }
    }

    protected bool IsNull
    {
      get { return isNullCore; }
    }

    /// <summary>
    /// Stops the iterator as soon as a match is stored, so the result is the first match in
    /// iteration order.
    /// </summary>
    public override bool CanContinueIteration(TreeListNode node)
    {
      return result == null;
    }

    /// <summary>
    /// Asks the iterator to visit nodes under collapsed parents as well.
    /// </summary>
    public override bool NeedsFullIteration
    {
      get { return true; }
    }

    public List<TreeListNode> Nodes
    {
      get { return nodesCore; }
    }
  }
    /// <summary>
    /// Tree list in virtual mode that supplies children and cell values through its own callbacks.
    /// </summary>
    internal class TestLinkTree : DevExpress.XtraTreeList.TreeList
    {
        public TestLinkTree()
          : base()
        {
            this.VirtualTreeGetChildNodes += new DevExpress.XtraTreeList.VirtualTreeGetChildNodesEventHandler(BaseLinkTree_VirtualTreeGetChildNodes);
            this.VirtualTreeGetCellValue += new DevExpress.XtraTreeList.VirtualTreeGetCellValueEventHandler(BaseLinkTree_VirtualTreeGetCellValue);
            this.VirtualTreeSetCellValue += new DevExpress.XtraTreeList.VirtualTreeSetCellValueEventHandler(BaseLinkTree_VirtualTreeSetCellValue);

            // A non-null data source switches the tree to the virtual callbacks wired above.
            this.DataSource = new object();
            this.CreateTreeColumns();
        }

        void BaseLinkTree_VirtualTreeSetCellValue(object sender, DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo e)
        {
            this.SetCellValue(e);
        }
        protected virtual void SetCellValue(DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo e)
        {
        }
        void BaseLinkTree_VirtualTreeGetCellValue(object sender, DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo e)
        {

            this.GetCellValue(e);
            if (e.CellData == null)
            {
            }

        }
        protected virtual void GetCellValue(DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo e)
        {
            this.GetCellValue1(e);

        }
        void BaseLinkTree_VirtualTreeGetChildNodes(object sender, DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo e)
        {
            this.GetChildNodes(e);

        }
        /// <summary>
        /// Every node returns three children with the value 5, so each expansion adds three more
        /// identical nodes.
        /// </summary>
        protected virtual void GetChildNodes(DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo e)
        {
            List<int> list = new List<int>();
            list.Add(5);
            list.Add(5);
            list.Add(5);
            e.Children = list;
        }

        protected void GetCellValue1(DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo e)
        {

            // Every cell shows the same fixed text.
            e.CellData = "QWERTYU";
        }

        /// <summary>
        /// Rebuilds the data source and columns inside unbound-load and update brackets, closes
        /// them in reverse order, then reloads and repaints.
        /// </summary>
        public virtual void UpdateTree()
        {
            this.BeginUnboundLoad();
            this.BeginUpdate();
            
            this.DataSource = new object();
            this.CreateTreeColumns();
          

            this.EndUpdate();
            this.EndUnboundLoad();
            this.RefreshDataSource();
            this.Refresh();
        }
        protected void CreateTreeColumns()
        {
            // Clears the columns first so repeated calls do not add duplicate columns.
            this.Columns.Clear();

            DevExpress.XtraTreeList.Columns.TreeListColumn boundColumn0 = new DevExpress.XtraTreeList.Columns.TreeListColumn();

            boundColumn0.Name = "treeListColumn1";
            boundColumn0.OptionsColumn.FixedWidth = true;
            boundColumn0.Visible = true;
            boundColumn0.VisibleIndex = 0;
            boundColumn0.Width = 20;

            this.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {boundColumn0});
        }

    }

}
