/*
 * Turns a leaf of a mapping expression into XSLT variable declarations: a constant, a system value
 * or a slash-separated path into the source document. The chosen variable name is recorded in the
 * shared Hashtable under the operand's GUID. Paths are resolved against the nearest prefix already
 * bound in that same table, so the table also serves as the set of path scopes opened so far.
 * GenerateMappingRule opens one nested xsl:for-each per unbound segment and returns the innermost
 * loop. GenerateMappingRuleBySingle declares a single variable with the remaining path and returns
 * the element it was given.
 */
using System;
using System.Xml;
using System.Collections;
using System.Diagnostics;
using System.Threading;

namespace FormatDefinition.Data.Mapping
{
    public class MappingOperand : IMappingUnit
    {
        /// <summary>
        /// 唯一标识该操作数
        /// </summary>
        private string m_id;
        
        /// <summary>
        /// 操作数类型：常数、源文件结点、其他函数的返回结点
        /// </summary>
        private OperandType m_type;

        /// <summary>
        /// A node whose reference is value must be defined before.
        /// </summary>
        private string m_value;

        /// <summary>
        /// Constructor
        /// </summary>
        public MappingOperand(OperandType type, string val)
        {
            m_type = type;

            m_value = val;

            // The GUID is the key under which this operand's variable name is stored in htVars,
            // where parent functions look it up.
            m_id = Guid.NewGuid().ToString();
        }

