using System;
using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// The viewing restriction NvrTitleCacheAgent applies to each title of a registered device.
    /// </summary>
    internal static class PlayableRestriction
    {
        /// <summary>
        /// Applies the device's viewing restriction to a title. The titles of this build carry
        /// no age rating (Record has none), so nothing is changed; a missing title or device is
        /// an ArgumentNullException.
        /// </summary>
        internal static void ApplySakurako(this PlayableInformation playable, IDevice device)
        {
            if (playable == null)
            {
                throw new ArgumentNullException("playable");
            }
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
        }
    }
}
