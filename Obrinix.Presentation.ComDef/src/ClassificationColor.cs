/*
 * Builds and holds the brushes that colour programme-guide entries by their large genre class. One
 * lazily created instance reads the saved opacity, using 0.9 when none is stored. Its constructor
 * fills a table from genre enum to numeric genre code and a table from colour choice to a vertical
 * gradient brush for the current light or dark theme. SetLargeClassificationColor joins the user's
 * genre-to-colour setting through both tables into LargeClassificationColor, keyed by code, which
 * display code reads. ChangeColorOpacity edits the shared brush objects in place, and the two
 * IsChecked getters read area flags from the same colour setting.
 */
using System.Collections.Generic;
using Obrinix.Presentation.ComDef.Utility;
using System.Windows.Media;


namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 大分类<-->颜色
    /// </summary>
    public class ClassificationColor
    {
        #region 

        private static ClassificationColor instance = null;

        /// <summary>
        /// Guards only the lazy creation in GetInstance. The other methods take no lock.
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// Holds the last colour setting read by any of the three methods below. Each call replaces
        /// it, so it keeps nothing beyond the latest read.
        /// </summary>
        private AppGenreColorSetting _colSet;
        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static ClassificationColor GetInstance()
        {
            // The whole check-and-create runs under the lock, so concurrent first callers build
            // one instance and read the opacity setting once. Later calls still take the lock.
            lock (lockobj)
            {
                if (instance == null)
                {
                    object objOpacity = null;
                    AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.OPACITYVALUE, out objOpacity);
                    // A missing value and a value of another type both fall back to 0.9.
                    AppOpacityValue opaValue = objOpacity as AppOpacityValue;
                    if (opaValue == null)
                    {
                        instance = new ClassificationColor(0.9);
                    }
                    else
                    {
                        double iOpacity = opaValue.OpacityValue;//透明度
                        instance = new ClassificationColor(iOpacity);
                    } 
                }
            }

            return instance;
        }
        #endregion
        //节目大分类编码
        private Dictionary<AppSettingEPGHighColorEnum, long> genreCode = new Dictionary<AppSettingEPGHighColorEnum, long>();
        //高亮颜色
        private Dictionary<AppSettingGenerColorEnum, Brush> genreColor = new Dictionary<AppSettingGenerColorEnum, Brush>();//正常颜色
        /// <summary>
        /// Maps genre code to brush and is rebuilt only by SetLargeClassificationColor, so lookups
        /// before that call find nothing. Its values are the same brush objects held in genreColor,
        /// not copies.
        /// </summary>
        public Dictionary<long, Brush> LargeClassificationColor = new Dictionary<long, Brush>();
        //初始化
        private ClassificationColor(double ChangeColorOpacity)
        {
            // Both tables are filled once here. SetLargeClassificationColor is not called, so
            // LargeClassificationColor stays empty until a caller invokes it.
            InitClassification();
            InitClassificationColor(ChangeColorOpacity);
        }
        //节目大分类编码
        private void InitClassification()
        {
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
            // No enum value maps to codes 12 to 14.
            genreCode[AppSettingEPGHighColorEnum.Othor] = 15;
        }
        /// <summary>
        /// 颜色初始化
        /// </summary>
        public void InitClassificationColor(double ColorOpacity)
        {
            // Each brush runs top to bottom (x fixed at 0.5, y from 0 to 1) with two stops, the
            // higher channel values at the top. In dark theme the stop channels pass through
            // OBRINIXTool.ConvertColorFromThemeLightToDark.
            LinearGradientBrush colStart = new LinearGradientBrush();
            colStart.StartPoint = new System.Windows.Point(0.5, 0);
            colStart.EndPoint = new System.Windows.Point(0.5, 1);
            // Theme mode is queried again for each brush and for the opacity step, so each follows
            // what the settings manager returns at that moment.
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                colStart.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(209, 240, 235), 0));
                colStart.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(178, 230, 221), 1));
            }
            else
            {
                colStart.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(209), OBRINIXTool.ConvertColorFromThemeLightToDark(240), OBRINIXTool.ConvertColorFromThemeLightToDark(235)), 0));
                colStart.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(178), OBRINIXTool.ConvertColorFromThemeLightToDark(230), OBRINIXTool.ConvertColorFromThemeLightToDark(221)), 1));
            }

            LinearGradientBrush colPur = new LinearGradientBrush();
            colPur.StartPoint = new System.Windows.Point(0.5, 0);
            colPur.EndPoint = new System.Windows.Point(0.5, 1);
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                colPur.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(225, 209, 240), 0));
                colPur.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(210, 178, 230), 1));
            }
            else
            {
                colPur.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(225), OBRINIXTool.ConvertColorFromThemeLightToDark(209), OBRINIXTool.ConvertColorFromThemeLightToDark(240)), 0));
                colPur.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(210), OBRINIXTool.ConvertColorFromThemeLightToDark(178), OBRINIXTool.ConvertColorFromThemeLightToDark(230)), 1));
            }

            LinearGradientBrush colPin = new LinearGradientBrush();
            colPin.StartPoint = new System.Windows.Point(0.5, 0);
            colPin.EndPoint = new System.Windows.Point(0.5, 1);
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                colPin.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 194, 209), 0));
                colPin.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 153, 178), 1));
            }
            else
            {
                colPin.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(255), OBRINIXTool.ConvertColorFromThemeLightToDark(194), OBRINIXTool.ConvertColorFromThemeLightToDark(209)), 0));
                colPin.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(255), OBRINIXTool.ConvertColorFromThemeLightToDark(153), OBRINIXTool.ConvertColorFromThemeLightToDark(178)), 1));
            }

            LinearGradientBrush colOra = new LinearGradientBrush();
            colOra.StartPoint = new System.Windows.Point(0.5, 0);
            colOra.EndPoint = new System.Windows.Point(0.5, 1);

            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                colOra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 222, 194), 0));
                colOra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 200, 153), 1));
            }
            else
            {
                colOra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(255), OBRINIXTool.ConvertColorFromThemeLightToDark(222), OBRINIXTool.ConvertColorFromThemeLightToDark(194)), 0));
                colOra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(OBRINIXTool.ConvertColorFromThemeLightToDark(255), OBRINIXTool.ConvertColorFromThemeLightToDark(200), OBRINIXTool.ConvertColorFromThemeLightToDark(153)), 1));
            }

            LinearGradientBrush colYel = new LinearGradientBrush();
            colYel.StartPoint = new System.Windows.Point(0.5, 0);
            colYel.EndPoint = new System.Windows.Point(0.5, 1);
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                colYel.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 255, 194), 0));
                colYel.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(255, 255, 153), 1));
            }
            else
            {
                // Unlike the other four, the dark yellow stops are fixed RGB values rather than
                // values converted from the light ones.
                colYel.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(204, 204, 102), 0));
                colYel.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(204, 204, 000), 1));
            }


            //透明度
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                colStart.Opacity = ColorOpacity;
                colPur.Opacity = ColorOpacity;
                colPin.Opacity = ColorOpacity;
                colOra.Opacity = ColorOpacity;
                colYel.Opacity = ColorOpacity;
            }
            else
            {
                // Dark theme lowers opacity by 0.26, so the default 0.9 becomes 0.64.
                colStart.Opacity = ColorOpacity - 0.26;
                colPur.Opacity = ColorOpacity - 0.26;
                colPin.Opacity = ColorOpacity - 0.26;
                colOra.Opacity = ColorOpacity - 0.26;
                colYel.Opacity = ColorOpacity - 0.26;
            }
            //End
            genreColor[AppSettingGenerColorEnum.LightBlue] = colStart;
            // Indexer assignment replaces brushes from an earlier call. LargeClassificationColor
            // keeps the old objects until SetLargeClassificationColor runs again.
            genreColor[AppSettingGenerColorEnum.LightPurple] = colPur;
            genreColor[AppSettingGenerColorEnum.LightPink] = colPin;
            genreColor[AppSettingGenerColorEnum.LightOrange] = colOra;
            genreColor[AppSettingGenerColorEnum.LightYellow] = colYel;

        }

        /// <summary>
        /// Does not re-read the saved opacity; the caller passes the new value.
        /// </summary>
        public void ChangeColorOpacity(double ColorOpacity)
        {
            // Changes Opacity on the existing brush objects, so entries already in
            // LargeClassificationColor pick up the new value without a rebuild. The same 0.26
            // dark-theme offset applies, so 0.5 becomes 0.24.
            foreach (var item in genreColor)
            {
                var colorTemp = item.Value as LinearGradientBrush;
                if (colorTemp != null)
                {
                    if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                    {
                        colorTemp.Opacity = ColorOpacity;
                    }
                    else
                    {
                        colorTemp.Opacity = ColorOpacity-0.26;
                    }      
                }
            }
        }

        /// <summary>
        /// 重新设置节目单大分类颜色集合
        /// </summary>
        public void SetLargeClassificationColor()
        {

            // The table is cleared first so colours removed from the settings don't linger.
            this.LargeClassificationColor.Clear();

            // This also replaces the _colSet field, which GetIsChecked and GetHomeIsChecked
            // overwrite too.
            AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out _colSet);
            if (_colSet != null && _colSet.genreColorDict != null)
            {
                foreach (var item in _colSet.genreColorDict)
                {
                    // Skips NoColor choices, genres with no code, and colour choices with no
                    // brush. A genre set to NoColor therefore has no entry, and readers must
                    // handle a missing key.
                    if (item.Value != AppSettingGenerColorEnum.NoColor && genreCode.ContainsKey(item.Key) && genreColor.ContainsKey(item.Value))
                    {
                        // Add throws if a code is already present. Codes in genreCode are distinct
                        // per genre, so this depends on each genre appearing at most once in the
                        // setting.
                        LargeClassificationColor.Add(genreCode[item.Key], genreColor[item.Value]);
                    }
                }
            }
        }

        public bool GetIsChecked()
        {
            // Defaults to true when the colour setting or its filter area is absent.
            bool isChecked = true;
            AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out _colSet);
            if (_colSet != null && _colSet.filterAreaValue != null)
            {
                isChecked = _colSet.filterAreaValue.GuideArea;
            }
            return isChecked;
        }

        public bool GetHomeIsChecked()
        {
            // Works like GetIsChecked, but reads HomeArea instead of GuideArea.
            bool isChecked = true;
            AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out _colSet);
            if (_colSet != null && _colSet.filterAreaValue != null)
            {
                isChecked = _colSet.filterAreaValue.HomeArea;
            }
            return isChecked;
        }
    }
}
