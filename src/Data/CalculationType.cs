namespace FormatDefinition.Data
{
	/// <summary>
	/// Summary description for CalculationType.
	/// </summary>
	public class CalculationType
	{
		/// <summary>
		/// NONE is 4 here, unlike the other code sets where NONE is 0 or -1.
		/// </summary>
		public const int SUM       = 1;
		public const int OCCURRENCE= 2;
		public const int ABS_SUM   = 3;
		public const int NONE      = 4;
		public CalculationType()
		{
		}
	}
}
