/*
 * Shows one search keyword in a UserControl that is bound to itself. The keyword text is kept in
 * the KeyWordString dependency property, so bindings update through the property system rather
 * than through PropertyChanged.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.GuidePlugin
{ 
    public partial class EPGSearchKeyWordControl : UserControl, INotifyPropertyChanged
    {
        #region Public Attached Property
        /// <summary>
        /// The property is registered as attached but is read and written on this control through
        /// GetValue and SetValue. No metadata is supplied, so its default is null.
        /// </summary>
        public static readonly DependencyProperty KeyWordStringProperty = DependencyProperty.RegisterAttached(
            "KeyWordString",
            typeof(string),
            typeof(EPGSearchKeyWordControl));
        #endregion Public Attached Property

        #region public property
        public string KeyWordString
        {
            get { return (string)this.GetValue(KeyWordStringProperty); }
            set { this.SetValue(KeyWordStringProperty, value); }
        }
        #endregion public property

        #region constructor
        public EPGSearchKeyWordControl()
        {
            // The DataContext is set before InitializeComponent, so bindings created while the
            // markup loads already resolve against this control.
            this.DataContext = this;
            InitializeComponent();
        }

        public EPGSearchKeyWordControl(string keyWord)
            : this()
        {
            // The constructor chains to this(), so the markup is already loaded when the keyword
            // is set. The dependency property then pushes the new value to its bindings without
            // OnPropertyChanged.
            KeyWordString = keyWord;
        }
        #endregion constructor

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion INotifyPropertyChanged
    }
}
