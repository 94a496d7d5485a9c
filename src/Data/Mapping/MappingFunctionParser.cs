/*
 * Turns a mapping method string into a tree of IMappingUnit. Each call becomes a MappingFunction:
 * a '~' prefix gives an FD function, and any other name gives an XPATH function. Each argument
 * becomes a MappingOperand holding a constant, a node path or a system parameter. Parse walks the
 * text left to right, recurses into each function's argument text, and hands back the root through
 * its ref parameter. Validate runs Parse only to check the text, throws the tree away, and reports
 * each kind of failure.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using FormatDefinition.Data;

namespace FormatDefinition.Data.Mapping
{
  public class MappingFunctionParser
  {
    /// <summary>
    /// Matches an optional '~', a letter, then word characters or hyphens, followed by '('. The
    /// match must sit at the start of the text or just after a comma, and any leading spaces are
    /// kept in group 1.
    /// </summary>
    public const string REGEX_FUNC_NAME = "(?<=(?:^|,))(\\s*(~?([a-zA-Z][\\w-]*))(?=\\())";
    /// <summary>
    /// One argument: '$' or '%' followed by word characters, a number, a quoted string with doubled
    /// quotes, or a lone '.'. Spaces around it are captured in group 1.
    /// </summary>
    public const string REGEX_FUNC_ARG = "(?<=(?:^|,))(\\s*([$%]\\w+|(?:-?)(?:(?:\\d+(?:\\.\\d*)?)|\\.\\d+)|(?:(?:'(?:[^']|'')*')|(?:\"(?:[^\"]|\"\")*\"))|\\.)\\s*)";
    /// <summary>
    /// Accepts forms such as "-1.5", "3." and ".5".
    /// </summary>
    public const string REGEX_NUMERIC = "(?:-?)(?:(?:\\d+(?:\\.\\d*)?)|\\.\\d+)";
    public const string REGEX_DOUBLE_QUOTES_STRING = "(?:\"(?:[^\"]|\"\")*\")";
    public const string REGEX_SINGLE_QUOTES_STRING = "(?:'(?:[^']|'')*')";
    public const string REGEX_STRING = "(?:(?:'(?:[^']|'')*')|(?:\"(?:[^\"]|\"\")*\"))";
    private static Regex rgxFuncName = new Regex(REGEX_FUNC_NAME);
    private static Regex rgx = new Regex(REGEX_FUNC_ARG);

    public static void Parse(string strText, ref IMappingUnit muParent, NormalNode fld)
    {
      int index = 0;
      while (index < strText.Length)
      {
        string remainingText = strText.Substring(index);
        if (remainingText.Trim().Length == 0) return;

        // The match is made on the remaining text, so '^' in the lookbehind matches the start of
        // that substring.
        Match funcMatch = rgxFuncName.Match(remainingText, 0);
        if (funcMatch.Success)
        {
          // On the first pass the name must begin at position 0. Later passes start on the
          // separating comma, so it must begin at position 1, right after it.
          if (index == 0 && funcMatch.Index == 0 || index > 0 && funcMatch.Index == 1)
          {
            // found function name, add function
            int iNext = remainingText.IndexOf("(");
            string fName = funcMatch.Groups[1].Value;
            // Reads the '(' and moves past it, so the loop starts with one open parenthesis
            // counted.
            char cChar = remainingText[iNext++];
            int iParen = 1, iParen2 = 0;
            bool inDoubleQuote = false;
            bool inSingleQuote = false;
            while (iNext < remainingText.Length && iParen2 < iParen)
            {
              cChar = remainingText[iNext++];
              switch (cChar)
              {
                case '(': if (!inDoubleQuote && !inSingleQuote) iParen++; break;
                case ')': if (!inDoubleQuote && !inSingleQuote) iParen2++; break;
                // A doubled quote is stepped over as an escaped quote and does not toggle string
                // state. Parentheses inside quotes are not counted.
                case '"':
                  if (iNext < remainingText.Length)
                  {
                    char c2 = remainingText[iNext];
                    if (c2 != '"' && !inSingleQuote) inDoubleQuote = !inDoubleQuote;
                    else if (c2 == '"') iNext++;
                  }
                  break;
                case '\'':
                  if (iNext < remainingText.Length)
                  {
                    char c2 = remainingText[iNext];
                    if (c2 != '\'' && !inDoubleQuote) inSingleQuote = !inSingleQuote;
                    else if (c2 == '\'') iNext++;
                  }
                  break;
              }
            }

            // Reached when the text ends before every '(' has its matching ')'.
            if (iParen != iParen2)
              throw new MappingFunctionParseException(remainingText, fld, "Parenthesis not matched for function: ");

            // Takes the text strictly between the '(' and its matching ')'. For "f(a)", iNext ends
            // at 4 and '(' is at 1, so the length is 4-1-2=1 and the result is "a".
            string args = remainingText.Substring(remainingText.IndexOf("(") + 1, (iNext - remainingText.IndexOf("(") - 2));

            // Advances past the name, the parentheses and the arguments, then past any spaces after
            // the ')', so the next pass starts on the separating comma.
            index += fName.Length + args.Length + 2;
            
            // The comma before the name is not part of the group, so it adds one more. For "f(a),
            // g(b)", the second pass starts on ", g(b)" with group " g" at position 1, and index
            // goes from 4 to 4+2+1+2+1=10.
            if (funcMatch.Index == 1) index++;
            while (index < strText.Length && char.IsWhiteSpace(strText[index])) index++;

            fName = fName.Trim();
            MappingFunction func = null;
            if (fName.StartsWith("~"))
            {
              func = new MappingFunction(fName.Substring(1), FunctionType.FD);
            }
            else
            {
              func = new MappingFunction(fName, FunctionType.XPATH);
            }

            // The first unit parsed becomes the root. Any later unit at the same level is appended
            // to it as an operator, which works only if the root is a function.
            if (muParent == null)
            {
              muParent = func;
            }
            else if (muParent is MappingFunction)
            {
              MappingFunction mfParent = (muParent as MappingFunction);
              mfParent.AppendOperator(func);
            }
            else
            {
              throw new MappingFunctionParseException(fName, fld, "Parent Function is expected here: ");
            }

            IMappingUnit muNext = func;
            // Arguments are parsed with this function as their parent, so they attach to it and
            // not to the outer unit.
            MappingFunctionParser.Parse(args, ref muNext, fld);
            continue;
          }
        }

        Match argMatch = rgx.Match(remainingText, 0);
        if (argMatch.Success)
        {
          if (index == 0 && argMatch.Index == 0 || index > 0 && argMatch.Index == 1)
          {
            // found argument, add argument
            string funcPart = argMatch.Groups[1].Value;
            // Skips the separating comma, if any, plus the argument and the spaces around it. For
            // ", 'x' " that is 1+5=6 characters.
            index += argMatch.Index + funcPart.Length;

            funcPart = funcPart.Trim();

            MappingOperand func = null;

            if ((funcPart.StartsWith("'") && funcPart.EndsWith("'")) ||
              funcPart.StartsWith("\"") && funcPart.EndsWith("\""))
            {
              // A doubled quote inside the string stands for one quote character.
              func = new MappingOperand(OperandType.CONSTANT, funcPart.Substring(1, funcPart.Length - 2).Replace(new string(funcPart[0], 2), funcPart.Substring(0, 1)));
            }
            else if (funcPart.Equals("."))
            {
              // A lone '.' means the current node. For a result field, the path of its parent
              // ConditionalField is used.
              if (fld is AtomField)
                fld = (ConditionalField)fld.Parent;

              func = new MappingOperand(OperandType.NODE, fld.GetFullPath());
            }
            else if (funcPart.StartsWith("%"))
            {
              // '%' is followed by a reference number. A result field found by that number is
              // replaced by its parent, and a failed lookup throws.
              Data.IData idata = Data.Node.GetByReference(funcPart.Substring(1));
              if (idata is AtomField)
                idata = (ConditionalField)idata.Parent;

              if (idata != null)
              {
                func = new MappingOperand(OperandType.NODE, idata.GetFullPath());
              }
              else
              {
                throw new ReferenceNumberNotFoundException(funcPart, fld);
              }
            }
            else if (funcPart.StartsWith("$"))
            {
              // "$CompanyCurrency" is the only system parameter recognized; any other '$' name
              // throws.
              if (funcPart == "$CompanyCurrency")
              {
                func = new MappingOperand(OperandType.SYSTEM, "CompanyCurrency");
              }
              else
              {
                throw new SystemParameterNotFoundException(funcPart, fld);
              }
            }
            else
            {
              // Whatever is left matched the numeric pattern. If double.Parse still rejects it,
              // func stays null and the argument is reported as not recognized.
              try
              {
                double dummy = double.Parse(funcPart);
                func = new MappingOperand(OperandType.CONSTANT, funcPart);
              }
              catch { }
            }

            if (func != null)
            {
              if (muParent == null)
              {
                muParent = func;
              }
              else if (muParent is MappingFunction)
              {
                MappingFunction mfParent = (muParent as MappingFunction);
                mfParent.AppendOperator(func);
              }
              else
              {
                throw new MappingFunctionParseException(funcPart, fld, "Parent Function is expected here: ");
              }

              continue;
            }
            else
            {
              throw new MappingFunctionParseException(funcPart, fld, "Argument is not recognized: ");
            }
          }
        }

        // Reached when neither pattern matches at the expected position.
        throw new MappingFunctionParseException(remainingText, fld, "Argument is not recognized: ");
      }
    }

    public static bool Validate(string strText, NormalNode node)
    {
      bool bIsValid = true;
      // The form is looked up before parsing. Without one, messages and logging are skipped, but
      // the result is still false on failure.
      FormatDefinition.FormFDT form = (Startup.AllFDForms[Thread.CurrentThread.Name] as FormatDefinition.FormFDT);

      try
      {
        // The tree built by Parse is discarded; only whether parsing throws matters here.
        IMappingUnit dummy = null;
        MappingFunctionParser.Parse(strText, ref dummy, node);
      }
      catch (SystemParameterNotFoundException e)
      {
        bIsValid = false;

        if (form != null)
        {
          ExceptionHelper.PopupErrorMessage(String.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_2_100"), e.Name));
          form.FDLogger.Write(String.Format("The system parameter '{0}' does not exist.", e.Name), System.Diagnostics.TraceLevel.Error);
        }
      }
      catch (ReferenceNumberNotFoundException e)
      {
        bIsValid = false;

        if (form != null)
        {
          ExceptionHelper.PopupErrorMessage(String.Format(form.FDResourceManager.GetString("FD_TXT_CONDITION_RULE_3_100"), e.Name));
          form.FDLogger.Write(String.Format("The reference no. '{0}' does not exist.", e.Name), System.Diagnostics.TraceLevel.Error);
        }
      }
      catch (MappingFunctionParseException e)
      {
        bIsValid = false;

        if (form != null)
        {
          ExceptionHelper.PopupErrorMessage(String.Format(form.FDResourceManager.GetString("FD_TXT_METHOD_CHECKING_100"), node.Name, e.FunctionPart));
          form.FDLogger.Write(String.Format("Mapping method syntax error with node {0}: '{1}'", node.Name, e.FunctionPart), System.Diagnostics.TraceLevel.Error);
        }
      }
      catch (Exception)
      {
        bIsValid = false;
      }

      return bIsValid;
    }
  }
}
