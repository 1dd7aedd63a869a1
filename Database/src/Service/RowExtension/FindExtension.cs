/*
 * A dynamic wrapper over a Row: reading any member that the object does not define looks up a row
 * by that member's name through RowExtensions.FindRow, so obj.Name yields the Row that was found.
 */
using System.Dynamic;
using System.Security.Permissions;

namespace Calculation.Database.Service.RowExtension
{
    /// <summary>
    /// Интерфейс для рефлексии
    /// </summary>
    class FindExtension : DynamicObject
    {
        /// <summary>
        /// строка
        /// </summary>
        private Row row;
        public Row Row
        {
            get { return row; }
            set { row = value; }
        }

        /// <summary>
        /// Определяет свойство
        /// </summary>
        /// <param name="binder"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Only names the base class cannot resolve reach FindRow. Success is always reported,
            // so an unknown name never raises a binder error and result is whatever FindRow
            // returned.
            bool res = base.TryGetMember(binder, out result);
            if (!res)
            {
                Row r = RowExtensions.FindRow(this.Row, binder.Name);
                result = r;
            }
            return true;
        }

    }
}
