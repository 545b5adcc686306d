namespace IWshRuntimeLibrary
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM interop view of a shell shortcut. The Guid and every DispId must match the COM type
    /// exactly, or calls bind to the wrong member; the _VtblGap lines hold the places of the members
    /// not used here (Hotkey, RelativePath, WindowStyle, Load).
    /// </summary>
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [TypeIdentifier]
    [DefaultMember("FullName")]
    [ComImport]
    public interface IWshShortcut
    {
        /// <summary>
        /// The full path of the shortcut file. It is read-only and is also the default member.
        /// </summary>
        [DispId(0)]
        string FullName { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Command-line arguments passed to the target.
        /// </summary>
        [DispId(0x3e8)]
        string Arguments { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e8)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e8)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(0x3e9)]
        string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e9)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e9)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        void _VtblGap1_2();

        /// <summary>
        /// The icon path, usually written as "path,index".
        /// </summary>
        [DispId(0x3eb)]
        string IconLocation { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3eb)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3eb)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        void _VtblGap2_1();

        /// <summary>
        /// The file or program that the shortcut launches.
        /// </summary>
        [DispId(0x3ed)]
        string TargetPath { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ed)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ed)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        void _VtblGap3_2();

        [DispId(0x3ef)]
        string WorkingDirectory { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ef)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ef)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        void _VtblGap4_1();

        /// <summary>
        /// Writes the shortcut to disk at FullName. Property changes are not kept until Save is
        /// called.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d1)]
        void Save();
    }
}
