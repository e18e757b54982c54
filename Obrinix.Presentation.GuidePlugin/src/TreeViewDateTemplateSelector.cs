/*
 * Two WPF selectors choose presentation per item by inspecting the bound data.
 * EPGTreeViewDateTemplateSelector chooses a tree template for EPGUIItem entries, and
 * EPGSearchListItemSelector chooses a list item style for EPGFilter entries. Both return null for
 * any other item type, so nothing is selected for those items.
 */
using System.Windows.Controls;
using System.Windows;
using Obrinix.Presentation.ComDef;
using Obrinix.Common;
using System.Windows.Controls.Primitives;
namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// EPGのTreeView要素用のTemplateSelector
    /// </summary>
    public class EPGTreeViewDateTemplateSelector : DataTemplateSelector
    {
        public HierarchicalDataTemplate ItemTemplate { get; set; }
        public HierarchicalDataTemplate NullItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate selectedTemplate = null;

            var uiItem = item as EPGUIItem;

            if (uiItem != null)
            {
                // Entries flagged IsNullItem get NullItemTemplate, and every other EPGUIItem gets
                // ItemTemplate.
                if (uiItem.IsNullItem == true)
                {
                    selectedTemplate = NullItemTemplate;
                }
                else
                {
                    selectedTemplate = ItemTemplate;
                }
            }
            return selectedTemplate;
        }
    }

    /// <summary>
    /// EPG検索の検索結果一覧ListView要素に対するStyleSelector
    /// </summary>
    public class EPGSearchListItemSelector : StyleSelector
    {
        public Style FisrstStyle { get; set; }
        public Style NoFirstStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style selectStyle = null;

            var epgFilter = item as EPGFilter;

            if (epgFilter != null)
            {
                // Compares Keyword with the resource string stored under this key, looked up on
                // every call. Keyword must be non-null, or Equals throws. A match gets
                // FisrstStyle, and every other filter gets NoFirstStyle.
                if (epgFilter.Keyword.Equals(GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_2")))
                {
                    selectStyle = FisrstStyle;
                }
                else
                {
                    selectStyle = NoFirstStyle; 
                }
            }

            return selectStyle;
        }
    }

}
