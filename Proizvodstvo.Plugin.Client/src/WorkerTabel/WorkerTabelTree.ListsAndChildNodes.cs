using Calculation.Controls;
using Calculation.Database;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    /// <summary>
    /// Класс представляющий таблицу-дерево объектов
    /// </summary>
    public partial class WorkerTabelTree : Calculation.Controls.ObjectLinkTree
    {
        /// <summary>
        /// Список всех Подразделений
        /// </summary>
        public ObjectBaseList Podrazds { get; set; }

        /// <summary>
        /// Список всех Участоков
        /// </summary>
        public ObjectBaseList Uchastki { get; set; }

        /// <summary>
        /// Список всех Рабочих мест
        /// </summary>
        public ObjectBaseList RabMesta { get; set; }

        /// <summary>
        /// Список Выбранных Участков
        /// </summary>
        public ObjectBaseList SelectedUchastoks { get; set; }

        /// <summary>
        /// Отображать ли объекты с пустым инвентаризационным номером
        /// </summary>
        public bool ShowEmptyInvNomer { get; set; }

        /// <summary>
        /// Получить дочерние элементы для <paramref name="node"/>.
        /// </summary>
        protected override System.Collections.IList GetChildNodes(object node)
        {
            // Если узел корень, то вывод всех объектов группы.
            if (node.Equals(0))
            {
                // Podrazds, Uchastki and RabMesta must be set before a node is expanded, because
                // enumerating a null list throws.
                var objectsList = new ObjectBaseList();
                // Without selected sections, the root shows every department plus the workplaces
                // that belong to no section. With a selection, it shows a flat list of the
                // workplaces in the selected sections, and departments and sections are left out.
                if(SelectedUchastoks == null || SelectedUchastoks.Count == 0)
                {
                    objectsList.AddRange(Podrazds);
                    foreach (dynamic o in RabMesta)
                    {
                        // Workplaces without a section are added here without the inventory number
                        // check, so they appear even when ShowEmptyInvNomer is false.
                        if (o.Uchastok == null) objectsList.Add(o);
                    }
                }
                else
                {
                    // The inventory number check only treats "" as empty, so a workplace whose
                    // InvNomer is null passes it.
                    foreach (dynamic o in RabMesta)
                    {
                        // Если условие выбора истинно, то добавляем объект в выбранные.
                        if (SelectedUchastoks.Contains(o.Uchastok) && (o.InvNomer != "" || ShowEmptyInvNomer))
                        {
                            objectsList.Add(o);
                        }
                    }
                }
                return objectsList;
            }
            // Иначе если узел из объектов выбранных свойств, то фильтруем объекты по выбранным узлам.
            else if (node is Row)
            {
                Row objSelected = node as Row;
                // Only department and section rows get children here. Their children come from the
                // full Uchastki and RabMesta lists, matched through the Podrazd or Uchastok
                // property.
                if (objSelected.ChapterElement.Type == "Podrazd")
                {
                    var objectsList = new ObjectBaseList();
                    foreach (dynamic o in Uchastki)
                    {
                        // Если условие выбора истинно, то добавляем объект в выбранные.
                        if (ObjectBase.IsEquals(o.Podrazd, objSelected))
                        {
                            objectsList.Add(o);
                        }
                    }
                    return objectsList;
                }
                else if (objSelected.ChapterElement.Type == "Uchastok")
                {
                    var objectsList = new ObjectBaseList();
                    foreach (dynamic o in RabMesta)
                    {
                        // Если условие выбора истинно, то добавляем объект в выбранные.
                        if (ObjectBase.IsEquals(o.Uchastok, objSelected) && (o.InvNomer != "" || ShowEmptyInvNomer))
                        {
                            objectsList.Add(o);
                        }
                    }
                    return objectsList;
                }
                else
                {
                    // Rows of any other type, such as workplaces, are expanded by the base tree.
                    return base.GetChildNodes(node);
                }
            }
            else
            {
                // Nodes that are neither the root nor a Row are also expanded by the base tree.
                return base.GetChildNodes(node);
            }
        }

    }

}
