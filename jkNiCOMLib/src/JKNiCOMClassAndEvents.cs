/*
 * Defines the top-level object that owns one channel list and one comment window, the event source
 * interface it exposes, and the machinery that connects managed handlers to a COM connection
 * point. JKNiCOMClass forwards its comment window's Start and Stop as ChangedPlayStatus events
 * carrying TPlayStatus values. For COM objects, _IJKNiCOMEvents_EventProvider finds the connection
 * point lazily when the first handler is added. It advises one sink helper per added handler, then
 * unadvises and releases the connection once the last helper is removed. Add and remove calls lock
 * the provider, so they run one at a time.
 */
namespace jkNiCOMLib
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    /// <summary>
    /// Coclass with no generated class interface (ClassInterfaceType.None). Calls go through
    /// IJKNiCOM, and events go through the source interface named in ComSourceInterfaces, whose
    /// name list ends with two null characters.
    /// </summary>
    /// <remarks>
    /// Stand-in: there is no COM (and no native jkNiCOM object) on this machine, so this is a plain
    /// managed class holding the state of the channel list and the comment window.
    /// </remarks>
    [ClassInterface(ClassInterfaceType.None), Guid("93535D52-994D-4093-B329-ECDF8E7B3828"), TypeLibType(TypeLibTypeFlags.FCanCreate), ComSourceInterfaces("jkNiCOMLib._IJKNiCOMEvents\0\0")]
    public class JKNiCOMClass : IJKNiCOM, JKNiCOM, _IJKNiCOMEvents_Event
    {
        /// <summary>
        /// Both version queries throw NotSupportedException on every call, so callers must be ready
        /// to catch it.
        /// </summary>
        [DispId(6)]
        public virtual int GetCurrentVersion() { throw new NotSupportedException("The native jkNiCOM object is not present."); }
        [DispId(8)]
        public virtual int GetLatestVersion() { throw new NotSupportedException("The native jkNiCOM object is not present."); }

        /// <summary>
        /// Created once per instance and never replaced, so Channels and CommentWindow hand back
        /// the same objects on every read.
        /// </summary>
        private readonly ChannelCollectionClass channels = new ChannelCollectionClass();
        private readonly CommentWindowClass commentWindow = new CommentWindowClass();

        /// <summary>
        /// The wiring is done here so it is in place before any caller can reach CommentWindow; the
        /// lambda captures this, tying the window's callback to this instance.
        /// </summary>
        public JKNiCOMClass()
        {
            // The window's Start and Stop come back as ChangedPlayStatus (TPlayStatus values).
            this.commentWindow.PlayStatusChanged = status => this.ChangedPlayStatus?.Invoke((int)status);
        }

        /// <summary>
        /// The channels the native object fetched from the comment service. Nothing fetches them
        /// here, so the list stays empty.
        /// </summary>
        public virtual ChannelCollection Channels { get { return this.channels; } }

        /// <summary>
        /// The one comment window of this object.
        /// </summary>
        public virtual CommentWindow CommentWindow { get { return this.commentWindow; } }

        /// <summary>
        /// Raised synchronously from inside CommentWindow.Start and Stop, with 1 for Play or 0 for
        /// Stop; the null check in the lambda skips raising when no handler is attached.
        /// </summary>
        public event _IJKNiCOMEvents_ChangedPlayStatusEventHandler ChangedPlayStatus;
        public event _IJKNiCOMEvents_NotifyEventHandler Notify;
    }

    /// <summary>
    /// ComImport class: new asks COM to create the object registered under this Guid, and the
    /// extern members have no managed body, so each call goes to that object.
    /// </summary>
    [Guid("CB0EA15F-72D9-46C9-97A3-D8EEA82A3AA1"), DefaultMember("Item"), ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class RadioChannelCollectionClass : IRadioChannelCollection, RadioChannelCollection, IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern Channel Item(int index);
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Source interface the native object calls back through IDispatch.
    /// </summary>
    [Guid("E6F90C76-FA3D-4F44-BA23-7D4474BB1B0C"), ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IJKNiCOMEvents
    {
        /// <summary>
        /// DispIds 1 and 2 are how the sink helper's methods are found when the source calls
        /// through IDispatch; Notify's argument arrives as an HRESULT-typed int.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ChangedPlayStatus(int status);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void Notify([MarshalAs(UnmanagedType.Error)] int no);
    }

    /// <summary>
    /// Each instance serves one subscription: the provider sets exactly one of the two delegates
    /// and keeps the Advise cookie for Unadvise.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IJKNiCOMEvents_SinkHelper : _IJKNiCOMEvents
    {
        public _IJKNiCOMEvents_ChangedPlayStatusEventHandler m_ChangedPlayStatusDelegate;
        public _IJKNiCOMEvents_NotifyEventHandler m_NotifyDelegate;
        public int m_dwCookie;

        public void ChangedPlayStatus(int status)
        {
            // The helper is advised for the whole interface, so a callback of the kind it was not
            // made for finds a null delegate and is ignored.
            if (this.m_ChangedPlayStatusDelegate != null)
            {
                this.m_ChangedPlayStatusDelegate(status);
            }
        }

        public void Notify(int no)
        {
            if (this.m_NotifyDelegate != null)
            {
                this.m_NotifyDelegate(no);
            }
        }

        /// <summary>
        /// Internal, so only this assembly creates helpers; the fields stay empty until an add
        /// method fills them.
        /// </summary>
        internal _IJKNiCOMEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ChangedPlayStatusDelegate = null;
            this.m_NotifyDelegate = null;
        }
    }

    /// <summary>
    /// Not exposed to COM; these are the managed handler types that the events and sink helpers
    /// use.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IJKNiCOMEvents_ChangedPlayStatusEventHandler(int status);

    [ComVisible(false)]
    public delegate void _IJKNiCOMEvents_NotifyEventHandler([MarshalAs(UnmanagedType.Error)] int no);

    [DefaultMember("Item"), Guid("F84556BA-58AD-40BC-9C03-368EBB3FAE64"), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class UserChannelCollectionClass : IUserChannelCollection, UserChannelCollection, IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern Channel Item(int index);
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-4)]
        public virtual extern IEnumerator GetEnumerator();
    }

    /// <summary>
    /// HRESULT-style codes in which NonError is the only non-negative value; the Error marshaling
    /// on Notify's argument carries such codes as int.
    /// </summary>
    [Guid("AB9B176B-E437-47E2-83E7-C7F4F6F23660")]
    public enum TNotify
    {
        ChannelIsDeleted = -2147220479,
        Disconnect = -2147220732,
        FailConnect = -2147220968,
        FailGetChannelInfo = -2147220976,
        FailGetChannels = -2147220980,
        FailGetFlv = -2147220975,
        FailGetNGClient = -2147220984,
        FailGetNGOwner = -2147220983,
        FailGetRadioChannels = -2147220964,
        FailGetUserChannels = -2147220978,
        FailGetWaybackKey = -2147220973,
        FailInitCommentWindow = -2147220987,
        FailInitialize = -2147220966,
        FailLoadXML = -2147220969,
        FailLogin = -2147220480,
        FailRecvComment = -2147220971,
        FailUninitialize = -2147220965,
        InvalidParams = -2147220988,
        LeaveByThread = -2147220478,
        NonError = 0x40500,
        NotAuth = -2147220735,
        UnknownError = -2147220992,
        Win32Error = -2147220991,
        WsaError = -2147220990
    }

    /// <summary>
    /// JKNiCOMClass casts these to int for ChangedPlayStatus, so a status of 1 means Play and 0
    /// means Stop.
    /// </summary>
    [Guid("EE080626-07EE-42C2-BAC6-20DD2130168E")]
    public enum TPlayStatus
    {
        Play = 1,
        Stop = 0
    }

    internal sealed partial class _IJKNiCOMEvents_EventProvider : _IJKNiCOMEvents_Event, IDisposable
    {
        /// <summary>
        /// Obtained by casting the object passed to the constructor; only Init uses it.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sink helpers of both events share one list; it is null before the first add and again
        /// after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not connected; the add methods test it to decide whether to call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint ppCP = null;
            // The connection point GUID comes from this byte array; changing any byte points
            // FindConnectionPoint at a different interface.
            Guid gUID = new Guid(new byte[] { 0x76, 12, 0xf9, 230, 0x3d, 250, 0x44, 0x4f, 0xba, 0x23, 0x7d, 0x44, 0x74, 0xbb, 0x1b, 12 });
            // If the container has no connection point for this GUID, the call throws and add
            // exits before any helper is created, leaving m_ConnectionPoint null.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref gUID, out ppCP);
            this.m_ConnectionPoint = ppCP;
            // Each Init makes a fresh list, which matches the reset to null in the remove methods.
            this.m_aEventSinkHelpers = new ArrayList();
        }

        public void add_ChangedPlayStatus(_IJKNiCOMEvents_ChangedPlayStatusEventHandler value)
        {
            _IJKNiCOMEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                // Locks on the provider itself, so adds and removes for both events never
                // interleave.
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _IJKNiCOMEvents_SinkHelper();
                cookie = 0;
                // Advise runs before the helper is stored; if it throws, nothing is added and the
                // finally still releases the lock.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ChangedPlayStatusDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Mirror of add_ChangedPlayStatus; only the delegate field that gets set differs.
        /// </summary>
        public void add_Notify(_IJKNiCOMEvents_NotifyEventHandler value)
        {
            _IJKNiCOMEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _IJKNiCOMEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_NotifyDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            GC.SuppressFinalize(this);
        }

        public _IJKNiCOMEvents_EventProvider(object RCWObj)
        {
            // The cast asks the COM object for IConnectionPointContainer and throws
            // InvalidCastException if it lacks it; nothing is connected until the first add.
            this.m_ConnectionPointContainer = (IConnectionPointContainer) RCWObj;
        }

        /// <summary>
        /// Handlers are matched with Delegate.Equals, so an equal delegate built later also
        /// matches. Only the first matching helper is removed, so a handler added twice needs two
        /// removes. An unknown handler, or a call before any add, does nothing.
        /// </summary>
        public void remove_ChangedPlayStatus(_IJKNiCOMEvents_ChangedPlayStatusEventHandler value)
        {
            int count;
            int index;
            _IJKNiCOMEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count)
                    {
                        helper = (_IJKNiCOMEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_ChangedPlayStatusDelegate != null) && helper.m_ChangedPlayStatusDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            // Unadvise uses the cookie saved when this helper was advised.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // count was taken before the removal, so this is true when the list
                            // just became empty. Releasing the connection point here makes the
                            // next add call Init again.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Same search and teardown as remove_ChangedPlayStatus, matching on the Notify delegate
        /// instead.
        /// </summary>
        public void remove_Notify(_IJKNiCOMEvents_NotifyEventHandler value)
        {
            int count;
            int index;
            _IJKNiCOMEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count)
                    {
                        helper = (_IJKNiCOMEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_NotifyDelegate != null) && helper.m_NotifyDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Both events share the list, so the connection point is released only
                            // when the last helper of either kind is removed.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }
    }
}
