/*
 * Runs a named method of a server-side script for a client. Each argument that can hold a
 * connector is rebound to a fresh RemoteServerConnector built from this service's LocalConnector,
 * and database objects are passed through that connector's cache. The script is then looked up by
 * name and invoked with the converted arguments. The temporary connector is disposed whether the
 * call succeeds or throws, and failures are logged with the current user's caption and rethrown.
 * Connector is read at the start of every call, so it is expected to be set first.
 */
using System;

using System.Collections.Generic;

using System.Linq;




namespace CalculationServer.Services
{
	class ClientServerScriptService : ServerService, Calculation.Interfaces.IClientServerScriptService
	{

		private LocalConnector connector = null;

		public object ExecuteMethod(string scriptName, string methodName, object[] values)
		{

			try
			{

				// This only writes a log entry; a missing current part does not stop the call.
				if (Connector.CurrentPart == null)
					if (connector.CurrentUser != null)
						Calculation.Service.LogManager.Add("Connector.CurrentPart == null " + this.connector.CurrentUser.ToString(), false);

				Calculation.Service.LogManager.Add("ClientServerScriptService " + methodName, false);


				List<object> vals = new List<object>();

				RemoteServerConnector c =

					new RemoteServerConnector(Connector);

				{

					try
					{
						if (values != null)
						{
							foreach (object o1 in values)
							{

								// Arguments that are neither kind of database object are passed on
								// unchanged, in their original position.
								object o = o1;

								Calculation.Interfaces.IDatabaseConnectorObject inVal = o1 as Calculation.Interfaces.IDatabaseConnectorObject;

								if (inVal != null)
								{

									inVal.Connector = c;

								}

								if (o1 is Calculation.Database.ObjectBase)
								{

									// The argument is replaced by whatever the cache returns, so
									// the script receives that instance rather than the caller's
									// object.
									o = c.Cache.AddAllRows(o1 as Calculation.Database.ObjectBase, false, true);


								}

								vals.Add(o);

							}
						}


						Interfaces.IScript script =

						  c.ConnectorData.ScriptManager.GetScriptByName(scriptName, true);


						if (script == null) throw new Exception("Скрипт не найден");

						// The script is invoked through IScript2, so the `as` cast gives null for
						// a script that does not implement it.
						object res =

						  (script as Interfaces.IScript2).ExecuteMethod(methodName, vals.ToArray());

						return res;
					}
					finally
					{
						if (c != null) c.Dispose();

					}
				}

			}
			catch (Exception ex)
			{

				if (Connector.CurrentUser != null)
					Calculation.Service.LogManager.Add("user = " + Connector.CurrentUser.Caption, false);

				Calculation.Service.LogManager.Add(ex);

				// A bare `throw;` rethrows the caught exception with its original stack trace.
				throw;

			}

		}

		public LocalConnector Connector

		{

			get

			{

				return connector;

			}

			set

			{

				connector = value;

			}

		}


	}

}
