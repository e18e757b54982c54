using Obrinix.Common;

namespace Obrinix.Presentation.TVPlugin
{
    /// <summary>
    /// Gesture IDs the TV view decodes from the player panel's gestures. A flick is read from the
    /// panning samples of one gesture.
    /// </summary>
    public enum TouchGestureID
    {
        GID_BEGIN = GestureDef.GidBegin,
        GID_FLICK = GestureDef.GidPan,
    }
}
