/*
 * Turns one function node of a mapping expression tree into XSLT. Each operand first emits its own
 * variables into the stylesheet being built, and then one xsl:variable is appended whose select
 * combines the operands' variable names into an XPath expression. The shared Hashtable maps each
 * unit's ID to the XSLT variable name that holds its value, so operands must be generated before
 * anything that reads them. Operands sit in a SortedList keyed by double, so both generation order
 * and argument order follow the keys. The element returned can be deeper than the one passed in,
 * because node operands may open xsl:for-each loops.
 */
using System;
using System.Collections;
using System.Xml;

namespace FormatDefinition.Data.Mapping
{
    public class MappingFunction : IMappingUnit
    {
        /// <summary>
        /// Mapping Unit ID
        /// </summary>
        private string m_id;

        /// <summary>
        /// The source nodes as operands
        /// </summary>
        private SortedList m_operands;

        /// <summary>
        /// The function name
        /// </summary>
        private string m_name;

        /// <summary>
        /// The type of function: FD function or XSL-XPATH function
        /// </summary>
        private FunctionType m_type;

        /// <summary>
        /// Key that AppendOperator gives to the next operand. It starts at 0 and rises by one after
        /// each append, so appended operands get the keys 0, 1, 2 and so on.
        /// </summary>
        private double m_seed;

        /// <summary>
        /// Every instance gets a fresh GUID as its ID. GenerateMappingRule records this function's
        /// result variable in htVars under that ID.
        /// </summary>
        public MappingFunction()
        {
            m_operands = new SortedList();

            m_id = Guid.NewGuid().ToString();

            m_seed = 0;
        }

        /// <summary>
        /// The single-name form marks the function as XPATH. ParseConditions builds its comparison,
        /// not, contains and logical functions this way.
        /// </summary>
        public MappingFunction(string name)
            : this()
        {
            m_type = FunctionType.XPATH;

            m_name = name;
        }

        public MappingFunction(string name, FunctionType type)
            : this()
        {
            m_operands = new SortedList();

            m_id = Guid.NewGuid().ToString();

            m_name = name;

            m_type = type;
        }

        /// <summary>
        /// SortedList.Add throws ArgumentException when the key already exists, so each operand
        /// needs a distinct index. ParseConditions passes 1 and 2, which become the double keys 1.0
        /// and 2.0.
        /// </summary>
        public void AddOperand(double index, IMappingUnit op)
        {
            m_operands.Add(index, op);
        }

        /// <summary>
        /// This shares its key space with AddOperand. For example, after two appends the keys 0 and
        /// 1 are taken, and a later AddOperand(1, ...) would throw.
        /// </summary>
        public void AppendOperator(IMappingUnit op)
        {
            m_operands.Add(m_seed, op);
            m_seed++;
        }

