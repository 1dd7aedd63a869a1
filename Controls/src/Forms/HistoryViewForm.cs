using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Database;

namespace Calculation.Forms
{
    /// <summary>
    /// Document window with the history of an object: all its versions and its deleted versions,
    /// ordered by HistoryViewComparer.
    /// </summary>
    public class HistoryViewForm : IxsafenToolWindow
    {
        private IxsafenDataGridView Grid;
        private ObjectBase currentObject;

        public HistoryViewForm(BaseForm form)
            : base(form)
        {
            Grid = new IxsafenDataGridView();
            Grid.Dock = DockStyle.Fill;
            Controls.Add(Grid);
            Grid.BringToFront();
            Text = "История изменений";
        }

        public ObjectBase CurrentObject
        {
            get { return currentObject; }
            set
            {
                currentObject = value;
                if (currentObject == null)
                {
                    Grid.RowSource = null;
                    return;
                }
                Text = "История изменений '" + currentObject.Caption + "'";
                ObjectBaseList cur = DatabaseHelper.Connector.LoadRows(currentObject.ObjectId, 0, ObjectType.AllVersions, currentObject.Chapter);
                ObjectBaseList deleted = DatabaseHelper.Connector.LoadRows(currentObject.ProductId, currentObject.VersionId, currentObject.Part.Id, 0, ObjectType.DeletedOnly, currentObject.Chapter);
                cur.AddRange(deleted);
                cur.Sort(new HistoryViewComparer());
                Grid.RowSource = cur;
            }
        }

        /// <summary>
        /// Versions of the same kind go by CreationTime, earliest first; deleted versions go
        /// before the others.
        /// </summary>
        public class HistoryViewComparer : IComparer<DBObject>
        {
            public int Compare(DBObject x, DBObject y)
            {
                ObjectBase o1 = x as ObjectBase;
                ObjectBase o2 = y as ObjectBase;
                if (o1.ObjectType == o2.ObjectType)
                    return o1.CreationTime.CompareTo(o2.CreationTime);
                if (o1.Deleted) return -1;
                if (o2.Deleted) return 1;
                return 0;
            }
        }
    }
}
