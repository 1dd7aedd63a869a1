// Stands in for DevExpress.XtraEditors.Filtering.ShowValueEditorEventArgs: the condition whose value editor is about to be shown; the owner may give another editor.
using System;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Filtering
{
    public class ShowValueEditorEventArgs : EventArgs
    {
        public ShowValueEditorEventArgs(ClauseNode currentNode)
        {
            CurrentNode = currentNode;
        }

        public ClauseNode CurrentNode { get; }

        public RepositoryItem CustomRepositoryItem { get; set; }
    }
}
