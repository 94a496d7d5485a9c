using System.Collections;
using System.Xml;

namespace FormatDefinition.Data.Mapping
{
	public interface IMappingTargetManager
	{
		//interface to provide displaying
		IList GetTables();
		IList GetFieldsInTable(string table);
		string GetDescription(string element);

		//interface to support mapping rule generation
		void GenerateMappingRule(string path);
		void GenerateMappingRule(XmlElement xe);

		//interface to support mapping structure generation
		bool BuildMappingStructure(ref Segment seg, string table);
		bool BuildMappingStructure(ref Field seg, string table, string field);						//field level

		//interface to support node deletion
		//within the mapping manager, delete all descendants if exists
		void AdjustTargetTree(string nodeName);

		//buildup TargetStructure when fdl->xml
		void BuildMappingStructure();
		void ComplementTargetTree();
	}
}
