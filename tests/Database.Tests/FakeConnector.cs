using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Calculation.Database;

namespace Database.Tests
{
	/// <summary>
	/// In-memory IDatabaseConnector for tests without a server: current user and part, new ids,
	/// no-op saves and deletes answering Saved, no row made by CreateRow, a fixed list of rows for every query
	/// (its first for a single object) and the service it is given; every other call fails.
	/// </summary>
	public class FakeConnector : RealProxy
	{
		private int lastId = 100;
		public User User = new User { Id = 7 };
		public Part Part;
		public int Saves;
		public bool Saved = true;
		public Exception SaveError;
		public DatabaseConnectorData Data = new DatabaseConnectorData();
		public ObjectBaseList Rows = new ObjectBaseList();
		public object Service;

		public FakeConnector() : base(typeof(IDatabaseConnector))
		{
		}

		public static IDatabaseConnector Create(FakeConnector fake)
		{
			return (IDatabaseConnector)fake.GetTransparentProxy();
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			switch (call.MethodName)
			{
				case "get_CurrentUser":
					return Return(User, call);
				case "get_CurrentPart":
					return Return(Part, call);
				case "set_CurrentPart":
					Part = (Part)call.Args[0];
					return Return(null, call);
				case "get_ConnectorData":
					return Return(Data, call);
				case "NewId":
					return Return(++lastId, call);
				case "SaveRow":
				case "SaveLink":
				case "SaveUser":
				case "DeleteObject":
					if (SaveError != null)
						return new ReturnMessage(SaveError, call);
					Saves++;
					return Return(Saved, call);
				case "LoadRows":
					return Return(Rows, call);
				case "LoadObject":
					return Return(Rows.Count > 0 ? Rows[0] : null, call);
				case "GetService":
					return Return(Service, call);
				case "CreateRow":
					return Return(null, call);
			}
			return new ReturnMessage(new NotSupportedException(call.MethodName), call);
		}

		private static IMessage Return(object value, IMethodCallMessage call)
		{
			return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
		}
	}
}
