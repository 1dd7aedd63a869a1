/*
 * Issues barcode numbers from a persisted counter and records them per object in a barcode table.
 * GenerateNumber reads, increments and stores the counter under a lock and can fit the number into
 * a template. The DBObject overload of SaveBarCode decides whether to keep or regenerate a code,
 * then hands it to a background thread that deletes and re-inserts the object's table row.
 * LoadBarCode looks a code up again. Work is routed to the service instance registered on
 * DataSchema.Instance.Connector, so counter and database access go through that one instance.
 */
using System;


using System.Linq;

using System.Text;


using Calculation.Controls.Service;
using System.Data;

using Calculation.Database;

using Calculation.Database.Interfaces;
namespace CalculationServer.Services
{
	class BarCodeNumberService : ServerService, IBarCodeNumberService
	{

		private LocalConnector connector = null;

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

		public string GenerateNumber(Row obj, PropertyTemplate pt)
		{

			// Any other instance forwards to the main connector's service, so the lock below is
			// taken on that single object for every caller.
			if (this.Connector != DataSchema.Instance.Connector)
			{

				BarCodeNumberService srv = (DataSchema.Instance.Connector as LocalConnector).Services.GetService<IBarCodeNumberService>() as BarCodeNumberService;

				return srv.GenerateNumber(obj, pt);

			}

			string res = "";

			// Serializes the read, increment and write of the counter so that two callers cannot
			// get the same number.
			lock (this)
			{

				Calculation.Interfaces.IUserPropertiesService ups = (DataSchema.Instance.Connector as LocalConnector).Services.GetService<Calculation.Interfaces.IUserPropertiesService>();

				string s = ups.GetProperty(0, "BarCodeNumber.Counter");

				long l = 0;

				// A missing or unparsable counter leaves l at 0, so the first number issued is 1.
				long.TryParse(s, out l);

				// Above this limit the counter restarts, and the next number becomes 1000001.
				if (l > 1000812754) l = 1000000;

				l++;

				string lres = l.ToString();

				string ss = Calculation.Controls.Converters.ScriptUI.ToEditor(pt.ScriptString);
				if (!string.IsNullOrEmpty(ss))
				{
					// Matches placeholders such as "{999}": braces around one or more nines.
					string reg = @"{9+}";

					System.Text.RegularExpressions.MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(ss, reg);
					if (mc.Count > 0)
					{
						for (int i = 0; i < mc.Count; i++)
						{
							string sreplace = mc[i].Value;
							// The zero padding width is the placeholder length minus its two
							// braces. For example, with the counter at 41, "{999}" becomes "042".
							ss = ss.Replace(sreplace, l.ToString("D" + (sreplace.Length - 2).ToString()));
						}
					}
					lres = ss;
				}

				ups.SetProperty(0, "BarCodeNumber.Counter", l.ToString());
				res = lres;
			}

			return res;
		}

		public string SaveBarCode(RemoteObject obj, bool ignoreExisted, bool createNew)
		{

			return SaveBarCode(obj.Value, ignoreExisted, createNew);

		}

	    /// <summary>
	    /// A property that is not read-only disables generation, so the current value is saved as
	    /// it is. Otherwise a number is generated for a Row only if the value is empty, equals the
	    /// template, or ignoreExisted is set. An empty result, or one that equals the template, is
	    /// never saved, and the method then returns "".
	    /// </summary>
	    public string SaveBarCode(DBObject obj, bool ignoreExisted, bool createNew)
		{

			IElementWithProperties o1 = obj as IElementWithProperties;

			if (o1 != null)
			{

				PropertyTemplate pt = o1.GetPropertyTemplate("BarCode");

				if (pt != null)
				{

					string s = Convert.ToString(o1["BarCode"]);

					bool bCreateNew = ignoreExisted;

					string ss = s;

					if (!pt.ReadOnly)
					{
						createNew = false;
						bCreateNew = true;
					}

					if (createNew)
					{

						if ((s == null || s == string.Empty || s == Calculation.Controls.Converters.ScriptUI.ToEditor(pt.ScriptString)) || ignoreExisted)
						{
							createNew = true;
						}
						else
						{
							createNew = false;
						}
					}
					if (createNew)
					{

						if (obj is Row)
						{
							ss = this.GenerateNumber(obj as Row, pt);
							bCreateNew = true;
						}
					}




					if (ss == null || ss == string.Empty || ss == Calculation.Controls.Converters.ScriptUI.ToEditor(pt.ScriptString))
					{
						bCreateNew = false;
					}

					if (bCreateNew)
					{

						BarCodeNumberService srv = (DataSchema.Instance.Connector as LocalConnector).Services.GetService<IBarCodeNumberService>() as BarCodeNumberService;

						// A Row passes its chapter element's id, while other objects pass
						// Guid.Empty.
						srv.SaveBarCode(ss, (obj is Row) ? (obj as Row).ChapterElement.ObjectId : Guid.Empty, Guid.Empty, obj.ObjectId);

						o1.SetFieldValue("BarCode", ss);

						(o1 as Calculation.Interfaces.IDBObject).SetChangeObject("BarCode", s, ss);

						return ss;
					}
				}
			}

			return "";
		}


