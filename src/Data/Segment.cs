using System.Xml;

namespace FormatDefinition.Data
{
	/// <summary>
	/// Represents the root segment in the XML Format definition file. this class is 
	/// abstract, therfore you can not create any classes directly with this
	/// </summary>
	public abstract class Segment : NormalNode
    {
        #region Fields 
        /// <summary>
        /// m_isRepetitive : if this is set to true the data between tags can appear indefinetly 
        /// ex: <x>data1</x>,<x>data2</x> ... and so on this may be tought of like an array
        /// </summary>
        protected bool m_isRepetitive; 
        #endregion

        /// <summary>
        /// Constructor : this just creates a new Segment
        /// </summary>
		public Segment( )
            : base( )
		{

		}

        public Segment( string name )
            : base( name )
        {
        }

        public Segment( string name, int index )
            : base( name, index )
        {
        }

        /// <summary>
        /// Implicitly runs the parameterless base constructor first, then assigns Name and
        /// ReferenceID through their property setters.
        /// </summary>
        public Segment(string name, string refID)
        {
            this.Name = name;
            this.ReferenceID = refID;
        }

        #region properties

        /// <summary>
        /// IsRepetitive : set to true if the data between tags can appear indefinetly 
        /// ex: <x>data1</x>,<x>data2</x> ... and so on this may be tought of like an array
        /// </summary>
        public bool IsRepetitive
        {
            // False unless set, because no constructor assigns m_isRepetitive.
            get { return m_isRepetitive; }
            set { m_isRepetitive = value; }
        } 
        #endregion


        /// <summary>
        /// Redeclared abstract so every concrete segment must supply its own child creation, XML
        /// writing and copying; subclasses cannot fall back on the NormalNode versions.
        /// </summary>
        public override abstract IData AddChildNode(int nodeType);
        public override abstract void WriteAsXML(XmlTextWriter wt);
        public override abstract IData Clone();
    }
}
