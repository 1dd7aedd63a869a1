/*
 * Builds a display list of change-history entries for one object. It fetches the object's history
 * table through the IHistory service and can keep only the rows for one property. Each kept row
 * fills a DataList entry with date, user caption, change text and connection. Property-change rows
 * also get captioned change text and old and new values converted through FieldChange.
 */
using System;

using Calculation.Interfaces;
using System.Data;

namespace Calculation.Database.Service
{
    public class ClientHistoryService
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static ClientHistoryService instance;
        public static ClientHistoryService Instance
        {
            get
            {
                if (instance == null)
                    instance = new ClientHistoryService();

                return instance;
            }
        }

        /// <summary>
        /// With propertyName null every row is returned. Otherwise only rows whose ChangeType is
        /// "ChangeProperty_" followed by exactly that name are kept, so rows without that prefix
        /// are dropped.
        /// </summary>
        public DataList GetHistory(ObjectBase obj, string propertyName = null)
        {
            IHistory service = DatabaseHelper.Connector.GetService<IHistory>();

            DataTable his = service.GetHistory(obj.ObjectId);

            DataList historyList = new DataList();

            foreach (DataRow row in his.Rows)
            {
                string s = Convert.ToString(row["ChangeType"]);
                string property = null;
                if (!string.IsNullOrEmpty(s))
                {
                    if (s.StartsWith("ChangeProperty_"))
                    {
                        property = s.Replace("ChangeProperty_", "");

                        // The "_F" suffix is stripped only when no filter is given. A filter of
                        // "Price" therefore does not match "Price_F" rows, which must be asked for
                        // as "Price_F".
                        if (propertyName == null && property.EndsWith("_F"))
                        {
                            property = property.Replace("_F", "");
                        }
                    }
                }
                if (propertyName != null)
                {
                    if (propertyName != property)
                        continue;
                }

                dynamic k = historyList.AddNew();

                k.Date = row["ChangeDate"];

                // UserId is converted with Convert.ToInt32, and when no user matches, User is left
                // unset.
                DBObject user = DataSchema.Instance.AllUsers.FindById(Convert.ToInt32(row["UserId"]));
                if (user != null)
                {
                    k.User = user.Caption;
                }
                k.Change = row["ChangeText"];
                k.Connection = row["Connection"];
                if (!string.IsNullOrEmpty(s))
                {
                    if (s.StartsWith("ChangeProperty_"))
                    {
                        // Recomputed from the raw ChangeType, so here property keeps any "_F"
                        // suffix even when it was stripped above.
                        property = s.Replace("ChangeProperty_", "");

                        PropertyTemplate template = (obj as IElementWithProperties).PropertiesTemplates[property];

                        // For an "_F" property the template is looked up by the base name, while
                        // the replacement and value conversions below still receive the suffixed
                        // name.
                        if (property.EndsWith("_F"))
                        {
                            template = (obj as IElementWithProperties).PropertiesTemplates[property.Replace("_F", "")];
                        }

                        // Without a template the entry keeps the raw change text and gets no old
                        // or new value fields.
                        if (template != null) {
                            // Swaps the internal property name in the change text for the
                            // template's caption.
                            k.Change = k.Change.Replace(property, template.Caption);

                            k.OldValueText = FieldChange.GetViewValue(obj as IElementWithProperties, property, Convert.ToString(row["OldValue"]));
                            k.NewValueText = FieldChange.GetViewValue(obj as IElementWithProperties, property, Convert.ToString(row["NewValue"]));

                            k.OldValue = FieldChange.GetValue(obj as IElementWithProperties, property, Convert.ToString(row["OldValue"]));
                            k.NewValue = FieldChange.GetValue(obj as IElementWithProperties, property, Convert.ToString(row["NewValue"]));
                        }
                    }
                }
            }

            return historyList;
        }
    }
}
