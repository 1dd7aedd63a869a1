/*
 * Database object identity and ownership: a numeric Id and a Guid ObjectId, owner, part and user
 * ids, a settable Deleted flag and a read-only Exist, plus SetChangeObject, which takes a property
 * name with its old and new value.
 */
using System;

namespace Calculation.Interfaces
{
	public interface IDBObject
	{
		// Properties (7)

		bool Deleted { get;set;}

		int Id { get;set;}

		bool Exist { get; }

		Guid ObjectId { get;set;}

		int OwnerId { get;set;}

		int PartId { get;set;}

		int UserId { get;set;}

		void SetChangeObject(string propName, object oldValue, object newValue);
	}
}