        public XmlElement GenerateMappingRule(XmlElement xmlParent, Hashtable htVars, ArrayList alCallTemplates)
        {
            //判断输入类型
            string strNSPrefix = "http://www.w3.org/1999/XSL/Transform";

            XmlElement newVar;

            string strVarName;

            // Constant and RETURN operands become a variable that holds the text as an XPath
            // string literal. No loop is opened, so the caller keeps appending to xmlParent.
            if (m_type == OperandType.CONSTANT || m_type == OperandType.RETURN)
            {
                newVar = xmlParent.OwnerDocument.CreateElement("xsl:variable", strNSPrefix);

                strVarName = "var_" + IncrementCount.Value + "_CONST";

                newVar.SetAttribute("name", strVarName);

                newVar.SetAttribute("select", XPathLiteral(m_value));

                htVars.Add(m_id, strVarName);

                xmlParent.AppendChild(newVar);

                return xmlParent;
            }
            else if (m_type == OperandType.SYSTEM)
            {
                // For SYSTEM operands, the value itself is recorded as the variable name, so
                // readers write $ followed by it, and no element is emitted.
                htVars.Add(m_id, m_value);

                return xmlParent;
            }

            string strMatch = m_value;

            XmlElement xmlProduce = xmlParent;

            XmlElement xeFor = null; 

            // A path bound earlier, for example by another operand under the same loop, is reused
            // instead of opening a second loop.
            if (htVars.Contains(strMatch))
            {
                htVars.Add(m_id, htVars[strMatch].ToString());

                return xmlParent;
            }

            // This walks up the path until an ancestor with a bound variable is found. It relies
            // on some prefix, normally the root, having been registered first, and throws when
            // none is.
            while (!htVars.Contains(strMatch))
            {
                try
                {
                    int pos = strMatch.LastIndexOf("/");

                    strMatch = strMatch.Substring(0, pos);
                }
                catch (Exception e)
                {
                    FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
                    if (form != null)
                    {
                        form.FDLogger.Write("Error happens when generating the mapping rule for a source node '" + strMatch + "'. \r\n" + e.ToString(), TraceLevel.Error);
                    }
                    // No ancestor is bound, so the path would never shorten again.
                    throw;
                }
            }

            string [] strPaths = m_value.Split('/');

            string strVar = strMatch;

            // orgInd counts the segments of the bound prefix, so the loop starts at the first
            // unbound segment.
            int orgInd = strMatch.Split('/').Length;

            // Example: m_value is Root/Seg/Fld and only Root is bound, to var_1_Root. Step one
            // opens a for-each selecting $var_1_Root/Seg and binds Root/Seg. Step two nests a
            // for-each selecting Fld, binds Root/Seg/Fld, and also binds this operand's ID.
            for (int i = orgInd; i < strPaths.Length; i++)
            {
                xeFor = xmlProduce.OwnerDocument.CreateElement("xsl:for-each", strNSPrefix);

                string strPath = strPaths[i];

                strVar = strVar + "/" + strPath;

                //第一个自动创造的FOR-EACH结点使用根结点
                if (i == strMatch.Split('/').Length)
                    xeFor.SetAttribute("select", "$" + htVars[strMatch] + "/" + strPath);
                else
                    xeFor.SetAttribute("select", strPath);

                xmlProduce.AppendChild(xeFor);

                XmlElement xmlVar = xeFor.OwnerDocument.CreateElement("xsl:variable", strNSPrefix);

                // The variable name ends with the segment, for example var_15_Seg, and holds the
                // current node of that loop.
                strVarName = "var_" + IncrementCount.Value + "_" + strPath;

                xmlVar.SetAttribute("name", strVarName);

                //检查这个结点是否是一个结点FD格式化字段
                IData nd = FormatDefinition.Data.Node.GetByNodeID(strPath);
                // Formatted fields call the template FD_<type>_<index> with the current node as
                // value instead of selecting the node directly.
                if ( nd is Field && ((Field)nd).FieldDataType != FieldDataTypes.NONE && ((Field)nd).FormatStringIndex > 0)
                {
                    Field f = (Field)nd;

                    XmlElement xeCallTemplate = xeFor.OwnerDocument.CreateElement("xsl:call-template", strNSPrefix);

                    string strTemplateName = "FD_" + f.FieldDataType + "_" + f.FormatStringIndex;

                    xeCallTemplate.SetAttribute("name", strTemplateName);

                    XmlElement xeWithParam = xeFor.OwnerDocument.CreateElement("xsl:with-param", strNSPrefix);
                    xeWithParam.SetAttribute("name", "value");
                    xeWithParam.SetAttribute("select", ".");

                    xeCallTemplate.AppendChild(xeWithParam);

                    xmlVar.AppendChild(xeCallTemplate);

                    // Each template name is collected once, however many nodes call it.
                    if (!alCallTemplates.Contains(strTemplateName))
                        alCallTemplates.Add(strTemplateName);
                }
                else
                    xmlVar.SetAttribute("select", ".");

                xeFor.AppendChild(xmlVar);

                // Every intermediate path is registered so that later operands under the same
                // loops find their prefix. Hashtable.Add throws if the path is already present.
                htVars.Add(strVar, strVarName);

                //最后一个结点表示已经声明的变量
                if (i == strPaths.Length - 1)
                    htVars.Add(m_id.ToString(), strVarName);
                
                // The next segment's loop is nested inside this one, so each segment is iterated
                // relative to its parent.
                xmlProduce = xeFor;
            }

            // Returns the innermost for-each; the caller's further output then runs once per node
            // of the full path.
            return xmlProduce;
        }

        /// <summary>
        /// XPath 1.0 has no escape inside a string literal: a text holding ' is quoted with ", and
        /// one holding both quotes is put together with concat().
        /// </summary>
        private static string XPathLiteral(string text)
        {
            if (text.IndexOf('\'') < 0)
                return "'" + text + "'";
            if (text.IndexOf('"') < 0)
                return "\"" + text + "\"";
            // Example: a'b"c becomes concat('a', "'", 'b"c'), where the single quote is supplied
            // as its own double-quoted literal.
            return "concat('" + text.Replace("'", "', \"'\", '") + "')";
        }

        public XmlElement GenerateMappingRuleBySingle(XmlElement xmlParent, Hashtable htVars, ArrayList alCallTemplates)
        {
            // Format templates are applied by default; count and sum call the four-argument form
            // with false.
            return GenerateMappingRuleBySingle(xmlParent, htVars, alCallTemplates, true);
        }

