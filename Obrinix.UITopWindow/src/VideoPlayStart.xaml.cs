/*
 * Loads the control's content from its XAML; the class adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// VideoPlayStart.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayStart
    {
        public VideoPlayStart()
        {
            InitializeComponent();
        }
    }
}
