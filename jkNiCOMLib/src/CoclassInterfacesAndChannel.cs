// Stand-in for the rest of the jkNiCOM interop declarations (coclass interfaces, the channel and the
// event interface), which are not in the files. There is no COM here: plain managed types with the
// members NicoNicoAgent (Obrinix.Data.Agent) calls.
namespace jkNiCOMLib
{
    using System;

    public interface JKNiCOM : IJKNiCOM, _IJKNiCOMEvents_Event
    {
    }

    public interface ChannelCollection : IChannelCollection
    {
        int Count { get; }
    }

    public interface RadioChannelCollection : IRadioChannelCollection
    {
    }

    public interface UserChannelCollection : IUserChannelCollection
    {
    }

    /// <summary>
    /// The comment overlay window; see CommentWindowClass.
    /// </summary>
    public interface CommentWindow : ICommentWindow
    {
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        bool Transparent { get; set; }
        bool TopMost { get; set; }
        bool Visible { get; set; }
        int hWnd { get; }
    }

    /// <summary>
    /// One comment-service channel.
    /// </summary>
    public class Channel
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public int ThreadForce { get; set; }
        public string VideoID { get; set; }
    }

    public interface _IJKNiCOMEvents_Event
    {
        event _IJKNiCOMEvents_ChangedPlayStatusEventHandler ChangedPlayStatus;
        event _IJKNiCOMEvents_NotifyEventHandler Notify;
    }

    internal sealed partial class _IJKNiCOMEvents_EventProvider
    {
        event _IJKNiCOMEvents_ChangedPlayStatusEventHandler _IJKNiCOMEvents_Event.ChangedPlayStatus
        {
            add { this.add_ChangedPlayStatus(value); }
            remove { this.remove_ChangedPlayStatus(value); }
        }

        event _IJKNiCOMEvents_NotifyEventHandler _IJKNiCOMEvents_Event.Notify
        {
            add { this.add_Notify(value); }
            remove { this.remove_Notify(value); }
        }
    }
}
