using System;

// Placeholder only: the STEP to WRL conversion Module1.wu belongs to the next issue. The form calls
// it three times (Add Object of a .stp, Create New Table, Create New Machine), so the name must exist
// for the program to compile; until it is written, those commands stop here.
internal partial class Module1
{
	internal static void wu(string stepFile)
	{
		throw new NotImplementedException("STEP to WRL conversion (Module1.wu) is not written yet: " + stepFile);
	}
}
