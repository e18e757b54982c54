using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// A text box whose right-click menu over selected text offers a programme search
    /// (D_DETAIL_MENU_01) and a web search (D_DETAIL_MENU_02). A click on either raises
    /// ContextMenuClick with the menu's Button as OriginalSource.
    /// </summary>
    public class ObrinixTextBox : TextBox
    {
        public static readonly RoutedEvent ContextMenuClickEvent =
            EventManager.RegisterRoutedEvent("ContextMenuClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ObrinixTextBox));

        private readonly Popup _menu = new Popup();

        public ObrinixTextBox()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(CreateMenuButton("D_DETAIL_MENU_01"));
            panel.Children.Add(CreateMenuButton("D_DETAIL_MENU_02"));
            _menu.Child = panel;
            _menu.StaysOpen = false;
            _menu.Placement = PlacementMode.MousePoint;
            _menu.PlacementTarget = this;
        }

        public event RoutedEventHandler ContextMenuClick
        {
            add { AddHandler(ContextMenuClickEvent, value); }
            remove { RemoveHandler(ContextMenuClickEvent, value); }
        }

        /// <summary>
        /// Closes the menu when the window holding the box is deactivated.
        /// </summary>
        public void OnDeActived()
        {
            _menu.IsOpen = false;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            e.Handled = true;
            if (0 < SelectionLength)
            {
                _menu.IsOpen = true;
            }
        }

        private Button CreateMenuButton(string key)
        {
            Button button = new Button();
            button.Content = GetString.GetResourceFromResourceDictionary(key);
            button.Click += (sender, e) =>
            {
                _menu.IsOpen = false;
                RaiseEvent(new RoutedEventArgs(ContextMenuClickEvent, sender));
            };
            return button;
        }
    }
}