        /// <summary>
        /// Generate code fragment
        /// </summary>
        public XmlElement GenerateMappingRule(XmlElement xmlParent, Hashtable htVars, ArrayList alCallTemplates)
        {
            //判断输入类型
            string strNSPrefix = "http://www.w3.org/1999/XSL/Transform";

            // newParent tracks the innermost element produced so far. An operand may hand back a
            // deeper xsl:for-each, and the next operand and the result variable are then placed
            // inside it.
            XmlElement newParent = xmlParent;

            // FD_Const emits no variable of its own. It generates every operand in key order and
            // then binds this function's ID to the variable name already held by the last operand,
            // which is cast to MappingOperand.
            if (m_type == FunctionType.FD && m_name == "FD_Const")
            {
                IEnumerator eor = m_operands.GetEnumerator();

                DictionaryEntry de;

                IMappingUnit mu;

                while (eor.MoveNext())
                {
                    de = (DictionaryEntry)eor.Current;

                    mu = (IMappingUnit)de.Value;

                    //===计算=====================
                    newParent = mu.GenerateMappingRule(newParent, htVars, alCallTemplates);
                }
                MappingOperand mo = (MappingOperand)m_operands.GetByIndex(m_operands.Count - 1);
                htVars.Add(m_id, htVars[mo.ID].ToString());
            }
            else
            {
                #region Calculate every operand
                //计算所有操作数
                IEnumerator eor = m_operands.GetEnumerator();

                DictionaryEntry de;

                IMappingUnit mu;

                MappingOperand operand;

                while (eor.MoveNext())
                {
                    //===计算=====================
                    de = (DictionaryEntry)eor.Current;

                    mu = (IMappingUnit)de.Value;

                    // For FD functions, nested functions recurse normally. Plain operands instead
                    // use GenerateMappingRuleBySingle, which declares one variable with the full
                    // path, opens no loops and applies the field's format template.
                    if (m_type == FunctionType.FD)//所有FD-ABAP函数必须使用到的操作数
                    {
                        if (mu is MappingFunction)
                        {
                            newParent = mu.GenerateMappingRule(newParent, htVars, alCallTemplates);
                        }
                        else
                        {
                            newParent = ((MappingOperand)mu).GenerateMappingRuleBySingle(newParent, htVars, alCallTemplates);
                        }
                    }
                    else
                    {
                        //对于COUNT函数，特殊处理
                        if (m_name == "count")
                        {
                            // count passes false, so the raw node path is bound without a format
                            // template call around it.
                            newParent = ((MappingOperand)mu).GenerateMappingRuleBySingle(newParent, htVars, alCallTemplates, false);
                        }
                        else if (m_name == "sum")
                        {
                            // sum first binds its operand unformatted. It then copies the nodes
                            // into a result tree fragment holding one item element per node, each
                            // with the node's value or its formatted value.
                            operand = (MappingOperand)mu;

                            newParent = operand.GenerateMappingRuleBySingle(newParent, htVars, alCallTemplates, false);

                            XmlElement xeVarRTF = newParent.OwnerDocument.CreateElement("xsl:variable", strNSPrefix);
                            // IncrementCount is a shared static counter, so a counter standing at
                            // 12 yields var_12_rtf and leaves 13 for the next name.
                            string strRTFVarName = "var_" + IncrementCount.Value + "_rtf";
                            xeVarRTF.SetAttribute("name", strRTFVarName);

                            newParent.AppendChild(xeVarRTF);

                            XmlElement xeFor = newParent.OwnerDocument.CreateElement("xsl:for-each", strNSPrefix);
                            // Loops over the node-set bound to the operand's variable, which the
                            // call just above registered.
                            xeFor.SetAttribute("select", "$" + htVars[mu.ID].ToString());
                            xeVarRTF.AppendChild(xeFor);

                            XmlElement xeItem = newParent.OwnerDocument.CreateElement("item");
                            xeFor.AppendChild(xeItem);

                            // The field is looked up by the last path segment only; for example,
                            // Root/Seg/Amount looks up Amount.
                            IData nd = FormatDefinition.Data.Node.GetByNodeID(operand.Value.Substring(operand.Value.LastIndexOf("/") + 1));
                            if (nd is Field && ((Field)nd).FieldDataType > 0 && ((Field)nd).FormatStringIndex >= 0)
                            {
                                Field f = (Field)nd;

                                XmlElement xeTemplate = xmlParent.OwnerDocument.CreateElement("xsl:call-template", strNSPrefix);

                                // Joins data type and format index into the template name.
                                // alCallTemplates collects each name once, however many operands
                                // use it.
                                string strTemplateName = "FD_" + f.FieldDataType + "_" + f.FormatStringIndex;
                                xeTemplate.SetAttribute("name", strTemplateName);

                                XmlElement xeParam = xmlParent.OwnerDocument.CreateElement("xsl:with-param", strNSPrefix);
                                xeParam.SetAttribute("name", "value");
                                xeParam.SetAttribute("select", ".");
                                xeTemplate.AppendChild(xeParam);

                                xeItem.AppendChild(xeTemplate);

                                if (!alCallTemplates.Contains(strTemplateName))
                                    alCallTemplates.Add(strTemplateName);

                            }
                            else
                            {
                                xeItem.InnerXml = "<xsl:value-of select=\".\"/>";
                            }

                            // Rebinding the operand's ID to the fragment variable makes the sum
                            // select below read the item elements instead of the raw nodes.
                            htVars[mu.ID] = strRTFVarName;
                        }
                        else
                        {
                            // Other XPATH functions let each operand use its normal generator,
                            // which may nest further xsl:for-each loops.
                            newParent = mu.GenerateMappingRule(newParent, htVars, alCallTemplates);
                        }
                    }
                }
                #endregion

                //计算并赋结果给本映射函数
                XmlElement xeVar = xmlParent.OwnerDocument.CreateElement("xsl:variable", strNSPrefix);

                string strSelect = "";

                //判断函数种类，转化为XPATH或者XSLT函数格式
                if (m_name == "add"
                    || m_name == "subtract"
                    || m_name == "multiply"
                    || m_name == "divide"
                    || m_name == "equal"
                    || m_name == "equal-or-greater"
                    || m_name == "equal-or-less"
                    || m_name == "greater"
                    || m_name == "less"
                    || m_name == "logical-and"
                    || m_name == "logical-or"
                    || m_name == "modulus"
                    )
                {
                    // Infix operators: the default covers add, and the else-if chain picks the
                    // rest. XPath's words div, mod, and and or take the place of symbols where the
                    // language has none.
                    string strOperator = " + ";

                    if (m_name == "subtract")
                    {
                        strOperator = " - ";
                    }
                    else if (m_name == "multiply")
                    {
                        strOperator = " * ";
                    }
                    else if (m_name == "divide")
                    {
                        strOperator = " div ";
                    }
                    else if (m_name == "equal")
                    {
                        strOperator = " = ";
                    }
                    else if (m_name == "equal-or-greater")
                    {
                        strOperator = " >= ";
                    }
                    else if (m_name == "equal-or-less")
                    {
                        strOperator = " <= ";
                    }
                    else if (m_name == "greater")
                    {
                        strOperator = " > ";
                    }
                    else if (m_name == "less")
                    {
                        strOperator = " < ";
                    }
                    else if (m_name == "logical-and")
                    {
                        strOperator = " and ";
                    }
                    else if (m_name == "logical-or")
                    {
                        strOperator = " or ";
                    }
                    else if (m_name == "modulus")
                    {
                        strOperator = " mod ";
                    }

                    eor = m_operands.GetEnumerator();

                    while (eor.MoveNext())
                    {
                        de = (DictionaryEntry)eor.Current;

                        mu = (IMappingUnit)de.Value;

                        strSelect += "$" + htVars[mu.ID] + strOperator;
                    }

                    // Each operand adds "$name" plus the operator, so two operands give "$var_3_a
                    // + $var_4_b + ", and cutting at the last operator leaves "$var_3_a +
                    // $var_4_b". With no operands, strSelect stays empty, LastIndexOf returns -1
                    // and Substring throws ArgumentOutOfRangeException.
                    int indexOperator = strSelect.LastIndexOf(strOperator);
                    strSelect = strSelect.Substring(0, indexOperator);
                }
                else if (m_name == "sum")
                {
                    // Only the first operand is read. Its ID was rebound above to the fragment
                    // variable, and exsl:node-set turns that fragment back into nodes so sum can
                    // add the item elements.
                    strSelect = string.Format(@"sum(exsl:node-set(${0})/item)", htVars[(m_operands.GetByIndex(0) as IMappingUnit).ID]);

                    // Declares the exsl prefix used in this variable's select. It maps the prefix
                    // to the namespace that the .NET XSLT processor uses for node-set.
                    xeVar.SetAttribute("xmlns:exsl", "urn:schemas-microsoft-com:xslt");
                }
                else
                {
                    // Any other name is emitted as an XPath call with operands in key order. For
                    // example, not over one equal operand gives not($var_9_equal), and contains
                    // gives contains($var_3_x,$var_4_CONST).
                    strSelect = m_name + "(";

                    for (int i = 0; i < m_operands.Keys.Count; i++)
                    {
                        IMappingUnit o = (IMappingUnit)m_operands.GetByIndex(i);

                        if (i == m_operands.Keys.Count - 1)
                        {
                            strSelect += "$" + htVars[o.ID];
                        }
                        else
                        {
                            strSelect += "$" + htVars[o.ID] + ",";
                        }
                    }
                    strSelect += ")";
                }

                //Set attribute of variable
                string strVarName2 = "var_" + IncrementCount.Value + "_" + m_name;
                xeVar.SetAttribute("name", strVarName2);

                //标识变量已经声明
                htVars.Add(m_id, strVarName2);

                //计算表达式
                xeVar.SetAttribute("select", strSelect);

                //End insert a new variable
                newParent.AppendChild(xeVar);
            }

            // Returns the deepest element reached, so the caller places the following siblings
            // inside any loops the operands opened.
            return newParent;
        }

        public SortedList MappingOperands
        {
            get
            {
                return m_operands;
            }
            set
            {
                // Replacing the list leaves m_seed as it was, so later appends start from the old
                // key count.
                m_operands = value;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        public FunctionType Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        public string ID
        {
            get
            {
                return m_id;
            }
        }
    }
}
