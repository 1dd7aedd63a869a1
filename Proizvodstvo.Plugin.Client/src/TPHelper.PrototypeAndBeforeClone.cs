/*
 * Adds checks used when cloning rows: it detects a set Prototype link, stops cloning route rows
 * that another user holds in update mode, and writes properties while leaving system-flagged ones
 * unchanged.
 */
using Calculation.Database;
using System;

using Calculation.Database.Service;
using Calculation.Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class TPHelper
    {
        partial class TPCloneHelper : CloneHelper
        {
            public bool HasPrototype(Row row)
            {

                bool hasPrototype = false;

                // Rows whose element has no Prototype property return false without reading the
                // link.
                if (row.ChapterElement.Properties["Prototype"] != null)
                {
                    hasPrototype = row.GetLinkValue("Prototype") != Guid.Empty;
                }
                return hasPrototype;
            }
           
            public override void BeforeCreateClone(Row BaseRow, Row ParentObject)
            {

                var row = BaseRow as Row;


                if (row.ChapterElement.Type == "TechMarshrut" && updateMode)
                {

                    // A UserId of 0 passes, as does a row held by the current user; the check is
                    // skipped entirely when the parent has the LoadedWithUsers flag.
                    if (row.UserId != 0 && row.UserId != User.CurrentUser.Id && !ParentObject.FlagExist(ObjectFlags.LoadedWithUsers))
                    {
                        var message = $"Маршрут обработки {row.Caption} взят на редактирование другим пользователем";
                        throw new NotifyException(message);
                    }

                }
                base.BeforeCreateClone(BaseRow, ParentObject);
            }

            public void SetProperty(IElementWithProperties elem, string name, object value)
            {
                if (elem is Row)
                {
                    var row = elem as Row;
                }

                // System-flagged properties are skipped silently, with no error.
                if (!elem.PropertyFlagExist(name, Calculation.Database.PropertyFlags.System)) elem[name] = value;
            }


        }

    }
}
