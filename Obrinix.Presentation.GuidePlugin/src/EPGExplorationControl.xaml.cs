/*
 * Keyboard and mouse navigation for an EPG exploration and search view, built from handlers that
 * move focus between keyword groups, the rows inside them, each row's action and keyword buttons,
 * and a chain of filter lists. Tab and Shift+Tab step through the groups of ExplorationResult, and
 * OnFocusOut is raised at either end or when there is nothing to focus. Arrow keys move between
 * the rows of a group, which are marked with IsSelectedByEPG, and Left/Right cycle through a row's
 * schedule, play and reserved-info buttons and its keyword buttons, with the field index tracking
 * the keyword position. The handlers share state through fields: _currentExploreItem, focusItem,
 * index, the button fields refreshed by SetCurrentItemButtonFocus and read later by
 * SetCurrentEPGFocus, RightFocus, and the lazily built EPGFilterList. Filter focus is kept as an
 * IsFocused flag on each EPGFilter, so the next arrow press can find its starting point by
 * scanning for that flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Serialization;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Presentation.UISharedControl;


namespace Obrinix.Presentation.GuidePlugin
{
    public partial class EPGExplorationControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Handles arrow keys inside the current group's inner list. It finds the first row flagged
        /// IsSelectedByEPG, passes Left/Right to SetCurrentItemButtonFocus, and for Up/Down moves
        /// the flag between rows 0 and 1 or sends focus to one of the group's header buttons. When
        /// no row is flagged, focusItem stays null; SetCurrentItemButtonFocus then returns at once,
        /// but the key is still marked handled.
        /// </summary>
        private void SetCurrentExploreItemListBoxItemFocus(object sender, KeyEventArgs e)
        {
            // There must be a current group to search, and _currentExploreItem is set by the
            // mouse-down, Tab and entry handlers.
            if (ExplorationResult == null || _currentExploreItem == null)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:

                    // This stays 0 when no row is flagged. focusItem is cleared first, so a
                    // row kept from an earlier key press is not taken for row 0; the branches
                    // below check it for null and do not rely on the index alone.
                    int focusItemNumber = 0;
                    focusItem = null;
                    // The inner list is looked up by name inside the current group container.
                    // focusItem is only assigned when this lookup succeeds, so the later uses of
                    // item behind a non-null focusItem check always have a list.
                    ListBox item = VisualTreeUtilities.FindVisualChildByName(_currentExploreItem, "ExplorationItemListBox") as ListBox;
                    if (item != null)
                    {
                        if (0 < item.Items.Count)
                        {
                            for (int i = 0; i < item.Items.Count; i++)
                            {
                                ObrinixListBoxItem currentItem = item.ItemContainerGenerator.ContainerFromIndex(i) as ObrinixListBoxItem;
                                // A container that is not yet generated, or is not a
                                // ObrinixListBoxItem, comes back as null here and is skipped.
                                if (currentItem != null && currentItem.IsSelectedByEPG)
                                {
                                    focusItemNumber = i;
                                    focusItem = currentItem;
                                    break;
                                }
                            }
                        }
                    }

                    if (e.Key == Key.Left || e.Key == Key.Right)
                    {
                        SetCurrentItemButtonFocus(focusItem, e);
                    }
                    else if (e.Key == Key.Up)
                    {
                        // Up from the first row, or with no row flagged, leaves the rows and
                        // focuses the group's open button.
                        if (focusItem == null || (focusItem != null && focusItemNumber == 0))
                        {
                            Button currentKeywordDeleteButton = VisualTreeUtilities.FindVisualChildByName(_currentExploreItem, "ExplorationOpenButton") as Button;
                            if (currentKeywordDeleteButton != null)
                            {
                                currentKeywordDeleteButton.Focus();
                            }
                        }

                        // Up from row 1 moves to row 0. For example, if row 1 is flagged, row 0 is
                        // opened if it is not in open style, then selected, flagged and focused,
                        // and the flag on row 1 is cleared below, so row 0 is the only flagged
                        // row.
                        if (focusItem != null && focusItemNumber == 1)
                        {
                            ObrinixListBoxItem parent = item.ItemContainerGenerator.ContainerFromIndex(0) as ObrinixListBoxItem;
                            if (parent != null)
                            {
                                if (!parent.IsOpenStyle)
                                {
                                    Button currentKeywordDeleteButton = VisualTreeUtilities.FindVisualChildByName(_currentExploreItem, "ExplorationTextButton") as Button;
                                    if (currentKeywordDeleteButton != null)
                                    {
                                        // The keyword is taken from this group's text button
                                        // before OpenItemClick runs, the same capture the
                                        // mouse-down handler makes, so a row opened by keyboard
                                        // uses the keyword of its own group.
                                        CurrentExtendKeyWord = currentKeywordDeleteButton.Content as string;
                                    }
                                    OpenItemClick(parent, null);
                                }

                                parent.IsSelected = true;
                                parent.IsSelectedByEPG = true;
                                parent.Focus();
                            }
                        }

                        // The old row's flag is cleared last, after the new row has been flagged.
                        // If focus went to a header button instead, no row is left flagged.
                        if (focusItem != null)
                        {
                            focusItem.IsSelectedByEPG = false;
                        }
                    }
                    else
                    {
                        // Down from row 1, or with no row flagged, goes to the group's text
                        // button.
                        if (focusItem == null || (focusItem != null && focusItemNumber == 1))
                        {
                            Button currentKeywordDeleteButton = VisualTreeUtilities.FindVisualChildByName(_currentExploreItem, "ExplorationTextButton") as Button;
                            if (currentKeywordDeleteButton != null)
                            {
                                currentKeywordDeleteButton.Focus();
                            }
                        }

                        // Down from row 0 moves to row 1 in the same way Up moves to row 0, but
                        // only when a second row exists.
                        if (focusItem != null && focusItemNumber == 0)
                        {
                            if (1 < item.Items.Count)
                            {
                                ObrinixListBoxItem parent = item.ItemContainerGenerator.ContainerFromIndex(1) as ObrinixListBoxItem;
                                if (parent != null)
                                {
                                    if (!parent.IsOpenStyle)
                                    {
                                        Button currentKeywordDeleteButton = VisualTreeUtilities.FindVisualChildByName(_currentExploreItem, "ExplorationTextButton") as Button;
                                        if (currentKeywordDeleteButton != null)
                                        {
                                            CurrentExtendKeyWord = currentKeywordDeleteButton.Content as string;
                                        }
                                        OpenItemClick(parent, null);
                                    }

                                    parent.IsSelected = true;
                                    parent.IsSelectedByEPG = true;
                                    parent.Focus();
                                }
                            }
                            else
                            {
                                // With a single row there is nothing to move to, so keyboard focus
                                // goes to the text button.
                                Button currentKeywordDeleteButton = VisualTreeUtilities.FindVisualChildByName(_currentExploreItem, "ExplorationTextButton") as Button;
                                if (currentKeywordDeleteButton != null)
                                {
                                    Keyboard.Focus(currentKeywordDeleteButton);
                                }
                            }
                        }

                        if (focusItem != null)
                        {
                            focusItem.IsSelectedByEPG = false;
                        }
                    }
                    // Marking the arrow key handled in this preview handler stops the ListBox's
                    // own arrow navigation from also moving the selection.
                    e.Handled = true;
                    break;
                // Return is left unhandled so that other handlers still receive it.
                case Key.Return:
                    break;
            }
        }

        /// <summary>
        /// A mouse press makes the clicked group current and records its keyword, so later keyboard
        /// handling starts from the group the user clicked.
        /// </summary>
        private void OnCurrentExploreItemPreviewMouseDown(object sender, MouseEventArgs e)
        {
            _currentExploreItem = sender as ListBoxItem;

            var currentKeywordDeleteButton = VisualTreeUtilities.FindVisualChildByName(_currentExploreItem, "ExplorationTextButton") as Button;
            if (currentKeywordDeleteButton != null)
            {
                CurrentExtendKeyWord = currentKeywordDeleteButton.Content as string;
            }
        }

        /// <summary>
        /// Entry point for moving focus into the group list from outside. Without Shift the first
        /// group is taken, and with Shift the last group, so Shift+Tab coming in from below lands
        /// at the bottom. The comparison is exact, so Ctrl+Shift counts as no Shift here.
        /// </summary>
        public void SetExploreListBoxFocus(KeyEventArgs e)
        {
            if (ExplorationResult != null && ExplorationResult.Items.Count > 0)
            {
                ListBoxItem exploreItem = null;

                // For example, with 4 groups, Tab picks container 0 and Shift+Tab picks container
                // 3.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    exploreItem = ExplorationResult.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                }
                else
                {
                    exploreItem = ExplorationResult.ItemContainerGenerator.ContainerFromIndex(ExplorationResult.Items.Count -1) as ListBoxItem;
                }
                            
                if (exploreItem != null)
                {
                    // The group is selected and recorded as current before its text button gets
                    // focus, so the next key press on it starts from this group.
                    exploreItem.IsSelected = true;
                    _currentExploreItem = exploreItem;

                    Button currentKeywordDeleteButton = VisualTreeUtilities.FindVisualChildByName(exploreItem, "ExplorationTextButton") as Button;
                    if (currentKeywordDeleteButton != null)
                    {
                        currentKeywordDeleteButton.Focus();
                    }
                }

                else
                {
                    // The container is not generated, for example because it is virtualized off
                    // screen. The move is passed on through OnFocusOut with the same direction.
                    OnFocusOut(e, e.KeyboardDevice.Modifiers == ModifierKeys.Shift ? false : true);
                }
            }
            else
            {
                // With no list or no groups, the move passes straight through in the same
                // direction: forward unless Shift is held.
                OnFocusOut(e, e.KeyboardDevice.Modifiers == ModifierKeys.Shift ? false : true);
            }
        }

        /// <summary>
        /// Tab and Shift+Tab step between keyword groups. At either end the focus is passed out
        /// through OnFocusOut. The other keys fall through and are handled elsewhere.
        /// </summary>
        private void OnCurrentExploreItemPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The sender is recorded even when the guard below returns, so _currentExploreItem
            // always follows the last group that received a key.
            _currentExploreItem = sender as ListBoxItem;

            if (_currentExploreItem == null || ExplorationResult == null)
            {
                return;
            }
            // Selecting the sender makes it the selected container that the Tab loop looks for.
            // The loop stops at the first generated container it finds selected.
            _currentExploreItem.IsSelected = true;

            switch (e.Key)
            {
                case Key.Tab:
                    // For example, with 3 groups and the key pressed on group 1, Tab selects group
                    // 2 and focuses its text button. Tab on group 2 raises OnFocusOut(e, true),
                    // and Shift+Tab on group 0 raises OnFocusOut(e, false).
                    for (int i = 0; i < ExplorationResult.Items.Count; i++)
                    {
                        ListBoxItem currentItem = ExplorationResult.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                        if (currentItem != null)
                        {
                            if (currentItem.IsSelected)
                            {
                                ListBoxItem exploreItem = null;

                                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                                {
                                    // On the first group, Shift+Tab leaves the list through
                                    // OnFocusOut(false) and exploreItem stays null.
                                    if (i == 0)
                                    {
                                        if (OnFocusOut != null)
                                        {
                                            OnFocusOut(e, false);
                                        }
                                    }
                                    else
                                    {
                                        exploreItem = ExplorationResult.ItemContainerGenerator.ContainerFromIndex(i - 1) as ListBoxItem;
                                    }
                                }
                                else
                                {
                                    // On the last group, Tab leaves the list through OnFocusOut(true).
                                    if (i != ExplorationResult.Items.Count - 1)
                                    {
                                        exploreItem = ExplorationResult.ItemContainerGenerator.ContainerFromIndex(i + 1) as ListBoxItem;
                                    }
                                    else
                                    {
                                        if (OnFocusOut != null)
                                        {
                                            OnFocusOut(e, true);
                                        }
                                    }
                                }

                                // The move was either passed to OnFocusOut or the neighbour container is
                                // not generated. Either way, nothing is focused here.
                                if (exploreItem == null)
                                {
                                    break;
                                }

                                exploreItem.IsSelected = true;
                                _currentExploreItem = exploreItem;

                                Button currentKeywordDeleteButton = VisualTreeUtilities.FindVisualChildByName(exploreItem, "ExplorationTextButton") as Button;
                                if (currentKeywordDeleteButton != null)
                                {
                                    currentKeywordDeleteButton.Focus();
                                }
                                break;
                            }
                        }
                    }
                    // Tab is marked handled even when focus left through OnFocusOut or nothing
                    // moved, so WPF's default Tab navigation never runs on top of it.
                    e.Handled = true;
                    break;
                case Key.Return:
                    break;
                case Key.Left:
                    break;
                case Key.Up:
                    break;
                case Key.Right:
                    break;
                case Key.Down:
                    break;
            }
        }

        /// <summary>
        /// 符定EPGリストアイテム上　た場合、キーの情a設定する。
        /// </summary>
        /// <param name="e">遷移情a</param>
        public void SetCurrentEPGFocus(object sender, KeyEventArgs e)
        {

            // Only items that carry content are handled.
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem == null || listBoxItem.Content == null)
            {
                return;
            }
            // A flagged inner row takes over from the sender unless its content is the item
            // already recorded in RightFocus; the comparison is by reference. For example, on the
            // first call with row A flagged, RightFocus differs from A, so A is used and recorded;
            // on a second call with A still flagged, the sender is used.
            if (focusItem != null && (RightFocus != focusItem.Content))
            {
                listBoxItem = focusItem;
            }
            listBoxItem.Focus();
            listBoxItem.IsSelected = true;
            // The focused item's content is kept as CurrentFouse, the item that Return acts on
            // below.
            CurrentFouse = listBoxItem.Content as EPGSearchItem;

            if(CurrentFouse != null)
            {
                RightFocus = CurrentFouse;
            }

            switch (e.Key)
            {
                // Return acts on whichever action button is marked IsSelected, checked in the
                // order schedule, play, reserved info. These fields were last set by
                // SetCurrentItemButtonFocus for whatever row it was called on. If no button is
                // marked and a keyword has focus, the keyword is used; otherwise the double-click
                // action runs.
                case Key.Return:
                    if (scheduleButton != null && scheduleButton.IsSelected)
                    {
                        if (OrderProgram != null)
                        {
                            OrderProgram();
                        }
                        scheduleButton.Focus();
                    }
                    else if (playButton != null && playButton.IsSelected)
                    {
                        if (EPGExplorationPlayProgram != null)
                        {
                            EPGExplorationPlayProgram();
                        }
                        playButton.Focus();
                    }
                    else if (reservedInfoButton != null && reservedInfoButton.IsSelected)
                    {
                        if (EPGSearchMouseDoubleClickDelegate != null)
                        {
                            EPGSearchMouseDoubleClickDelegate();
                        }
                        reservedInfoButton.Focus();
                    }
                    else if (-1 != index)
                    {
                        if (CurrentFouse != null)
                        {
                            string word = KeyWordList[index].Keyword;
                            OnGuide(word, CurrentFouse.EpgItem.BroadcastingType);
                        }
                    }
                    else
                    {
                        EPGSearchMouseDoubleClickDelegate();
                    }

                    e.Handled = true;
                    break;

                // Up and Down move to the neighbouring row of SearchResult. At the first row Up,
                // and at the last row Down, move nothing.
                case Key.Up:
                case Key.Down:
                    for (int i = 0; i < SearchResult.Items.Count; i++)
                    {
                        ListBoxItem currentItem = SearchResult.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                        if (currentItem != null)
                        {
                            if (currentItem.IsSelected)
                            {
                                ListBoxItem exploreItem = null;

                                if (e.Key == Key.Up && i != 0)
                                {
                                    exploreItem = SearchResult.ItemContainerGenerator.ContainerFromIndex(i - 1) as ListBoxItem;
                                }
                                if (e.Key == Key.Down && i != SearchResult.Items.Count - 1)
                                {
                                    exploreItem = SearchResult.ItemContainerGenerator.ContainerFromIndex(i + 1) as ListBoxItem;
                                }
                                if (exploreItem != null)
                                {
                                    // The target row is opened with OpenItemClick before it is
                                    // selected and focused.
                                    OpenItemClick(exploreItem, null);
                                    exploreItem.IsSelected = true;
                                    exploreItem.Focus();
                                }
                                // index is reset on every Up or Down, even when nothing moved, so
                                // a keyword position from one row never carries over to another.
                                index = -1;
                                break;
                            }
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Left:
                case Key.Right:
                    // Left and Right use the original sender, not the flagged row that may have
                    // replaced it above. SetCurrentItemButtonFocus sets Handled itself.
                    ListBoxItem currentListBoxItem = sender as ListBoxItem;
                    if (currentListBoxItem != null)
                    {
                        SetCurrentItemButtonFocus(currentListBoxItem, e);
                    }
                    break;
            }
        }

        /// <summary>
        /// Cycles focus through one row's buttons. Right goes schedule, play, reserved info, then
        /// the keywords from first to last, then back to schedule. Left goes the reverse way, from
        /// reserved info to play, to schedule, to the last keyword and down to the first. Disabled
        /// schedule or play buttons are skipped. index is the focused keyword's position, or -1
        /// while an action button has focus. The IsSelected flag on each action button marks which
        /// of them currently has focus.
        /// </summary>
        private void SetCurrentItemButtonFocus(ListBoxItem currentListBoxItem, KeyEventArgs e)
        {
            if (currentListBoxItem != null)
            {
                // The button fields are looked up again on every call, so they always refer to the
                // row most recently passed in. SetCurrentEPGFocus relies on them when Return is
                // pressed.
                scheduleButton = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "ScheduleButton") as ObrinixButton;
                playButton = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "EPGPlayButton") as ObrinixButton;
                reservedInfoButton = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "ReservedInfoButton") as ObrinixButton;
                keywordList = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "KeyWord") as ListBox;

                // If any part of the row cannot be found, the method returns without marking the
                // key handled.
                if (scheduleButton == null || playButton == null || reservedInfoButton == null || keywordList == null)
                {
                    return;
                }

                bool focus = false;
                List<Button> allKeyword = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<Button>(keywordList);

                // The loop body does not use j. When index is in range, the first pass always
                // returns; when it is not, no pass does anything. With no keywords at all, index
                // is ignored.
                for (int j = 0; j < allKeyword.Count; j++)
                {
                    // An in-range index means a keyword button has focus. For example, with 3
                    // keywords and index 1, Left sets index to 0 and focuses keyword 0, while
                    // Right at index 2 sets index to -1 and moves on to schedule, or to play or
                    // reserved info if schedule is disabled.
                    if (index > -1 && index < allKeyword.Count)
                    {
                        if (e.Key == Key.Left)
                        {
                            if (index != 0)
                            {
                                index--;
                                focus = true;
                            }
                            else
                            {
                                // Leaving the first keyword to the left returns to the action
                                // buttons, starting from the last one that is enabled: reserved
                                // info first.
                                index = -1;

                                if (reservedInfoButton.IsEnabled)
                                {
                                    reservedInfoButton.IsSelected = true;
                                    reservedInfoButton.Focus();
                                }
                                else if (playButton.IsEnabled)
                                {
                                    playButton.IsSelected = true;
                                    playButton.Focus();
                                }
                                else
                                {
                                    scheduleButton.IsSelected = true;
                                    scheduleButton.Focus();
                                }
                                e.Handled = true;
                                return;
                            }
                        }
                        if (e.Key == Key.Right)
                        {
                            if (allKeyword.Count - 1 != index)
                            {
                                focus = true;
                                index++;
                            }
                            else
                            {
                                index = -1;

                                if (scheduleButton.IsEnabled)
                                {
                                    scheduleButton.IsSelected = true;
                                    scheduleButton.Focus();
                                }
                                else if (playButton.IsEnabled)
                                {
                                    playButton.IsSelected = true;
                                    playButton.Focus();
                                }
                                else
                                {
                                    reservedInfoButton.IsSelected = true;
                                    reservedInfoButton.Focus();
                                }
                                e.Handled = true;
                                return;
                            }
                        }

                        if (focus)
                        {
                            allKeyword[index].Focus();
                            e.Handled = true;
                            return;
                        }
                    }
                }

                // From here on no keyword has focus, so movement is between the action buttons,
                // and the IsSelected flags show where focus currently is.
                if (e.Key == Key.Right)
                {
                    if (scheduleButton.IsSelected)
                    {
                        scheduleButton.IsSelected = false;

                        if (playButton.IsEnabled)
                        {
                            playButton.IsSelected = true;
                            playButton.Focus();
                        }
                        else
                        {
                            reservedInfoButton.IsSelected = true;
                            reservedInfoButton.Focus();
                        }
                    }
                    else if (playButton.IsSelected)
                    {
                        playButton.IsSelected = false;
                        reservedInfoButton.IsSelected = true;
                        reservedInfoButton.Focus();
                    }
                    else if (reservedInfoButton.IsSelected)
                    {
                        // From reserved info, Right moves into the keywords when there are any;
                        // index goes from -1 to 0. Otherwise it wraps back to schedule or play.
                        if (0 < allKeyword.Count)
                        {
                            reservedInfoButton.IsSelected = false;
                            allKeyword[0].Focus();
                            index++;
                        }
                        else if (scheduleButton.IsEnabled)
                        {
                            reservedInfoButton.IsSelected = false;
                            scheduleButton.IsSelected = true;
                            scheduleButton.Focus();
                        }
                        else if (playButton.IsEnabled)
                        {
                            reservedInfoButton.IsSelected = false;
                            playButton.IsSelected = true;
                            playButton.Focus();
                        }
                    }
                    else
                    {
                        // When no action button is marked, both directions start at reserved info.
                        reservedInfoButton.IsSelected = true;
                        reservedInfoButton.Focus();
                    }
                }
                else if (playButton.IsSelected)
                {
                    playButton.IsSelected = false;

                    if (scheduleButton.IsEnabled)
                    {
                        scheduleButton.IsSelected = true;
                        scheduleButton.Focus();
                    }
                    else if (0 < allKeyword.Count)
                    {

                        allKeyword[allKeyword.Count - 1].Focus();
                        // index is set to the last position so that the next Left steps back
                        // through the keywords.
                        index = allKeyword.Count - 1;
                    }
                    else
                    {
                        reservedInfoButton.IsSelected = true;
                        reservedInfoButton.Focus();
                    }
                }
                else if (scheduleButton.IsSelected)
                {
                    scheduleButton.IsSelected = false;

                    if (0 < allKeyword.Count)
                    {

                        allKeyword[allKeyword.Count - 1].Focus();
                        index = allKeyword.Count - 1;
                    }
                    else
                    {
                        reservedInfoButton.IsSelected = true;
                        reservedInfoButton.Focus();
                    }
                }
                else if (reservedInfoButton.IsSelected)
                {
                    // From reserved info, Left goes to play, or to schedule, or to the last
                    // keyword. If none of these is available, the selection stays on reserved
                    // info.
                    if (playButton.IsEnabled)
                    {
                        reservedInfoButton.IsSelected = false;
                        playButton.IsSelected = true;
                        playButton.Focus();
                    }
                    else if (scheduleButton.IsEnabled)
                    {
                        reservedInfoButton.IsSelected = false;
                        scheduleButton.IsSelected = true;
                        scheduleButton.Focus();
                    }
                    else if (0 < allKeyword.Count)
                    {

                        reservedInfoButton.IsSelected = false;
                        allKeyword[allKeyword.Count - 1].Focus();
                        index = allKeyword.Count - 1;
                    }
                }
                else
                {
                    reservedInfoButton.IsSelected = true;
                    reservedInfoButton.Focus();
                }

                // Every path that reaches this point marks the key handled, including the case
                // where nothing could move.
                e.Handled = true;
            }
        }

        public void LostCurrentEPGFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// ListBoxItem上キーがフォーカスした時、当該ListBoxItemを選択する
        /// </summary>
        private void ListBoxItemGotFocus(object sender, RoutedEventArgs e)
        {
            var listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                listBoxItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Key handling for the filter header buttons. Return runs the select-all or select-none
        /// action for whichever of the two radio buttons has focus; Return is not marked handled.
        /// The arrow keys walk the header buttons and then jump into the filter chain.
        /// </summary>
        private void SearchFilterButtonPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    if (SelectAllBtn.IsFocused)
                    {
                        RadioButton btn = SelectAllBtn;
                        if (btn != null)
                        {
                            SelectAll(btn, e);
                        }
                    }
                    else if (SelectNoneBtn.IsFocused)
                    {
                        RadioButton btn = SelectAllBtn;
                        if (btn != null)
                        {
                            SelectNone(btn, e);
                        }
                    }
                    break;
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:

                    ObrinixButton searchButton = SearchFilterButton;
                    // When IsSearchFilter is false, arrows skip the filter area: Down/Right go to
                    // the date button and Up/Left go to the search button.
                    if (searchButton != null && !searchButton.IsSearchFilter)
                    {

                        if (e.Key == Key.Down || e.Key == Key.Right)
                        {
                            ObrinixButton date = ButtonDate;
                            if (date != null)
                            {
                                date.Focus();
                            }
                        }
                        else
                        {
                            Button btnSearch = SearchButton;
                            if (btnSearch != null)
                            {
                                btnSearch.Focus();
                            }
                        }
                        e.Handled = true;
                        break;
                    }

                    ListBoxItem item = null;
                    // Up/Left walk from select-none to select-all, then to the search filter
                    // button, then to the last item of FilterPanel3, which is the end of the
                    // filter chain. If FilterPanel3 is empty, Up/Left do nothing, but the key is
                    // still marked handled.
                    if (e.Key == Key.Up || e.Key == Key.Left)
                    {
                        if (FilterPanel3.Items.Count > 0)
                        {
                            if (SelectNoneBtn.IsFocused && !SelectAllBtn.IsFocused)
                            {
                                SelectAllBtn.Focus();
                            }
                            else if (!SearchFilterButton.IsFocused)
                            {
                                SearchFilterButton.Focus();
                            }
                            else
                            {
                                item = FilterPanel3.ItemContainerGenerator.ContainerFromIndex(FilterPanel3.Items.Count - 1) as ListBoxItem; ;
                            }
                        }
                    }
                    else if (e.Key == Key.Down || e.Key == Key.Right)
                    {
                        // Down/Right walk from the search filter button to select-all, then to
                        // select-none, then to the first item of FilterPanel, which is the start
                        // of the filter chain. This does nothing when FilterPanel is empty.
                        if (FilterPanel.Items.Count > 0)
                        {
                            if (!SelectAllBtn.IsFocused && !SelectNoneBtn.IsFocused)
                            {
                                SelectAllBtn.Focus();
                            }
                            else if (!SelectNoneBtn.IsFocused)
                            {
                                SelectNoneBtn.Focus();
                            }
                            else
                            {
                                item = FilterPanel.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem; ;
                            }
                        }
                    }

                    if (item != null)
                    {
                        //フォーカスのない子フィルターですらフォーカスの画像が表示されるようになったので、フォーカスの有無はxamlで制御せず、直接の中で制御することにする。
                        EPGFilter tmp = item.Content as EPGFilter;
                        // The IsFocused flag is set on the filter data because
                        // SelectNextFilterListFocus finds where to start by scanning for that
                        // flag.
                        if (tmp != null)
                        {
                            tmp.IsFocused = true;
                        }
                        item.Focus();
                    }

                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// EPGFilterListにオブジェクトと、キ`{作に応じたフォ`カス切り替えを行う。
        /// </summary>
        /// <param name="sender">ListBoxItem</param>
        /// <param name="e">KeyEventArgs</param>
        private void SetFilterListFocus(object sender, KeyEventArgs e)
        {
            // Return inside a filter list acts like a mouse press on the item, with null event
            // arguments. Arrow keys move along the filter chain.
            switch (e.Key)
            {
                case Key.Return:
                    OnFilterItemPreviewMouseDown(sender, null);
                    e.Handled = true;
                    break;
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    SelectNextFilterListFocus(e);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// sender上フィルタ`をFocusした状Bで上下左右キ`が押された^の次のフォ`カス切り替え
        /// </summary>
        /// <param name="e">キ`状B</param>
        private void SelectNextFilterListFocus(KeyEventArgs e)
        {
            // The chain is built once, on first use, in the fixed order FilterPanel, FilterPanel1,
            // FilterPanel2, FilterPanel4, FilterPanel3. This order decides where focus goes when
            // it crosses from one list to the next.
            if (this.EPGFilterList == null)
            {
                EPGFilterList = new List<ListBox>();
                EPGFilterList.Add(FilterPanel);
                EPGFilterList.Add(FilterPanel1);
                EPGFilterList.Add(FilterPanel2);
                EPGFilterList.Add(FilterPanel4);
                EPGFilterList.Add(FilterPanel3);
            }

            // The scan finds a filter flagged IsFocused, clears the flag and tries to move from
            // it. The flag stays cleared even if the move fails, and scanning then continues with
            // the remaining items.
            for (int j = 0; j < this.EPGFilterList.Count; j++)
            {
                for (int i = 0; i < EPGFilterList[j].Items.Count; i++)
                {
                    ListBoxItem currentItem = EPGFilterList[j].ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (currentItem != null)
                    {
                        EPGFilter currentEPGIFilter = currentItem.Content as EPGFilter;
                        if (currentEPGIFilter != null && currentEPGIFilter.IsFocused)
                        {
                            //前の状態を解除する
                            currentEPGIFilter.IsFocused = false;

                            if (FindFilterListFocus(EPGFilterList[j], i, j, e))
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // Reached when no flagged filter is found or no move succeeds, such as at either end
            // of the chain. Up from the first item of FilterPanel goes to select-none, which
            // reverses the header's Down path. Down past the last item of FilterPanel3 goes to the
            // search filter button, which reverses the header's Up path.
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (!SelectNoneBtn.IsFocused && !SelectAllBtn.IsFocused)
                {
                    SelectNoneBtn.Focus();
                }
                else if (!SelectAllBtn.IsFocused)
                {
                    SelectAllBtn.Focus();
                }
                else
                {
                    SearchFilterButton.Focus();
                }
            }
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                SearchFilterButton.Focus();
            }
        }

        /// <summary>
        /// The parameter FilterPanel hides the field of the same name, so inside this method it is
        /// the list at selectedFilter. At the start of a list, Up/Left goes to the last item of the
        /// previous list in the chain; at the end of a list, Down/Right goes to the first item of
        /// the next list. For example, Down on the last item of FilterPanel2 lands on the first
        /// item of FilterPanel4. It returns false when there is no neighbour or its container is
        /// not generated.
        /// </summary>
        private bool FindFilterListFocus(ListBox FilterPanel, int selectedIndex, int selectedFilter, KeyEventArgs e)
        {
            ListBoxItem item = null;

            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (selectedIndex != 0)
                {
                    item = FilterPanel.ItemContainerGenerator.ContainerFromIndex(selectedIndex - 1) as ListBoxItem;
                }
                else
                {
                    if (selectedFilter != 0)
                    {
                        item = EPGFilterList[selectedFilter - 1].ItemContainerGenerator.ContainerFromIndex(EPGFilterList[selectedFilter - 1].Items.Count - 1) as ListBoxItem;
                    }
                }
            }
            else
            {
                if (selectedIndex != FilterPanel.Items.Count - 1)
                {
                    item = FilterPanel.ItemContainerGenerator.ContainerFromIndex(selectedIndex + 1) as ListBoxItem;
                }
                else
                {
                    if (selectedFilter != EPGFilterList.Count - 1)
                    {
                        item = EPGFilterList[selectedFilter + 1].ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                    }
                }
            }
            if (item != null)
            {
                item.Focus();
                EPGFilter epgIFilter = item.Content as EPGFilter;
                if (epgIFilter != null)
                {
                    epgIFilter.IsFocused = true;
                }
                // The LostFocus handler undoes this move when focus leaves the item, so a filter
                // never keeps the selection or the flag after it loses focus.
                item.LostFocus += new RoutedEventHandler(FilterLostFocus);
                return true;
            }
            return false;

        }

        /// <summary>
        /// Clears the selection and the IsFocused flag on a filter item when it loses focus, by
        /// keyboard or otherwise, so that the scan in SelectNextFilterListFocus does not find a
        /// filter that no longer has focus.
        /// </summary>
        private void FilterLostFocus(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                item.IsSelected = false;
            }
            EPGFilter epgFilter = item.Content as EPGFilter;
            if (epgFilter != null)
            {
                epgFilter.IsFocused = false;
            }
        }
    }
}
