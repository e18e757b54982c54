using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.UISharedControl
{
	/// <summary>
	/// XgxNXÉJX^CYItem𐶐Ȃ
	/// </summary>
	public class ObrinixListBox : ListBox
	{
		#region 

        /// <summary>
        /// {NOɑΉVntListBoxItemN
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Items are wrapped in ObrinixListBoxItem so each row gets the expand and collapse
            // animation and the open and closed styles.
            return new ObrinixListBoxItem();
        }

        /// <summary>
        /// ObrinixListBoxItemǂ
        /// </summary>
        /// <param name="item">A</param>
        /// <returns>ObrinixListBoxItemȂtrue</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already ObrinixListBoxItem are used as their own container instead
            // of being wrapped again.
            return (item is ObrinixListBoxItem);
        }
		#endregion
	} // End of class.
} // End of namespace.
