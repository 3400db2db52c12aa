/*
 * A minimal COM interop view of the MSHTML element interface that exposes only innerText,
 * marshalled as a BSTR; the TypeIdentifier attribute lets it match the full interop type.
 */
namespace mshtml
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
    public interface IHTMLElement
    {
        [DispId(-2147417085)]
        string innerText { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417085)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417085)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }

}
