/*
 * Gives formula scripts a helper object with sums over an element's links or child rows,
 * coefficient lookup and property lookups through links. The aggregates start from the element
 * given at construction and find the target chapter by name in that row's Part. FromEditor turns
 * the editor's two-character tokens into calls on an object named sh and appends a line assigning
 * the script's res to Result. ToEditor strips that line and turns the calls back into tokens.
 */
using System;
using System.Collections.Generic;

namespace Calculation.Database
{
    // Objects for dynamically created script objects
    public class ScriptHelper
    {
        Part Part;
        IElementWithProperties elem;

        public ScriptHelper(IElementWithProperties elem, Part part)
        {
            this.elem = elem;
            this.Part = part;
        }

        // Sum of field rows
        public double SumChild(string chapterName, string propertyName)
        {
            Row row = elem as Row;
            double result = 0;
            if (row != null)
            {
                Chapter ch = row.Part.FindChapter(chapterName) as Chapter;
                foreach (Link link in row.Links)
                    if (!link.Deleted && !link.FlagExist(LinkFlags.Hidden) && link.ChildRow != null && link.ObjectId != Guid.Empty)
                        if (link.ChildRow.Chapter.IsSubchapterOf(ch))
                        {
                            // Нужно add сумму, только если свойство link.ChildRow содержит
                            // double или int.
                            object obj = (link.ChildRow as Row)[propertyName];
                            if (obj is double)
                                result += (double)obj;

                            if (obj is int)
                                result += (int)obj;
                        }
            }

            return result;


        }

        #region SumRows
        // Sum of field chapter Row
        public double SumRows(string chapterName, string propertyName)
        {
            Row row = elem as Row;
            double result = 0;


            if (row != null)
            {
                Chapter ch = row.Part.FindChapter(chapterName) as Chapter;
                foreach (Row childRow in row.ChildRows)
                    if (!childRow.Deleted && childRow.Chapter.IsSubchapterOf(ch))
                    {
                        object obj = childRow[propertyName];
                        result += Convert.ToDouble(obj);
                    }
            }

            return result;


        }
        #endregion

        /// <summary>
        /// The filter the link sums apply: the link is not deleted, not hidden, has a child row and
        /// has a non-empty ObjectId.
        /// </summary>
        public static bool CanUse(Link link)
        {
            return !link.Deleted && !link.FlagExist(LinkFlags.Hidden) && link.ChildRow != null && link.ObjectId != System.Guid.Empty;
        }
        #region Sum
        /// <summary>
        /// Works like SumChild but reads the property from the link itself rather than from its
        /// child row. It throws when a matching link has no value for the property and skips values
        /// that are not double or int.
        /// </summary>
        public double Sum(string chapterName, string propertyName)
        {
            Row row = elem as Row;
            double result = 0;


            if (row != null)
            {
                Chapter ch = row.Part.FindChapter(chapterName) as Chapter;
                foreach (Link link in row.Links)
                    if (!link.Deleted && !link.FlagExist(LinkFlags.Hidden) && link.ChildRow != null && link.ObjectId != System.Guid.Empty)
                        if (link.ChildRow.Chapter.IsSubchapterOf(ch))
                        {
                            // Нужно add сумму, только если свойство содержит
                            // double или int.

                            object obj = link[propertyName];

                            if (obj == null)
                                throw new Exception(string.Format("Свойство '{0}' у раздела '{1}' не найдено", propertyName, ch.Caption));

                            if (obj is double)
                                result += (double)obj;

                            if (obj is int)
                                result += (int)obj;
                        }
            }

            return result;
        }
        #endregion

        #region RoundUp
        /// <summary>
        /// Rounds half up by adding 0.5 and flooring: 2.5 gives 3, 2.4 gives 2, and -2.5 gives -2.
        /// </summary>
        public int RoundUp(double value)
        {
            bool roundup = true;

            if (roundup)
                return (int)Math.Floor(value + 0.5);
            else
                return (int)Math.Ceiling(value - 0.5);
        }
        #endregion

