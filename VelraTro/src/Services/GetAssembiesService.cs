/*
 * Serves compiled assemblies to clients. Project assemblies are files named Part_<id>.dll in
 * ApplicationOptions.ProjectPath, one for each DataSchema part that has such a file.
 * GetDataAssembliesInfo rebuilds that list on every call, and the public lookups pick an entry by
 * exact file name. Script assemblies are instead built from the script form that the Connector's
 * ScriptManager finds by name. A script form's change time serves as its version.
 */
using System;

using System.Collections.Generic;

using System.IO;

using System.Linq;



using Service;

namespace CalculationServer.Services
{
	class GetAssembiesService : ServerService, Calculation.Interfaces.IGetAssembies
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

		public byte[] GetAssembly(string name)
		{

			List<AssemlyTypeInfo> ass = GetDataAssembliesInfo();

			// Find returns null when no entry has this name, and the next line then throws
			// NullReferenceException.
			AssemlyTypeInfo f = ass.Find(x => x.Name == name);

			// The path and name are joined without a separator, so ProjectPath has to end with
			// one; GetDataAssembliesInfo relies on the same rule.
			string fileName = f.Path + f.Name;

			byte[] fileContents = null;

			using (System.IO.FileStream f1 = System.IO.File.OpenRead(fileName))
			{


				fileContents = new byte[f1.Length];

				// The whole file is requested in a single Read into a buffer sized to the file
				// length.
				f1.Read(fileContents, 0, (int)f1.Length);

			}

			return fileContents;

		}

		public byte[] GetScriptAssembly(string name)
		{

			Calculation.Database.Interfaces.IFormBuilder fb = ServiceProvider.GetService<Calculation.Database.Interfaces.IFormBuilder>();

			Calculation.Database.Interfaces.INetCoreFormBuilder fb2 = ServiceProvider.GetService<Calculation.Database.Interfaces.INetCoreFormBuilder>();

			Calculation.Database.DataForm df = Connector.ConnectorData.ScriptManager.GetScriptFormByName(name, true);

			if (df != null)
			{

				string outname = "";

				// The INetCoreFormBuilder is used when it is registered and its UseService is
				// true; otherwise IFormBuilder builds the assembly. The out name is discarded in
				// both cases.
				if (fb2 != null && fb2.UseService)
					return fb2.GetAssembly(df, out outname, false);
				else
					return fb.GetAssembly(df, out outname, false);

			}
			else

			{
				// A script name with no form yields null rather than an exception.
				return null;

			}


		}

		public DateTime GetScriptAssemblyVersion(string name)
		{

			Calculation.Database.DataForm df = Connector.ConnectorData.ScriptManager.GetScriptFormByName(name, true);

			if (df != null)
			{
				// The form's change time stands in as the version; an unknown script returns
				// DateTime.MinValue.
				return df.ChangedTime;
			}
			else
				return DateTime.MinValue;

		}

		public DateTime GetAssemblyVersion(string name)
		{

			List<AssemlyTypeInfo> ass = GetDataAssembliesInfo();

			AssemlyTypeInfo f = ass.Find(x => x.Name == name);

			// As in GetAssembly, an unknown name makes f null and throws here.
			return f.ChangedTime;

		}

		public string GetAssemblyType(string name)
		{

			List<AssemlyTypeInfo> ass = GetDataAssembliesInfo();

			AssemlyTypeInfo f = ass.Find(x => x.Name == name);

			return f.Type;

		}

		private List<AssemlyTypeInfo> GetDataAssembliesInfo()
		{

			List<AssemlyTypeInfo> resList = new List<AssemlyTypeInfo>();

			foreach (Calculation.Database.Part p in Calculation.Database.DataSchema.Instance.Parts)
			{

				// For example, a part with Id 7 maps to "Part_7.dll".
				string s = string.Format(@"Part_{0}.dll", p.Id);

				string path = ApplicationOptions.ProjectPath;

				string fileName = path + s;
				if (File.Exists(fileName))
				{
					// ChangedTime is the file's last write time in local time.
					AssemlyTypeInfo i = new AssemlyTypeInfo() { Name = s, Path = path, Type = "Project", ChangedTime = File.GetLastWriteTime(fileName) };

					resList.Add(i);

				}

			}

			return resList;

		}

		public List<string> GetDataAssemblies()
		{

			List<AssemlyTypeInfo> ress = GetDataAssembliesInfo();

			List<string> res= ress.Select(x=>x.Name).ToList();

			return res;



		}

	}

	/// <summary>
	/// Holds one assembly file entry. Path is the directory prefix, Name is the file name, and
	/// "Project" is the only Type value GetDataAssembliesInfo assigns.
	/// </summary>
	class AssemlyTypeInfo
	{

		private string path;

		private string name;

		private string type;

		private DateTime changedTime;


		public string Path
		{
			get
			{
				return path;
			}

			set
			{
				path = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				name = value;
			}
		}

		public string Type
		{
			get
			{
				return type;
			}

			set
			{
				type = value;
			}
		}

		public DateTime ChangedTime
		{
			get
			{
				return changedTime;
			}

			set
			{
				changedTime = value;
			}
		}
	}
}
