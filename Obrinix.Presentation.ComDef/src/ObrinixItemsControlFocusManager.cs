/*
 * Moves keyboard focus among the item containers of an ItemsControl, such as a menu, for arrow
 * keys and reports the outcome as an ERRORCODE. SetElementKeyboardFocus first checks that every
 * container exists and that at least one is enabled and focusable. Up and Down then cycle through
 * focusable items, redirected into a child's submenu when one is open. Left closes an open
 * submenu, and Right opens the focused item's submenu and focuses its first container. The static
 * helpers find the open submenu item, the focused child index and the next valid index with
 * wraparound.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// ItemsControl Element own ObrinixItemsControlFocusManager.SetElementKeyboardFocus Function
    /// </summary>
    public class ObrinixItemsControlFocusManager
    {
        #region Private Static Members
        /// <summary>
        /// Scratch counter shared by all calls; GetNextFocusItemPos resets it on entry before
        /// counting invalid containers.
        /// </summary>
        private static int S_InvalidItemsCount = 0;
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns FAILED for a null or empty control, when any item container has not been
        /// generated, or when no container is both enabled and Focusable; otherwise the result
        /// depends on the key handled below.
        /// </summary>
        public static ERRORCODE SetElementKeyboardFocus(ItemsControl target, Key key)
        {
            Debug.Assert(null != target);
            if (null == target || 0 == target.Items.Count)
            {
                return ERRORCODE.FAILED;
            }

            UIElement ItemUIElement = null;
            int NullElementCount = 0;
            for (int i = 0; i < target.Items.Count; i++)
            {
                ItemUIElement = target.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                if (null == ItemUIElement)
                {
                    return ERRORCODE.FAILED;
                }
                if (!ItemUIElement.IsEnabled || !ItemUIElement.Focusable)
                {
                    NullElementCount++;
                }
            }

            if (NullElementCount == target.Items.Count)
            {
                return ERRORCODE.FAILED;
            }

            ItemUIElement = null;
            switch (key)
            {
                case Key.Up:
                case Key.Down:
                    // Only one level of open submenu is followed; the items of that submenu then
                    // replace the target for the rest of this case.
                    ItemsControl openedItem = GetOpenedMenuItem(target);
                    if (null!=openedItem)
                    {
                        target = openedItem;
                    }
                    // With no focused child this is -1, so Down starts at item 0 and Up wraps to
                    // the last item.
                    int downKeyChildPos =GetCurrentKeyboardFocusChildItem(target);
                    int downKeyNextItemPos = GetNextFocusItemPos(target, downKeyChildPos, key);
                    if (-1 == downKeyNextItemPos)
                    {
                        return ERRORCODE.FAILED;
                    }
                    ItemUIElement = target.ItemContainerGenerator.ContainerFromIndex(downKeyNextItemPos) as UIElement;
                    if (null != ItemUIElement)
                    {
                        Keyboard.Focus(ItemUIElement);
                        return ERRORCODE.SUCCESSED;
                    }
                    break;
                case Key.Left:
                    // Left only closes a child submenu that is open; with none open, the result is
                    // FAILED.
                    MenuItem openedMenuItem = GetOpenedMenuItem(target);
                    if (null != openedMenuItem)
                    {
                        openedMenuItem.IsSubmenuOpen = false;
                        return ERRORCODE.SUCCESSED;
                    }
                    break;
                case Key.Right:
                    // Right acts only on the focused child, and only when that child is a MenuItem
                    // with items and a closed submenu.
                    int rightKeyNextItemPos           = GetCurrentKeyboardFocusChildItem(target);
                    if (-1 != rightKeyNextItemPos)
                    {
                        MenuItem openMenuItem = target.ItemContainerGenerator.ContainerFromIndex(rightKeyNextItemPos) as MenuItem;
                        if (null != openMenuItem &&openMenuItem.Items.Count > 0 && !openMenuItem.IsSubmenuOpen)
                        {
                            openMenuItem.IsSubmenuOpen = true;
                            Keyboard.Focus(openMenuItem.ItemContainerGenerator.ContainerFromIndex(0) as UIElement);
                            return ERRORCODE.SUCCESSED;
                        }
                    }
                    break;
                default:
                    break;
            }

            return ERRORCODE.FAILED;
        }
        #endregion
        #region Private Static Methods
        private static MenuItem GetOpenedMenuItem(ItemsControl target)
        {
            Debug.Assert(null != target);
            if ((null == target) || (0 == target.Items.Count))
            {
                return null;
            }

            MenuItem ChildItemUIElement = null;

            for (int i = 0; i < target.Items.Count; i++)
            {
                ChildItemUIElement = target.ItemContainerGenerator.ContainerFromIndex(i) as MenuItem;
                if ((null != ChildItemUIElement) && ChildItemUIElement.IsSubmenuOpen)
                {
                    return ChildItemUIElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the index of the first container that has keyboard focus itself, or -1; focus on
        /// an element inside a container does not count, because IsKeyboardFocused is checked
        /// rather than IsKeyboardFocusWithin.
        /// </summary>
        private static int GetCurrentKeyboardFocusChildItem(ItemsControl target)
        {
            Debug.Assert(null != target);
            if (null == target || 0 == target.Items.Count)
            {
                return -1;
            }

            UIElement ChildItemUIElement = null;
            int i = 0;
            for (i = 0; i < target.Items.Count; i++)
            {
                ChildItemUIElement = target.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                if (null != ChildItemUIElement &&ChildItemUIElement.IsKeyboardFocused)
                {
                    break;
                }
            }

            if (i == target.Items.Count)
            {
                return -1;
            }

            return i;
        }

        /// <summary>
        /// Counts invalid containers first and returns -1 when all are invalid, so the recursion
        /// below always reaches a valid item. Valid means generated, enabled, Focusable and
        /// visible, a stricter test than the one in SetElementKeyboardFocus.
        /// </summary>
        private static int GetNextFocusItemPos(ItemsControl target, int currentFocusItemPos, Key key)
        {
            Debug.Assert(null != target);
            Debug.Assert(target.Items.Count > 0);
            if ((null != target) && (0 != target.Items.Count))
            {
                UIElement ChildItemUIElement = null;
                S_InvalidItemsCount = 0;
                for (int i = 0; i < target.Items.Count; i++)
                {
                    ChildItemUIElement = target.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                    if ((null == ChildItemUIElement) || !ChildItemUIElement.IsEnabled || !ChildItemUIElement.Focusable || !ChildItemUIElement.IsVisible)
                    {
                        S_InvalidItemsCount++;
                    }
                }

                if (target.Items.Count == S_InvalidItemsCount)
                {
                    return -1;
                }
                ChildItemUIElement = null;
                if (Key.Up == key)
                {
 
                    currentFocusItemPos--;
                    if (currentFocusItemPos < 0)
                    {
                        currentFocusItemPos = target.Items.Count - 1;
                    }

                    ChildItemUIElement = target.ItemContainerGenerator.ContainerFromIndex(currentFocusItemPos) as UIElement;
                    if ((null != ChildItemUIElement) && ChildItemUIElement.IsEnabled && ChildItemUIElement.Focusable && ChildItemUIElement.IsVisible)
                    {
                        return currentFocusItemPos;
                    }
                    // Steps again from the invalid index; each recursive call recounts the invalid
                    // containers before moving.
                    return GetNextFocusItemPos(target, currentFocusItemPos, key);
                }
                else if (Key.Down == key)
                {
                    currentFocusItemPos++;
                    if (currentFocusItemPos >= target.Items.Count)
                    {
                        currentFocusItemPos = 0;
                    }

                    ChildItemUIElement = target.ItemContainerGenerator.ContainerFromIndex(currentFocusItemPos) as UIElement;
                    if ((null != ChildItemUIElement) && ChildItemUIElement.IsEnabled && ChildItemUIElement.Focusable && ChildItemUIElement.IsVisible)
                    {
                        return currentFocusItemPos;
                    }
                    // Example with 4 items, current index 3, Down, and item 0 disabled: 3 wraps to
                    // 0, which fails, so the recursion steps to 1 and returns it.
                    return GetNextFocusItemPos(target, currentFocusItemPos, key);
                }
            }

            return -1;
        }

        #endregion
    }
}
