namespace FormatDefinition.Data
{
	/// <summary>
	/// Summary description for SystemParameter.
	/// </summary>
	public class SystemParameter
	{
		/// <summary>
		/// Name of a system parameter an argument can refer to.
		/// </summary>
		public const string COMPANYCURRENCY="CompanyCurrency";
		public SystemParameter()
		{
		}

	}
}
