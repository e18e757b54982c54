/*
 * WPF Button that carries extra view state for templates and bindings. It has seven bool flags
 * that announce changes through INotifyPropertyChanged, dependency properties for a search-count
 * label, its visibility and a delete command, and two plain int values. The flags are CLR
 * properties, so bindings and triggers see their updates only through the PropertyChanged event
 * that OnPropertyChanged raises.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Vnt的Button。
    /// </summary>
    public class ObrinixButton : Button, INotifyPropertyChanged
    {
        /// <summary>
        /// Vnt按钮类。
        /// </summary>
        public ObrinixButton()
        {
        }

        private bool _isSelected = false;
        private bool _isChecked = false;
        private bool _mouseOver = false;
        /// <summary>
        /// IsAscendSort, IsOpen and IsFirstOpen start true; the other flags start false.
        /// </summary>
        private bool _isAscendSort = true;
        private bool _isOpen = true;
        private bool _isFirstOpen = true;
        private bool _isSearchFilter = false;

        public bool IsSelected
        {
            get { return _isSelected; }
            // Each flag setter stores the value and raises PropertyChanged without an equality
            // check, so assigning the current value still notifies listeners.
            set
            {
                _isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        } 

        public bool MouseOver
        {
            get { return _mouseOver; }
            set
            {
                _mouseOver = value;
                this.OnPropertyChanged("MouseOver");
            }
        }
        public bool IsAscendSort
        {
            get { return _isAscendSort; }
            set
            {
                _isAscendSort = value;
                this.OnPropertyChanged("IsAscendSort");
            }
        }
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                this.OnPropertyChanged("IsOpen");
            }
        }
        public bool IsFirstOpen
        {
            get { return _isFirstOpen; }
            set
            {
                _isFirstOpen = value;
                this.OnPropertyChanged("IsFirstOpen");
            }
        }
        public bool IsSearchFilter
        {
            get { return _isSearchFilter; }
            set
            {
                _isSearchFilter = value;
                this.OnPropertyChanged("IsSearchFilter");
            }
        }

        /// <summary>
        /// Registered with RegisterAttached but read and written through the instance wrapper
        /// below. With no metadata, it defaults to Visibility.Visible, the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty MySearchCountVisibilityProperty =
            DependencyProperty.RegisterAttached("MySearchCountVisibility", typeof(Visibility),
                typeof(ObrinixButton));
        public Visibility MySearchCountVisibility
        {
            get { return (Visibility)GetValue(MySearchCountVisibilityProperty); }
            set { this.SetValue(MySearchCountVisibilityProperty, value); }
        }

        /// <summary>
        /// No metadata is given, so the text is null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty MySearchCountStringProperty =
            DependencyProperty.RegisterAttached("MySearchCountString", typeof(string),
                typeof(ObrinixButton));
        public string MySearchCountString
        {
            get { return (string)GetValue(MySearchCountStringProperty); }
            set { this.SetValue(MySearchCountStringProperty, value); }
        }

        /// <summary>
        /// AllCount and Index are auto-properties that raise no change notification, so a binding
        /// will not pick up later assignments.
        /// </summary>
        public int AllCount
        {
            get;
            set;
        }

        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Holds a RoutedCommand that defaults to null; the wrapper only stores it and does not
        /// execute it.
        /// </summary>
        public static readonly DependencyProperty DeleteMachineCommandProperty =
           DependencyProperty.RegisterAttached("DeleteMachineCommand", typeof(RoutedCommand),
               typeof(ObrinixButton));
        public RoutedCommand DeleteMachineCommand
        {
            get { return (RoutedCommand)GetValue(DeleteMachineCommandProperty); }
            set
            {
                this.SetValue(DeleteMachineCommandProperty, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性通知事件。
        /// </summary>
        /// <param name="property">属性名。</param>
        public void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
