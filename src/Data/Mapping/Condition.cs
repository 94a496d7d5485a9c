namespace FormatDefinition.Data.Mapping
{
	/// <summary>
	/// A Condition event contains two conditional expressions, e.g. "ColumnName = 'LP Cert'"
	/// and "RowCount = 5". The two expressions are joined by a binary relation symbol. 
	/// </summary>
	public class Condition
	{
		private string m_Arg11;
		private string m_Arg12;
		private int m_Type1;
		private int m_Op1;
		private string m_Arg21;
		private string m_Arg22;
		private int m_Type2;
		private int m_Op2;

		/// <summary>
		/// -1 marks types and operators as unset; the text arguments start empty rather than null.
		/// </summary>
		public Condition()
		{
			m_Arg11="";
			m_Arg12="";
			m_Type1=-1;
			m_Arg21="";
			m_Arg22="";
			m_Type2=-1;
			m_Op1  =-1;
			m_Op2  =-1;
		}

		/// <summary>
		/// string.Copy throws on a null argument, so the setters must not store null before
		/// cloning.
		/// </summary>
		public Condition Clone()
		{
			Condition c = new Condition();
			c.m_Arg11=string.Copy(m_Arg11);
			c.m_Arg12=string.Copy(m_Arg12);
			c.m_Type1=m_Type1;
			c.m_Arg21=string.Copy(m_Arg21);
			c.m_Arg22=string.Copy(m_Arg22);
			c.m_Type2=m_Type2;
			c.m_Op1  =m_Op1;
			c.m_Op2  =m_Op2;
			return c;
		}

		//Arg11 accessor and mutator
		public string Arg11
		{
			set
			{
				m_Arg11=value;
			}
			get
			{
				return m_Arg11;
			}
		}

		//Arg12 accessor and mutator
		public string Arg12
		{
			set
			{
				m_Arg12=value;
			}
			get
			{
				return m_Arg12;
			}
		}

		//Arg21 accessor and mutator
		public string Arg21
		{
			set
			{
				m_Arg21=value;
			}
			get
			{
				return m_Arg21;
			}
		}

		//Arg22 accessor and mutator
		public string Arg22
		{
			set
			{
				m_Arg22=value;
			}
			get
			{
				return m_Arg22;
			}
		}

		//Operator1 accessor and mutator
		public int Operator1
		{
			set
			{
				m_Op1=value;
			}
			get
			{
				return m_Op1;
			}
		}

		//Type1 accessor and mutator
		public int Type1
		{
			set
			{
				m_Type1=value;
			}
			get
			{
				return m_Type1;
			}
		}

		//Type2 accessor and mutator
		public int Type2
		{
			set
			{
				m_Type2=value;
			}
			get
			{
				return m_Type2;
			}
		}

		//Operator2 accessor and mutator
		public int Operator2
		{
			set
			{
				m_Op2=value;
			}
			get
			{
				return m_Op2;
			}
		}
	}
}
