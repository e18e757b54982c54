/*
 * A ListBox whose item containers are ObrinixListBoxItem. Its four plain settable properties hold
 * layout values for callers or templates; the two flags default to true and the heights to 0.
 */
using System.Windows.Controls;
using System.Windows;

namespace Obrinix.Presentation.UISharedControl
{
    public class ExplorationListBox : ListBox
    {
        #region Property Definition
        private bool _isTheSameStyleItems = true;
        public bool IsTheSameStyleItems
        {
            get { return _isTheSameStyleItems; }
            set { _isTheSameStyleItems = value; }
        }
        private bool _ismiddleStyle = true;
        public bool IsmiddleStyle
        {
            get { return _ismiddleStyle; }
            set { _ismiddleStyle = value; }
        }

        public double ExtendHeight 
        {
            get;
            set;
        }

        public double InitHeight 
        { 
            get; 
            set; 
        }
        #endregion

        #region Override Functions
        /// <summary>
        /// Generated containers are ObrinixListBoxItem, and items already of that type serve as
        /// their own containers.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ObrinixListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ObrinixListBoxItem;
        } 
        #endregion

    }
}
