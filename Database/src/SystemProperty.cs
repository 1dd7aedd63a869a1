/*
 * Two empty marker attributes that are allowed only on properties and carry no data.
 */
using System;

namespace Calculation.Database
{
	[AttributeUsage(AttributeTargets.Property)]
	public class SystemProperty : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Property)]
	public class DebugProperty : Attribute
	{
	}
}
