/*
 * Sets the converter's Name to its class name; all other behaviour comes from UIHelperConverter.
 */
using Calculation.Database.Interfaces;
using Calculation.Service;
using Service;

namespace Calculation.Database.Service
{
    public class PropertyTemplatesConverter : UIHelperConverter
	{
		public PropertyTemplatesConverter()
		{
            Name = "PropertyTemplatesConverter";
		}
	}
}
