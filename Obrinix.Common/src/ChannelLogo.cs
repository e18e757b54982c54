/*
 * Immutable pairing of a logo image with the broadcasting type and service ID it belongs to. The
 * image is taken as a BitmapImage but exposed as its base type, BitmapSource.
 */
using System;
using System.Windows.Media.Imaging;


namespace Obrinix.Common
{
    public class ChannelLogo
    {
        public ChannelLogo(BroadcastingType broadcastingType, UInt32 serviceId, BitmapImage bitmap)
        {
            this.BroadcastingType = broadcastingType;
            this.ServiceId = serviceId;
            this.BitmapSource = bitmap;
        }

        public BroadcastingType BroadcastingType { get; private set; }
        public UInt32 ServiceId { get; private set; }
        public BitmapSource BitmapSource { get; private set; }
    }
}
