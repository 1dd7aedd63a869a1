/*
 * Imports one order object from an external data object into the database. It first records the
 * order row in the processed list. Unless the import only flags an item update, it finds or
 * creates the project by code and reconciles that project's numbers and the order's own numbers
 * against the imported child objects. Existing rows whose MainNumber matches an imported child are
 * kept and updated, new values get new rows, and rows left unmatched are deleted.
 */
using Calculation;
using Calculation.Database.Service.Import;
using Proizvodstvo.Plugin.Server;
using System;
using System.Collections.Generic;
using System.Data;

namespace Proizvodstvo.Plugin.Client.Import
{
  public partial class DObjectImportFrom1CToPr : DObjectImportBase
  {
    public void SetZakazObject(Calculation.Database.Row parentRow, Calculation.Database.Row row, Calculation.Service.DObject obj)
    {
      // добавляем заказ в список обработанных
      if (zakazs.FindByObjectId(row.ObjectId) == null)
        zakazs.Add(row);

      // When UpdateIzdelie is true, the method returns after registering the row, so the project
      // link and the numbers stay unchanged.
      bool UpdateIzdelie = Convert.ToBoolean(obj.GetValue("UpdateIzdelie"));
      if (UpdateIzdelie) return;

      object importProject = ((dynamic)obj).ProjectCode;
      Calculation.Database.Row project = null;
      if (importProject != null)
      {
        string projectCode = (string)importProject;
        if (!string.IsNullOrEmpty(projectCode))
        {
          string projectName = ((dynamic)obj).ProjectName;
          // First is null when no project has this code, and then a new Project object is created;
          // Code and Name are written in both cases.
          project = Calculation.Database.Query.CreateNormal("SELECT * FROM Project WHERE Code = ?", projectCode).LoadRows().First as Calculation.Database.Row;
          if (project == null)
          {
            project = Calculation.Database.Part.ActivePart.FindChapter("Project").CreateObject() as Calculation.Database.Row;
          }
          ((dynamic)project).Code = projectCode;
          ((dynamic)project).Name = projectName;
          project.Save(false);

          var projectNumberObjects = Calculation.Service.DObject.FindByValue(obj.Childs, "ObjectType", "ProjectNumber");
          Calculation.Database.ObjectBaseList projectNumbers = Calculation.Database.Query.CreateNormal(
            "SELECT * FROM Project.ProjectNumber WHERE Parent.Id = ?", project.Id).
            LoadLinks().ToObjectsList();
          // Each matched row is removed from projectNumbers, so the loop below deletes only rows
          // with no imported counterpart. For example, existing 1 and 2 with imported 2 and 3
          // means 2 is updated, 3 is created and 1 is deleted.
          if (projectNumberObjects.Count > 0)
          {
            foreach (dynamic projectNumberObj in projectNumberObjects)
            {
              dynamic worker = projectNumbers.Find(x => ((dynamic)x).MainNumber ==
                projectNumberObj.MainNumber);

              if (worker == null)
              {
                worker = Calculation.Database.Part.ActivePart.FindChapter("ProjectNumber").CreateObject();
                (worker as Calculation.Database.Row).ParentLinkId = project.Id;
              }
              else
                projectNumbers.Remove(worker);

              SetProperty(worker, "MainNumber", projectNumberObj.MainNumber);
              worker.Save();
            }
          }
          // This runs even with no ProjectNumber children, so then every existing project number
          // is deleted.
          foreach (var item in projectNumbers)
          {
            item.Delete();
          }
        }
      }
      ((dynamic)row).Project = project;
      var zakazNumbers = Calculation.Service.DObject.FindByValue(obj.Childs, "ObjectType", "ZakazNumber");
      Calculation.Database.ObjectBaseList numbers = Calculation.Database.Query.CreateNormal(
        "SELECT * FROM ZakazNumber WHERE ParentObjId = ?", row.Id).
        LoadRows();
      if (zakazNumbers.Count > 0)
      {
        foreach (dynamic zakazNumberObj in zakazNumbers)
        {
          dynamic worker = numbers.Find(x => ((dynamic)x).MainNumber == zakazNumberObj.MainNumber);
          if (worker == null)
          {
            worker = Calculation.Database.Part.ActivePart.FindChapter("ZakazNumber").CreateObject();
            (worker as Calculation.Database.Row).ParentObject = row;
            (worker as Calculation.Database.Row).ParentLinkId = row.Id;
            // The new number is tied to the order through ParentObject, ParentLinkId and the
            // order's link list.
            row.AddLink(worker);
          }
          else
            numbers.Remove(worker);

          SetProperty(worker, "MainNumber", zakazNumberObj.MainNumber);
          worker.Save();
        }
      }
      // Rows still in numbers had no matching imported MainNumber. With no ZakazNumber children,
      // all of them are deleted.
      foreach (var item in numbers)
      {
        item.Delete();
      }
    }
  }
}
