using System;
using System.Collections.Generic;
using System.IO;
using Calculation.Controls.Service;
using Calculation.Database;
using Calculation.Interfaces;
using Xunit;

namespace Controls.Tests
{
  [Collection("Compiled part")]
  public class ObjectsIEManagerTests : IDisposable
  {
    /// <summary>
    /// The import as the server runs it: in the caller's thread, errors thrown, messages kept.
    /// </summary>
    private class Import : ObjectsIEManager
    {
      public List<string> Messages = new List<string>();

      public void Run(string fileName)
      {
        Import1(fileName, false);
      }

      protected override bool ThrowException
      {
        get { return true; }
      }

      protected override void Notify(string text, EventResult result, bool log)
      {
        Messages.Add(text);
      }

      protected override void ReportProgress(int percent, string text)
      {
      }
    }

    private readonly SavedState saved = new SavedState();
    private readonly PartSchema schema;
    private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ObjectsIEManager.Extension);
    private Row izdelie;
    private Row detal;

    public ObjectsIEManagerTests(CompiledPart part)
    {
      schema = part.Use();
    }

    public void Dispose()
    {
      saved.Dispose();
      File.Delete(file);
    }

    /// <summary>
    /// Izdelie 42 "Болт" with a link (Qty 3) to Detal 43, exported from the store of the schema's
    /// connector; afterwards the import goes into an empty store.
    /// </summary>
    private void Export()
    {
      ServerConnector source = schema.Connector;
      source.Rows.Clear();
      source.Links.Clear();
      izdelie = (Row)schema.Izdelie.CreateObject();
      izdelie.Id = 42;
      izdelie["Name"] = "Болт";
      izdelie["Price"] = 2.5;
      detal = (Row)schema.Detal.CreateObject();
      detal.Id = 43;
      Link link = izdelie.AddLink(detal);
      link.Id = 44;
      link["Qty"] = 3.0;
      source.Rows.Add(izdelie);
      source.Rows.Add(detal);
      source.Links.Add(link);
      new ObjectsIEManager().Export(file, new DBObjectList { izdelie, detal });

      DatabaseHelper.Connector = new ServerConnector { CurrentUser = source.CurrentUser };
    }

    [Fact]
    public void ExportedObjectsAndTheirLinksAreImportedUnderNewIds()
    {
      Export();
      ServerConnector target = (ServerConnector)DatabaseHelper.Connector;

      new Import().Run(file);

      Assert.Equal(2, target.Rows.Count);
      Row imported = (Row)target.Rows.Find(r => r.ObjectId == izdelie.ObjectId);
      Assert.NotEqual(42, imported.Id);
      Assert.Equal("Болт", imported["Name"]);
      Assert.Equal(2.5, imported["Price"]);
      Link importedLink = (Link)Assert.Single(target.Links);
      Assert.Equal(imported.Id, importedLink.RowId);
      Assert.Equal(detal.ObjectId, importedLink.ChildRowId);
      Assert.Equal(3.0, importedLink["Qty"]);
    }

    [Fact]
    public void AnObjectHeldByAnotherUserIsNotOverwrittenAndItsLinksAreRefused()
    {
      Export();
      ServerConnector target = (ServerConnector)DatabaseHelper.Connector;
      Row held = (Row)schema.Izdelie.CreateObject();
      held.ObjectId = izdelie.ObjectId;
      held.Id = 7;
      held["Name"] = "Старое";
      held.UserId = 99;
      target.Rows.Add(held);
      Import import = new Import();

      import.Run(file);

      Assert.Equal("Старое", ((Row)target.Rows.Find(r => r.ObjectId == izdelie.ObjectId))["Name"]);
      Assert.NotNull(target.Rows.Find(r => r.ObjectId == detal.ObjectId));
      Assert.Empty(target.Links);
      Assert.Contains(import.Messages, m => m.StartsWith("Не удалось импортировать связь"));
    }
  }
}
