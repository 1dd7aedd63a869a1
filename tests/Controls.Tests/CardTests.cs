using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.RowEditor;
using Calculation.Database;
using Service;
using Xunit;

namespace Controls.Tests
{
  public class CardTests
  {
    /// <summary>
    /// A connector of an empty database: the administrator is logged in and every query answers
    /// an empty result, its services too (the user's stored settings: none).
    /// </summary>
    private class EmptyConnector : RealProxy
    {
      private readonly User user = new User { Id = 1 };

      public EmptyConnector(Type type = null) : base(type ?? typeof(IDatabaseConnector))
      {
        user.Connector = GetTransparentProxy() as IDatabaseConnector;
      }

      public override IMessage Invoke(IMessage msg)
      {
        IMethodCallMessage call = (IMethodCallMessage)msg;
        Type type = ((MethodInfo)call.MethodBase).ReturnType;
        object result = null;
        if (call.MethodName == "get_CurrentUser")
          result = user;
        else if (type.IsValueType && type != typeof(void))
          result = Activator.CreateInstance(type);
        else if (type.IsInterface)
          result = new EmptyConnector(type).GetTransparentProxy();
        else if (type.IsClass && type != typeof(string) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
          result = Activator.CreateInstance(type);
        return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
      }
    }

    private static List<string> Tabs(Card card, Link openedFrom)
    {
      card.UseCachedObject = true;
      if (openedFrom != null) card.CurrentObjectsDict["Link"] = openedFrom;
      Row row = new Row();
      row.Connector = DatabaseHelper.Connector;
      row.Chapter = new ChapterElement { Caption = "Изделия" };
      card.CurrentObjects = new ObjectBaseList(row);

      List<string> tabs = new List<string>();
      for (int i = 0; card.GetView(i) != null; i++)
        tabs.Add(card.GetView(i).ToString());
      return tabs;
    }

    [Fact]
    public void ACardShowsTheTabsOfARowAndTheLinkTabOnlyWhenOpenedFromALink()
    {
      DataSchema.Instance = new DataSchema();
      DatabaseHelper.Connector = (IDatabaseConnector)new EmptyConnector().GetTransparentProxy();

      using (Card card = new Card())
      {
        List<string> tabs = Tabs(card, null);
        Assert.Equal("Свойства", tabs[0]);
        Assert.DoesNotContain("Свойства связи", tabs);
        Assert.DoesNotContain("Документы", tabs);
      }
      using (Card card = new Card())
        Assert.Contains("Свойства связи", Tabs(card, new Link()));
    }

    [Fact]
    public void ThePropertiesTabOfAnObjectGoneFromTheDatabaseShowsAnEmptyGrid()
    {
      DataSchema.Instance = new DataSchema();
      DatabaseHelper.Connector = (IDatabaseConnector)new EmptyConnector().GetTransparentProxy();
      Row row = new Row();
      row.Connector = DatabaseHelper.Connector;
      row.Chapter = new ChapterElement { Caption = "Изделия" };

      using (Card card = new Card())
      using (var view = new Calculation.Controls.CardViews.ObjectPropsCardView(card, new ObjectBaseList(row), true))
      {
        view.ShowView();
        Assert.Null(view.pgProps.SelectedObject);
      }
    }

    /// <summary>
    /// A row that keeps the links it is given, as a part's compiled row class does.
    /// </summary>
    private class LinkedRow : Row
    {
      private LinkList links;

      protected override LinkList ownLinks
      {
        get { return links; }
        set { links = value; }
      }
    }

    [Fact]
    public void ApplyInTheLinksTabSavesTheLinksAfterOneWhoseObjectIsGone()
    {
      DataSchema.Instance = new DataSchema();
      DatabaseHelper.Connector = (IDatabaseConnector)new EmptyConnector().GetTransparentProxy();
      Row row = new LinkedRow();
      row.Connector = DatabaseHelper.Connector;
      row.Chapter = new ChapterElement { Caption = "Изделия" };
      // Neither link's object can be found: the first one's is gone, the second was changed.
      LinkTemplate template = new LinkTemplate(new ChapterElement { Caption = "Детали" });
      Link gone = new Link { Connector = DatabaseHelper.Connector, LinkTemplate = template };
      Link changed = new Link { Connector = DatabaseHelper.Connector, LinkTemplate = template, IsChanged = true };
      row.OwnLinks = new LinkList { gone, changed };

      using (Card card = new Card { UseCachedObject = true })
      using (var view = new Calculation.Controls.CardViews.LinksCardView(card, new ObjectBaseList(row), true))
        typeof(Calculation.Controls.CardViews.LinksCardView).GetMethod("bApply_Click", BindingFlags.NonPublic | BindingFlags.Instance)
          .Invoke(view, new object[] { null, EventArgs.Empty });

      Assert.False(changed.IsChanged);
    }

