/*
 * Declares a templated Control whose default style is looked up by its own type. It exposes a
 * single string dependency property, TextBoxValue, for binding, and implements
 * INotifyPropertyChanged through a private raise helper.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace Obrinix.Presentation.AppSettingPlugin
{
    public class OpacityControl : Control , INotifyPropertyChanged
    {
        static OpacityControl()
        {
            	DefaultStyleKeyProperty.OverrideMetadata(typeof(OpacityControl),
				    new FrameworkPropertyMetadata(typeof(OpacityControl)));
            // Registering in the static constructor sets the field before any instance exists,
            // which the wrapper below needs.
            TextBoxValueProperty = DependencyProperty.Register("TextBoxValue", typeof(String), typeof(OpacityControl));

        }

        /// <summary>
        /// Bindings and styles call GetValue and SetValue directly, so code added to this wrapper
        /// would not run on those updates.
        /// </summary>
        public string TextBoxValue
        {
            get { return (string)GetValue(TextBoxValueProperty); }
            set { SetValue(TextBoxValueProperty, value); }
        }

        public static readonly DependencyProperty TextBoxValueProperty;


        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
