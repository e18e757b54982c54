/*
 * Picks a style for each HomeKeyWord entry in the keyword history list.
 */
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// 履歴キーワード要素へのStyleを動的に設定するクラス
    /// </summary>
    public class HistoryKeyWordStyleSelector : StyleSelector
    {
        public Style MainKeyWordStyle { get; set; }
        public Style KeyWordStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style selectStyle = null;

            // isMainKeyWord entries get MainKeyWordStyle and the rest get KeyWordStyle. Items of
            // any other type get null, so no style is selected for them.
            if (item is HomeKeyWord)
            {
                if (((HomeKeyWord)item).isMainKeyWord)
                {
                    selectStyle = MainKeyWordStyle;
                }
                else
                {
                    selectStyle = KeyWordStyle;
                }
            }

            return selectStyle;
        }
    }
}
