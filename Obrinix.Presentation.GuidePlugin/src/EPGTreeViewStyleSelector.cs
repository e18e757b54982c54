/*
 * Picks a TreeView item style for each EPGUIItem, depending on whether it carries programme data.
 */
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// EPGPopupのTreeView要素へのStyleを動的に設定するクラス
    /// </summary>
    public class EPGTreeViewStyleSelector : StyleSelector
    {
        public Style ParentStyle { get; set; }
        public Style ItemStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style selectStyle = null;

            // EPGUIItem entries with an EpgItem get ItemStyle and those without get ParentStyle.
            // Any other item gets null, so no style is selected for it.
            if (item is EPGUIItem)
            {
                if (((EPGUIItem)item).EpgItem != null)
                {
                    selectStyle = ItemStyle;
                }
                else
                {
                    selectStyle = ParentStyle;
                }
            }

            return selectStyle;
        }
    }
}
