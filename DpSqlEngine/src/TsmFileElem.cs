using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Size pins the record at 848 bytes to match the native layout; _storage only covers the leading
/// bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 848), UnsafeValueType, NativeCppClass]
internal struct TsmFileElem
{
	private long _storage;

	/// <summary>
	/// Copying goes through Module1.CopyTsmFileElem instead of a plain struct copy.
	/// </summary>
	[SpecialName]
	public unsafe static void CopyConstruct(TsmFileElem* target, TsmFileElem* source)
	{
		Module1.CopyTsmFileElem(target, source);
	}
}