        /// <summary>
        /// 将映射函数的操作数转换为FD映射规则描述的一部分。不用于FDL扩展函数的操作数映射关系
        /// </summary>
        public XmlElement GenerateMappingRuleBySingle(XmlElement xmlParent, Hashtable htVars, ArrayList alCallTemplates, bool bEnableDataFormatTransform)
        {
            //判断输入类型
            string strNSPrefix = "http://www.w3.org/1999/XSL/Transform";

            XmlElement xmlVar;

            string strVarName;

            if (m_type == OperandType.CONSTANT || m_type == OperandType.RETURN)
            {
                xmlVar = xmlParent.OwnerDocument.CreateElement("xsl:variable", strNSPrefix);

                strVarName = "var_" + IncrementCount.Value + "_CONST";

                xmlVar.SetAttribute("name", strVarName);

                xmlVar.SetAttribute("select", XPathLiteral(m_value));

                htVars.Add(m_id, strVarName);

                xmlParent.AppendChild(xmlVar);

                return xmlParent;
            }
            else if (m_type == OperandType.SYSTEM)
            {
                htVars.Add(m_id, m_value);

                return xmlParent;
            }

            string strMatch = m_value;

            if (htVars.Contains(strMatch))
            {
                htVars.Add(m_id, htVars[strMatch].ToString());

                return xmlParent;
            }

            // There is no catch here. If no prefix of the path is bound, LastIndexOf returns -1
            // and Substring throws ArgumentOutOfRangeException.
            while (!htVars.Contains(strMatch))
            {
                int pos = strMatch.LastIndexOf("/");

                strMatch = strMatch.Substring(0, pos);
            }

            // Example: with Root/Seg bound to var_4_Seg, the path Root/Seg/Fld gives
            // $var_4_Seg/Fld, one absolute expression instead of nested loops.
            string strValue = "$" + htVars[strMatch] + m_value.Substring(strMatch.Length);

            xmlVar = xmlParent.OwnerDocument.CreateElement("xsl:variable", strNSPrefix);

            // The name embeds the operand's GUID, so it cannot clash with names built from path
            // segments.
            strVarName = "var_" + IncrementCount.Value + "_" + m_id;

            xmlVar.SetAttribute("name", strVarName);

            //检查这个结点是否是一个结点FD格式化字段
            IData nd = FormatDefinition.Data.Node.GetByNodeID(m_value.Substring(m_value.LastIndexOf("/") + 1));
            // When the flag is false, the plain path select is always used, even for formatted
            // fields.
            if (bEnableDataFormatTransform && nd is Field && ((Field)nd).FieldDataType > 0 && ((Field)nd).FormatStringIndex >= 0)
            {
                Field f = (Field)nd;

                XmlElement xeCallTemplate = xmlParent.OwnerDocument.CreateElement("xsl:call-template", strNSPrefix);

                string strTemplateName = "FD_" + f.FieldDataType + "_" + f.FormatStringIndex;

                xeCallTemplate.SetAttribute("name", strTemplateName);

                XmlElement xeWithParam = xmlParent.OwnerDocument.CreateElement("xsl:with-param", strNSPrefix);
                xeWithParam.SetAttribute("name", "value");
                // The full path expression is passed as the template's value parameter, so the
                // template receives the nodes rather than a loop's current node.
                xeWithParam.SetAttribute("select", strValue);

                xeCallTemplate.AppendChild(xeWithParam);

                xmlVar.AppendChild(xeCallTemplate);

                if (!alCallTemplates.Contains(strTemplateName))
                    alCallTemplates.Add(strTemplateName);

            }
            else
                xmlVar.SetAttribute("select", strValue);

            xmlParent.AppendChild(xmlVar);

            htVars.Add(m_id, strVarName);

            // Returns xmlParent unchanged, so operands generated this way never nest later output.
            return xmlParent;
        }

        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        public OperandType ArgumentType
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
