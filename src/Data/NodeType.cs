/*
 * Integer codes for the node kinds of a format definition tree, from 0 to 6.
 */
namespace FormatDefinition.Data
{
	public class NodeType
	{
		public const int ROOT=0;
		public const int SEGGROUP=1;
		public const int NORMALSEG=2;
		public const int NORMALFLD=3;
		public const int CONFLD=4;
		public const int ATOMFLD=5;
        public const int TECHFLD = 6;
	}
}
