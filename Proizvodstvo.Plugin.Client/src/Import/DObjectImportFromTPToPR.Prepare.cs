/*
 * Normalises each object of a tree imported from the old ТП format, then recurses into its
 * children, top down. For one object it fills defaults, trims order names, drops or flattens
 * suborders, wraps a childless service in a generated part, infers a missing type from Code or
 * GroupCode, splits the name into a name and a specifier stored in Description, and settles the
 * part or assembly type from the children. The parent's type is written before its children are
 * visited, so the rule at the "11В" check sees the parent's final type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database.Service;
using Calculation.Database.Service.Import;
using Calculation.Service;
using Service;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.Import
{
  /// <summary>
  /// Имопрт дерева из старого формата ТП
  /// </summary>
  public partial class DObjectImportFromTPToPR : DObjectImportBase
  {
    /// <summary>
    /// Подготовка объектов после импорта
    /// </summary>
    public override void Prepare(DObject obj)
    {
      base.Prepare(obj);

      dynamic o = obj;
      if (obj.GetValue("Kolvo") == null) obj.SetValue("Kolvo", 0);
      if (obj.GetValue("CreationTime") == null) obj.SetValue("CreationTime", IxsafenDateTime.CurrentTime.Date);

      // Convert.ToString turns a missing value into an empty string, so these locals are never
      // null; only ObjectType is mapped back to null, which marks it for inference below.
      string GroupCode = Convert.ToString(obj.GetValue("GroupCode"));
      string Code = Convert.ToString(obj.GetValue("Code"));
      string ObjectType = Convert.ToString(obj.GetValue("ObjectType"));
      if (ObjectType == string.Empty) ObjectType = null;
      if (ObjectType == "Zakaz")
      {
        string Name = Convert.ToString(obj.GetValue("Name"));
        string Description = Convert.ToString(obj.GetValue("Description"));
        // Replace removes every occurrence of the prefix, not only the leading one; Description
        // keeps the full original name when it was empty.
        if (Name.StartsWith("АДН-ПД."))
        {
          string Result = Name.Replace("АДН-ПД.", "");
          obj.SetValue("Name", Result);
          if (string.IsNullOrEmpty(Description)) obj.SetValue("Description", Name);
        }
        if (Name.StartsWith("АДН.ПД-"))
        {
          string Result = Name.Replace("АДН.ПД-", "");
          obj.SetValue("Name", Result);
          if (string.IsNullOrEmpty(Description)) obj.SetValue("Description", Name);
        }
      }
      if (ObjectType == "SubZakaz")
      {
        string Name = Convert.ToString(obj.GetValue("Name"));
        // A suborder named "0" is removed and its subtree is never prepared; any other suborder
        // loses all children, so recursion stops at it.
        if (Name == "0")
        {
          obj.Parent.RemoveChild(obj);
          return;
        }
        else
        {
          obj.Childs.Clear();
        }

      }
      if (ObjectType == "Product" && GroupCode != "000000054")
      {
        ObjectType = "ProductUsluga";
      }
      if (ObjectType == "ProductUsluga")
      {
        //Сделать продукт из услуги
        DObject Det = obj.Childs.Find(x => ((dynamic)x).ObjectType == "Det" || ((dynamic)x).ObjectType == "Sb");
        // When the service has no part or assembly child, a copy of it with quantity 1 and type
        // Det takes over all its children and becomes its only child; the copy is prepared later
        // by the recursive pass.
        if (Det == null)
        {//Если это услуга с простого списка, то у нее нет детей и необходимо скопировать оборудование из услуги
         //Новый продукт из услуги
          Det = obj.Clone(false);
          Det.SetValue("Kolvo", 1);
          Det.SetValue("ObjectType", "Det");
          foreach (DObject o1 in obj.Childs)
          {
            Det.AddChild(o1);
          }
          obj.Childs.Clear();
          obj.AddChild(Det);
        }
      }

      //Тип объекта
      if (ObjectType == null)
      {
        if (Code != null && Code != string.Empty)
        {
          // The checks run in order and later matches win, so "В" beats "А", which beats "Б",
          // which beats "ПФ"; for example, a code "ПФ-В12" yields Pocup.
          if (Code.Contains("ПФ")) ObjectType = "Det";
          if (Code.Contains("Б")) ObjectType = "MaterVs";
          if (Code.Contains("А")) ObjectType = "MaterOsn";
          //Код В
          if (Code.Contains("В")) ObjectType = "Pocup";
        }
        if (ObjectType == null && GroupCode != string.Empty)
        {
          //По группе
          BaseChapter Ch = null;
          switch (GroupCode)
          {
            case "Материалы":
              ObjectType = "AllPocup";
              Ch = Part.ActivePart.FindChapter("AllPocup");
              break;
            case "МО":
              ObjectType = "MaterVs";
              Ch = Part.ActivePart.FindChapter("MaterVs");
              break;
            default:
              // Any other group name is used directly as the type.
              ObjectType = GroupCode;
              break;
          }
        }
      }

      if (Code != null && Code != string.Empty)
      {
        // A code containing "11В" under a product is forced to a part, and GroupCode "ПФ" makes
        // the name parsing below split its specifier.
        if (Code.Contains("11В") && obj.Parent != null &&
          (((dynamic)obj.Parent).ObjectType == "ProductUsluga" || ((dynamic)obj.Parent).ObjectType == "Product"))
        {
          ObjectType = "Det";
          GroupCode = "ПФ";
        }
      }
      //У этого детализированного объекта есть наименование, 
      //необходимо выделить полное наим. и спецификатор (")
      if (obj.Properties.ContainsKey("Name"))
      {
        string Sp = Convert.ToString(obj.GetValue("Description"));
        if (string.IsNullOrEmpty(Sp))
        {
          try
          {
            string Name = Convert.ToString(obj.GetValue("Name")).Trim();
            string Name2 = Name;
            // Parsing runs only for ПФ objects or group-less objects with children; otherwise
            // Name2 is just the trimmed name.
            if (GroupCode == "ПФ" || (GroupCode == "" && obj.Childs.Count > 0))
            {
              if (Name.StartsWith("Заготовка"))
              {
                Name = Name.Remove(0, "Заготовка".Length);
              }
              Name = Name.Trim();
              int index = Name.IndexOf(" СБ ");
              if (index != -1)
              {
                //Сборка
                dynamic o1 = obj;
                o1.ObjectType = "Sb";

                // The specifier keeps the text up to and including "СБ"; for "Х.1 СБ Корпус",
                // index is 3, Sp is "Х.1 СБ" and Name2 is "Корпус".
                Sp = Name.Substring(0, index + 3);
                Name2 = Name.Substring(index + 4, Name.Length - (index + 4));
              }
              else
              {
                dynamic o1 = obj;
                o1.ObjectType = "Det";
                //Выдераем спецификатор
                string[] spArr = Name.Split(' ');
                if (spArr != null)
                {
                  bool FindPoint = false;
                  string Sp2 = "";
                  for (int i = 0; i < spArr.Length; i++)
                  {
                    string s = spArr[i];
                    bool IsAllUpper = true;
                    foreach (char ch in s)
                    {
                      // A character counts as uppercase-like if it is a digit, an uppercase
                      // letter, '.' or '-'; a '.' or '-' sets FindPoint even inside a token that
                      // fails the test.
                      if (!(!char.IsNumber(ch) && !char.IsUpper(ch) && ch != '.') || ch == '-')
                      {
                        if (ch == '.' || ch == '-')
                        {
                          FindPoint = true;
                        }
                      }
                      else
                      {
                        IsAllUpper = false;
                      }
                    }
                    //Как только найден пробел и до него параметров не было найдено, добавляем в спецификатор
                    if (IsAllUpper)
                    {
                      Sp2 += s + " ";
                    }
                    else
                    {
                      // A failing token after a dotted or dashed token ends the specifier; before
                      // one, it discards what was gathered. For "Корпус АБ.12 01 крышка" the
                      // result is "АБ.12 01".
                      if (FindPoint) break;
                      Sp2 = "";
                    }
                  }
                  Sp = Sp2.Trim();
                  if (!string.IsNullOrEmpty(Sp)) Name2 = Name2.Replace(Sp, "").Trim();
                }
              }
            }
            o.Name = Name2;
            if (Sp != string.Empty) o.Description = Sp;
          }
          catch (Exception ex)
          {
            LogManager.Instance.AddLine(ex.Message + Environment.NewLine + ex.StackTrace);
          }
          // Re-read so the trailing "СБ" trim below works on whatever Description now holds.
          Sp = Convert.ToString(obj.GetValue("Description"));
        }

        string OldSp = Sp;
        Sp = Sp.Trim();
        if (Sp.EndsWith("СБ")) Sp = Sp.Remove(Sp.Length - 2, 2).Trim();
        // Written back when trimming or removing "СБ" changed the text, unless it became empty.
        if (Sp != string.Empty && Sp != OldSp) o.Description = Sp;
      }


      obj.SetValue("ObjectType", ObjectType);

      // A part with any part or assembly child is promoted to an assembly.
      if (o.ObjectType == "Det")
      {
        foreach (dynamic odchild in obj.Childs)
        {
          string type2 = Convert.ToString(odchild.ObjectType);
          if (type2 == "Det" || type2 == "Sb")
          {
            o.ObjectType = "Sb";
          }
        }
      }

      if (o.ObjectType == "Sb")
      {
        // Children of an assembly that carry a MainMaterial value are turned into auxiliary
        // materials with that flag cleared.
        foreach (dynamic odchild in obj.Childs)
        {
          if (odchild.MainMaterial != null)
          {
            odchild.MainMaterial = false;
            odchild.ObjectType = "MaterVs";
          }
        }
      }

      // Iterates over a copy because preparing a child can remove it from obj.Childs.
      List<DObject> Childs = new List<DObject>(obj.Childs);
      foreach (DObject ch in Childs)
      {
        Prepare(ch);
      }
    }
    
  }
}
