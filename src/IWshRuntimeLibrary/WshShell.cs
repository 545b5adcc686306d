namespace IWshRuntimeLibrary
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM interop view of the Windows Script Host shell. Calls go through IDispatch by DispId,
    /// so only the members used here are declared.
    /// </summary>
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface IWshShell3
    {
        /// <summary>
        /// Creates (in memory) the shortcut stored at PathLink; IWshShortcut.Save writes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ea)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    /// <summary>
    /// The shell object created from CLSID 72C24DD5-D70A-438B-8A42-98424B88AFB8.
    /// </summary>
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [CoClass(typeof(object))]
    [ComImport]
    public interface WshShell : IWshShell3
    {
    }
}
