namespace FormatDefinition.Data
{
	/// <summary>
	/// Summary description for FieldDataType.
	/// </summary>
	public class FieldDataTypes
	{
		/// <summary>
		/// Kinds of data a field can hold, stored as plain ints.
		/// </summary>
		public const int NONE    = 0;
		public const int STRING  = 1;
		public const int NUMERIC = 2;
		public const int DATE    = 3;
		public FieldDataTypes()
		{
		}
	}
}
