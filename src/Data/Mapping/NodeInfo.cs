/*
 * Holds the state of one target node in the mapping tree view: its type, data type, length limit,
 * the mapping expression that feeds it and the source node mapped to it. A target can be repeated.
 * Every copy made by Duplicate shares one SortedList keyed by duplicate ID, where 0 is the first
 * node and the others are labelled in the tree as name(id). Removing a copy through
 * AdjustDuplicates renumbers the later copies and writes the new tree paths and IDs back to their
 * source nodes. ParseConditions turns a list of conditions into a MappingFunction tree of
 * comparisons joined by logical-and and logical-or.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace FormatDefinition.Data.Mapping
{
    /// <summary>
    /// This Info token is serialized from TreeGrid Node TreeNode.Tag field. 
    /// </summary>
    public class NodeInfo
    {
        /// <summary>
        /// Data type of a Mapping target
        /// </summary>
        private MappingTargetType m_nodeType;

        /// <summary>
        /// Data type: string, numeric, date
        /// </summary>
        private MappingTargetDataType m_dataType;

        /// <summary>
        /// Data max length. If -1 it means no limit
        /// </summary>
        private int m_maxLength;

        /// <summary>
        /// The source is a node in source document, a function or a constant 
        /// </summary>
        private IMappingUnit m_source;

        /// <summary>
        /// The node mapping to
        /// </summary>
        private NormalNode m_nodeMappedFrom;

        /// <summary>
        /// Target name
        /// </summary>
        private string m_targetName;

        /// <summary>
        /// TreeGrid node
        /// </summary>
        private TreeNode m_bindingTN;

        /// <summary>
        /// The dictionary of sames typed mapping target nodes
        /// </summary>
        private SortedList m_slAllDuplicates;

        /// <summary>
        /// Duplicate ID in the "m_slAllDuplicates"
        /// </summary>
        private int m_duplicateID;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Type of the mapping</param>
        /// <param name="targetName">TargetNode name</param>
        public NodeInfo(MappingTargetType type, string targetName)
        {
            // Initial runs first so that the list exists before this instance is added to it.
            Initial();

            m_nodeType = type;

            m_targetName = targetName;

            // Each new instance starts as entry 0 of its own list. Duplicate swaps that list for
            // the shared one afterwards.
            m_slAllDuplicates.Add(m_duplicateID, this);
        }

        /// <summary>
        /// Init some parameters
        /// </summary>
        private void Initial()
        {
            m_source = null;
            m_slAllDuplicates = new SortedList();
            m_nodeMappedFrom = null;
            m_duplicateID = 0;
            m_maxLength = -1;
        }

        /// <summary>
        /// Get mapping target data type from a string
        /// </summary>
        public static MappingTargetDataType GetMappingTargetDataType(string type)
        {
            // Matching is case-sensitive, and anything else, such as "Numeric" or "text", falls
            // back to STRING. A null argument throws NullReferenceException from the Equals call.
            if (type.Equals("string"))
                return MappingTargetDataType.STRING;
            else if (type.Equals("numeric"))
                return MappingTargetDataType.NUMERIC;
            else if (type.Equals("date"))
                return MappingTargetDataType.DATE;
            else
                return MappingTargetDataType.STRING;
        }

        /// <summary>
        /// Duplicate for node of target format
        /// </summary>
        /// <param name="tn">TreeNode binded, this is an output parameter</param>
        /// <returns>The newly created NodeInfo object</returns>
        public NodeInfo Duplicate(TreeNode tn)
        {
            // The constructor first gives the copy a private list with itself as entry 0. That
            // list is dropped when the shared list is assigned below.
            NodeInfo dupNI = new NodeInfo(m_nodeType, m_targetName);

            dupNI.m_dataType = m_dataType;

            dupNI.m_maxLength = m_maxLength;

            dupNI.m_slAllDuplicates = m_slAllDuplicates;

            // The new ID is the current count; for example, entries 0, 1 and 2 give ID 3. This
            // relies on IDs running contiguously from 0.
            dupNI.m_duplicateID = m_slAllDuplicates.Count;

            dupNI.m_slAllDuplicates.Add(dupNI.m_duplicateID, dupNI);

            dupNI.Source = null;

            dupNI.m_nodeMappedFrom = null;

            dupNI.m_bindingTN = tn;

            // Tag links the tree node back to its NodeInfo. The label joins the name of entry 0
            // with the ID, for example Item(3).
            tn.Tag = dupNI;

            tn.Text = ((NodeInfo)m_slAllDuplicates[0]).TargetName + "(" + dupNI.m_duplicateID + ")";

            return dupNI;
        }

        /// <summary>
        /// Duplicate for node of target format
        /// </summary>
        /// <param name="id">The specified duplicate ID</param>
        /// <param name="tn">TreeNode binded, this is an output parameter</param>
        /// <returns>The newly created NodeInfo object</returns>
        public NodeInfo Duplicate(int id, TreeNode tn)
        {
            NodeInfo dupNI = new NodeInfo(m_nodeType, m_targetName);
            dupNI.m_dataType = m_dataType;
            dupNI.m_maxLength = m_maxLength;

            dupNI.m_slAllDuplicates = m_slAllDuplicates;

            // The caller chooses the ID here. SortedList.Add throws ArgumentException if that ID
            // is already in the list.
            dupNI.m_duplicateID = id;

            dupNI.m_slAllDuplicates.Add(dupNI.m_duplicateID, dupNI);

            dupNI.Source = null;

            dupNI.m_nodeMappedFrom = null;

            dupNI.m_bindingTN = tn;

            tn.Tag = dupNI;

            tn.Text = ((NodeInfo)m_slAllDuplicates[0]).TargetName + "(" + dupNI.m_duplicateID + ")";

            return dupNI;
        }

        /// <summary>
        /// For cloning, some properteis are copied from "this" to the returned. 
        /// </summary>
        public NodeInfo Clone()
        {
            NodeInfo dupNI = new NodeInfo(m_nodeType, m_targetName);
            dupNI.m_dataType = m_dataType;
            dupNI.m_maxLength = m_maxLength;

            // Unlike Duplicate, the clone gets a list of its own with itself as entry 0. It has no
            // tree node and no source.
            dupNI.m_slAllDuplicates = new SortedList();
            dupNI.m_duplicateID = 0;
            dupNI.m_slAllDuplicates.Add(dupNI.m_duplicateID, dupNI);

            dupNI.Source = null;
            dupNI.m_nodeMappedFrom = null;

            return dupNI;
        }

        /// <summary>
        /// When a TreeNode corresponding a duplicate node NodeDuplicate is removed, everything have to be adjusted
        /// </summary>
        public bool AdjustDuplicates()
        {
            int id = m_duplicateID;

            // The removed copy's mapping is cleared before anything else, including when it is
            // entry 0.
            m_source = null;

            m_nodeMappedFrom = null;

            // Entry 0 is the base node and is never taken out of the list; only its mapping is
            // cleared, and false is returned.
            if (id == 0)
            {
                return false;
            }
            else
            {
                m_slAllDuplicates.Remove(id);

                SortedList slTmp = new SortedList();

                slTmp.Add(0, m_slAllDuplicates.GetByIndex(0));

                // After the removal, the entries from index id onward are exactly those whose IDs
                // were above it, because IDs equal list positions. Example: IDs 0, 1, 2 and 3 with
                // 1 removed leave 0, 2 and 3. Index 1 holds ID 2, which becomes 1, and index 2
                // holds ID 3, which becomes 2.
                for (int i = id; i < m_slAllDuplicates.Count; i++)
                {
                    NodeInfo ni = (NodeInfo)m_slAllDuplicates.GetByIndex(i);

                    --ni.m_duplicateID;

                    // Relabelling comes first because FullPath is built from the Text of the node
                    // and its ancestors. The paths written just below therefore already carry the
                    // new number.
                    ni.m_bindingTN.Text = ni.m_targetName + "(" + ni.m_duplicateID + ")";

                    if (ni.m_nodeMappedFrom is Segment)
                    {
                        ni.m_nodeMappedFrom.MappingTargetTable = ni.m_bindingTN.FullPath;
                    }
                    else if (ni.m_nodeMappedFrom is Field)
                    {
                        ((Field)ni.m_nodeMappedFrom).MappingTargetField = ni.m_bindingTN.FullPath;
                    }
                    // A new duplicate has no source node mapped yet; only its label is renumbered.
                    else if (ni.m_nodeMappedFrom != null)
                    {
                        FormFDT form = Startup.AllFDForms[Thread.CurrentThread.Name] as FormFDT;
                        if (form != null)
                        {
                            form.FDLogger.Write(
                                "Error in MappingTargetNode::AdjustDuplicates(): Node " +
                                ni.m_nodeMappedFrom.Name + " is neither a segment nor a field.", TraceLevel.Error);
                        }
                    }

                    //重新调整依附于该目标结点的源结点的映射目标描述中的duplicateID
                    if (ni.m_nodeMappedFrom != null)
                        ni.m_nodeMappedFrom.MappingTargetDuplicateID = ni.m_duplicateID;

                    // Re-keying by RemoveAt and then Add keeps the entry at index i. Its new key
                    // is one less than before and the slot below it is free, so the loop index
                    // stays valid.
                    ni.m_slAllDuplicates.RemoveAt(i);

                    ni.m_slAllDuplicates.Add(ni.m_duplicateID, ni);

                    slTmp.Add(ni.m_duplicateID, ni);
                }
            }

            return true;
        }

        /// <summary>
        /// Parse condition to mapping rule
        /// </summary>
        /// <param name="alConditions">Conditions after ';'</param>
        public MappingFunction ParseConditions(ArrayList alConditions)
        {
            // Returns null for a null or empty list, and also when any condition has an argument
            // that cannot be resolved.
            if (alConditions != null && alConditions.Count > 0)
            {
                // After step j, mfsTmp[j] holds the combined expression of conditions 0 through j.
                MappingFunction[] mfsTmp = new MappingFunction[alConditions.Count];

                string strArg11, strArg12, strArg21, strArg22;

                int arg11type, arg21type;

                for (int j = 0; j < alConditions.Count; j++)
                {
                    Condition c = (Condition)alConditions[j];
                    strArg11 = c.Arg11;
                    strArg12 = c.Arg12;
                    arg11type = c.Type1;
                    strArg21 = c.Arg21;
                    strArg22 = c.Arg22;
                    arg21type = c.Type2;
                    int op1 = c.Operator1;
                    int op2 = c.Operator2;

                    IMappingUnit mu1 = null;
                    IMappingUnit mu2 = null;
                    IData node;

                    //Argument 1
                    if (arg11type == 0)
                    {
                        mu1 = new MappingOperand(OperandType.CONSTANT, strArg12);
                    }
                    else if (arg11type == 2)
                    {
                        node = Data.Node.GetByReference(strArg12);
                        // For the first argument only, an atom field reference is replaced by its
                        // parent conditional field, so the path points at the conditional field.
                        if (node is AtomField)
                            node = (ConditionalField)node.Parent;
                        if (node != null)
                        {
                            // The full path is what MappingOperand later resolves against the
                            // prefixes already bound in htVars.
                            mu1 = new MappingOperand(OperandType.NODE, node.GetFullPath());
                        }
                    }
                    else if (arg11type == 3)
                    {
                        mu1 = new MappingOperand(OperandType.SYSTEM, strArg12);
                    }
                    else if (arg11type == 4)
                    {
                        MappingFunctionParser.Parse(strArg12, ref mu1, NodeMappingFrom);
                    }

                    //Argument 2
                    if (arg21type == 0)
                    {
                        mu2 = new MappingOperand(OperandType.CONSTANT, strArg22);
                    }
                    else if (arg21type == 2)
                    {
                        node = Data.Node.GetByReference(strArg22);
                        if (node != null)
                        {
                            mu2 = new MappingOperand(OperandType.NODE, node.GetFullPath());
                        }
                    }
                    else if (arg21type == 3)
                    {
                        mu2 = new MappingOperand(OperandType.SYSTEM, strArg22);
                    }
                    else if (arg21type == 4)
                    {
                        MappingFunctionParser.Parse(strArg22, ref mu2, NodeMappingFrom);
                    }

                    MappingFunction mf = null, mfInvoker = null;
                    // Both sides must resolve; otherwise the whole condition list yields null.
                    if (mu1 != null && mu2 != null)
                    {
                        //Operator 1
                        switch (op1)
                        {
                            // Comparisons become XPATH functions that MappingFunction prints as
                            // infix operators, for example $a = $b. NE and NS wrap equal or
                            // contains in not, printed as not(...). An operator not listed here
                            // leaves mf null.
                            case OperatorType.EQ:
                                mf = new MappingFunction("equal");
                                mf.AddOperand(1, mu1);
                                mf.AddOperand(2, mu2);
                                break;
                            case OperatorType.NE:
                                mf = new MappingFunction("not");
                                mfInvoker = new MappingFunction("equal");
                                mfInvoker.AddOperand(1, mu1);
                                mfInvoker.AddOperand(2, mu2);

                                mf.AddOperand(1, mfInvoker);
                                break;
                            case OperatorType.GE:
                                mf = new MappingFunction("equal-or-greater");
                                mf.AddOperand(1, mu1);
                                mf.AddOperand(2, mu2);
                                break;
                            case OperatorType.GT:
                                mf = new MappingFunction("greater");
                                mf.AddOperand(1, mu1);
                                mf.AddOperand(2, mu2);
                                break;
                            case OperatorType.LE:
                                mf = new MappingFunction("equal-or-less");
                                mf.AddOperand(1, mu1);
                                mf.AddOperand(2, mu2);
                                break;
                            case OperatorType.LT:
                                mf = new MappingFunction("less");
                                mf.AddOperand(1, mu1);
                                mf.AddOperand(2, mu2);
                                break;
                            case OperatorType.CS:
                                mf = new MappingFunction("contains");
                                mf.AddOperand(1, mu1);
                                mf.AddOperand(2, mu2);
                                break;
                            case OperatorType.NS:
                                mf = new MappingFunction("not");
                                mfInvoker = new MappingFunction("contains");
                                mfInvoker.AddOperand(1, mu1);
                                mfInvoker.AddOperand(2, mu2);

                                mf.AddOperand(1, mfInvoker);
                                break;
                        }
                    }
                    else
                        return null;

                    mfsTmp[j] = mf;

                    // The connective between conditions j-1 and j is read from the earlier
                    // condition's Operator2: AND gives logical-and, and any other value gives
                    // logical-or. The tree grows to the left, so A and B or C becomes or(and(A,
                    // B), C).
                    if (j >= 1)
                    {
                        //Contruct the logical operator
                        int op = ((Condition)alConditions[j - 1]).Operator2;

                        if (op == BoolRelationType.AND)
                            mfsTmp[j] = new MappingFunction("logical-and");
                        else
                            mfsTmp[j] = new MappingFunction("logical-or");

                        mfsTmp[j].AddOperand(1, mfsTmp[j - 1]);
                        mfsTmp[j].AddOperand(2, mf);

                    }
                }

                // The last entry wraps every earlier condition, so it alone is returned.
                return mfsTmp[mfsTmp.Length - 1];
            }

            return null;
        }

        /// <summary>
        /// Node type;
        /// </summary>
        public MappingTargetType NodeType
        {
            get
            {
                return m_nodeType;
            }
            set
            {
                m_nodeType = value;
            }
        }

        /// <summary>
        /// The node to be mapped from. 
        /// </summary>
        public IMappingUnit Source
        {
            get
            {
                return m_source;
            }
            set
            {
                m_source = value;
            }
        }

        /// <summary>
        /// Data type: string, numberic, date
        /// </summary>
        public MappingTargetDataType DataType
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

        /// <summary>
        /// Data maximum length
        /// </summary>
        public int MaxLength
        {
            get
            {
                return m_maxLength;
            }
            set
            {
                m_maxLength = value;
            }
        }

        /// <summary>
        /// Source node mapped to this target. ParseConditions passes it as context to the function
        /// parser, and AdjustDuplicates writes renumbered target paths back to it.
        /// </summary>
        public NormalNode NodeMappingFrom
        {
            get
            {
                return m_nodeMappedFrom;
            }
            set
            {
                m_nodeMappedFrom = value;
            }
        }

        /// <summary>
        /// MappingTargetNode by expression
        /// </summary>
        public string TargetName
        {
            get
            {
                return m_targetName;
            }
        }

        /// <summary>
        /// The corresponding navigation tree node
        /// </summary>
        public TreeNode BindingTreeNode
        {
            get
            {
                return m_bindingTN;
            }
            set
            {
                // Duplicate sets this as well, and AdjustDuplicates relabels through it, so every
                // copy with an ID above 0 needs a tree node here.
                m_bindingTN = value;
            }
        }
    }
}
