using FormatDefinition.Data.Mapping;

namespace FormatDefinition.Data
{
	/// <summary>
	/// Summary description for CalculationManager.
	/// </summary>
	public class CalculationManager
	{
		public CalculationManager()
		{

		}
	}

	public class Calculation
	{
		public Calculation()
		{
		}
	}

	//This class represents a key and a val in a value and display pair of a drop down list.
	public class DropDownListItem
	{
		/// <summary>
		/// Key is what a caller stores or looks up; ToString returns only the display value, so a
		/// list control shows Value while Key stays hidden.
		/// </summary>
		private string key;
		private string val;
		public override string ToString()
		{
			return val;
		}
		public DropDownListItem(string k,string v)
		{
			key=k;
			val=v;
		}
		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}
		public string Value
		{
			get
			{
				return val;
			}
			set
			{
				val=value;
			}
		}
	}

}
