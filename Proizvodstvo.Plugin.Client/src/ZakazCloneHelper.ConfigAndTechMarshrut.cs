/*
 * Prepares an order copy of a product tree and finds matching entries in the order configuration
 * tree. Before cloning, BeforeCreateClone walks the rows through BeforeCreateClone1. That walk
 * gives uncooperated products without a technology route a default one and records an error for
 * each route held for editing. Any error aborts the copy with a single exception; otherwise base
 * cloning proceeds. The private finders search ConfigData depth-first, each by its own key: a
 * folder's Tag, its Row, or the link GetConfigLink returns.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Service;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    ///     Класс помошник для копирования объектов и связей
    /// </summary>
    public partial class ZakazCloneHelper : CloneHelper
    {
        #region Приватные методы

            /// <summary>
            ///     Поиск связи в конфигурации заказа по связи изделия
            /// </summary>
            private Link FindConfigLink(Link link, Row configRow)
            {
                // Depth-first: each folder is tested before its children, so the first match in
                // that order wins, and null means no folder in the subtree carries the link.
                if (configRow == null) return null;
                foreach (dynamic folder in configRow.ChildRows)
                {
                    if ((folder.Tag == link))
                    {
                        return (Link)folder.Tag;
                    }
                    Link configLink = FindConfigLink(link, folder);
                    if (configLink != null) return configLink;
                }
                return null;
            }

            /// <summary>
            ///     Поиск строки конфигураци по строке изделия
            /// </summary>
            private Row FindConfigRow(Row row)
            {
                // With no configuration loaded there is nothing to search, so null is returned
                // without walking.
                if (ConfigData == null) return null;
                return FindConfigRow(row, ConfigData);
            }

            /// <summary>
            ///     Поиск строки конфигураци по строке изделия
            /// </summary>
            private Row FindConfigRow(Row row, Row configRow)
            {
                if (configRow == null) return null;
                foreach (dynamic folder in configRow.ChildRows)
                {
                    // Matches on the folder's Row; the recursion below finishes a folder's whole
                    // subtree before moving to its next sibling.
                    if ((folder.Row == row))
                    {
                        return folder;
                    }
                    Row configRow1 = FindConfigRow(row, folder);
                    if (configRow1 != null) return configRow1;
                }
                return null;
            }

            /// <summary>
            ///     Поиск строки конфигураци по связи изделия
            /// </summary>
            private Row FindConfigRowByIzdelie(Link izdelieLink)
            {
                if (ConfigData == null) return null;
                return FindConfigRowByIzdelie(izdelieLink, ConfigData);
            }

            /// <summary>
            ///     Поиск строки конфигураци по связи изделия
            /// </summary>
            private Row FindConfigRowByIzdelie(Link izdelieLink, Row configRow)
            {
                foreach (dynamic folder in configRow.ChildRows)
                {
                    // The key compared is whatever GetConfigLink yields for the folder, not its
                    // Tag as in FindConfigLink.
                    Link link = GetConfigLink(folder);
                    if (link == izdelieLink)
                    {
                        return folder;
                    }
                    Row configRow1 = FindConfigRowByIzdelie(izdelieLink, folder);
                    if (configRow1 != null) return configRow1;
                }
                return null;
            }

            #endregion

        #region Переопределенные методы

            /// <summary>
            ///     Проверка перед копированием
            /// </summary>
            public override void BeforeCreateClone(Row BaseRow, Row ParentObject)
            {
                // Only a product root triggers the check; other rows go straight to the base.
                if (BaseRow.ChapterElement.Type == "Izdelie")
                {
                    List<string> errors = new List<string>();
                    // Link is null because the root is not reached through a link; errors are
                    // gathered over the whole tree so every held route is reported before failing.
                    BeforeCreateClone1(BaseRow, null, ParentObject, ref errors);
                    if (errors.Count > 0) throw new NotifyException("Не удалось выполнить операцию, дополнительные ошибки смотрите в окне вывода");
                }
                // Reached only when no errors were collected, since the throw above leaves the
                // method.
                base.BeforeCreateClone(BaseRow, ParentObject);
            }

            #endregion

        private Row DefaulTechMarshrut
        {
            get { return defaulTechMarshrut; }
            set
            {
                // Null is stored as Row.Empty, so after the first assignment the getter no longer
                // returns null and the coefficient lookup in BeforeCreateClone1 is not repeated
                // even when no default is configured.
                if (value == null) value = Row.Empty;
                defaulTechMarshrut = value;
            }
        }

        /// <summary>
        /// Visits the row and, recursively, every row reachable through its own links, changing
        /// products in place and appending messages to errors.
        /// </summary>
        public void BeforeCreateClone1(Row row, Link link, Row ParentObject, ref List<string> errors)
        {
            if (row.ChapterElement.Type == "Izdelie")
            {
                // если ТМО не назначен, то назначаем его по умолчанию, но только если ТМО не кооперированный
                if (!((dynamic)row).Cooperated && row.OwnLinks.FindChapterLinks("TechMarshrut").Count == 0)
                {
                    if (DefaulTechMarshrut == null)
                    {
                        DefaulTechMarshrut = Part.ActivePart.Coefficients["DefaultTechMarshrut"] as Row;
                    }
                    // An empty default, as stored when the coefficient is missing, adds no link.
                    if (!ObjectBase.IsEmpty(DefaulTechMarshrut))
                    {
                        var lnk = row.AddLink(DefaulTechMarshrut);
                        lnk.IsChanged = lnk.IsNew = false;
                        lnk.SetFlag(LinkFlags.SyncLink);
                    }
                }
            }
            if (row.ChapterElement.Type == "TechMarshrut")
            {
                // если ТМО находится на редактировании
                if (row.UserId != 0 && !ParentObject.FlagExist(ObjectFlags.FromParent))
                {
                    string errorStr = "Маршрут обработки " + row.Caption + " взят на редактирование";
                    errors.Add(errorStr);
                    API.PrintError(errorStr, "Добавление в заказ", row);
                }
            }
            // Every own link is followed regardless of chapter, so routes and nested products
            // below the root are checked too.
            foreach (Link childLink in row.OwnLinks)
            {
                BeforeCreateClone1(childLink.ChildRow as Row, childLink, ParentObject, ref errors);
            }
        }

    }
}
