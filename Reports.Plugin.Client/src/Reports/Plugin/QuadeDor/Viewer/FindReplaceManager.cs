using System;
using System.Collections.Generic;
using QuadeDor.Designer;
using QuadeDor.Items;

namespace Reports.Plugin.QuadeDor.Viewer
{
    /// <summary>
    /// Finds a text in the items of the document a viewer shows and selects the next item that holds it.
    /// </summary>
    public class FindReplaceManager
    {
        private static List<string> historyFind = new List<string>();

        public FindReplaceManager(DocumentItemControl docControl)
        {
            DocumentControl = docControl;
        }

        public static List<string> HistoryFind
        {
            get { return historyFind; }
        }

        public DocumentItemControl DocumentControl { get; set; }

        public string FindWhat { get; set; }

        public bool MatchCase { get; set; }

        /// <summary>
        /// Selects the next text item after the current selection whose text holds FindWhat, starting over at the top; returns it, or null.
        /// </summary>
        public BaseTextItem Find()
        {
            if (string.IsNullOrEmpty(FindWhat) || DocumentControl == null || DocumentControl.Document == null) return null;
            historyFind.Remove(FindWhat);
            historyFind.Insert(0, FindWhat);

            var texts = new List<BaseTextItem>();
            foreach (BaseItem item in DocumentControl.Document.AllChilds)
                if (item is BaseTextItem) texts.Add((BaseTextItem)item);
            int start = 0;
            if (DocumentControl.Selected.Count > 0)
                start = texts.IndexOf(DocumentControl.Selected[0] as BaseTextItem) + 1;
            var comparison = MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            for (int i = 0; i < texts.Count; i++)
            {
                BaseTextItem t = texts[(start + i) % texts.Count];
                if (t.Text != null && t.Text.IndexOf(FindWhat, comparison) >= 0)
                {
                    DocumentControl.SetSelected(new BaseItemsList { t }, true);
                    DocumentControl.Refresh();
                    return t;
                }
            }
            return null;
        }
    }
}
