/*
 * Fills a combo box with six color swatches, each item a fixed-size Border painted with either a
 * vertical gradient brush or plain white. The five gradient brushes are built once, on the first
 * constructor call, into a static dictionary keyed 0 to 4. Their colors depend on the application
 * theme mode read at that moment; outside Brightness mode the light-theme channels of brushes 0 to
 * 3 go through a shared conversion, and Dark mode also lowers opacity. OnInitialized then adds the
 * items in order and asks GetItemBackground for each index, so an item's position matches its
 * brush key.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Obrinix.Presentation.ComDef;

using AppSetting = Obrinix.Presentation.ComDef.AppSettingMgr;

namespace Obrinix.Presentation.AppSettingPlugin
{
    class APPComboBox : ComboBox
    {
        static APPComboBox()
        { 
        }
        
        /// <summary>
        /// Shared by every instance and filled only once, so the theme mode seen by the first combo
        /// box constructed decides the swatch colors for every later one in the process.
        /// </summary>
        private static Dictionary<int, Brush> _Brushes;

        public APPComboBox()
        {
            // Lazy creation the Brushes
            if (_Brushes == null)
            {
                // Keys 0 to 4 are added in sequence. Add would throw on a repeated key, but the
                // null check above lets this block run only once.
                _Brushes = new Dictionary<int, Brush>();
                var curColor = new LinearGradientBrush();
                // In relative coordinates, start (0.5, 0) and end (0.5, 1) run the gradient from
                // top to bottom. The stop at offset 0 is the top color and the stop at offset 1 is
                // the bottom color.
                curColor.StartPoint = new Point(0.5, 0);
                curColor.EndPoint = new Point(0.5, 1);

                // The theme mode is queried again before each brush instead of being kept in a
                // local. Each query chooses between the fixed light bytes and the converted ones.
                if (AppSetting.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Brightness)
                {
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xF0, (byte)0xFA, (byte)0xF9), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xD1, (byte)0xF0, (byte)0xEB), 1));
                }
                else
                {
                    // Outside Brightness mode, each channel of the light pair goes separately
                    // through ConvertColorFromThemeLightToDark, so this variant is still derived
                    // from the same light values.
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xF0), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xFA), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xF9)), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xD1), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xF0), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xEB)), 1));
                }

                // The brush is stored only after both stops are added. The local is then
                // reassigned to a new brush, so each key holds a distinct object.
                _Brushes.Add(0, curColor);

                curColor = new LinearGradientBrush();
                curColor.StartPoint = new Point(0.5, 0);
                curColor.EndPoint = new Point(0.5, 1);

                if (AppSetting.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Brightness)
                {
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xF5, (byte)0xF0, (byte)0xFA), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xE1, (byte)0xD1, (byte)0xF0), 1));
                }
                else
                {
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xF5), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xF0), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xFA)), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xE1), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xD1), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xF0)), 1));
                }
                _Brushes.Add(1, curColor);

                curColor = new LinearGradientBrush();
                curColor.StartPoint = new Point(0.5, 0);
                curColor.EndPoint = new Point(0.5, 1);

                if (AppSetting.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Brightness)
                {
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xFF, (byte)0xEB, (byte)0xF0), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xFF, (byte)0xC2, (byte)0xD1), 1));
                }
                else
                {
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xFF), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xEB), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xF0)), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xFF), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xC2), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xD1)), 1));
                }
                _Brushes.Add(2, curColor);

                curColor = new LinearGradientBrush();
                curColor.StartPoint = new Point(0.5, 0);
                curColor.EndPoint = new Point(0.5, 1);

                if (AppSetting.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Brightness)
                {
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xFF, (byte)0xF4, (byte)0xEB), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xFF, (byte)0xDE, (byte)0xC2), 1));
                }
                else
                {
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xFF), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xF4), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xEB)), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xFF), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xDE), OBRINIXTool.ConvertColorFromThemeLightToDark((byte)0xC2)), 1));
                }
                _Brushes.Add(3, curColor);

                curColor = new LinearGradientBrush();
                curColor.StartPoint = new Point(0.5, 0);
                curColor.EndPoint = new Point(0.5, 1);

                if (AppSetting.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Brightness)
                {
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xFF, (byte)0xFF, (byte)0xEB), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xFF, (byte)0xFF, (byte)0xC2), 1));
                }
                else
                {
                    // Unlike brushes 0 to 3, this non-Brightness variant uses fixed byte values
                    // instead of converting the light ones.
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xCC, (byte)0xCC, (byte)0x66), 0));
                    curColor.GradientStops.Add(new GradientStop(Color.FromRgb((byte)0xCC, (byte)0xCC, (byte)0x00), 1));
                }
                _Brushes.Add(4, curColor);
                // Opacity drops to 0.74 on all five cached brushes only when the mode is Dark; any
                // other mode leaves them fully opaque.
                if (AppSetting.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Dark)
                {
                    _Brushes[0].Opacity = 0.74;
                    _Brushes[1].Opacity = 0.74;
                    _Brushes[2].Opacity = 0.74;
                    _Brushes[3].Opacity = 0.74;
                    _Brushes[4].Opacity = 0.74;
                }
            }
        }
        
        protected override void OnInitialized(EventArgs e)
        {
            // The base call comes first so the control finishes its own initialization before the
            // swatch items are appended.
            base.OnInitialized(e); 
            // Six items are created: indices 0 to 4 use the cached gradients and index 5 uses
            // white, which matches the cases GetItemBackground handles.
            for (int i = 0; i < 6; ++i)
            {
                ComboBoxItem itm = new ComboBoxItem();
                if (itm != null)
                {
                    System.Windows.Controls.Border tmp = new System.Windows.Controls.Border();
                    tmp.Background = GetItemBackground(i);
                    // The swatch and the item both have width 78 and the item padding is zero, so
                    // the border fills the item horizontally. The height of 15 sets each row's
                    // swatch height.
                    tmp.Width = 78;
                    tmp.Height = 15;
                    itm.Width = 78;
                    itm.Padding = new Thickness(0);
                    itm.Content = tmp;
                }
                // Items are appended in index order, so a SelectedIndex of 3, for example, is the
                // swatch painted with _Brushes[3].
                this.Items.Add(itm);
            }
        }

        /// <summary>
        /// Maps an item index to its background. Indices 0 to 4 read the static cache, which the
        /// constructor must already have filled. Index 5 returns the shared white brush. Any other
        /// index, such as 6 or -1, falls through to null and leaves the Border without a
        /// background.
        /// </summary>
        private Brush GetItemBackground(int index)
        {
            switch (index)
            {
                case 0:
                    return _Brushes[0];
                case 1:
                    return _Brushes[1];
                case 2:
                    return _Brushes[2];
                case 3:
                    return _Brushes[3];
                case 4:
                    return _Brushes[4];
                case 5:
                    return Brushes.White;
                default:
                    break;
            }
            return null;
        }
    }
}
