/*
 * Adjusts an imported object tree before it is saved. BeforeSave first runs the update script's
 * BeforeSave hook and then processes the children depth-first. Next it dissolves an Sb/Det node
 * whose Description matches its Sb/Det parent's by moving that node's children up a level. For a
 * Zakaz it then either flags the descendants with PrSetAsParent or calls CreateCloneProducts,
 * which walks down to product nodes and appends flagged deep copies of their children. The
 * script's BeforeSave1 hook runs last, after every change.
 */
using System;
using System.Collections.Generic;
using Calculation.Service;
using Calculation.Database.Service;
using Calculation;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Скрипт для импорта объектов из 1С в Производство
    /// </summary>
    public partial class DObjectImportFrom1CToPr : Calculation.Database.Service.Import.DObjectImportBase
    {

        public override void BeforeSave(DObject obj)
        {
            base.BeforeSave(obj);
            updateScript.ExecuteMethod("BeforeSave", new object[] { obj });
            // Очистка данных для сборочных едениц в составе детали
            int cnt = obj.Childs.Count;
            // Children are processed first, so merging happens bottom-up. A child that dissolves
            // itself changes this node's child count. For a non-root node the loop then restarts
            // at index 0 (i = -1 before the increment), so the grandchildren that were moved up
            // are visited too.
            for (int i = 0; i < obj.Childs.Count; i++)
            {
                BeforeSave(obj.Childs[i]);
                // Если сборочный чертеж вставлялли в составе детали, согласно выгрузки, и удаляем первый слой
                if ((obj.Childs.Count != cnt) && (obj.Parent != null))
                {
                    cnt = obj.Childs.Count;
                    i = -1;
                }
            }

            string objectType = Convert.ToString(obj.GetValue("ObjectType"));
            //Очищаем сборочные единицы внылаженные в составе детали
            if (obj.Parent != null)
            {
                string parentObjectType = Convert.ToString(obj.Parent.GetValue("ObjectType"));
                if (((objectType == "Sb") || (objectType == "Det")) && ((parentObjectType == "Sb") || (parentObjectType == "Det")))
                {
                    string description = Convert.ToString(obj.GetValue("Description"));
                    string parentDescription = Convert.ToString(obj.Parent.GetValue("Description"));
                    if (description == parentDescription)
                        if ((description != null) && (description.Trim() != string.Empty))
                        {
                            DObject objParent = obj.Parent;
                            objParent.RemoveChild(obj);
                            // Quantities multiply through the removed level: obj with Kolvo 2 and
                            // a child with Kolvo 3 leaves that child with Kolvo 6 under the
                            // parent.
                            foreach (DObject dob in obj.Childs)
                            {                               
                                if (dob.HasValue("Kolvo"))
                                {
                                    double kolvo = ((dynamic)dob).Kolvo * ((dynamic)obj).Kolvo;
                                    ((dynamic)dob).Kolvo = kolvo;
                                }
                                objParent.AddChild(dob);
                            }
                            // After taking in the children, the parent is typed Det whatever its
                            // type was before.
                            objParent.SetValue("ObjectType", "Det");
                        }
                }
            }

            // Реорганизация деталей в заказе, если для изделия(заготовки) есть сборочный чертеж обновления заготовки не делаем
            if (objectType == "Zakaz")
            {
                bool isUpdateCap = false;
                //Подтверждение обновления заготовки
                if (obj.HasValue("UpdateIzdelie"))
                    isUpdateCap = Convert.ToBoolean(obj.GetValue("UpdateIzdelie"));

                // если есть сборочный чертеж заготовки не делаем
                foreach (DObject childObject in obj.Childs)
                {
                    string childObjectType = Convert.ToString(childObject.GetValue("ObjectType"));
                    // Only the first Sb or Det direct child gets UpdateChapter false, because the
                    // break ends the scan there.
                    if ((childObjectType == "Sb") || (childObjectType == "Det"))
                    {
                        childObject.SetValue("UpdateChapter", false);
                        isUpdateCap = true;
                        break;
                    }
                }
                // Cloning happens only when UpdateIzdelie was absent or false and no direct child
                // is Sb or Det.
                if (!isUpdateCap)
                    CreateCloneProducts(obj);
                else
                {
                    obj.SetValue("UpdateIzdelie", true);
                    List<DObject> objs = DObject.GetAll(obj);
                    // The order itself is taken out of the list, so only the other objects
                    // returned by GetAll receive PrSetAsParent.
                    objs.Remove(obj);
                    foreach (DObject so in objs)
                    {
                        so.SetValue("PrSetAsParent", true);
                    }
                }
                   
              }
            updateScript.ExecuteMethod("BeforeSave1", new object[] { obj });
            }

        void CreateCloneProducts(DObject obj)
        {
            string objectType = Convert.ToString(obj.GetValue("ObjectType"));
            bool IsProduct = false;
            // A Zakaz is treated as a product when FileType1 is GARVAREN.
            if ((objectType == "Zakaz") && (obj.GetValue("FileType1") != null) && 
                    (Convert.ToString(obj.GetValue("FileType1")) == "GARVAREN"))
            {
                IsProduct = true;
            }
            if (((objectType == "Product")||(objectType == "ProductUsluga"))||IsProduct )
            {
                // Clones are gathered in items and appended after the loop, so obj.Childs is not
                // changed while it is being enumerated.
                List<DObject> items = new List<DObject>();
                foreach (DObject childObject in obj.Childs)
                {
                    DObject childClone = childObject.Clone(true);
                    List<DObject> childObjects = DObject.GetAll(childClone);
                    foreach (DObject so in childObjects)
                    {
                        so.SetValue("PrSetAsParent", true);
                    }
                    childClone.Parent = obj;
                    childClone.SetValue("PrSetAsParent", true);
                    items.Add(childClone);
                }
                // Each product ends up with its original children followed by one flagged deep
                // copy of each.
                obj.Childs.AddRange(items);
            }
            else
                foreach (DObject childObject in obj.Childs)
                {
                    // Non-product nodes are searched recursively. The recursion stops at the first
                    // product level, so products nested under a product are not cloned on their
                    // own.
                    CreateCloneProducts(childObject);
                }
        }
    }
}
