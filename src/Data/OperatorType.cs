namespace FormatDefinition.Data
{
	/// <summary>
	/// Summary description for OperatorType.
	/// </summary>
	public class OperatorType
	{
		/// <summary>
		/// Operator codes held in Condition.Operator1; the values are saved to XML, so renumbering
		/// breaks stored files.
		/// </summary>
		public const int EQ = 0; //=
		public const int NE = 1; //!=
		public const int GE = 2; //>=
		public const int LE = 3; //<=
		public const int GT = 4; //>
		public const int LT = 5; //<
		public const int CO = 6; //Contains
		public const int  CN = 7; //Contains NOT
		public const int CA = 8; //Contains Any
		public const int NA = 9; //Contains Not Any
		public const int CS = 10;//Contains Set
		public const int NS = 11;//Contains Not Set
		public const int CP =12;//Contains Pattern
		public const int NP = 13;//Contains Not Pattern
		public OperatorType()
		{
		}
	}
}
