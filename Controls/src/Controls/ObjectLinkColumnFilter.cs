/*
 * Builds the column settings for a link tree. LoadDefaults takes visible fields and column widths
 * from a clone of DefaultFilter when that clone has any visible fields, and otherwise falls back
 * to a single "Caption" column. GetObject turns a Base64 string back into a filter. If the data
 * does not load as this type, it is read as an ObjectColumnFilter and only its visible fields are
 * carried over. On any other failure it logs the error and the decoded text, then returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Service;

namespace Calculation.Controls
{
    public class ObjectLinkColumnFilter : BaseObjectLinkColumnFilter
    {
        public override void LoadDefaults(DBObject obj)
        {
            if (DefaultFilter != null)
            {
                BaseObjectLinkColumnFilter filter = DefaultFilter.Clone() as BaseObjectLinkColumnFilter;
                // A default filter with no visible fields counts as absent, so the single-column
                // fallback below is used instead.
                if (filter.VisibleFields.Count > 0)
                {
                    VisibleFields = filter.VisibleFields;
                    ColumnsWidths = filter.ColumnsWidths;
                    return;
                }
            }
            List<Prop> list = new List<Prop>();
            Prop prop = new Prop("Caption", false);
            list.Add(prop);
            // The width is keyed by the property's string form, so the key matches the entry added
            // to VisibleFields.
            ColumnsWidths[prop.ToString()] = 1.0;
            VisibleFields = list;
        }

        public override BaseObjectLinkColumnFilter GetObject(string s)
        {
            try
            {
                global::Service.IxsafenStream str = new global::Service.IxsafenStream(Convert.FromBase64String(s));
                ObjectLinkColumnFilter ca = null;
                try
                {
                    ca = (ObjectLinkColumnFilter)global::Service.SerializeHelper.Load(str, typeof(ObjectLinkColumnFilter));
                }
                catch
                {
                    // The fallback reads from the same stream object the failed attempt used. Only
                    // VisibleFields is copied, so column widths keep their defaults.
                    ObjectColumnFilter of = (ObjectColumnFilter)global::Service.SerializeHelper.Load(str, typeof(ObjectColumnFilter));
                    if (of != null)
                    {
                        ca = new ObjectLinkColumnFilter();
                        ca.VisibleFields = of.VisibleFields;
                    }
                }
                return ca;
            }
            catch (Exception e)
            {
                LogManager.Add(GetType() + "  " + e.Message, false);
                try
                {
                    // The string is decoded again so the raw content can be logged. Errors at this
                    // stage are swallowed, so the method still returns null.
                    global::Service.IxsafenStream str = new global::Service.IxsafenStream(Convert.FromBase64String(s));
                    TextReader sr = new StreamReader(str);
                    string ss = sr.ReadToEnd();
                    LogManager.Add(ss, false);
                }
                catch { }            
                return null;
            }
        }
    }
}
