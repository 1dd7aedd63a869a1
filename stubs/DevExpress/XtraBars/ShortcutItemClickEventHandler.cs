// Stands in for DevExpress.XtraBars.ShortcutItemClickEventHandler: the handler of ShortcutItemClick.

namespace DevExpress.XtraBars
{
    public delegate void ShortcutItemClickEventHandler(object sender, ShortcutItemClickEventArgs e);
}
