/*
 * Plain name and value pair; the constructor sets both through the properties and nothing is
 * checked.
 */
namespace Calculation.Database
{
	public class ReportTag
	{
		string name;
		object value;

		public ReportTag(string name, object value)
		{
			Name = name;
			Value = value;	
		}

		public string Name
		{
			get{return name;}
			set{name = value;}

		}

		public object Value
		{
			get{return value;}
			set{this.value = value;}
		}
	}
}
