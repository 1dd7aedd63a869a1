// Stands in for DevExpress.XtraBars.ShortcutItemClickEventArgs: a bar item about to be clicked through its shortcut; a handler may cancel.
using System.ComponentModel;

namespace DevExpress.XtraBars
{
    public class ShortcutItemClickEventArgs : CancelEventArgs
    {
        public ShortcutItemClickEventArgs(BarItem item, BarShortcut shortcut)
        {
            Item = item;
            Shortcut = shortcut;
        }

        public BarItem Item { get; }

        public BarShortcut Shortcut { get; }
    }
}
