using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Threading;
using Calculation.Database;
using Calculation.Service;
using CalculationServer;
using Xunit;

namespace Controls.Tests
{
  [Collection("Compiled part")]
  public class SqlHelpersTests : IDisposable
  {
    private readonly SavedState saved = new SavedState();
    private readonly PartSchema schema;
    private readonly LocalConnectorHelper lc;

    public SqlHelpersTests(CompiledPart part)
    {
      schema = part.Use();
      DatabaseHelper.DBType = DBType.MySql;
      lc = schema.Connector.LC;
    }

    public void Dispose()
    {
      saved.Dispose();
    }

    private static string Values(List<DbParameter> parameters)
    {
      return string.Join(" ", parameters.Select(p => p.ParameterName + "=" + p.Value));
    }

    /// <summary>
    /// A stored row of Izdelie with id 42, as the server holds it before a save.
    /// </summary>
    private Row StoredRow()
    {
      Row row = (Row)schema.Izdelie.CreateObject();
      row.Id = 42;
      row["Name"] = "Болт";
      row["Price"] = 2.5;
      row.IsNew = false;
      return row;
    }

    [Fact]
    public void ARowIsInsertedUpdatedAndSelectedWithThePropertyColumnsOfItsChapter()
    {
      Row row = StoredRow();
      List<DbParameter> parameters = new List<DbParameter>();

      string insert = lc.SetCommandText(lc.GetSaveRowStatement(row, true, parameters));

      Assert.Equal("INSERT INTO CH_6_Izdelie ( Id, ObjectId, ObjectData, ParentObjId, ParentId, ObjectFlags, OwnerId, CreationTime, ChangedTime, Version, ReplacedId, DocumentID, DocumentType  , Name, Name_F, Price, Price_F) " +
        "VALUES (@Id42, @ObjectId42, @ObjectData42, @ParentObjId42, @ParentId42, @ObjectFlags42, @OwnerId42, @CreationTime42, @ChangedTime42, @Version42, @ReplacedId42, @DocumentID42, @DocumentType42  , @Name42, @Name_F42, @Price42, @Price_F42)", insert);
      Assert.Equal("@Name42=Болт @Name_F42=4 @Price42=2.5 @Price_F42=4", Values(parameters));

      // Only the changed property is written, after the columns the server passes.
      row["Name"] = "Гайка";
      parameters = new List<DbParameter> { LocalConnectorHelper.CreateParam("@ObjectData42", new byte[0]), LocalConnectorHelper.CreateParam("@OldId42", 42) };
      string update = lc.SetCommandText(lc.GetSaveRowStatement(row, false, parameters));

      Assert.Equal("UPDATE CH_6_Izdelie SET ObjectData = @ObjectData42 , Name = @Name42, Name_F = @Name_F42 WHERE ((Id = @OldId42))", update);
      Assert.Equal("@ObjectData42=System.Byte[] @OldId42=42 @Name42=Гайка @Name_F42=4", Values(parameters));

      Dictionary<string, int> items;
      List<string> props;
      string select = lc.SetCommandText(schema.Connector.QuerySelector.GetSelectObjectString1(null, schema.Izdelie, out items, 1, DateTime.Now, out props, out parameters, true));

      Assert.Equal("SELECT  Objects.Id AS Object_Id, Objects.ObjectId AS Object_ObjectId, Objects.ObjectData AS Object_ObjectData, Objects.ParentObjId AS Object_ParentObjId, " +
        "Objects.ParentId AS Object_ParentId, Objects.ObjectFlags AS Object_ObjectFlags, Objects.OwnerId AS Object_OwnerId, Objects.CreationTime AS Object_CreationTime, " +
        "Objects.ChangedTime AS Object_ChangedTime, Objects.Version AS Object_Version, Objects.ReplacedId AS Object_ReplacedId, Objects.DocumentID AS Object_DocumentID, " +
        "Objects.DocumentType AS Object_DocumentType,Objects.Id  AS ObjectProp_PropsStart, Objects.Name AS ObjectProp_Name,  Objects.Name_F AS ObjectProp_Name_F, " +
        "Objects.Price AS ObjectProp_Price,  Objects.Price_F AS ObjectProp_Price_F,Objects.Id  AS ObjectProp_PropsEnd FROM CH_6_Izdelie AS Objects " +
        "WHERE ((Objects.UserId = 1 AND Objects.Id < 0) OR (Objects.UserId <> 1 AND Objects.Id > 0)) ", select);
    }

    [Fact]
    public void ALinkIsInsertedUpdatedAndSelectedInTheTableOfItsTemplate()
    {
      Row row = StoredRow();
      Link link = row.AddLink((Row)schema.Detal.CreateObject());
      link["Qty"] = 3.0;
      List<DbParameter> parameters = new List<DbParameter>();

      string insert = lc.SetCommandText(lc.GetSaveLinkStatement(link, true, parameters));

      Assert.Equal("INSERT INTO LINK_6_Izdelie_Detal ( Id, ObjectId, ReplacedId, SubstituteId, ObjectData, ParentObjId, ChildObjId, ObjectFlags, CreationTime, DocumentID, DocumentType  , Qty, Qty_F) " +
        "VALUES (@Id, @ObjectId, @ReplacedId, @SubstituteId, @ObjectData, @ParentObjId, @ChildObjId, @ObjectFlags, @CreationTime, @DocumentID, @DocumentType  , @Qty, @Qty_F)", insert);
      Assert.Equal("@Qty=3 @Qty_F=4", Values(parameters));

      link.IsNew = false;
      link["Qty"] = 4.0;
      parameters = new List<DbParameter> { LocalConnectorHelper.CreateParam("@Id", 44) };
      string update = lc.SetCommandText(lc.GetSaveLinkStatement(link, false, parameters));

      Assert.Equal("UPDATE LINK_6_Izdelie_Detal SET Id = @Id , Qty = @Qty, Qty_F = @Qty_F WHERE ((Id = @Id))", update);
      Assert.Equal("@Id=44 @Qty=4 @Qty_F=4", Values(parameters));

      Dictionary<string, int> items;
      List<string> props;
      string select = lc.SetCommandText(schema.Connector.QuerySelector.GetSelectLinkString1(null, schema.Sostav, schema.Detal, out items, out parameters, 1, DateTime.Now, false, true, out props, true));

      Assert.StartsWith("SELECT  Links.Id AS Link_Id,", select);
      Assert.Contains(" Links.Qty AS LinkProp_Qty,", select);
      Assert.EndsWith(" FROM LINK_6_Izdelie_Detal AS Links LEFT OUTER JOIN CH_6_Detal AS Objects ON (Links.ChildObjId = Objects.ObjectId " +
        "AND ((Objects.UserId = 1 AND Objects.Id < 0) OR (Objects.UserId <> 1 AND Objects.Id > 0))) ", select);
    }

