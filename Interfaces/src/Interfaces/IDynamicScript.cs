/*
 * Sets and gets script property values by name.
 */
namespace Interfaces
{
	public interface IDynamicScript
	{
		void SetPropertyValue(string name, object value);
		object GetPropertyValue(string name);
	}
}
