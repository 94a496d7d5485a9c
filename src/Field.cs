/*
 * Abstract base for field node types that adds a data type, a format string index and mapping
 * settings to NormalNode. Every constructor calls Initial, so each field starts with no mapping
 * target, offset -1, no constant, data type 0, format index -1 and mandatory set to true. Turning
 * HasMapping off restores the same mapping defaults. Subclasses must supply AddChildNode,
 * WriteAsXML and Clone.
 */
using System.Xml;

namespace FormatDefinition
{
	namespace Data
	{
		public abstract class Field : NormalNode
		{
			protected int m_dataType;
			protected int m_formatString_index;
			protected string m_targetField;
			protected int m_targetOffset;
			protected bool m_useConstant;
			protected string m_constant;
			protected string m_mappingMethod;

			public Field() 
            {
				Initial();
			}

			public Field(string name) : base (name)
			{
				Initial();
			}

			public Field(string name, int index) : base (name, index)
			{                
				Initial();             
			}

            

			private void Initial()
			{
				m_targetField = "";
				m_targetOffset = -1;
				m_mappingMethod = "";
				m_useConstant = false;
				m_constant = "";
				m_dataType = 0;
				m_formatString_index = -1;
				IsMandatory = true;
			}

			public override bool HasMapping
			{
				get
				{
                    return base.HasMapping;
				}		
		
				// Clearing mapping also empties m_targetTable, which is declared outside this
				// class, so every mapping value returns to its Initial default. Setting the
				// property to true changes nothing else, which is why the loaders turn mapping on
				// before filling in the values.
				set
				{
					base.HasMapping = value;
					if (!value)
					{
						m_targetTable = "";
						m_targetField = "";
						m_targetOffset = -1;
						m_useConstant = false;
						m_constant = "";
						m_mappingMethod = "";
					}
				}
			}

			public int FieldDataType
			{
				get
				{
					return m_dataType;
				}
				set
				{
					m_dataType = value;
				}
			}

			public int FormatStringIndex
			{
				get
				{
					return m_formatString_index;
				}
				set
				{
					m_formatString_index = value;
				}
			}

			public string MappingTargetField
			{
				get
				{
					return m_targetField;
				}
				set
				{
					m_targetField = value;
				}
			}

			public int MappingTargetOffset
			{
				get
				{
					return m_targetOffset;
				}
				set
				{
					m_targetOffset = value;
				}
			}

			public bool MappingUseConstant
			{
				get
				{
					return m_useConstant;
				}
				set
				{
					// Turning the constant off empties the stored value. Turning it on keeps
					// whatever value is already there.
					m_useConstant = value;
					if (!m_useConstant)
					{
						MappingConstantValue = "";
					}
				}
			}

			public string MappingConstantValue
			{
				get
				{
					return m_constant;
				}
				set
				{
					m_constant = value;
				}
			}

			public string MappingMethod
			{
				get
				{
					return m_mappingMethod;
				}
				set
				{
					m_mappingMethod = value;
				}
			}
            public abstract override IData AddChildNode(int nodeType);
            public abstract override void WriteAsXML(System.Xml.XmlTextWriter wt);
            public abstract override IData Clone();
		}
	}
}
