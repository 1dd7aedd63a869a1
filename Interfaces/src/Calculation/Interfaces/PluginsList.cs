/*
 * List of IPlugin with only a default constructor.
 */
using System.Collections.Generic;

namespace Calculation.Interfaces
{
	public class PluginsList:List<IPlugin>
	{
		#region Constructors (1) 

		public PluginsList()
			: base()
		{
		}

		#endregion 
	}
}
