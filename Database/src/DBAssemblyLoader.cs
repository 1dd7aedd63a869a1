using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace Calculation.Database
{
	public class DBAssemblyLoader
	{
		public static Assembly LoadAssembly(string path, bool fromFile)
		{
			Assembly ass = null;

			// A missing file yields null rather than an exception; callers must check the result.
			if (File.Exists(path))
			{
				byte[] assem = null;
				using (System.IO.FileStream file = System.IO.File.OpenRead(path))
				{
					assem = new byte[file.Length];
					file.Read(assem, 0, (int)file.Length);
				}

				// Loading from bytes leaves the file unlocked on disk, and each call produces a
				// new assembly instance.
				ass = Assembly.Load(assem);
			}


			return ass;
		}

		private static Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();
		public static Assembly GetAssembly(string name, string path, bool fromFile)
		{
			// The cache is keyed by name only, so a later call with a different path still returns
			// the first assembly.
			if (assemblies.ContainsKey(name)) return assemblies[name];

			Assembly ass = null;

			if (File.Exists(path))
			{
				byte[] assem = null;
				using (System.IO.FileStream file = System.IO.File.OpenRead(path))
				{
					assem = new byte[file.Length];
					file.Read(assem, 0, (int)file.Length);
				}

				ass = Assembly.Load(assem);

				// Only successful loads are cached, so a missing file is retried on every call.
				assemblies[name] = ass;
				loadedBytes[name] = assem;
			}

			return ass;
		}

		private static Dictionary<string, byte[]> loadedBytes = new Dictionary<string, byte[]>();

		/// <summary>
		/// The assembly of these bytes: the one already loaded under the name from the same bytes, so that the part's
		/// row classes and a plugin that was resolved against them share their types; else a new one.
		/// </summary>
		public static Assembly Load(string name, byte[] data)
		{
			byte[] old;
			if (assemblies.ContainsKey(name) && loadedBytes.TryGetValue(name, out old) && System.Linq.Enumerable.SequenceEqual(old, data))
				return assemblies[name];
			Assembly ass = Assembly.Load(data);
			assemblies[name] = ass;
			loadedBytes[name] = data;
			return ass;
		}
	}
}