    /// <summary>
    /// The empty database's connector, whose deletes fail; it counts the check-ins.
    /// </summary>
    private class FailingDeleteConnector : EmptyConnector
    {
      public int CheckIns;

      public override IMessage Invoke(IMessage msg)
      {
        IMethodCallMessage call = (IMethodCallMessage)msg;
        if (call.MethodName == "DeleteObject")
          return new ReturnMessage(new InvalidOperationException("Нельзя удалить заблокированный объект"), call);
        if (call.MethodName == "CheckIn")
          CheckIns++;
        return base.Invoke(msg);
      }
    }

    private class YesMessages : IIxsafenMessageProvider
    {
      public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
        return DialogResult.Yes;
      }
    }

    // "Удалить связь" on a card of a stored row whose link the database refuses to delete (its row is locked).
    [Fact]
    public void ALinkTheDatabaseRefusesToDeleteLeavesTheRowCheckedIn()
    {
      DataSchema.Instance = new DataSchema();
      FailingDeleteConnector connector = new FailingDeleteConnector();
      DatabaseHelper.Connector = (IDatabaseConnector)connector.GetTransparentProxy();
      LinkTemplate template = new LinkTemplate(new ChapterElement { Caption = "Детали" });
      ChapterElement chapter = new ChapterElement { Caption = "Изделия", ChapterEditMode = EditMode.CheckOut };
      chapter.ConsistedChapters.Add(template);
      Row row = new LinkedRow { Id = 5, IsNew = false };
      row.Connector = DatabaseHelper.Connector;
      row.Chapter = chapter;
      Link link = new Link { Connector = DatabaseHelper.Connector, LinkTemplate = template, Id = 7 };
      row.OwnLinks = new LinkList { link };
      IIxsafenMessageProvider messages = ServiceProvider.GetService<IIxsafenMessageProvider>();
      ServiceProvider.AddService<IIxsafenMessageProvider>(new YesMessages());
      try
      {
        using (Card card = new Card { UseCachedObject = true })
        using (var view = new Calculation.Controls.CardViews.LinksCardView(card, new ObjectBaseList(row), true))
        {
          view.ShowView();
          card.UseCachedObject = false;
          LinkGridTree tree = (LinkGridTree)typeof(Calculation.Controls.CardViews.LinksCardView)
            .GetField("linkGridTree", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
          tree.SelectedLinks = new LinkList { link };
          Assert.Single(tree.SelectedLinks);
          Assert.Throws<InvalidOperationException>(() => view.Execute(new Command("Links_Remove")));
        }
      }
      finally
      {
        ServiceProvider.AddService<IIxsafenMessageProvider>(messages);
      }

      Assert.Equal(1, connector.CheckIns);
    }

    [Fact]
    public void TheRowEditorsStatusPassLeavesTheFormListTheUiThreadReadsWhole()
    {
      DataSchema.Instance = new DataSchema();
      DatabaseHelper.Connector = (IDatabaseConnector)new EmptyConnector().GetTransparentProxy();
      List<FormUserControl> forms = new List<FormUserControl> { null };
      IEnumerator<FormUserControl> reading = forms.GetEnumerator();
      reading.MoveNext();

      using (RowEditorControl editor = new RowEditorControl())
      using (Card card = new Card())
        typeof(RowEditorControl).GetMethod("GetControls", BindingFlags.NonPublic | BindingFlags.Instance, null,
          new[] { typeof(Card), typeof(List<FormUserControl>).MakeByRefType() }, null).Invoke(editor, new object[] { card, forms });

      Assert.False(reading.MoveNext());
    }

    [Fact]
    public void TheStatusStripDropsTheMarkOfATagTheNextObjectLacks()
    {
      DataSchema.Instance = new DataSchema();
      Row fixedRow = new Row();
      fixedRow.SetFlag(ObjectFlags.isfixed);
      DevExpress.XtraBars.Bar strip = new DevExpress.XtraBars.Bar();
      ObjectStatusStripHelper.SetStatus(strip, fixedRow);
      Assert.Equal(2, strip.ItemLinks.Count);
      ObjectStatusStripHelper.SetStatus(strip, new Row());
      Assert.Equal(1, strip.ItemLinks.Count);
      ObjectStatusStripHelper.SetStatus(strip, fixedRow);
      Assert.Equal(2, strip.ItemLinks.Count);
    }
  }
}
