namespace FormatDefinition.Data
{
	/// <summary>
	/// Summary description for BoolRelationType.
	/// </summary>
	public class BoolRelationType
	{
		/// <summary>
		/// Relation joining a condition to the next; NONE marks the last condition.
		/// </summary>
		public const int NONE = -1;
		public const int AND  = 0;
		public const int OR   = 1;
		public BoolRelationType()
		{
		}
	}
}
