/*
 * Defines integer codes 0 through 4 for kinds of argument; the class holds only constants and
 * keeps no state.
 */
namespace FormatDefinition.Data
{
	/// <summary>
	/// Summary description for ArgumentType.
	/// </summary>
	public class ArgumentType
	{
		public const int CONST         = 0;
		public const int DATABASE      = 1;
		public const int REFERENCE     = 2;
		public const int SYSTEMPARAMETER   =3;
		public const int MAPPINGMETHOD = 4; 
		
		public ArgumentType()
		{
		}
	}
}
