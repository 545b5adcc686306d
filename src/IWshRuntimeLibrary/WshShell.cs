namespace IWshRuntimeLibrary
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM interop view of the WshShell class (CLSID 72C24DD5-D70A-438B-8A42-98424B88AFB8), whose default
    /// interface is IWshShell3. The object is made with Activator.CreateInstance from that CLSID.
    /// </summary>
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [TypeIdentifier]
    [CoClass(typeof(object))]
    [ComImport]
    public interface WshShell : IWshShell3
    {
    }

    /// <summary>
    /// COM interop view of the shell object. Only CreateShortcut is used; the gap keeps its place in the
    /// vtable behind SpecialFolders, Environment, Run and Popup.
    /// </summary>
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [TypeIdentifier]
    [ComImport]
    public interface IWshShell3
    {
        void _VtblGap1_4();

        /// <summary>
        /// Creates (or opens) the shortcut at PathLink; the result is an IWshShortcut that Save writes to disk.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ea)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }
}
