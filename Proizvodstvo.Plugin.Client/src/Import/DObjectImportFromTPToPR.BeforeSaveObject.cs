/*
 * Before an imported tree is saved, each object runs the base step and then processes its children
 * first, through this recursive BeforeSave. A Sb or Det whose nonblank Description equals that of
 * its Sb or Det parent is dissolved, and its children move up to the parent with their quantities
 * multiplied. For a Zakaz whose children are all Sb or Det, the subtree is flagged PrSetAsParent.
 * For any other Zakaz, CreateCloneProducts appends flagged deep clones of each product's children.
 */
namespace Proizvodstvo.Plugin.Client.Import
{
  using Calculation.Service;
  using System;
  using System.Collections.Generic;

    public partial class DObjectImportFromTPToPR : Calculation.Database.Service.Import.DObjectImportBase
    {
        public override void BeforeSave(DObject obj)
        {
            base.BeforeSave(obj);

           int iChilds=  obj.Childs.Count;
           
           // A child's own BeforeSave can remove it from this list and add its children here,
           // which shifts the indices. When the count changes and this object has a parent, the
           // scan restarts at index 0 and re-runs earlier children; without a parent it simply
           // moves on.
           for (int z = 0; z < obj.Childs.Count; z++)
           {
                BeforeSave(obj.Childs[z]);
                
                if (obj.Childs.Count== iChilds)
                    continue;

          if(obj.Parent!=null)
               
                 {
                    iChilds = obj.Childs.Count;
                    z = -1;
                      continue;
                }
            }//for
            string st = Convert.ToString( obj.GetValue("ObjectType"));

         if (obj.Parent != null)
            {
                string sts = Convert.ToString(obj.Parent.GetValue("ObjectType"));

                if ((st == "Sb" || st == "Det") && (sts == "Sb" || sts == "Det"))
                {
                    string sDesc1 = Convert.ToString(obj.GetValue("Description"));
                    string sDesc2 = Convert.ToString(obj.Parent.GetValue("Description"));

                    if (sDesc1 == sDesc2 && sDesc1!=null && sDesc1.Trim()!=string.Empty)
                    {
                        DObject parent1 = obj.Parent;
                        
                        parent1.RemoveChild(obj);

                        foreach (DObject doT in obj.Childs)
                        {
                            if(doT.HasValue("Kolvo"))
                                ((dynamic)doT).Kolvo = (double)(((dynamic)doT).Kolvo * ((dynamic)obj).Kolvo);

                            parent1.AddChild(doT);
                        }

                        parent1.SetValue("ObjectType", "Det");
                    
                    }//if
                }//if
            }

            if (st == "Zakaz")
            {
                // byError stays true when every child is Sb or Det, and also when the order has no
                // children.
                bool byError = true;
                foreach (DObject child in obj.Childs)
                {
                    string st1 = Convert.ToString(child.GetValue("ObjectType"));
                    if (st1 != "Sb" && st1 != "Det")
                    {
                        byError = false;
                        break;
                    }
                   }

                if (!byError)
                    CreateCloneProducts(obj);
                else
                {
                    obj.SetValue("UpdateIzdelie", true);
                    List<DObject> lstOLD = DObject.GetAll(obj);
                    // The order itself is taken out of the list, so only the other objects get
                    // PrSetAsParent.
                    lstOLD.Remove(obj);
                    foreach (DObject doT in lstOLD)
                    {
                        doT.SetValue("PrSetAsParent", true);
                    }
                }
            }
        }

        // Создает клонированные объекты, все дерево кроме заказов и пр
        private void CreateCloneProducts(DObject obj)
        {
            string st = Convert.ToString(obj.GetValue("ObjectType"));
            bool byTPM = false;

            // An order from an "GARVAREN" file is treated as a product, so its own children are cloned.
            if (st == "Zakaz" && obj.GetValue("FileType1") != null && Convert.ToString(obj.GetValue("FileType1")) == "GARVAREN")
            {
                byTPM = true;
            }

            // Above a product the method only recurses. At a product it clones instead of
            // descending, so products nested inside it are not visited.
            if (st == "Product" || st == "ProductUsluga" || byTPM)
            {
                List<DObject> lstNew = new List<DObject>();
                foreach (DObject doTemp in obj.Childs)
                {
                    DObject clone = doTemp.Clone(true);
                    foreach (DObject doT in DObject.GetAll(clone))
                    {
                        doT.SetValue("PrSetAsParent", true);
                    }
                    clone.Parent = obj;
                    clone.SetValue("PrSetAsParent", true);
                    lstNew.Add(clone);
                }

                // Clones are collected first and appended after the loop, because adding to Childs
                // inside the foreach would change the collection being enumerated. Each child then
                // appears twice: the unflagged original and its flagged clone.
                obj.Childs.AddRange(lstNew);
            }
            else
            {
                foreach (DObject doTemp in obj.Childs)
                {
                    CreateCloneProducts(doTemp);
                }
            }
        }
    }
}
