/*
 * Three serializable exceptions each carry the text that failed and the NormalNode being parsed.
 * MappingFunctionParser.Validate uses them to name the failing part and the node in its message.
 * The parse exception holds a fragment of the function text, and the other two hold an unknown
 * parameter or reference name.
 */
using System;

namespace FormatDefinition.Data.Mapping
{
  [Serializable]
  public class MappingFunctionParseException : Exception
  {
    private string m_func;
    protected NormalNode m_node;

    public string FunctionPart
    {
      get { return m_func; }
    }

    public NormalNode RelevantNode
    {
      get { return m_node; }
    }

    /// <summary>
    /// Without a message, the base Exception message is the default one.
    /// </summary>
    public MappingFunctionParseException(string func, NormalNode node)
    {
      m_func = func;
      m_node = node;
    }

    public MappingFunctionParseException(string func, NormalNode node, string msg)
      : base(msg)
    {
      m_func = func;
      m_node = node;
    }
  }

  [Serializable]
  public class SystemParameterNotFoundException : Exception
  {
    private string m_name;
    protected NormalNode m_node;

    public string Name
    {
      get { return m_name; }
    }

    public NormalNode RelevantNode
    {
      get { return m_node; }
    }

    /// <summary>
    /// Name holds the full token, including its leading '$'.
    /// </summary>
    public SystemParameterNotFoundException(string name, NormalNode node)
    {
      m_name = name;
      m_node = node;
    }
  }

  [Serializable]
  public class ReferenceNumberNotFoundException : Exception
  {
    private string m_name;
    protected NormalNode m_node;

    public string Name
    {
      get { return m_name; }
    }

    public NormalNode RelevantNode
    {
      get { return m_node; }
    }

    public ReferenceNumberNotFoundException(string name, NormalNode node)
    {
      m_name = name;
      m_node = node;
    }
  }
}
