/*
 * Format exception type that carries only a message for parse failures.
 */
namespace JallaNix.Workspace.Conversions
{
	using System;

	public class ParseException : FormatException
	{		
		public ParseException(string errorMessage): base(errorMessage)
		{
		}
	}
}
