using System.Runtime.CompilerServices;
using c;

internal partial class Module1
{
	/// <summary>
	/// Every static field here is marked FixedAddressValueType, so the runtime keeps each value at
	/// one address that garbage collection never moves, letting native code hold pointers to it.
	/// </summary>
	[FixedAddressValueType]
	internal static int pendingCount;

	[FixedAddressValueType]
	internal static Progress.State activeProgressState;

	[FixedAddressValueType]
	internal static bool isCancelled;

	[FixedAddressValueType]
	internal static Progress.State pendingProgressState;

	[FixedAddressValueType]
	internal static int retryCount;

	[FixedAddressValueType]
	internal static Progress.State lastProgressState;

	[FixedAddressValueType]
	internal static Progress.State finalProgressState;

	[FixedAddressValueType]
	internal static ProgressHandle progressHandle;
}
