using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Items;

namespace QuadeDor
{
    /// <summary>
    /// Lets the user tick items of a document in its tree; Execute returns the ticked items, or null when cancelled.
    /// </summary>
    public class SelectItemsForm : Form
    {
        private TreeView tree = new TreeView();

        public SelectItemsForm(DocumentItem document)
        {
            Text = "Выбор элементов";
            ClientSize = new Size(360, 420);
            tree.CheckBoxes = true;
            tree.SetBounds(8, 8, 344, 370);
            tree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            ok.SetBounds(196, 388, 75, 23);
            cancel.SetBounds(277, 388, 75, 23);
            Controls.AddRange(new Control[] { tree, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            if (document != null) tree.Nodes.Add(CreateNode(document));
            tree.ExpandAll();
        }

        private static TreeNode CreateNode(BaseItem item)
        {
            var node = new TreeNode(item.ToString()) { Tag = item };
            foreach (BaseItem child in item.Items) node.Nodes.Add(CreateNode(child));
            return node;
        }

        public BaseItemsList CheckedItems
        {
            get
            {
                var list = new BaseItemsList();
                AddChecked(tree.Nodes, list);
                return list;
            }
        }

        private static void AddChecked(TreeNodeCollection nodes, BaseItemsList list)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked) list.Add((BaseItem)node.Tag);
                AddChecked(node.Nodes, list);
            }
        }

        public static BaseItemsList Execute(DocumentItem document)
        {
            using (var form = new SelectItemsForm(document))
                return form.ShowDialog() == DialogResult.OK ? form.CheckedItems : null;
        }
    }
}
