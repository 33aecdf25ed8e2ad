/*
 * Maps output calculation kinds to display text and back by position, where each Type value's
 * number indexes _names. FromType returns the text, and FromString scans for an exact match and
 * returns UNKNOWN when there is none.
 */
using System;

namespace JallaNix.Workspace.Models
{
	public class OutputCalculation
	{
		public enum Type
		{
			UNKNOWN,
			R0_MINUS_R1,
			R1_MINUS_R0,
			DIGITS_ONLY,
			DFT,
			LINEAR,
			CUSTOM_CALCULATION
		}
	
		private static String [] _names = {"", "G(R0 - R1)", "G(R1 - R0)", "Digits Only", "Default", "Linear", "Custom"};
	
		private String _calcType;

		private OutputCalculation(String type)
		{
			_calcType = type;
		}
	
		public static String FromType(Type value)
		{
			return _names[(int)value];
		}

		public static Type FromString(String value)
		{
			Type rVal = Type.UNKNOWN;
			for(int i = 0; i < _names.Length; ++i)
			{
				if(value == _names[i]){
					rVal = (Type)i;
					break;
				}
			}
		
			return rVal;
		}
	}
}
