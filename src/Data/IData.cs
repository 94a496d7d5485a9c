/*
 * Contract for a node in the format tree: ID, name and description; links to its Root and Parent;
 * a position Index; children in a SortedList; a read-only DataType; and operations to change
 * children, clone, build a full path and write XML.
 */
using System;
using System.Collections;
using System.Xml;

namespace FormatDefinition.Data
{
	public interface IData
	{
		string NodeID 
		{
			set;
			get;
		}

		string Name 
		{
			set;
			get;
		}

		string Description 
		{
			set;
			get;
		}

		Root Root
		{
			set;
			get;
		}

		IData Parent
		{
			set;
			get;
		}

		SortedList ChildList
		{
			set;
			get;
		}

		int Index
		{
			set;
			get;
		}

		int DataType
		{
			get;
		}

		IData AddChildNode(int nodeType);
		void RemoveChildNode(int index, bool cascadeDelete);
		void InsertChildNode(IData node, int index);
		void AppendChildNode(IData node);
		IData Clone();
		string GetFullPath();
		void WriteAsXML(XmlTextWriter wt);
	}
}
