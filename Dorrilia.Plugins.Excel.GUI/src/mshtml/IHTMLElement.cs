/*
 * Embedded COM interop view of the MSHTML element interface, exposing only innerText, which is
 * read and written as a BSTR through its dispatch ID.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
	[TypeIdentifier]
	[Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
	[ComImport]
	public interface IHTMLElement
	{
		[DispId(-2147417085)]
		string innerText
		{
			[DispId(-2147417085)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(-2147417085)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}
	}
}
