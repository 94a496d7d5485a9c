/*
 * Reads and writes one result field as a ResultField XML element, along with its conditions and an
 * optional single mapping. The XML constructor reads the same element names that WriteAsXML
 * writes, so a saved field loads back with the same values. The node registers itself in its
 * root's AllNodes before anything else is read. Clone copies a field in memory without going
 * through XML. The node takes no children and writes no conversion rule.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using FormatDefinition.Data.Mapping;

namespace FormatDefinition.Data
{
  /// <summary>
  /// The result field used in a formula expression, i.e. '~TransactionNo'
  /// </summary>
  public class AtomField : Field
  {
    /// <summary>
    /// Builds a field from a name alone and marks its node type as an atom field.
    /// </summary>
    public AtomField(string name)
      : base(name)
    {
      m_type = NodeType.ATOMFLD;
    }

    /// <summary>
    /// Same as the name-only constructor, but also passes a position index to the base field.
    /// </summary>
    public AtomField(string name, int index)
      : base(name, index)
    {
      m_type = NodeType.ATOMFLD;
    }

    /// <summary>
    /// XML specific construct
    /// </summary>
    public AtomField(Root root, XmlElement e)
    {
      try
      {
        m_type = NodeType.ATOMFLD;
        // NodeID is optional here; every other element read below must be present, or InnerText on
        // a null node throws.
        if (e.SelectSingleNode("NodeID") != null)
          this.NodeID = e.SelectSingleNode("NodeID").InnerText;
        this.Root = root;
        // Registration happens before the remaining elements are read, so a node whose load fails
        // later stays registered under its NodeID in the root that the failed load drops.
        Root.AllNodes.Add(this.NodeID, this);
        // Seed and Index are parsed with int.Parse, so a non-numeric value throws a
        // FormatException and lands in the catch below.
        this.m_seed = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Seed").InnerText));
        this.Index = int.Parse(XmlEscaping.Unescape(e.SelectSingleNode("Index").InnerText));
        this.Name = XmlEscaping.Unescape(e.SelectSingleNode("Name").InnerText);
        this.Description = XmlEscaping.Unescape(e.SelectSingleNode("Description").InnerText);
        this.ReferenceID = XmlEscaping.Unescape(e.SelectSingleNode("ReferenceID").InnerText);
        // Conditions are read from the same element, which is the one written by
        // WriteConditionsAsXML during save.
        this.Conditions.AddRange(LoadConditionsFromXML(e));

        XmlNode mappingNode = e.SelectSingleNode("Mappings");

        // A missing Mappings element means the field has no mapping. This matches WriteAsXML,
        // which omits the element when HasMapping is false.
        if (mappingNode != null)
        {
          HasMapping = true;

          // Table, Field, Offset and Method/Argument/Value are all required once Mappings is
          // present, and they are read without unescaping because WriteAsXML writes them without
          // escaping.
          MappingTargetTable = mappingNode.SelectSingleNode("Mapping/Table").InnerText;
          MappingTargetField = mappingNode.SelectSingleNode("Mapping/Field").InnerText;
          MappingTargetOffset = int.Parse(mappingNode.SelectSingleNode("Mapping/Offset").InnerText);

          // Only the presence of UseConstant turns the constant on. The Type element written next
          // to its Value is not read back.
          XmlNode constantNode = mappingNode.SelectSingleNode("Mapping/UseConstant");
          if (constantNode != null)
          {
            MappingUseConstant = true;
            MappingConstantValue = constantNode.SelectSingleNode("Value").InnerText;
          }
          else
          {
            MappingUseConstant = false;
          }

          MappingMethod = mappingNode.SelectSingleNode("Mapping/Method/Argument/Value").InnerText;
        }
        else
        {
          HasMapping = false;
        }
      }
      catch (Exception err)
      {
        // A load failure is logged against the form registered under the current thread's name and
        // rethrown, so the load fails instead of using a partly read field.
        FormatDefinition.FormFDT form = (Startup.AllFDForms[Thread.CurrentThread.Name] as FormatDefinition.FormFDT);
        // The log entry is skipped when the lookup gives no FormFDT, but the exception is rethrown
        // either way.
        if (form != null)
        {
          form.FDLogger.Write(
          "Loading Result Field '" + m_name + "' failed.\r\n" + err.ToString(),
          TraceLevel.Error);
        }
        // A bare throw keeps the original stack trace.
        throw;
      }
    }

    /// <summary>
    /// Result fields are leaves, so this returns null for every node type.
    /// </summary>
    public override IData AddChildNode(int nodeType)
    {
      return null;
    }

    public override void WriteAsXML(XmlTextWriter wt)
    {
      //<ResultField>

      wt.WriteStartElement("ResultField");
      wt.WriteElementString("NodeID", this.NodeID);
      wt.WriteElementString("Seed", this.Seed.ToString());
      wt.WriteElementString("Index", this.Index.ToString());
      wt.WriteElementString("Name", XmlEscaping.Escape(this.Name));
      wt.WriteElementString("Description", XmlEscaping.Escape(this.Description));
      wt.WriteElementString("ReferenceID", XmlEscaping.Escape(this.ReferenceID));

      WriteConditionsAsXML(wt);

      // The whole Mappings block is written only for mapped fields, and its absence tells the
      // constructor to clear HasMapping.
      if (HasMapping)
      {
        wt.WriteStartElement("Mappings");
        wt.WriteStartElement("Mapping");

        wt.WriteElementString("Table", this.MappingTargetTable);
        wt.WriteElementString("Field", this.MappingTargetField);
        wt.WriteElementString("Offset", this.MappingTargetOffset.ToString());

        if (MappingUseConstant)
        {
          wt.WriteStartElement("UseConstant");
          wt.WriteElementString("Type", "String");
          wt.WriteStartElement("Value");
          // xml:space="preserve" asks XML processors to keep leading and trailing whitespace in
          // the constant value.
          wt.WriteAttributeString("xml:space", "preserve");
          wt.WriteString(MappingConstantValue);
          wt.WriteEndElement();
          wt.WriteEndElement();
        }

        wt.WriteStartElement("Method");
        wt.WriteStartElement("Argument");
        wt.WriteElementString("Type", "Constant");
        wt.WriteStartElement("Value");
        wt.WriteAttributeString("xml:space", "preserve");
        wt.WriteString(MappingMethod);
        wt.WriteEndElement();
        // The closing calls end, in order, Argument, Method, Mapping and then Mappings.
        wt.WriteEndElement();
        wt.WriteEndElement();
        wt.WriteEndElement();
        wt.WriteEndElement();
      }

      // This closes ResultField, which is opened for every field whether or not it is mapped.
      wt.WriteEndElement();

      //</ResultField>
    }

    /// <summary>
    /// Reports success without writing anything into e.
    /// </summary>
    public override bool WriteConversionRule(XmlElement e)
    {
      return true;
    }

    #region IData Members

    public override IData Clone()
    {
      // The copy starts from the name, and CloneData then copies the rest of this field's state
      // onto it.
      AtomField rtn = new AtomField(Utility.Clone(this.Name));
      rtn.CloneData(this);

      return rtn;
    }

    #endregion
  }
}
