using System.Collections.Generic;
using Calculation.Database;

namespace Controls.Selections
{
    /// <summary> Устанавливает флаги доп. действий с выделениями </summary>
    public class SelectionAvailableActions
    {
        /// <summary>
        /// The comparisons a selection condition may use on a property of the row, by the
        /// property's type: text gets the string matches, numbers and dates the ordering, links
        /// and chapters membership. An unknown property allows only equality.
        /// </summary>
        public static List<RelationalOperators> GetOperators(Row row, string propertyName)
        {
            List<RelationalOperators> ops = new List<RelationalOperators>();
            ops.Add(RelationalOperators.Equal);
            ops.Add(RelationalOperators.NotEqual);

            PropertyTemplate prop = row != null && row.ChapterElement != null ? row.ChapterElement.Properties[propertyName] : null;
            if (prop == null)
                return ops;

            switch (prop.Type)
            {
                case PropertyType.String:
                    ops.Add(RelationalOperators.StartString);
                    ops.Add(RelationalOperators.EndString);
                    ops.Add(RelationalOperators.Substring);
                    ops.Add(RelationalOperators.NotStartString);
                    ops.Add(RelationalOperators.NotEndString);
                    ops.Add(RelationalOperators.NotSubstring);
                    break;
                case PropertyType.Integer:
                case PropertyType.Long:
                case PropertyType.Double:
                case PropertyType.Date:
                case PropertyType.DateTime:
                case PropertyType.Time:
                case PropertyType.TimeSpan:
                    ops.Add(RelationalOperators.Less);
                    ops.Add(RelationalOperators.LessOrEqual);
                    ops.Add(RelationalOperators.Greater);
                    ops.Add(RelationalOperators.GreaterOrEqual);
                    ops.Add(RelationalOperators.Between);
                    break;
                case PropertyType.Link:
                case PropertyType.ProductLink:
                case PropertyType.LinkList:
                case PropertyType.Enum:
                case PropertyType.BaseChapter:
                    ops.Add(RelationalOperators.In);
                    break;
            }
            return ops;
        }
    }
}