		/// <summary>
		/// Returns at once. Errors from the delete or the insert are only logged and do not reach
		/// the caller.
		/// </summary>
		public void SaveBarCode(string barCode, Guid chapterId, Guid childChapterId, Guid objectId)
		{

			System.Threading.Thread t = new System.Threading.Thread(() =>
			{

				try
				{

					// Clearing the object's row before inserting keeps at most one code per
					// ObjectId.
					DeleteBarCodeDB(barCode, chapterId, childChapterId, objectId);

					SaveBarCodeDB(barCode, chapterId, childChapterId, objectId);

				}
				catch (Exception ex)
				{

					Calculation.Service.LogManager.Add(ex);

				}
			});

			t.Start();

		}

		void DeleteBarCodeDB(string barCode, Guid chapterId, Guid childChapterId, Guid objectId)
		{

			string s = "DELETE FROM `Alneza_BarCodes` WHERE `ObjectId` = @ObjectId";

			using (System.Data.Common.DbCommand c = this.Connector.LC.CreateCommand(s, this.Connector.Connection))
			{

				c.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Guid, "@ObjectId", objectId));

				c.ExecuteNonQuery1();

			}

		}

		void SaveBarCodeDB(string barCode, Guid chapterId, Guid childChapterId, Guid objectId)
		{

			try
			{

				string s = "INSERT INTO `Alneza_BarCodes` (`Code`, `ChapterId`, `ChildChapterId`, `ObjectId`) VALUES (@Code, @ChapterId, @ChildChapterId, @ObjectId)";


				using (System.Data.Common.DbCommand c = this.Connector.LC.CreateCommand(s, this.Connector.Connection))
				{


				c.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@Code", barCode));

				c.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Guid, "@ChapterId", chapterId));

				c.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Guid, "@ChildChapterId", childChapterId));

				c.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Guid, "@ObjectId", objectId));



				c.ExecuteNonQuery1();

				}

			}
			catch (Exception ex)
			{

				// A duplicate code is recognized by the text of the exception message and is
				// rethrown with the barcode in a readable message.
				if (ex.Message.Contains("duplicate key"))
				{
					throw new Exception(string.Format("Штрихкод '{0}' уже существует в БД", barCode));
				}
				throw;
			}
		}

		public BarCodeStruct LoadBarCode(string barCode)
		{

			using (System.Data.Common.DbCommand c = this.Connector.LC.CreateCommand())
			{

				string cc = "";

				c.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@code", barCode));

				cc = "SELECT * FROM Alneza_BarCodes WHERE Code = @code";

				c.Connection = this.Connector.Connection;

				c.CommandText = this.Connector.LC.SetCommandText(cc);

				using (System.Data.Common.DbDataReader rd = c.ExecuteReader1())
				{

				// With no matching row, the result is this empty struct. With several matches, the
				// last row read wins.
				BarCodeStruct res = new BarCodeStruct("", Guid.Empty, Guid.Empty, Guid.Empty);
				while (rd.Read())
				{

					int column = LocalConnectorBase.ColumnIndexByReaderName(rd, "Code");

					try
					{

						string sCode = rd.GetString(LocalConnectorBase.ColumnIndexByReaderName(rd, "Code"));
						Guid chapterId = rd.GetGuid(LocalConnectorBase.ColumnIndexByReaderName(rd, "ChapterId"));
						Guid childChapterId = rd.GetGuid(LocalConnectorBase.ColumnIndexByReaderName(rd, "ChildChapterId"));
						Guid objectId = rd.GetGuid(LocalConnectorBase.ColumnIndexByReaderName(rd, "ObjectId"));

						res = new BarCodeStruct(sCode, chapterId, childChapterId, objectId);


					}
					catch
					{


					}

				}

				rd.Close();

				return res;
				}

			}

		}



	}


}
