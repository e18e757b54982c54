/*
 * Builds the hover-state gradient brushes for program genres and exposes them in a lookup keyed by
 * genre code. GetInstance creates the single instance under a lock, reading the stored opacity
 * once and passing it to the constructor. The constructor fills the genre-to-code map and the five
 * color brushes. SetLargeClassificationHoverColor then joins the user's genre-to-color settings
 * with those two maps to fill the public lookup, which stays empty until it runs.
 * ChangeColorOpacity edits the same brush objects in place, and the two filter getters re-read the
 * color settings on each call.
 */
using System.Collections.Generic;
using Obrinix.Presentation.ComDef.Utility;
using System.Windows.Media;


namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 大分类<-->Hover颜色
    /// </summary>
    public class ClassificationHoverColor
    {
        #region 

        /// <summary>
        /// Same lazy, locked singleton pattern as ClassificationColor, with its own separate
        /// instance.
        /// </summary>
        private static ClassificationHoverColor instance = null;

        /// <summary>
        /// Guards both the null check and the creation, so two threads calling GetInstance for the
        /// first time cannot each build an instance.
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// Overwritten by every settings read in SetLargeClassificationHoverColor, GetIsChecked and
        /// GetHomeIsChecked, so it holds only the most recent result.
        /// </summary>
        private AppGenreColorSetting _colSet;
        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static ClassificationHoverColor GetInstance()
        {
            // The whole check-and-create runs inside the lock, so every call takes the lock, even
            // after the instance exists.
            lock (lockobj)
            {
                if (instance == null)
                {
                    object objOpacity = null;
                    // The stored opacity is read only on first creation; later changes reach the
                    // brushes only through ChangeColorOpacity.
                    AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.OPACITYVALUE, out objOpacity);
                    AppOpacityValue opaValue = objOpacity as AppOpacityValue;
                    if (opaValue == null)
                    {
                        // Falls back to 0.9 when the opacity setting is missing or of another
                        // type.
                        instance = new ClassificationHoverColor(0.9);
                    }
                    else
                    {
                        double iOpacity = opaValue.OpacityValue;//透明度
                        instance = new ClassificationHoverColor(iOpacity);
                    } 
                }
            }

            // Both branches assign instance, so this returns the shared object unless the
            // constructor threw.
            return instance;
        }
        #endregion

        //节目大分类编码
        private Dictionary<AppSettingEPGHighColorEnum, long> genreCode = new Dictionary<AppSettingEPGHighColorEnum, long>();
        //高亮颜色
        private Dictionary<AppSettingGenerColorEnum, Brush> genreColor = new Dictionary<AppSettingGenerColorEnum, Brush>();//正常颜色
        /// <summary>
        /// Hover brushes keyed by genre code; empty until SetLargeClassificationHoverColor runs.
        /// </summary>
        public Dictionary<long, Brush> LargeClassificationHoverColor = new Dictionary<long, Brush>();
        //初始化
        private ClassificationHoverColor(double ChangeColorOpacity)
        {
            // Same codes as the normal color map, so a program's genre code finds both its normal
            // and hover brush.
            InitClassification();
            // InitClassificationHoverColor is public. Calling it again replaces the five brushes
            // in genreColor, but the public lookup keeps the old brushes until
            // SetLargeClassificationHoverColor runs again.
            InitClassificationHoverColor(ChangeColorOpacity);
        }
        //节目大分类编码
        private void InitClassification()
        {
            // Codes 0 to 11 follow the enum order listed here; these values become the keys of
            // LargeClassificationHoverColor.
            genreCode[AppSettingEPGHighColorEnum.NewReport] = 0;
            genreCode[AppSettingEPGHighColorEnum.Sport] = 1;
            genreCode[AppSettingEPGHighColorEnum.Information] = 2;
            genreCode[AppSettingEPGHighColorEnum.Drama] = 3;
            genreCode[AppSettingEPGHighColorEnum.Music] = 4;
            genreCode[AppSettingEPGHighColorEnum.Variety] = 5;
            genreCode[AppSettingEPGHighColorEnum.Movie] = 6;
            genreCode[AppSettingEPGHighColorEnum.Animation] = 7;
            genreCode[AppSettingEPGHighColorEnum.Documentary] = 8;
            genreCode[AppSettingEPGHighColorEnum.Theater] = 9;
            genreCode[AppSettingEPGHighColorEnum.Hobby] = 10;
            genreCode[AppSettingEPGHighColorEnum.Welfare] = 11;
            // Code 15 for Othor leaves 12 to 14 unused.
            genreCode[AppSettingEPGHighColorEnum.Othor] = 15;
            
        }
        /// <summary>
        /// 颜色初始化
        /// </summary>
        public void InitClassificationHoverColor(double ColorOpacity)
        {
            // Start (0.5, 0) and end (0.5, 1) give a top-to-bottom gradient; the stop at offset 0
            // is the top color.
            LinearGradientBrush colStart = new LinearGradientBrush();
            colStart.StartPoint = new System.Windows.Point(0.5, 0);
            colStart.EndPoint = new System.Windows.Point(0.5, 1);
            // Hover stops are darker than the normal ones; in dark theme they pass through the
            // theme helper.
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                // Light theme: the bottom stop is a deeper shade of the top one, so the hover
                // brush darkens toward its lower edge.
                colStart.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(145, 219, 207), 0));
                colStart.GradientStops.Add (new GradientStop(System.Windows.Media.Color.FromRgb(116, 210, 194),1));
            }
            else
            {
                // The helper converts each channel on its own, so each dark value depends only on
                // the matching light value.
                colStart.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(145), OBRINIXTool.ConvertColorFromThemeLightToDark(219), OBRINIXTool.ConvertColorFromThemeLightToDark(207)), 0));
                colStart.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(116), OBRINIXTool.ConvertColorFromThemeLightToDark(210), OBRINIXTool.ConvertColorFromThemeLightToDark(194)), 1));
            }

            LinearGradientBrush colPur = new LinearGradientBrush();
            colPur.StartPoint = new System.Windows.Point(0.5, 0);
            colPur.EndPoint = new System.Windows.Point(0.5, 1);

            // The theme mode is read again for every brush instead of once for the whole method.
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                colPur.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(189, 142, 218), 0));
                colPur.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(172, 113, 209), 1));
            }
            else
            {
                colPur.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(189), OBRINIXTool.ConvertColorFromThemeLightToDark(142), OBRINIXTool.ConvertColorFromThemeLightToDark(218)), 0));
                colPur.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(172), OBRINIXTool.ConvertColorFromThemeLightToDark(113), OBRINIXTool.ConvertColorFromThemeLightToDark(209)), 1));
            }

            LinearGradientBrush colPin = new LinearGradientBrush();
            colPin.StartPoint = new System.Windows.Point(0.5, 0);
            colPin.EndPoint = new System.Windows.Point(0.5, 1);

            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                // Pink keeps red at 255 at both stops; only the green and blue channels fall from
                // top to bottom.
                colPin.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 113, 147), 0));
                colPin.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 75, 118), 1));
            }
            else
            {
                colPin.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(255), OBRINIXTool.ConvertColorFromThemeLightToDark(113), OBRINIXTool.ConvertColorFromThemeLightToDark(147)), 0));
                colPin.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(255), OBRINIXTool.ConvertColorFromThemeLightToDark(75), OBRINIXTool.ConvertColorFromThemeLightToDark(118)), 1));
            }

            LinearGradientBrush colOra = new LinearGradientBrush();
            colOra.StartPoint = new System.Windows.Point(0.5, 0);
            colOra.EndPoint = new System.Windows.Point(0.5, 1);

            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                colOra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 177, 113), 0));
                colOra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 154, 71), 1));
            }
            else
            {
                colOra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(255), OBRINIXTool.ConvertColorFromThemeLightToDark(177), OBRINIXTool.ConvertColorFromThemeLightToDark(113)), 0));
                colOra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(255), OBRINIXTool.ConvertColorFromThemeLightToDark(154), OBRINIXTool.ConvertColorFromThemeLightToDark(71)), 1));
            }


            LinearGradientBrush colYel = new LinearGradientBrush();
            colYel.StartPoint = new System.Windows.Point(0.5, 0);
            colYel.EndPoint = new System.Windows.Point(0.5, 1);
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                colYel.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 255, 113), 0));
                // Light yellow keeps red and green at 255, and blue falls from 113 at the top to
                // 72 at the bottom.
                colYel.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 255, 72), 1));
            }
            else
            {
                // Yellow dark-theme stops are given directly, not converted with the theme helper.
                colYel.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 255, 102), 0));
                // The bottom stop has zero blue, written as 000, which is a plain decimal zero.
                colYel.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(230, 230, 000), 1));
            }


            //透明度
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                // Light theme uses the opacity unchanged; for example, 0.9 stays 0.9.
                colStart.Opacity = ColorOpacity;
                colPur.Opacity = ColorOpacity;
                colPin.Opacity = ColorOpacity;
                colOra.Opacity = ColorOpacity;
                colYel.Opacity = ColorOpacity;
            }
            else
            {
                // Same 0.26 dark-theme reduction as the normal colors, so hover and normal opacity
                // stay in step; for example 0.9 gives 0.64.
                colStart.Opacity = ColorOpacity - 0.26;
                colPur.Opacity = ColorOpacity - 0.26;
                colPin.Opacity = ColorOpacity - 0.26;
                colOra.Opacity = ColorOpacity - 0.26;
                colYel.Opacity = ColorOpacity - 0.26;
            }
            //End
            genreColor[AppSettingGenerColorEnum.LightBlue] = colStart;
            genreColor[AppSettingGenerColorEnum.LightPurple] = colPur;
            genreColor[AppSettingGenerColorEnum.LightPink] = colPin;
            genreColor[AppSettingGenerColorEnum.LightOrange] = colOra;
            genreColor[AppSettingGenerColorEnum.LightYellow] = colYel;
        }

        /// <summary>
        /// Changes the shared brushes in place; the theme is checked on each call.
        /// </summary>
        public void ChangeColorOpacity(double ColorOpacity)
        {
            // genreColor holds only LinearGradientBrush objects from InitClassificationHoverColor,
            // so in this code the cast never yields null. Setting Opacity does not change the
            // dictionary, so the loop can go on iterating it.
            foreach (var item in genreColor)
            {
                var colorTemp = item.Value as LinearGradientBrush;
                if (colorTemp != null)
                {
                    // The theme is read again for each of the five brushes inside the loop.
                    if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                    {
                        colorTemp.Opacity = ColorOpacity;
                    }
                    else
                    {
                        // For example, 0.8 in dark theme gives 0.54 on every brush.
                        colorTemp.Opacity = ColorOpacity - 0.26;
                    }
                }
            }
        }

        /// <summary>
        /// 重新设置节目单大分类颜色集合
        /// </summary>
        public void SetLargeClassificationHoverColor()
        {

            // Rebuilt from scratch each time the settings are read.
            this.LargeClassificationHoverColor.Clear();

            // If the read gives null or a missing dictionary, the lookup stays empty after the
            // Clear above.
            AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out _colSet);
            if (_colSet != null && _colSet.genreColorDict != null)
            {
                // Several genres may be set to the same color, and each of them then receives the
                // same brush object.
                foreach (var item in _colSet.genreColorDict)
                {
                    // Skips NoColor and unmapped entries; a repeated code would make Add throw.
                    if (item.Value != AppSettingGenerColorEnum.NoColor && genreCode.ContainsKey(item.Key) && genreColor.ContainsKey(item.Value))
                    {
                        // Because brushes are shared, a later ChangeColorOpacity call changes
                        // every code that points to that brush.
                        LargeClassificationHoverColor.Add(genreCode[item.Key], genreColor[item.Value]);
                    }
                   
                }
            }

        }

        /// <summary>
        /// Reads the guide area flag from a fresh settings read on each call, not from the cached
        /// _colSet.
        /// </summary>
        public bool GetIsChecked()
        {
            // Defaults to true when the color settings or the filter area are missing.
            bool isChecked = true;
            AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out _colSet);
            if (_colSet != null && _colSet.filterAreaValue != null)
            {
                // Uses GuideArea; GetHomeIsChecked below does the same read but uses HomeArea.
                isChecked = _colSet.filterAreaValue.GuideArea;
            }
            return isChecked;
        }

        public bool GetHomeIsChecked()
        {
            // Defaults to true when the color settings or the filter area are missing, like
            // GetIsChecked.
            bool isChecked = true;
            AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out _colSet);
            if (_colSet != null && _colSet.filterAreaValue != null)
            {
                // HomeArea is the only difference from GetIsChecked, which reads GuideArea.
                isChecked = _colSet.filterAreaValue.HomeArea;
            }
            return isChecked;
        }
    }
}
