/*
 * Markup extension that gives XAML the image InteropHelper.MakeImage builds for SIID_ERROR.
 * ProvideValue returns Bitmap, which builds the image once through GetBitmapSource, sized
 * according to Small, and caches it for later reads.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Error Icon.
    /// </summary>
    public class ErrorIcon : MarkupExtension
    {
        private const int SIID_ERROR = 80;

        private bool _small = true;
        private BitmapSource _bitmapSource;

        public bool Small
        {
            get { return _small; }
            set { _small = value; }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Bitmap;
        }

        public BitmapSource Bitmap
        {
            get
            {
                if (_bitmapSource == null)
                {
                    // Small is read only on this first build, so changing it later leaves the
                    // cached image's size unchanged.
                    _bitmapSource = GetBitmapSource((_small) ? StockIconOptions.SmallIcon : StockIconOptions.Default);
                }

                return _bitmapSource;
            }
        }

        protected internal static BitmapSource GetBitmapSource(StockIconOptions flags)
        {
            BitmapSource source = (BitmapSource)InteropHelper.MakeImage(SIID_ERROR, StockIconOptions.Handle | flags);
            // A frozen bitmap is read-only and can be used from any thread.
            source.Freeze();
            return source;
        }
    }
}
