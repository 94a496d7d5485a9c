using System.Collections;
using System.Xml;

namespace FormatDefinition.Data.Mapping
{
	//implemented by class functionunit, xpathunit, constantunit and targetunit
	public interface IMappingUnit
	{
		/// <summary>
		/// Appends the rule under xmlParent and returns it; htVars and alCallTemplates are shared
		/// across units.
		/// </summary>
		XmlElement GenerateMappingRule(XmlElement xmlParent, Hashtable htVars, ArrayList alCallTemplates);

		string ID { get; }
	}
}
