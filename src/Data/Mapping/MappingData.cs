namespace FormatDefinition.Data.Mapping
{
	//most of mapping attributes are identical with data attributes, pending decision for what to choose,
	//when designing fd microsoft program,did not consider the mapping targets will be more than what we need

	public enum MappingTargetType			//also store xslt target type
	{
		/// <summary>
		/// Values depend on member order; inserting a member renumbers those after it.
		/// </summary>
		FOLDER,
		STRUCTURE,
		FIELD
	}

	public enum MappingTargetDataType			//use in xpath selection
	{
		STRING,
		NUMERIC,
		DATE,
		ENUM
	}


	public enum OperandType					//ide should take care of this
	{
		NODE,
		CONSTANT,
		RETURN,
		SYSTEM
	}

	// As we dynamically deduce the function and its arguments, we don't need a strong type of function
	// like vtop project which requires explicit argument declaration
	public enum FunctionType
	{
		XPATH,
		XSLT,
		FD
	}

}
