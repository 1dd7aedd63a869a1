using System;

namespace Proizvodstvo.Plugin.Client
{
	public partial class PrHelper
	{
		// Whether the helper reports what it did in message boxes.
		public bool ShowMessages { get; set; } = true;

		// The helper holds nothing to release.
		public void Dispose()
		{
		}
	}
}
