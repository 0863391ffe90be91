/*
 * Converts structure types to localised labels and converts labels back to types. The reverse
 * lookup compares the input with the same resource strings using ordinary string equality, so only
 * exact, case-sensitive matches are found.
 */
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
	public static class StructureTypeExtensions
	{
		public static string ToLocalisedString(this StructureType structureType)
		{
			switch (structureType)
			{
				case StructureType.Location:
					return Resources.Location;
				case StructureType.From:
					return Resources.From;
				case StructureType.To:
					return Resources.To;
				case StructureType.Process:
					return Resources.Process;
				case StructureType.Pipe_System:
					return Resources.PipeSystem;
				case StructureType.Electrical:
					return Resources.Electrical;
				case StructureType.Function:
					return Resources.Functional;
				default:
					// A type with no case is shown as its member name, which GetStructureType
					// cannot match, so a round trip turns it into Function.
					return string.Format("{0}", structureType);
			}
		}

		/// <summary>
		/// The Pipe_System member uses the PipeSystem label, and Function uses Functional. Because
		/// the member names and label names differ, both methods must keep these pairs in step.
		/// </summary>
		public static StructureType GetStructureType(this string structureTypeString)
		{
			if (structureTypeString == Resources.Location)
			{
				return StructureType.Location;
			}
			else if (structureTypeString == Resources.From)
			{
				return StructureType.From;
			}
			else if (structureTypeString == Resources.To)
			{
				return StructureType.To;
			}
			else if (structureTypeString == Resources.Process)
			{
				return StructureType.Process;
			}
			else if (structureTypeString == Resources.PipeSystem)
			{
				return StructureType.Pipe_System;
			}
			else if (structureTypeString == Resources.Electrical)
			{
				return StructureType.Electrical;
			}
			else if (structureTypeString == Resources.Functional)
			{
				return StructureType.Function;
			}
			// Null, unmatched text, or a label in another language all give Function, the same
			// result as a real Functional label.
			return StructureType.Function;
		}
	}
}
