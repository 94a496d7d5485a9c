/*
 * Holds XML namespace names as string constants; an instance adds nothing, since the class has no
 * fields.
 */
namespace FormatDefinition.Data
{
	/// <summary>
	/// Summary description for XMLNamespaces.
	/// </summary>
	public class XMLNamespaces
	{

		public const string XML1_0 = "http://www.w3.org/XML/1998/namespace";
		public const string XSLT1_0 = "http://www.w3.org/1999/XSL/Transform";
		public const string XMLSCHEMA1_0 = "";

		public XMLNamespaces()
		{
		}
	}
}
