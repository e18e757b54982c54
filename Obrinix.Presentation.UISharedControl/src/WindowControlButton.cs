/*
 * A Button subclass that carries two bitmap images, one for the normal window state and one for
 * full-window video playback, plus an IsNormalState flag that defaults to true. Each image lives
 * in a dependency property, and a write-only string path property builds a BitmapImage from that
 * path and stores it in the same property. Markup or a binding can therefore supply either a
 * bitmap or a path string, and the BitmapImage getter returns whichever was written last. The
 * class itself does not choose which image to show from IsNormalState.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// 窗口右上角操作按钮控件
    /// </summary>
    public class WindowControlButton : Button
    {
        /// <summary>
        /// 窗口大小状态正常时的图片
        /// </summary>
        public static readonly DependencyProperty NormalImageSourceProperty = DependencyProperty.Register(
           "NormalImageSource",
           typeof(BitmapImage),
           typeof(WindowControlButton));
        /// <summary>
        /// 窗口大小状态正常时的显示图片文件的路径
        /// 此属性专门为Binding而存在，MCS Define UI显示图片文件使用的是URI，此处是字符串，需适应URI读取，故此添加属性进行转换
        /// </summary>
        public BitmapImage NormalImageSource
        {
            set
            {
                SetValue(NormalImageSourceProperty, value);
            }
            get
            {
                return (BitmapImage)(GetValue(NormalImageSourceProperty));
            }
        }
        /// <summary>
        /// 窗口大小状态正常时的显示图片文件的路径
        /// </summary>
        public string NormalImagePath
        {
            set
            {
                // A null or empty path is ignored, so the image stored before stays in place, and
                // this setter can never clear it.
                string path = value;
                if (!string.IsNullOrEmpty(path))
                {
                    BitmapImage imageSource = new BitmapImage();
                    // UriSource must be set between BeginInit and EndInit, and EndInit starts the
                    // load from that URI. RelativeOrAbsolute accepts both a relative path such as
                    // "images/x.png" and a full URI, while a string that is not a valid URI makes
                    // the Uri constructor throw.
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                    imageSource.EndInit();
                    // This writes the property that NormalImageSource wraps, so reading
                    // NormalImageSource afterwards returns this bitmap.
                    this.SetValue(NormalImageSourceProperty, imageSource);
                }
            }
        }
        /// <summary>
        /// 窗口为全窗口放映状态模式时图片
        /// </summary>
        public static readonly DependencyProperty PlayVideoImageSourceProperty = DependencyProperty.Register(
           "PlayVideoImageSource",
           typeof(BitmapImage),
           typeof(WindowControlButton));
        /// <summary>
        /// 窗口为全窗口放映状态模式时图片,此属性专门为Binding而存在，MCS Define UI显示图片文件使用的是URI，此处是字符串，需适应URI读取，故此添加属性进行转换
        /// </summary>
        public BitmapImage PlayVideoImageSource
        {
            set
            {
                SetValue(PlayVideoImageSourceProperty, value);
            }
            get
            {
                return (BitmapImage)(GetValue(PlayVideoImageSourceProperty));
            }
        }
        /// <summary>
        /// 窗口为全窗口放映状态模式时图片文件路径
        /// </summary>
        public string PlayVideoImagePath
        {
            set
            {
                string path = value;
                // This is the same conversion as NormalImagePath, including ignoring null or empty
                // input, but it targets the playback image property.
                if (!string.IsNullOrEmpty(path))
                {
                    BitmapImage imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                    imageSource.EndInit();
                    this.SetValue(PlayVideoImageSourceProperty, imageSource);
                }
                
            }
        }
        /// <summary>
        /// With a default of true, the button counts as being in the normal state until something
        /// sets the flag to false.
        /// </summary>
        public static DependencyProperty IsNormalStateProperty = DependencyProperty.Register("IsNormalState", typeof(bool), typeof(WindowControlButton), new FrameworkPropertyMetadata(true));

        public bool IsNormalState
        {
            get
            {
                return (bool)GetValue(IsNormalStateProperty); ;
            }
            set
            {
                SetValue(IsNormalStateProperty, value);
            }
        }
    }
}
