/*
 * Declares field-less value types that mirror native C++ objects by byte size alone. Managed code
 * can allocate them, take their size and pass pointers to them into native calls without knowing
 * their layout. The Size in each StructLayout is the only thing the runtime uses; the trailing
 * comments repeat it, and attribute order has no effect. DsCInventoryAddress is the one type with
 * methods, and both of them hand their pointers directly to Module1.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

#region Structs

/// <summary>
/// UnsafeValueType marks a struct as holding a raw buffer that could be overrun, which the runtime
/// may guard. The blocks from here through NativeBlock58 carry it; the ones below do not.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=118), NativeCppClass, UnsafeValueType]
internal struct NativeBlock118 {} /* Size=118 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=31), UnsafeValueType]
internal struct NativeBlock31 {} /* Size=31 */

[UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=33), NativeCppClass]
internal struct NativeBlock33 {} /* Size=33 */

[NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=35)]
internal struct NativeBlock35 {} /* Size=35 */

[StructLayout(LayoutKind.Sequential, Size=36), UnsafeValueType, NativeCppClass]
internal struct NativeBlock36 {} /* Size=36 */

[UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=37), NativeCppClass]
internal struct NativeBlock37 {} /* Size=37 */

[StructLayout(LayoutKind.Sequential, Size=38), NativeCppClass, UnsafeValueType]
internal struct NativeBlock38 {} /* Size=38 */

[NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=39)]
internal struct NativeBlock39 {} /* Size=39 */

[UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=40), NativeCppClass]
internal struct NativeBlock40 {} /* Size=40 */

[UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=41), NativeCppClass]
internal struct NativeBlock41 {} /* Size=41 */

[StructLayout(LayoutKind.Sequential, Size=42), NativeCppClass, UnsafeValueType]
internal struct NativeBlock42 {} /* Size=42 */

[UnsafeValueType, NativeCppClass, StructLayout(LayoutKind.Sequential, Size=43)]
internal struct NativeBlock43 {} /* Size=43 */

[StructLayout(LayoutKind.Sequential, Size=44), UnsafeValueType, NativeCppClass]
internal struct NativeBlock44 {} /* Size=44 */

[UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=47), NativeCppClass]
internal struct NativeBlock47 {} /* Size=47 */

[StructLayout(LayoutKind.Sequential, Size=49), UnsafeValueType, NativeCppClass]
internal struct NativeBlock49 {} /* Size=49 */

[StructLayout(LayoutKind.Sequential, Size=50), NativeCppClass, UnsafeValueType]
internal struct NativeBlock50 {} /* Size=50 */

[UnsafeValueType, NativeCppClass, StructLayout(LayoutKind.Sequential, Size=51)]
internal struct NativeBlock51 {} /* Size=51 */

[UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=52), NativeCppClass]
internal struct NativeBlock52 {} /* Size=52 */

[StructLayout(LayoutKind.Sequential, Size=58), UnsafeValueType, NativeCppClass]
internal struct NativeBlock58 {} /* Size=58 */

/// <summary>
/// Several types share a size, such as the three 44-byte blocks. They remain distinct types, so a
/// pointer to one cannot be passed where another is expected without a cast.
/// </summary>
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=20)]
internal struct NativeBlock20A {} /* Size=20 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=44)]
internal struct NativeBlock44B {} /* Size=44 */

[StructLayout(LayoutKind.Sequential, Size=12), NativeCppClass]
internal struct NativeBlock12A {} /* Size=12 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=20)]
internal struct NativeBlock20B {} /* Size=20 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=28)]
internal struct NativeBlock28 {} /* Size=28 */

[StructLayout(LayoutKind.Sequential, Size=36), NativeCppClass]
internal struct NativeBlock36B {} /* Size=36 */

[StructLayout(LayoutKind.Sequential, Size=44), NativeCppClass]
internal struct NativeBlock44C {} /* Size=44 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=52)]
internal struct NativeBlock52B {} /* Size=52 */

[StructLayout(LayoutKind.Sequential, Size=12), NativeCppClass]
internal struct NativeBlock12B {} /* Size=12 */

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct DSCComBSTR {} /* Size=8 */

[StructLayout(LayoutKind.Sequential, Size=24), NativeCppClass]
internal struct DSCComVariant {} /* Size=24 */

[StructLayout(LayoutKind.Sequential, Size=24), NativeCppClass]
internal struct NativeBlock24A {} /* Size=24 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=24)]
internal struct NativeBlock24B {} /* Size=24 */

[StructLayout(LayoutKind.Sequential, Size=96), NativeCppClass]
internal struct DsCComposite {} /* Size=96 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=56)]
internal struct DsCErrorList {} /* Size=56 */

/// <summary>
/// DsCErrorListPool and DsCInventoryItem must stay public because the public
/// InventoryConverter.ParseItem takes pointers to them. C# rejects a public method whose parameter
/// types are less accessible.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=56), NativeCppClass]
public struct DsCErrorListPool {} /* Size=56 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=80)]
internal struct DsCErrorManager {} /* Size=80 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=16)]
internal struct DsCHIMEventPacket {} /* Size=16 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=104)]
public struct DsCInventoryItem {
	/// <summary>
	/// Nested type, addressed as DsCInventoryItem.MyStream; its 24 bytes are a separate type size
	/// and are not added to the outer struct's 104.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size=24), NativeCppClass]
	internal struct MyStream {} /* Size=24 */

} /* Size=104 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=112)]
public struct DsCInventoryParameter {} /* Size=112 */

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=32)]
internal struct DsCInventoryRootHandle {} /* Size=32 */

[StructLayout(LayoutKind.Sequential, Size=56), NativeCppClass]
internal struct DsCMessageListPool {} /* Size=56 */

[StructLayout(LayoutKind.Sequential, Size=88), NativeCppClass]
internal struct DsCParam {
	/// <summary>
	/// Explicit layout with a fixed size and no fields gives an 8-byte block that no managed field
	/// describes. Any field added here would need its own FieldOffset.
	/// </summary>
	[NativeCppClass, StructLayout(LayoutKind.Explicit, Size=8)]
	internal struct DsTParamValue {} /* Size=8 */

} /* Size=88 */

[StructLayout(LayoutKind.Sequential, Size=24), NativeCppClass]
internal struct DsCInventoryAddress {

	/// <summary>
	/// SpecialName flags the method as special to tools and compilers without changing behaviour.
	/// Both pointers are passed unchanged to Module1.cvk with no check here, so callers must supply
	/// valid target and source addresses.
	/// </summary>
	[SpecialName]
	public static unsafe void CopyAddress(DsCInventoryAddress* target, DsCInventoryAddress* source)
	{
		Module1.cvk(target, source);
	}
	/// <summary>
	/// Like CopyAddress, this forwards the pointer as is, here to Module1.cwh.
	/// </summary>
	[SpecialName]
	public static unsafe void ReleaseAddress(DsCInventoryAddress* address)
	{
		Module1.cwh(address);
	}
} /* Size=24 */

#endregion
