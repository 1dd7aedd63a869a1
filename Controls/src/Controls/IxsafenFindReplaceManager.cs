using System.Collections.Generic;

namespace Calculation.Controls
{
    /// <summary>
    /// Holds the find/replace settings of a find dialog and runs them on the control that
    /// implements IFind. The history of searched texts is shared by all dialogs.
    /// </summary>
    public class IxsafenFindReplaceManager
    {
        private static List<string> historyFind = new List<string>();
        private IFind find;

        public bool Initialized;
        public string FindWhat;
        public string ReplaceWith;
        public bool MatchCase;
        public bool MatchWholeWord;
        public SearchDirrection SearchDirrection = SearchDirrection.ToEnd;

        public IxsafenFindReplaceManager(IFind find)
        {
            this.find = find;
        }

        public static List<string> HistoryFind
        {
            get { return historyFind; }
        }

        public void Find()
        {
            AddHistory();
            find.Find(FindOperation.Find, this);
        }

        public void ReplaceAll()
        {
            AddHistory();
            find.Find(FindOperation.ReplaceAll, this);
        }

        private void AddHistory()
        {
            if (string.IsNullOrEmpty(FindWhat)) return;
            historyFind.Remove(FindWhat);
            historyFind.Insert(0, FindWhat);
        }
    }
}
