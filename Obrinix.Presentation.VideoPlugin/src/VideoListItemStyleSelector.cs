using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// The title list's row styles: a group's header row (double click opens or closes the group)
    /// and every other row (double click plays).
    /// </summary>
    public class VideoListItemStyleSelector : StyleSelector
    {
        public Style ItemStyle { get; set; }

        public Style HeaderStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            ObrinixRecord record = item as ObrinixRecord;
            return record != null && record.ItemType == VideoItemType.GroupHeader ? this.HeaderStyle : this.ItemStyle;
        }
    }
}
