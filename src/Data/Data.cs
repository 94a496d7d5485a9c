/*
 * Shared enumerations: result codes for regex checks, the two tree kinds, and the options for how
 * a node is located.
 */
namespace FormatDefinition.Data
{
	public enum RegexError
	{
		SUCCESS,
		PARSING_ERROR,
		INVALID_LENGTH,
		INVALID_SUBNODE_LOCATING_OPTION,
		PARENT_LOCATING_OPTION_DISALLOW,
		INVALID_POSITION,
		INVALID_CHARACTER,
		UNDEFINED_LOCATING_OPTION
	}

	public enum TreeType
	{
		BKST,
		PAYM
	}

	public enum LocatingOptions
	{
		NONE,
		BOTTOMUP,
		KEYWORD,
		POSITION,
		DELIMITER,
		MANUAL
	}
}