    [Fact]
    public void APropertyLeftOutOfTheSelectStillReadsItsFlagWithoutAnEmptyColumn()
    {
      Query q = new Query(null, null, null, ObjectType.Normal);
      q.Fields = new[] { new SelectField("Name", FieldType.NotSelect, ConditionType.Objects) };
      Dictionary<string, int> items;
      List<string> props;
      List<DbParameter> parameters;
      string select = lc.SetCommandText(schema.Connector.QuerySelector.GetSelectObjectString1(q, schema.Izdelie, out items, 1, DateTime.Now, out props, out parameters, true));

      Assert.Contains("Objects.Id  AS ObjectProp_PropsStart, Objects.Name_F AS ObjectProp_Name_F,Objects.Id  AS ObjectProp_PropsEnd FROM", select);
    }

    [Fact]
    public void LinksCopiedUnderADraftAreAttachedToTheDraft()
    {
      List<DbParameter> parameters;
      schema.Connector.QuerySelector.GetCreateNewLinksString(42, -42, null, out parameters, 1);

      Assert.Contains("@NewParentObjId=-42", Values(parameters));
    }

    [Fact]
    public void LinksCopiedUnderATemplateWithoutItsOwnTableAreCopiedInLinks()
    {
      List<DbParameter> parameters;
      schema.Sostav.OptimizationOptions.CustomTable1 = false;
      try
      {
        string copy = schema.Connector.QuerySelector.GetCreateNewLinksString(42, -42, schema.Sostav, out parameters, 1);
        Assert.StartsWith("INSERT INTO Links (", copy);
        Assert.EndsWith(" FROM Links WHERE ParentObjId = @ParentObjId", copy);
        Assert.DoesNotContain("Qty", copy);
      }
      finally
      {
        schema.Sostav.OptimizationOptions.CustomTable1 = null;
      }
    }

    [Fact]
    public void AChangedPropertyTheUserMayNotEditIsRefused()
    {
      Row row = StoredRow();
      row["Price"] = 3.0;
      PropertyTemplate price = schema.Izdelie.Properties["Price"];
      price.Permissions.Add(new PropertyPermissions(price) { UserId = 7, Edit = false });
      User user = schema.Connector.CurrentUser;
      schema.Connector.CurrentUser = new User { Id = 7 };
      try
      {
        Exception ex = Assert.Throws<AccessDeniedException>(() => lc.GetSaveRowStatement(row, false, new List<DbParameter>()));
        Assert.Contains("'Цена'", ex.Message);
      }
      finally
      {
        schema.Connector.CurrentUser = user;
        price.Permissions = null;
      }
    }

    [Fact]
    public void ValuesWrittenIntoTheTextAreMariaDbLiterals()
    {
      Assert.Equal("'2024-03-01T10:20:30.005'", LocalConnectorHelper.CreateParam(new DateTime(2024, 3, 1, 10, 20, 30, 5)));
      Assert.Equal(@"'O''Neil C:\\Docs\\'", LocalConnectorHelper.CreateParam(@"O'Neil C:\Docs\"));
    }

    [Fact]
    public void ANumberWrittenIntoTheTextKeepsItsPointUnderACommaCulture()
    {
      CultureInfo culture = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
      try
      {
        Assert.Equal("2.5", LocalConnectorHelper.CreateParam(2.5));
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = culture;
      }
    }

    [Fact]
    public void SetCommandTextLimitsTheRowsAndDropsOnlyADanglingKeyword()
    {
      Assert.Equal("SELECT Id FROM CH_6_Izdelie ORDER BY Id DESC LIMIT 100", lc.SetCommandText("SELECT TOP (100) Id FROM `CH_6_Izdelie` ORDER BY Id DESC"));
      Assert.Equal("SELECT * FROM CH_6_Izdelie WHERE Id = 1 ", lc.SetCommandText("SELECT * FROM CH_6_Izdelie WHERE Id = 1 AND "));
      Assert.Equal("DELETE FROM CH_6_MOTOR", lc.SetCommandText("DELETE FROM CH_6_MOTOR"));
    }

    [Fact]
    public void AnEmptySelectionInAFilterLeavesTheRestOfTheConditionsAsValidSql()
    {
      Query q = Query.Create("SELECT * FROM Izdelie WHERE Name = ? AND Price = ? AND Id > ?", ObjectType.Normal, schema.Connector, new object[0], 2.5, 1);
      List<DbParameter> parameters;

      string where = q.GetWhereString(out parameters);

      Assert.Equal("((Objects.Price = @Price0_2) AND Objects.Id > 1)", where);
    }
  }
}
