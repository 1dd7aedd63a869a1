using System;
using System.Collections.Generic;
using Calculation.Database;
using CalculationServer;

namespace Controls.Tests
{
  /// <summary>
  /// The server's connector over an in-memory store instead of a database: the SQL helpers and
  /// the row classes of a part are built through it; rows and links are kept in lists, new ids
  /// count up, and what the tests do not reach fails.
  /// </summary>
  public class ServerConnector : LocalConnectorBase
  {
    private int lastId = 100;
    public List<ObjectBase> Rows = new List<ObjectBase>();
    public List<BaseLink> Links = new List<BaseLink>();

    public override int NewId(string str, ObjectType objType) { return ++lastId; }

    public override DBObject LoadObject(Guid objectId, Type type, bool loadData, ObjectType objectType, BaseChapter chapter)
    {
      return Rows.Find(r => r.ObjectId == objectId);
    }

    public override DBObject LoadObject(int id, Type type, bool loadData, ObjectType objectType, BaseChapter chapter)
    {
      return Rows.Find(r => r.Id == id);
    }

    public override BaseLink LoadLink(Guid objectId, Type type, bool loadData, BaseChapter parentChapter, BaseChapter childChapter)
    {
      return Links.Find(l => l.ObjectId == objectId);
    }

    public override LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType)
    {
      LinkList res = new LinkList();
      foreach (BaseLink link in Links.FindAll(l => l.RowId == parentId))
        res.Add(link);
      return res;
    }

    public override LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType, DateTime date)
    {
      return LoadLinks(parentId, childId, chapter, typeId, objectType);
    }

    public override BasePropertyList LoadProperties(DBObject parent, int typeId, ObjectType objectType)
    {
      return new BasePropertyList();
    }

    public override ObjectBase CreateRow(ObjectBase row, bool edit)
    {
      row.Id = Math.Abs(row.Id);
      Rows.Add(row);
      return row;
    }

    public override bool SaveLink(BaseLink link)
    {
      link.Id = Math.Abs(link.Id);
      Links.RemoveAll(l => l.ObjectId == link.ObjectId);
      Links.Add(link);
      return true;
    }

    public override bool SaveRow(ObjectBase row) { throw new NotSupportedException(); }
    public override ObjectBase CreateVersion(ObjectBase obj, ObjectCreateOptions createOptions) { throw new NotSupportedException(); }
    public override DBObject UndoDelete(DBObject obj, ObjectCreateOptions createOptions) { throw new NotSupportedException(); }
    public override DBObject CreateClone(DBObject obj, ObjectCreateOptions createOptions) { throw new NotSupportedException(); }
    public override bool LockRow(ObjectBase obj) { throw new NotSupportedException(); }
    public override bool UnLockRow(ObjectBase obj) { throw new NotSupportedException(); }
    public override bool SavePart(Part part) { throw new NotSupportedException(); }
    public override bool DeleteObject(DBObject obj) { throw new NotSupportedException(); }
    public override ObjectBase CheckIn(ObjectBase obj, bool createHistory) { throw new NotSupportedException(); }
    public override ObjectBase CheckOut(ObjectBase obj) { throw new NotSupportedException(); }
    public override ObjectBase UndoCheckOut(ObjectBase obj) { throw new NotSupportedException(); }
    public override bool SaveProperty(BaseProperty prop) { throw new NotSupportedException(); }
    public override bool DeleteProperty(BaseProperty prop) { throw new NotSupportedException(); }
    public override Guid BeginTransaction() { throw new NotSupportedException(); }
    public override void Commit(Guid trans) { throw new NotSupportedException(); }
    public override void Rollback(Guid trans) { throw new NotSupportedException(); }
    public override User LoadUser(int userId, string password) { throw new NotSupportedException(); }
    public override User LoadUser(string caption, string password) { throw new NotSupportedException(); }
    public override DBObjectList LoadUsers() { throw new NotSupportedException(); }
    public override bool SaveUser(User user) { throw new NotSupportedException(); }
  }
}
