/*
 * Builds link lookups on a Row through dynamic syntax. Reading a member records its name as the
 * table name, and calling a method runs RowExtensions.FindLinks with the stored row. A chain such
 * as x.Table.Method(arg) therefore becomes FindLinks(row, "Table", "Method", arg), while
 * x.Method() with no member read becomes FindLinks(row, "Method", null, null). Multi decides
 * whether the whole LinkList or only its first Link comes back.
 */
using System.Dynamic;
using System.Security.Permissions;

namespace Calculation.Database.Service.RowExtension
{
    class FindLinkExtension : DynamicObject
    {
        /// <summary>
        /// When true, a call returns the whole LinkList; when false, only its first element.
        /// </summary>
        private bool multi = false;
        public bool Multi
        {
            get { return multi; }
            set { multi = value; }
        }

        /// <summary>
        /// Название таблицы.
        /// </summary>
        private string tableName = null;
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        /// <summary>
        /// исходная строка.
        /// </summary>
        private Row row;
        public Row Row
        {
            get { return row; }
            set { row = value; }
        }

        /// <summary>
        /// назначения свойств
        /// </summary>
        /// <param name="binder"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            bool res = base.TryGetMember(binder, out result);
            if (!res)
            {
                // Each member read makes a new object that carries over Multi and Row and leaves
                // this one unchanged. A second read, as in x.A.B, replaces the table name with
                // "B".
                result = new FindLinkExtension()
                {
                    Multi = this.Multi,
                    TableName = binder.Name,
                    Row = this.Row
                };
            }
            // Always succeeds, so any member name can start a lookup chain.
            return true;
        }

        /// <summary>
        /// Вызов процедуры
        /// </summary>
        /// <param name="binder"></param>
        /// <param name="args"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = null;
            LinkList ll = null;

            // After a member read the call needs at least one argument, and only args[0] is passed
            // on; without a table name the arguments are not used.
            if (this.TableName != null)
                ll = RowExtensions.FindLinks(this.Row, this.TableName, binder.Name, args[0]);
            else
                ll = RowExtensions.FindLinks(this.Row, binder.Name, null, null);

            if (Multi)
            {
                result = ll;
            }
            else
                result =  (ll.First as Link);
            return true;
        }
    }
}