        #region Coef
        /// <summary>
        /// Looks the coefficient up on CalculateHelper's active object, not on this helper's
        /// element, and throws when the name is not found.
        /// </summary>
        public double Coef(string name)
        {
            Coefficient coef = null;
            coef = (CalculateHelper.Instance.ActiveObject as ICoefficients).Coefficients.FindByName(name);

            if (coef == null)
            {
                throw new Exception("Не найден коэффициент '" + name + "'");
            }

            return Convert.ToDouble(coef.Value);
        }
        #endregion

        #region ChildRowValue
        /// <summary>
        /// Requires the element to be a Link; returns the child row's property, or null when the
        /// child is not a Row.
        /// </summary>
        public object ChildRowValue(string propName)
        {
            Link lnk = elem as Link;
            if (lnk.ChildRow is Row)
                return (lnk.ChildRow as Row)[propName];
            else
                return null;
        }
        #endregion

        #region PropertyValue
        /// <summary>
        /// A two-step lookup: reads propName from the element and, when that value has properties
        /// of its own, reads prop_PropertyName from it. Any miss gives null.
        /// </summary>
        public object PropertyValue(string propName, string prop_PropertyName)
        {
            object obj = elem[propName];
            if (obj != null)
            {
                if (obj is IElementWithProperties)
                {
                    IElementWithProperties iP = obj as IElementWithProperties;
                    object buf = iP[prop_PropertyName];
                    if (buf != null)
                    {
                        return buf;
                    }
                }
            }

            return null;
        }
        #endregion

        #region RowValue
        /// <summary>
        /// Requires the element to be a Link whose Row is a Row; reads the property from that
        /// owning row.
        /// </summary>
        public object RowValue(string propName)
        {
            Link lnk = elem as Link;
            return (lnk.Row as Row)[propName];
        }
        #endregion

        /// <summary>
        /// Set by the line FromEditor appends to each script; starts as a boxed 0.
        /// </summary>
        object result = 0;
        public object Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }

        }

        // For FormulaEditor
        public static string FromEditor(string s)
        {
            if (s != null && s != "")
            {
                s = s.Replace("!^", "sh.RoundUp");
                s = s.Replace("!~", "sh.RoundDown");
                s = s.Replace("!!", "sh.Sum");
                s = s.Replace("!&", "sh.SumRows");
                s = s.Replace("!$", "sh.Coef");
                s = s.Replace("!#", "sh.ChildRowValue");
                s = s.Replace("!@", "sh.RowValue");

                s = s.Replace("!%", "sh.PropertyValue");


                List<string> rows = new List<string>(s.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None));
                rows.Add("sh.Result = res;");
                s = String.Join(Environment.NewLine, rows.ToArray());

                return s;
            }
            else
                return s;
        }
        /// <summary>
        /// Removes only the first line exactly equal to the appended result line. SumRows is
        /// replaced before Sum because sh.Sum is a prefix of sh.SumRows; in the other order
        /// sh.SumRows(...) would become !!Rows(...).
        /// </summary>
        public static string ToEditor(string s)
        {
            if (s != null && s != "")
            {
                List<string> rows = new List<string>(s.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None));
                rows.Remove("sh.Result = res;");
                s = String.Join(Environment.NewLine, rows.ToArray());

                s = s.Replace("sh.RoundUp", "!^");
                s = s.Replace("sh.RoundDown", "!~");
                s = s.Replace("sh.SumRows", "!&");
                s = s.Replace("sh.Sum", "!!");
                s = s.Replace("sh.Coef", "!$");
                s = s.Replace("sh.ChildRowValue", "!#");
                s = s.Replace("sh.RowValue", "!@");
                s = s.Replace("sh.PropertyValue", "!%");

                return s;
            }
            else
                return s;
        }
    }
}
