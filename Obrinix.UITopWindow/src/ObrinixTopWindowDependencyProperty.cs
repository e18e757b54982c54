/*
 * Wraps a single integer Index dependency property so that a caller can learn of changes to it
 * through a plain event. The handler given to the constructor is subscribed at creation. WPF's
 * change callback then raises IndexPropertyChangeEvent with the new value each time Index takes a
 * different value. Index starts at -1, so setting -1 on a fresh instance raises nothing.
 */
using Obrinix.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// 依存プロパティ
    /// </summary>
    public class ObrinixTopWindowDependencyProperty : DependencyObject
    {
        /// <summary>
        /// 依存プロパティ登録
        /// </summary>
        public static readonly DependencyProperty _IndexProperty = DependencyProperty.Register(
            "Index", typeof(int), typeof(ObrinixTopWindowDependencyProperty),
            new FrameworkPropertyMetadata(-1,
                new PropertyChangedCallback(OnIndexPropertyChanged)));

        /// <summary>
        /// The handler is attached before any value is set, so it sees every change made after
        /// construction.
        /// </summary>
        public ObrinixTopWindowDependencyProperty(IndexPropertyChangeEventHandler function)
        {
            IndexPropertyChangeEvent += function;
        }

        /// <summary>
        /// 値変更イベント
        /// </summary>
        public event IndexPropertyChangeEventHandler IndexPropertyChangeEvent;

        /// <summary>
        /// 依存プロパティ Index
        /// </summary>
        public int Index
        {
            get { return (int)GetValue(_IndexProperty); }

            set { SetValue(_IndexProperty, value); }
        
        }

        /// <summary>
        /// プロパティ変更
        /// </summary>
        public static void OnIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by all instances, so the instance is recovered
            // from d; other types are ignored.
            ObrinixTopWindowDependencyProperty bc = d as ObrinixTopWindowDependencyProperty;
            if (bc != null)
            {
                if (bc.IndexPropertyChangeEvent != null)
                {
                    // By the time this runs, the property already holds the new value, so reading
                    // Index gives the same value as e.NewValue.
                    bc.IndexPropertyChangeEvent(bc.Index);
                }
            }
        }
    }
}
