/*
 * Declares the COM interfaces and classes for channel lists, the comment window and version
 * queries, and gives two of them managed bodies. ChannelCollectionClass serves indexed and
 * enumerated access from a private list. CommentWindowClass records its play state, window
 * attachment and layout in fields and properties. Its Start and Stop also invoke its
 * PlayStatusChanged callback with a TPlayStatus value, which is how the owning object learns of
 * play changes. The remaining interfaces only describe dispatch IDs and marshaling for COM
 * callers.
 */
namespace jkNiCOMLib
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// DispId 0 makes Item the default member, so script callers can index the collection directly.
    /// DispId -4 marks GetEnumerator as the standard new-enum member, and the custom marshaler
    /// wraps the managed IEnumerator as an IEnumVARIANT so COM for-each loops work.
    /// </summary>
    [Guid("A2E9C7BC-8CE2-4C42-BA34-31A800E603E5"), ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), DefaultMember("Item")]
    public interface IRadioChannelCollection : IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Channel Item(int index);
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-4)]
        IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Same shape as IRadioChannelCollection, with index marked as an input-only parameter;
    /// ChannelCollectionClass is the implementation shown for it.
    /// </summary>
    [ComImport, Guid("3EF10A54-CAD2-498E-ABC9-FA2F4359D899"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), DefaultMember("Item")]
    public interface IChannelCollection : IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Channel Item([In] int index);
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-4)]
        IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Creatable coclass for the general channel list.
    /// </summary>
    /// <remarks>
    /// Stand-in: no COM here, so a plain managed list of channels.
    /// </remarks>
    [Guid("A8E557A0-4D0F-4BEC-9359-EF4DBD97AE55"), ClassInterface(ClassInterfaceType.None), DefaultMember("Item"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class ChannelCollectionClass : IChannelCollection, ChannelCollection, IEnumerable
    {
        /// <summary>
        /// No member of this class adds to the list, so Count is 0 and any Item call throws.
        /// </summary>
        private readonly System.Collections.Generic.List<Channel> items = new System.Collections.Generic.List<Channel>();

        /// <summary>
        /// Index is zero-based as List indexing is: with three channels, Item(2) is the last one,
        /// and Item(3) or Item(-1) throws ArgumentOutOfRangeException.
        /// </summary>
        [DispId(0)]
        public virtual Channel Item([In] int index) { return this.items[index]; }
        /// <summary>
        /// Enumerates the live list, so a change to the list during a for-each makes the next
        /// MoveNext throw.
        /// </summary>
        [DispId(-4)]
        public virtual IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
        public virtual int Count { get { return this.items.Count; } }
    }

    /// <summary>
    /// Methods with a MarshalAs Error return hand back an HRESULT status as the int result. A call
    /// that fails outright still throws a COMException.
    /// </summary>
    /// <remarks>
    /// Stand-in for the native overlay window that draws comments on screen: no COM and no native
    /// window here, so it only holds its state (position, size, flags, attached window, channel).
    /// hWnd is 0, as there is no window.
    /// </remarks>
    [ClassInterface(ClassInterfaceType.None), Guid("CD6175F0-E234-4652-91E9-87AED5B78865"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class CommentWindowClass : ICommentWindow, CommentWindow
    {
        /// <summary>
        /// Success HRESULT returned by every int method below; none of them reports a failure code.
        /// </summary>
        private const int S_OK = 0;
        /// <summary>
        /// Channel passed to Start, held as object because the interface marshals it as IUnknown,
        /// and cleared by Stop.
        /// </summary>
        private object channel;
        /// <summary>
        /// Title and handle are kept apart: attaching by one does not clear the other, so both can
        /// be set at once until DetachWindow resets them to null and 0.
        /// </summary>
        private string attachedTitle;
        private int attachedHandle;
        /// <summary>
        /// Set by the owning JKNiCOMClass constructor; when it is unset, Start and Stop still
        /// change state but raise nothing.
        /// </summary>
        internal Action<TPlayStatus> PlayStatusChanged;

        /// <summary>
        /// Start does not check for a running channel, so a second Start replaces the channel and
        /// reports Play again. The callback runs synchronously on the caller's thread before S_OK
        /// is returned.
        /// </summary>
        [DispId(1)]
        public virtual int Start([In] object pCh) { this.channel = pCh; this.PlayStatusChanged?.Invoke(TPlayStatus.Play); return S_OK; }
        /// <summary>
        /// Stop reports Stop even when no channel was started.
        /// </summary>
        [DispId(2)]
        public virtual int Stop() { this.channel = null; this.PlayStatusChanged?.Invoke(TPlayStatus.Stop); return S_OK; }
        [DispId(11)]
        public virtual int AttachWindowByTitle([In] string title) { this.attachedTitle = title; return S_OK; }
        [DispId(12)]
        public virtual int AttachWindowByHandle([In, ComAliasName("stdole.OLE_HANDLE")] int handle) { this.attachedHandle = handle; return S_OK; }
        [DispId(13)]
        public virtual void DetachWindow() { this.attachedTitle = null; this.attachedHandle = 0; }
        /// <summary>
        /// Same effect as AttachWindowByTitle: both write attachedTitle.
        /// </summary>
        [DispId(14)]
        public virtual int AttachWindow([In] string windowName) { this.attachedTitle = windowName; return S_OK; }

        /// <summary>
        /// Layout properties are plain stored values with no range checks; they start at 0 and
        /// false, and nothing in this class reads them.
        /// </summary>
        public virtual int X { get; set; }
        public virtual int Y { get; set; }
        public virtual int Width { get; set; }
        public virtual int Height { get; set; }
        public virtual bool Transparent { get; set; }
        public virtual bool TopMost { get; set; }
        public virtual bool Visible { get; set; }
        [ComAliasName("stdole.OLE_HANDLE")]
        public virtual int hWnd { get { return 0; } }
    }

    /// <summary>
    /// DispIds here match those on CommentWindowClass's methods; DetachWindow, with no Error return
    /// marshaling, is the only void member.
    /// </summary>
    [Guid("D2BB981E-B026-4557-AE68-BB758C294819"), ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ICommentWindow
    {
        [return: MarshalAs(UnmanagedType.Error)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        int Start([MarshalAs(UnmanagedType.IUnknown), In] object pCh);
        [return: MarshalAs(UnmanagedType.Error)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        int Stop();
        [return: MarshalAs(UnmanagedType.Error)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        int AttachWindowByTitle([In, MarshalAs(UnmanagedType.BStr)] string title);
        [return: MarshalAs(UnmanagedType.Error)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        int AttachWindowByHandle([ComAliasName("stdole.OLE_HANDLE"), In] int handle);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        void DetachWindow();
        [return: MarshalAs(UnmanagedType.Error)]
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int AttachWindow([MarshalAs(UnmanagedType.BStr), In] string windowName);
    }

    /// <summary>
    /// Same layout as IRadioChannelCollection, implemented by the ComImport
    /// UserChannelCollectionClass.
    /// </summary>
    [Guid("09EDB78E-3DDC-491D-B030-F9969D970960"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), DefaultMember("Item"), ComImport]
    public interface IUserChannelCollection : IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)]
        Channel Item(int index);
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-4)]
        IEnumerator GetEnumerator();
    }

    /// <summary>
    /// JKNiCOMClass implements both methods by throwing NotSupportedException.
    /// </summary>
    [Guid("65ED6487-E8BA-4339-A3AD-87546225C019"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), ComImport]
    public interface IJKNiCOM
    {
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetCurrentVersion();
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetLatestVersion();
    }
}
