/*
 * Displays one EPG item in a UserControl whose markup binds to the control itself. The UIEPGItem
 * setter stores the item and derives UIWidth from the item's Width. Every property setter raises
 * PropertyChanged so that bindings refresh, and the font and line-height properties keep their
 * defaults until a caller sets them.
 */
using System.CodeDom.Compiler;
using System.ComponentModel; 
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using System.Windows; 
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin
{ 
    public partial class EPGItemControl : UserControl, INotifyPropertyChanged
    {
        #region private field
        private EPGUIItem _epgUIItem;
        private double _width;
        private bool _jsSelected;
        /// <summary>
        /// These four defaults are the values the bindings see before a caller changes them.
        /// </summary>
        private double _guideFontTitleSize = 13d;
        private double _guideFontInfoSize = 12d;
        private double _guideLineHeight = 16d;
        private double _guideLineHeightInfo = 16d;
        #endregion private field

        #region public property
        public EPGUIItem UIEPGItem
        {
            get { return _epgUIItem; }
            // Every setter here raises PropertyChanged even when the value is unchanged.
            set
            {
                _epgUIItem = value;
                // The width is 5 less than the item's, so an item 120 wide gives UIWidth 115. A
                // null value is stored, but reading its Width then throws NullReferenceException,
                // so neither UIWidth nor the notification is updated.
                UIWidth = _epgUIItem.Width - 5d;
                OnPropertyChanged("UIEPGItem");
            }
        }

        public double UIWidth
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("UIWidth");
            }
        }

        public bool UIIsSelected
        {
            get { return _jsSelected; }
            set
            {
                _jsSelected = value;
                OnPropertyChanged("UIIsSelected");
            }
        }

        public double GuideFontTitleSize
        {
            get { return _guideFontTitleSize; }
            set
            {
                _guideFontTitleSize = value;
                OnPropertyChanged("GuideFontTitleSize");
            }
        }

        public double GuideFontInfoSize
        {
            get { return _guideFontInfoSize; }
            set
            {
                _guideFontInfoSize = value;
                OnPropertyChanged("GuideFontInfoSize");
            }
        }

        public double GuideLineHeight
        {
            get { return _guideLineHeight; }
            set
            {
                _guideLineHeight = value;
                OnPropertyChanged("GuideLineHeight");
            }
        }

        public double GuideLineHeightInfo
        {
            get { return _guideLineHeightInfo; }
            set
            {
                _guideLineHeightInfo = value;
                OnPropertyChanged("GuideLineHeightInfo");
            }
        }
        #endregion public property

        #region constructor
        public EPGItemControl()
        {
            InitializeComponent();
            // Making the control its own DataContext lets the markup bind straight to properties
            // such as UIWidth and GuideFontTitleSize.
            this.DataContext = this;
        }

        public EPGItemControl(EPGUIItem epgItem)
        {
            InitializeComponent();
            // The item is assigned before the DataContext, so when the DataContext is set the
            // bindings read UIEPGItem and UIWidth already filled in.
            UIEPGItem = epgItem;
            this.DataContext = this;
        }
        #endregion constructor

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers PropertyChanged is null and the call does nothing. Otherwise each
        /// listener receives the property name as given.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion INotifyPropertyChanged
    }
}
