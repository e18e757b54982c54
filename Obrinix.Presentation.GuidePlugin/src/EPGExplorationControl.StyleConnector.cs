/*
 * Connects EPGExplorationControl's event handlers to the elements and styles built from its
 * markup. WPF calls IStyleConnector.Connect while it instantiates styles and templates, passing a
 * connection id and the object created for that id. The switch casts the target to the type that
 * id stands for. It then either subscribes a handler directly or adds EventSetters to a Style, so
 * that every element using that style routes the event to the control's method. Several ids come
 * in pairs with identical wiring, such as 3 and 4, 7 and 15, 8 and 16, and 22 and 23.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using System.Windows.Threading;

namespace Obrinix.Presentation.GuidePlugin
{
    public partial class EPGExplorationControl : UserControl, INotifyPropertyChanged, IStyleConnector
    {
        #region Internal Enum
        /// <summary>
        /// Tells a completed EPG search apart from a completed extended search. The explicit values
        /// 0 and 1 keep int casts stable even if members are reordered.
        /// </summary>
        private enum ReOpenTimeAfterUpdate
        {
            EPGSearchComplete = 0,
            EPGExtendSearchComplete = 1
        }
        #endregion internal enum

        #region private method
        /// <summary>
        /// Each case casts target again in every statement, which CA1800 reports, and the long
        /// switch is what CA1502 measures.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        void IStyleConnector.Connect(int connectionId, object target)
        {
            // A new EventSetter is created for every event and the variable only holds the current
            // one. Reusing one instance would overwrite the Event and Handler of a setter already
            // in the collection.
            EventSetter eventSetter;
            // An id not listed falls through the switch and wires nothing. A target whose type
            // does not match its id throws InvalidCastException from the cast.
            switch (connectionId)
            {
                case 2:
                    ((Button)(target)).Click += new RoutedEventHandler(this.ChangeKeyWord);
                    break;
                // Ids 3 and 4 share one Loaded handler. Loaded can fire again when an element
                // leaves and rejoins the visual tree, and the handler is subscribed only once
                // here.
                case 3:
                    ((ObrinixScrollViewer)(target)).Loaded += new RoutedEventHandler(this.ScrollViewer_Loaded);
                    break;
                case 4:
                    ((ObrinixScrollViewer)(target)).Loaded += new RoutedEventHandler(this.ScrollViewer_Loaded);
                    break;
                // This style routes four events from every element that uses it. PreviewMouseDown
                // fires for any mouse button, so a left press reaches both OpenItemClick and
                // SetRightFocusClick, while a right press reaches only SetRightFocusClick.
                case 5:
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseLeftButtonDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OpenItemClick);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.SetRightFocusClick);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = Control.MouseDoubleClickEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OnMouseButtonDownEPGItem);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    // PreviewKeyDown tunnels, so SetCurrentEPGFocus sees each key on the item
                    // before the item's children get it.
                    eventSetter.Event = PreviewKeyDownEvent;
                    eventSetter.Handler = new KeyEventHandler(this.SetCurrentEPGFocus);
                    ((Style)(target)).Setters.Add(eventSetter);
                    break;
                // Same handlers as id 5 except that there is no PreviewMouseLeftButtonDown setter,
                // so a left press here calls SetRightFocusClick but never OpenItemClick.
                case 6:
                    eventSetter = new EventSetter();
                    eventSetter.Event = Control.MouseDoubleClickEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OnMouseButtonDownEPGItem);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewKeyDownEvent;
                    eventSetter.Handler = new KeyEventHandler(this.SetCurrentEPGFocus);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.SetRightFocusClick);
                    ((Style)(target)).Setters.Add(eventSetter);
                    break;
                // The same Border gets both handlers: ClickItemStyle_Loaded when it enters the
                // tree, and CloseItemClick on each left press on it. Id 15 repeats this wiring.
                case 7:
                    ((Border)(target)).Loaded += new RoutedEventHandler(this.ClickItemStyle_Loaded);
                    ((Border)(target)).MouseLeftButtonDown += new MouseButtonEventHandler(this.CloseItemClick);
                    break;
                // Ids 8, 9 and 10 wire three ObrinixButtons to separate Click handlers, and ids
                // 16, 17 and 18 repeat the same three.
                case 8:
                    ((ObrinixButton)(target)).Click += new RoutedEventHandler(this.ReservedBut_Click);
                    break;
                case 9:
                    ((ObrinixButton)(target)).Click += new RoutedEventHandler(this.EPGPlayButton_Click);
                    break;
                case 10:
                    ((ObrinixButton)(target)).Click += new RoutedEventHandler(this.ReservedInfo_Click);
                    break;
                case 11:
                    ((Grid)(target)).Loaded += new RoutedEventHandler(this.MiddleSearchStyle_Loaded);
                    break;
                case 12:
                    ((Grid)(target)).Loaded += new RoutedEventHandler(this.SearchStyle_Loaded);
                    break;
                // Like id 5, but the key handler is SetCurrentExploreItemListBoxItemFocus on
                // KeyDown, which bubbles. An EventSetter leaves HandledEventsToo false by default,
                // so the handler is skipped when a child of the item has already marked the key
                // handled.
                case 13:
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseLeftButtonDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OpenItemClick);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.SetRightFocusClick);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = Control.MouseDoubleClickEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OnMouseButtonDownEPGItem);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = KeyDownEvent;
                    eventSetter.Handler = new KeyEventHandler(this.SetCurrentExploreItemListBoxItemFocus);
                    ((Style)(target)).Setters.Add(eventSetter);
                    break;
                // Same as id 13 without the PreviewMouseLeftButtonDown setter, so OpenItemClick is
                // not reached from this style.
                case 14:
                    eventSetter = new EventSetter();
                    eventSetter.Event = Control.MouseDoubleClickEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OnMouseButtonDownEPGItem);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = KeyDownEvent;
                    eventSetter.Handler = new KeyEventHandler(this.SetCurrentExploreItemListBoxItemFocus);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.SetRightFocusClick);
                    ((Style)(target)).Setters.Add(eventSetter);
                    break;
                case 15:
                    ((Border)(target)).Loaded += new RoutedEventHandler(this.ClickItemStyle_Loaded);
                    ((Border)(target)).MouseLeftButtonDown += new MouseButtonEventHandler(this.CloseItemClick);
                    break;
                case 16:
                    ((ObrinixButton)(target)).Click += new RoutedEventHandler(this.ReservedBut_Click);
                    break;
                case 17:
                    ((ObrinixButton)(target)).Click += new RoutedEventHandler(this.EPGPlayButton_Click);
                    break;
                case 18:
                    ((ObrinixButton)(target)).Click += new RoutedEventHandler(this.ReservedInfo_Click);
                    break;
                // Both setters use preview events, so the styled item sees key and mouse presses
                // before any of its children.
                case 19:
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewKeyDownEvent;
                    eventSetter.Handler = new KeyEventHandler(this.OnCurrentExploreItemPreviewKeyDown);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OnCurrentExploreItemPreviewMouseDown);
                    ((Style)(target)).Setters.Add(eventSetter);
                    break;
                // Click and KeyDown go to the same button.
                // OnExplorationItemTextButtonPreviewKeyDown is attached to KeyDown, the bubbling
                // event, not to PreviewKeyDown.
                case 20:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.RecordHistroy_Click);
                    ((System.Windows.Controls.Button)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.OnExplorationItemTextButtonPreviewKeyDown);
                    break;
                case 21:
                    ((ObrinixButton)(target)).Click += new RoutedEventHandler(this.OpenArrow_Click);
                    ((ObrinixButton)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.OnExplorationItemOpenButtonPreviewKeyDown);
                    break;
                // Ids 22 and 23 attach identical filter-item handling: a press, hover enter and
                // leave, and keys seen before the item's children. MouseEnter and MouseLeave are
                // direct events, so they fire only for the styled element itself.
                case 22:
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OnFilterItemPreviewMouseDown);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = MouseEnterEvent;
                    eventSetter.Handler = new System.Windows.Input.MouseEventHandler(this.OnMouseEnterFilter);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = MouseLeaveEvent;
                    eventSetter.Handler = new System.Windows.Input.MouseEventHandler(this.OnMouseLeaveFilter);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewKeyDownEvent;
                    eventSetter.Handler = new KeyEventHandler(this.SetFilterListFocus);
                    ((Style)(target)).Setters.Add(eventSetter);
                    break;
                case 23:
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OnFilterItemPreviewMouseDown);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = MouseEnterEvent;
                    eventSetter.Handler = new System.Windows.Input.MouseEventHandler(this.OnMouseEnterFilter);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = MouseLeaveEvent;
                    eventSetter.Handler = new System.Windows.Input.MouseEventHandler(this.OnMouseLeaveFilter);
                    ((Style)(target)).Setters.Add(eventSetter);
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewKeyDownEvent;
                    eventSetter.Handler = new KeyEventHandler(this.SetFilterListFocus);
                    ((Style)(target)).Setters.Add(eventSetter);
                    break;
                // One setter per style for ids 24 and 25. A left press on any element using the
                // style calls OnHistroyKeyWordDownEvent as the tunnelling event passes that
                // element.
                case 24:
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseLeftButtonDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OnHistroyKeyWordDownEvent);
                    ((Style)(target)).Setters.Add(eventSetter);
                    break;
                case 25:
                    eventSetter = new EventSetter();
                    eventSetter.Event = PreviewMouseLeftButtonDownEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(this.OnHistroyKeyWordDownEvent);
                    ((Style)(target)).Setters.Add(eventSetter);
                    break;
                // Ids 26 and 27 share one Loaded handler. Id 28 uses a different Loaded handler
                // and also listens for scrolling.
                case 26:
                    ((ObrinixScrollViewer)(target)).Loaded += new RoutedEventHandler(this.ScrollViewer_ExploreKeyWord_Loaded);
                    break;
                case 27:
                    ((ObrinixScrollViewer)(target)).Loaded += new RoutedEventHandler(this.ScrollViewer_ExploreKeyWord_Loaded);
                    break;
                // ScrollChanged fires whenever the viewer's offset, extent or viewport changes, so
                // the handler also runs when the content grows or the viewer resizes, not only
                // when the user scrolls.
                case 28:
                    ((ObrinixScrollViewer)(target)).Loaded += new RoutedEventHandler(this.ScrollViewer_ExploreKeyWordData_Loaded);
                    ((ObrinixScrollViewer)(target)).ScrollChanged += new System.Windows.Controls.ScrollChangedEventHandler(this.ScrollViewer_ExploreKeyWordData_ScrollChanged);
                    break;
            }
        }
        #endregion private method
    }
}
