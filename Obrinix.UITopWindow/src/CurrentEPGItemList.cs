/*
 * Assigns each programme item in this list the genre brush and hover brush used on the top screen.
 * When the colour setting exists and its TVArea flag is on, the colour for an item is looked up by
 * the first genre value in its content list that is not 0x0C, 0x0D or 0x0E. Lookups go to the
 * ClassificationColor and ClassificationHoverColor singletons, both keyed by the same genre value.
 * Whenever no colour applies, the item gets a theme fallback instead: white in the White theme,
 * otherwise a dark grey of RGB(30, 30, 30).
 */
using System.Collections.ObjectModel;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using System.Windows.Media;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// トップ画面で表示する番組情報表示用リスト
    /// </summary>
    public class CurrentEPGItemList : ObservableCollection<CurrentEPGItem>
    {
        /// <summary>
        /// 「その他」ジャンルの値
        /// </summary>
        private const int GENRE_OTHER = 0x0F;

        /// <summary>
        /// 各CurrentEPGItemに番組情報のGenreを表示する際の色を設定する
        /// </summary>
        public void GenerateGenreColor()
        {
            // The MethodInOut scope wraps the whole method; its Result call at the end is reached
            // on every path except the early return taken when the colour table is empty.
            using (MethodInOut inout = new MethodInOut("[CurrentEPGItemList] GenerateGenreColor()"))
            {
                // 色定義リスト取得
                AppGenreColorSetting appColorSetting = null;
                // The setting comes back through an out parameter and may be null; a null setting
                // is handled by the final else branch, the same way as TVArea being off.
                AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out appColorSetting);

                // 色定義全て包含
                if (appColorSetting != null && appColorSetting.filterAreaValue.TVArea)
                {
                    // With an empty list nothing is coloured, but control still falls through to
                    // inout.Result.
                    if (this.Count != 0)
                    {
                        ClassificationColor instance = ClassificationColor.GetInstance();
                        ClassificationHoverColor hoverColor = ClassificationHoverColor.GetInstance();
                        // If the singleton or its genre table is missing or empty, no lookup can
                        // succeed, so every item gets the theme fallback and the method returns at
                        // once.
                        if (instance == null || instance.LargeClassificationColor == null || instance.LargeClassificationColor.Count == 0)
                        {
                            // The theme is read again at each fallback point rather than once, so
                            // each branch uses the theme current at that moment.
                            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.White)
                            {
                                foreach (CurrentEPGItem item in this)
                                {
                                    item.GenreColor = Brushes.White;
                                    item.GenreHoverColor = Brushes.White;
                                }
                            }
                            else
                            {
                                foreach (CurrentEPGItem item in this)
                                {
                                    // A new SolidColorBrush is built for each item, so no two
                                    // items share a brush instance.
                                    item.GenreColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                                    item.GenreHoverColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                                }
                            }
                            return;
                        }
                        foreach (CurrentEPGItem item in this)
                        {
                            if (item != null)
                            {
                                // Items with no base item or no content entries are shown as the
                                // "other" genre when the table holds a colour for it, and get the
                                // theme fallback otherwise.
                                if (item.BaseItem == null || item.BaseItem.ContentList == null || item.BaseItem.ContentList.Count == 0)
                                {
                                    if (instance.LargeClassificationColor.ContainsKey(GENRE_OTHER))
                                    {
                                        item.GenreColor = instance.LargeClassificationColor[GENRE_OTHER];
                                        // The hover brush is read with the same key as the normal
                                        // brush, pairing the two tables entry for entry.
                                        item.GenreHoverColor = hoverColor.LargeClassificationHoverColor[GENRE_OTHER];
                                    }
                                    else
                                    {
                                        if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.White)
                                        {
                                            item.GenreColor = Brushes.White;
                                            item.GenreHoverColor = Brushes.White;
                                        }
                                        else
                                        {
                                            item.GenreColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                                            item.GenreHoverColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                                        }
                                    }
                                }
                                else
                                {
                                    // flag stays true until a usable genre is found; result holds
                                    // the level-1 value of the entry under test.
                                    bool flag = true;
                                    long result = 0;

                                    // Only the first usable entry decides the colour. Example: for
                                    // level-1 values [0x0C, 0x05], 0x0C is skipped and 0x05 is
                                    // looked up; for [0x0D, 0x0E], nothing is usable and flag
                                    // stays true.
                                    for (int i = 0; i < item.BaseItem.ContentList.Count; i++)
                                    {
                                        result = item.BaseItem.ContentList[i].ContentNibbleLevel1;
                                        // Entries whose level-1 value is 0x0C, 0x0D or 0x0E never
                                        // choose the colour; the scan moves on to the next entry.
                                        if (result != 0x0C && result != 0x0D && result != 0x0E)
                                        {
                                            if (instance.LargeClassificationColor.ContainsKey(result))
                                            {
                                                item.GenreColor = instance.LargeClassificationColor[result];
                                                item.GenreHoverColor = hoverColor.LargeClassificationHoverColor[result];
                                            }
                                            else
                                            {
                                                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.White)
                                                {
                                                    item.GenreColor = Brushes.White;
                                                    item.GenreHoverColor = Brushes.White;
                                                }
                                                else
                                                {
                                                    item.GenreColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                                                    item.GenreHoverColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                                                }
                                            }
                                            // A usable entry was handled, whether or not the table
                                            // had a colour for it, so the fallback after the loop
                                            // must not overwrite it.
                                            flag = false;
                                            break;
                                        }
                                    }
                                    // Reached when every content entry fell in the skipped 0x0C to
                                    // 0x0E set.
                                    if (flag)
                                    {
                                        if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.White)
                                        {
                                            item.GenreColor = Brushes.White;
                                            item.GenreHoverColor = Brushes.White;
                                        }
                                        else
                                        {
                                            item.GenreColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                                            item.GenreHoverColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no setting, or with TVArea off, genre colours are not used at all; each
                    // non-null item simply gets the theme fallback.
                    foreach (CurrentEPGItem item in this)
                    {
                        if (item != null)
                        {
                            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.White)
                            {
                                item.GenreColor = Brushes.White;
                                item.GenreHoverColor = Brushes.White;
                            }
                            else
                            {
                                item.GenreColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                                item.GenreHoverColor = new SolidColorBrush(Color.FromRgb(30, 30, 30));
                            }
                        }
                    }
                }
                inout.Result("");
            }
        }
    }
}
