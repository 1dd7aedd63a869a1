/*
 * Declares a class whose only state is a private LinkList field named opers.
 */
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.Shedule
{
	class PartiaTag
	{
		private LinkList opers;
	}
}
