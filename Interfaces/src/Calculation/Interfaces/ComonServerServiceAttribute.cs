/*
 * Marker attribute, allowed only on interfaces and carrying no data, placed on service interfaces
 * such as IConfigChanged and ILicenseService.
 */
using System;

namespace Calculation.Interfaces
{
	[AttributeUsage(AttributeTargets.Interface)]
	public class ComonServerServiceAttribute:Attribute
	{
	}
}
