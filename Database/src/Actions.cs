/*
 * Version and check-out operations on ObjectBase instances. CreateNewVersion builds the next
 * version in memory from a checked-out, current object, and the other methods pass the object to
 * DatabaseHelper.Connector and return its result.
 */
using System;

namespace Calculation.Database
{
    class Actions
    {
        public static ObjectBase CreateNewVersion(ObjectBase obj)
        {
            // Preconditions: the object has been saved (Id is not 0), is checked out by the
            // current user and has no successor yet. If any of these fails, a plain Exception with
            // a Russian message is thrown.
            if (obj.Id == 0 || obj.UserId != User.CurrentUser.Id) throw new Exception("Невозможно создать версию не взятого на редактирование объекта");
            if (obj.NextId != Guid.Empty) throw new Exception("Невозможно создать версию неактуального объекта");

            // The copy has the same runtime type, so that type needs a public parameterless
            // constructor. It gets a new Id from obj.Connector and fresh VersionId and ObjectId
            // values, and PrevId and NextId link the two objects both ways; neither object is
            // saved here.
            ObjectBase newObject = (ObjectBase)Activator.CreateInstance(obj.GetType());
            newObject.CopyDataFields(obj, CopyFieldsMode.Copy);
            newObject.Id = obj.Connector.NewId(DatabaseHelper.GetIdTableName(newObject), newObject.ObjectType);
            newObject.VersionId = Guid.NewGuid();
            newObject.ObjectId = Guid.NewGuid();
            newObject.PrevId = obj.ObjectId;
            obj.NextId = newObject.ObjectId;
            return newObject;
        }

        public static ObjectBase CheckIn(ObjectBase obj, bool createHistory)
        {
            return DatabaseHelper.Connector.CheckIn(obj, createHistory);
        }

        public static ObjectBase CheckOut(ObjectBase obj)
        {
            return DatabaseHelper.Connector.CheckOut(obj);
        }

        public static ObjectBase UndoCheckOut(ObjectBase obj)
        {
            return DatabaseHelper.Connector.UndoCheckOut(obj);
        }

        public static void LockRow(ObjectBase obj)
        {
            DatabaseHelper.Connector.LockRow(obj);
        }

        public static void UnLockRow(ObjectBase obj)
        {
            DatabaseHelper.Connector.UnLockRow(obj);
        }
    }
}
