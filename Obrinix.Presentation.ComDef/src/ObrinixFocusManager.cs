/*
 * Drives Tab, Shift+Tab and arrow-key focus movement for WPF elements registered in groups,
 * through one shared instance. AddRule, ReplaceRule and RemoveGroup change the group list and then
 * rebuild two derived views. One is a flat Tab order sorted by group Priority, then by TabIndex.
 * The other is a set of per-GroupId scope lists used by the arrow keys. KeyDown, reached through
 * KeyDownHandler, first syncs the current position to the focused element. Tab then steps through
 * the flat list with wraparound, while arrows cycle inside the scope that holds the focused
 * element. An element with an ElementTabFunction takes over Tab handling until it hands control
 * back through ResetCustomTabControlInfo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Obrinix.Presentation.ComDef {
   
    public class ObrinixFocusManager
    {
        /// <summary>
        /// The focus order is target Control's Tab Index, sometimes it is same to XAML order
        /// but also sometime it's not i avoid this happen, so it has to same
        /// </summary>

        #region Private Static Const Members
        private const int FIRST_ELEMENT = 0;
        /// <summary>
        /// Fallback start index that KeyDown uses when the restart element is not in the Tab list;
        /// with Tab it makes focus land on index 1.
        /// </summary>
        private const int TO_RUN_SELF_FUNCTION = 1;
        /// <summary>
        /// Shared "not found" marker for positions and group indexes; GenerateTabIndex also reads
        /// it as the TabIndex that keeps an element out of the Tab list.
        /// </summary>
        private const int N_A = -1;
        private const int Invalid_TabIndex = -1;
        /// <summary>
        /// Element GroupId that SortFocusElementListByTabIndex treats specially, and the first
        /// scope index scanned by arrow-key handling.
        /// </summary>
        private const int Group_GlobalMenu = 0;
        #endregion
        #region Private Static Ref Members
        /// <summary>
        /// Created lazily by GetInstance; the constructor is private, so all callers share this one
        /// object and its focus state.
        /// </summary>
        private static ObrinixFocusManager _Instance = null;
        #endregion
        #region Public Eventing
        /// <summary>
        /// Fire When tab focus changed
        /// </summary>
        public event TabFocusedChangedHandler TabFocusedChangedEvent;
        /// <summary>
        /// Fire when Element Set Keyboard Focus
        /// </summary>
        public event System.EventHandler<KeyEventArgs> SetKeyboardFocusedEvent;
        #endregion
        #region Private Events Handler
        /// <summary>
        /// Wraps the private KeyDown method; the class itself attaches it to no event, so KeyDown
        /// runs only when a holder of this delegate invokes it.
        /// </summary>
        private KeyDownEventHandler<KeyEventArgs> _keyDownHandler;
        #endregion
        #region Private MISC
        /// <summary>
        /// Tab-list entry whose ElementTabFunction currently owns Tab handling; while it sits at
        /// the current position, further Tab keys go to that function instead of moving focus.
        /// </summary>
        private ObrinixFocusElement _currentCustomTabControlElement = null;
        /// <summary>
        /// Index into _totalFocusElements; it moves with wraparound, and
        /// CheckCurrentFocusElementPos resets it to 0 when it falls out of range, for example after
        /// the list shrinks.
        /// </summary>
        private int _currentFocusElementPos;
        /// <summary>
        /// Despite the name, after arrow handling this holds an index into _scopeList, or N_A when
        /// the focused element belongs to no scope.
        /// </summary>
        private int _currentGroupId = N_A;
        /// <summary>
        /// Position where a deferred focus search began; SetTargetPosElementKeyboardFocus stops
        /// skipping unfocusable entries once the position wraps back to it.
        /// </summary>
        private int _setFocusStartPos;

        /// <summary>
        /// Element that the next navigation key restarts the Tab cycle from, set by ResetKeyCircle;
        /// while it is null or unlisted, KeyDown falls back to TO_RUN_SELF_FUNCTION.
        /// </summary>
        private FrameworkElement _alonePluginStartElement;
        /// <summary>
        /// Registered groups; GenerateTabIndex sorts this list in place by Priority, so its order
        /// can change after each rebuild.
        /// </summary>
        private List<ObrinixFocusElementsGroup> _focusElementsGroups;
        /// <summary>
        /// Flattened Tab order built by GenerateTabIndex; entries are only appended, so every
        /// rebuild path clears it first.
        /// </summary>
        private List<ObrinixFocusElement> _totalFocusElements;
        /// <summary>
        /// One list per distinct element GroupId within each group, in order of first appearance;
        /// arrow keys move only inside one of these lists.
        /// </summary>
        private List<List<ObrinixFocusElement>> _scopeList = new List<List<ObrinixFocusElement>>();
        /// <summary>
        /// Starts true, so the first navigation key after construction or after ResetKeyCircle
        /// recomputes the position from _alonePluginStartElement.
        /// </summary>
        private bool _isRestartKeyCircle = true; 
        #endregion

        #region Public properties
        public KeyDownEventHandler<KeyEventArgs> KeyDownHandler
        {
            get { return _keyDownHandler; }
            set { _keyDownHandler = value; }
        }
        #endregion
        #region Temp solution for loggind
        /// <summary>
        /// Created once per instance; IsTargetFocusable and SetTargetPosElementKeyboardFocus write
        /// their traces to it.
        /// </summary>
        private Obrinix.Common.Utility.ILogger _logger = Obrinix.Common.Utility.LoggerManager.Create(Obrinix.Common.Utility.LoggerConfig.File);
        #endregion
        #region Constructor <for inner use only>
        /// <summary>
        /// Private, so the only instance comes from GetInstance; it only binds KeyDown to
        /// KeyDownHandler.
        /// </summary>
        private ObrinixFocusManager()
        {
            KeyDownHandler = new KeyDownEventHandler<KeyEventArgs>(KeyDown);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Finds the Tab-list index of the element, or of its nearest listed visual ancestor when
        /// the element itself is not listed, so focus on a child inside a registered control maps
        /// to that control. Returns N_A for null input, an empty list or no listed ancestor.
        /// </summary>
        private int GetElementInFocusElementsListPos(FrameworkElement element)
        {
            if (null == element)
            {
                return N_A;
            }

            if (_totalFocusElements != null && _totalFocusElements.Count != 0)
            {
                int iMaxNum = 0;

                for (iMaxNum = 0; iMaxNum < _totalFocusElements.Count; iMaxNum++)
                {
                    if (null == _totalFocusElements[iMaxNum].Element)
                    {
                        continue;
                    } 
                    if (_totalFocusElements[iMaxNum].Element.Equals(element))
                    {
                        return iMaxNum;
                    } 
                }

                // Reached only when the loop found no match. The search climbs one visual parent
                // and recurses, and it ends when a parent is null or is not a FrameworkElement.
                if (iMaxNum == _totalFocusElements.Count)
                {
                    UIElement ParentEle = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement;

                    if (ParentEle is FrameworkElement)
                    {
                        return GetElementInFocusElementsListPos(ParentEle as FrameworkElement);
                    }
                }
            }

            return N_A;
        }

        /// <summary>
        /// An element qualifies only when it is enabled, visible and Focusable; null is rejected
        /// before logging because the log reads the element's Name.
        /// </summary>
        private bool IsTargetFocusable(FrameworkElement element)
        {
            if (null == element)
            {
                return false;
            }
            _logger.Info(string.Format("ObrinixFocusManager.cs function IsTargetFocusable previosPosition is {0}\n",element.Name));
            if (!element.IsEnabled || !element.IsVisible || !element.Focusable)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks up the visual tree and returns true at the first ancestor whose Visibility is not
        /// Visible. The walk starts only when the target itself is Visible, so a hidden target
        /// returns false.
        /// </summary>
        private bool IsItsParentsChainHasUnvisibleParent<T>(T target) where T :  FrameworkElement
        {
            Debug.Assert(null != target);
            if (null != target && target.Visibility == System.Windows.Visibility.Visible)
            {
                UIElement pParent = System.Windows.Media.VisualTreeHelper.GetParent(target) as UIElement;

                if (null != pParent)
                {
                    if (pParent.Visibility != Visibility.Visible)
                    {
                        return true;
                    } 
                    if (pParent is FrameworkElement)
                    {
                        return IsItsParentsChainHasUnvisibleParent(pParent as FrameworkElement);
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Keeps group IDs unique: a group with the same ID is replaced at its existing index,
        /// otherwise the group is appended. Does nothing when the group list has not been created;
        /// ReplaceRule creates it before calling.
        /// </summary>
        private void CheckAndReplaceEqualGroup(ObrinixFocusElementsGroup group)
        {
            if (null == group)
            {
                return;
            }

            if (null != _focusElementsGroups)
            {
                int iMaxNum = 0;

                for (iMaxNum = 0; iMaxNum < _focusElementsGroups.Count; iMaxNum++)
                {
                    if (_focusElementsGroups[iMaxNum].ID == group.ID)
                    {
                        break;
                    }
                }
                if (iMaxNum < _focusElementsGroups.Count)
                {
                    _focusElementsGroups[iMaxNum] = group;
                    return;
                }
                else
                {
                    _focusElementsGroups.Add(group);
                }
            }
        }

        /// <summary>
        /// Returns false when there is nothing to navigate. Otherwise an out-of-range position is
        /// reset to 0, so with 3 entries a stale position of 5 becomes 0 before the next step.
        /// </summary>
        private bool CheckCurrentFocusElementPos()
        {
            if ((null == _totalFocusElements) || (0 == _totalFocusElements.Count))
            {
                return false;
            }

            if ((0 > _currentFocusElementPos) || (_totalFocusElements.Count - 1 < _currentFocusElementPos))
            {
                _currentFocusElementPos = 0;
            }
            return true;
        }

        /// <summary>
        /// Selection sort into ascending TabIndex order; max_idnex holds the index of the smallest
        /// TabIndex found so far. The candidate at j is not compared when the element at j - 1 has
        /// GroupId Group_GlobalMenu.
        /// </summary>
        private void SortFocusElementListByTabIndex(ObrinixFocusElementsGroup group)
        {
            if (null == group || null == group.ElementsList
                || 0 == group.ElementsList.Count)
            {
                return;
            }
            int max_idnex = 0;
            ObrinixFocusElement tempFocusElement = null;
            for (int i = 0; i < group.ElementsList.Count - 1; i++)
            {
                max_idnex = i;
                for (int j = i + 1; j < group.ElementsList.Count; j++)
                {
                    if (group.ElementsList[j - 1].GroupId == Group_GlobalMenu)
                    {
                        continue;
                    }
                    if (group.ElementsList[j].TabIndex < group.ElementsList[max_idnex].TabIndex)
                    {
                        max_idnex = j;
                    }
                }
                if (max_idnex != i)
                {
                    tempFocusElement = group.ElementsList[i];
                    group.ElementsList[i] = group.ElementsList[max_idnex];
                    group.ElementsList[max_idnex] = tempFocusElement;
                }
            }
        }

        /// <summary>
        /// Selection sort into ascending Priority, so a lower Priority value comes earlier in the
        /// Tab order. The swaps make the sort unstable: priorities A=1, B=1, C=0 end up ordered C,
        /// B, A.
        /// </summary>
        private void SortFocusElementsGroupByPriority(List<ObrinixFocusElementsGroup> groups)
        {
            if (null == groups
                || 0 == groups.Count)
            {
                return;
            }
            int max_idnex = 0;
            ObrinixFocusElementsGroup tempFocusElement = null;
            for (int i = 0; i < groups.Count - 1; i++)
            {
                max_idnex = i;
                for (int j = i + 1; j < groups.Count; j++)
                {
                    if (groups[j].Priority < groups[max_idnex].Priority)
                    {
                        max_idnex = j;
                    }
                }
                if (max_idnex != i)
                {
                    tempFocusElement = groups[i];
                    groups[i] = groups[max_idnex];
                    groups[max_idnex] = tempFocusElement;
                }
            }
        }

        /// <summary>
        /// Rebuilds the flat Tab order: groups sorted by Priority, elements within each group
        /// sorted by TabIndex, then all elements concatenated except those with TabIndex N_A.
        /// Example with no GroupId 0 elements: a group of Priority 2 holding a(TabIndex 1) and
        /// b(0), and a group of Priority 1 holding c(-1) and d(3), give d, b, a, with c left out.
        /// </summary>
        private void GenerateTabIndex()
        {
            if (null != _focusElementsGroups && 0 != _focusElementsGroups.Count)
            {
                SortFocusElementsGroupByPriority(_focusElementsGroups);

                foreach (var focusGroup in _focusElementsGroups)
                {
                    SortFocusElementListByTabIndex(focusGroup);
                }

                // Entries below are appended, never replaced, so callers clear the list before
                // calling; otherwise the same elements would appear twice.
                if (null == _totalFocusElements)
                {
                    _totalFocusElements = new List<ObrinixFocusElement>();
                }

                {
                    // add keyboard evert focus element
                    for (int i = 0; i < _focusElementsGroups.Count; i++)
                    {
                        for (int j = 0; j < _focusElementsGroups[i].ElementsList.Count; j++)
                        {
                            // Elements with TabIndex N_A stay out of Tab navigation but remain in
                            // the scope lists, so arrow keys can still reach them.
                            if (N_A != _focusElementsGroups[i].ElementsList[j].TabIndex)
                            {
                                _totalFocusElements.Add(_focusElementsGroups[i].ElementsList[j]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits each group's elements by GroupId into separate lists and appends them to
        /// _scopeList. A group holding a(GroupId 2), b(1) and c(2) adds [a, c], then [b]. Distinct
        /// ids are collected per group, so elements with the same GroupId in two groups end up in
        /// two lists.
        /// </summary>
        private void GenerateScopes()
        {
            if (null == _focusElementsGroups || 0 == _focusElementsGroups.Count)
            {
                return;
            }

            List<int> scopeList = new List<int>();
            List<ObrinixFocusElement> scopeElements;

            foreach (var group in _focusElementsGroups)
            {
                if (null == group || null == group.ElementsList)
                {
                    continue;
                }
                foreach (var element in group.ElementsList)
                {
                    if (0 > scopeList.IndexOf(element.GroupId))
                    {
                        scopeList.Add(element.GroupId);
                    }
                }

                foreach (var iScopeGroupId in scopeList)
                {
                    scopeElements = new List<ObrinixFocusElement>();
                    foreach (var element in group.ElementsList)
                    {
                        if (iScopeGroupId == element.GroupId)
                        {
                            scopeElements.Add(element);
                        }
                    }
                    if (0 != scopeElements.Count)
                    {
                        _scopeList.Add(scopeElements);
                    }
                }
                // Resets the id list so that the next group's scopes are built only from its own
                // elements.
                scopeList.Clear();
            }
        }

        /// <summary>
        /// Tries to give focus to the entry at pos, which callers pass as _currentFocusElementPos.
        /// An entry with an ElementTabFunction receives the key, along with
        /// ResetCustomTabControlInfo as its way to hand control back. A focusable entry gets
        /// keyboard focus after TabFocusedChangedEvent fires. Otherwise the position steps again in
        /// the same direction and the method recurses until it reaches _setFocusStartPos.
        /// </summary>
        private void SetTargetPosElementKeyboardFocus(KeyEventArgs e, int pos , bool isTab)
        {
            if (null != _totalFocusElements[pos].ElementTabFunction)
            {
                _currentCustomTabControlElement = _totalFocusElements[pos];
                _currentCustomTabControlElement.ElementTabFunction(new CustomTabControlEventArgs(e, ResetCustomTabControlInfo));
            }
            else if (IsTargetFocusable(_totalFocusElements[pos].Element))
            {
				
                // The reported source is the entry just before the current position in list order,
                // wrapping to the last entry, whatever the key direction.
                int previosPosition = GetPreviosFocusElementPosition(_currentFocusElementPos);

                _logger.Info(string.Format("ObrinixFocusManager.cs function SetTargetPosElementKeyboardFocus previosPosition is {0}\nCurrentPosition is {1}",
                                    _totalFocusElements[previosPosition].Element.Name, _totalFocusElements[pos].Element.Name));
                if (null != this.TabFocusedChangedEvent)
                {
                    this.TabFocusedChangedEvent(_totalFocusElements[previosPosition].Element,_totalFocusElements[pos].Element);
                }
                Keyboard.Focus(_totalFocusElements[pos].Element);
                FireSetKeyboardFocusEvent(_totalFocusElements[pos].Element, e);

                return;
            }
            else
            {
                // Example with 4 entries, none focusable, starting at 2 with Tab: the positions
                // tried are 3, 0 and 1, then 2 equals the start and the search ends, leaving focus
                // where it was.
                if (isTab)
                {
                    CalculateNextTabFocusElementPostion();
                }
                else
                {
                    CalculateNextShiftTabFocusElementPosition();
                }

                if (_currentFocusElementPos == _setFocusStartPos)
                {
                    _setFocusStartPos = N_A;
                    return;
                }

                SetTargetPosElementKeyboardFocus(e, _currentFocusElementPos, isTab);
            }
            
        }

        /// <summary>
        /// Callback handed to a custom tab function so it can give Tab handling back. It drops the
        /// custom element, steps one entry in the requested direction and defers the focus search
        /// to the dispatcher, as the normal Tab path does.
        /// </summary>
        public void ResetCustomTabControlInfo(KeyEventArgs e, bool isTab)
        {
            if (null != _currentCustomTabControlElement)
            {
                _currentCustomTabControlElement = null;
            }

            if (!CheckCurrentFocusElementPos())
            {
                return;
            }

            if (isTab)
            {
                CalculateNextTabFocusElementPostion();
            }
            else
            {
                CalculateNextShiftTabFocusElementPosition();
            }

            // BeginInvoke queues the focus change to run after the current call returns; the start
            // position is recorded when the delegate runs, which is where the skip loop begins.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)delegate()
            {
                _setFocusStartPos = _currentFocusElementPos;
                SetTargetPosElementKeyboardFocus(e, _currentFocusElementPos, isTab);
            });
        }

        /// <summary>
        /// used for reset A leaf keyboard circle start Element
        /// </summary>
        /// <param name="element"></param>
        public void ResetKeyCircle(FrameworkElement element)
        {
            // Makes the next navigation key in KeyDown reposition relative to the start element.
            // When element is null, the entry at the current position becomes the start, which
            // needs a built Tab list and an in-range position.
            _isRestartKeyCircle = true;

            if (null == element)
            {
                _alonePluginStartElement = _totalFocusElements[_currentFocusElementPos].Element;
            }
            else
            {
                _alonePluginStartElement = element;
            }
        }    

        /// <summary>
        /// Steps forward with wraparound: with 3 entries, position 2 becomes 0.
        /// </summary>
        private void CalculateNextTabFocusElementPostion()
        {
            if (++_currentFocusElementPos > _totalFocusElements.Count - 1)
            {
                _currentFocusElementPos = 0;
            }
        }

        /// <summary>
        /// Steps back with wraparound: position 0 becomes Count - 1.
        /// </summary>
        private void CalculateNextShiftTabFocusElementPosition()
        {
            if (--_currentFocusElementPos < 0)
            {
                _currentFocusElementPos = _totalFocusElements.Count - 1;
            }
        }

        /// <summary>
        /// Returns the wrapped index before currentPosition without changing the stored position.
        /// </summary>
        private int GetPreviosFocusElementPosition(int currentPosition)
        {
            if (--currentPosition < 0)
            {
                currentPosition = _totalFocusElements.Count - 1;
            }
            return currentPosition;
        }

        /// <summary>
        /// Raises SetKeyboardFocusedEvent with the focused element as sender; AddRule and
        /// ReplaceRule pass null key arguments when they set focus without a key.
        /// </summary>
        private void FireSetKeyboardFocusEvent(object sender,KeyEventArgs e)
        {
            if (null != this.SetKeyboardFocusedEvent)
            {
                this.SetKeyboardFocusedEvent(sender, e);
            }
        }
        #endregion

        #region Private Event Handler
        /// <summary>
        /// Handles arrow keys and Tab only. It first re-syncs the position to the focused element,
        /// then applies a pending restart, then dispatches by key; e is marked handled for each of
        /// these keys.
        /// </summary>
        void KeyDown(object sender,ref KeyEventArgs e)
        {
            if ( (Key.Left != e.Key)
                 && Key.Up != e.Key
                 && Key.Down != e.Key
                 && Key.Right != e.Key
                 && Key.Tab != e.Key)
            {
                return;
            }


            // Tracks the real focus, so focus moved by mouse or by code since the last key still
            // counts; an unlisted element keeps the old position.
            FrameworkElement currentFocus = Keyboard.FocusedElement as FrameworkElement;
            int getPos = GetElementInFocusElementsListPos(currentFocus);
            if (N_A != getPos)
            {
                _currentFocusElementPos = getPos;
            }

            // Places the position one step before the restart element in the key's direction, so
            // the step that follows lands on it. With 5 entries and the start element at 0, Tab
            // sets 4, which wraps to 0, and Shift+Tab sets 1, which steps back to 0. If the
            // element is absent, movingPos 1 makes Tab land on index 1.
            if (_isRestartKeyCircle && null != _totalFocusElements)
            {
                _isRestartKeyCircle = false;
                int movingPos = _totalFocusElements.FindIndex(t => t.Element.Equals(_alonePluginStartElement));
                if (0 > movingPos)
                {
                    movingPos = TO_RUN_SELF_FUNCTION;
                }
                
                // Comparing for equality with Shift means Shift counts only when it is the sole
                // modifier; Ctrl+Shift+Tab is treated as forward Tab, here and in the switch
                // below.
                if (ModifierKeys.Shift != e.KeyboardDevice.Modifiers)
                {
                    _currentFocusElementPos = (0 < movingPos ? movingPos : _totalFocusElements.Count) - 1 /*current++ */;
                }
                else
                {
                    // When the start element is last, this value exceeds the list.
                    // CheckCurrentFocusElementPos then resets it to 0, and the backward step wraps
                    // to the last entry, so focus still lands on the start element.
                    _currentFocusElementPos = movingPos + 1 /*current-- */;
                }
            }

            switch (e.Key)
            {
                // Up is folded into Left and Down into Right, because each scope is a single
                // cycle.
                case Key.Left:
                case Key.Up:
                    DeposeKeyDownDirectionMessage(Key.Left, ref e);
                    e.Handled = true;
                    break;
                case Key.Right:
                case Key.Down:
                    DeposeKeyDownDirectionMessage(Key.Right, ref e);
                    e.Handled = true;
                    break;
                case Key.Tab:
                    e.Handled = true;
                    if (ModifierKeys.Shift != e.KeyboardDevice.Modifiers)
                    {
                        DeposeKeyDownTabMessage(e);
                    }
                    else
                    {
                        DeposeKeyDownShiftTabMessage(e);
                    }
                    break;
                default:
                    break;
            }   
        }

        /// <summary>
        /// Forward Tab. While the active custom element is still the current entry, the key goes to
        /// its function and the position stays put. Otherwise the custom state is dropped, the
        /// position steps forward and the focus search runs later on the dispatcher.
        /// </summary>
        private void DeposeKeyDownTabMessage(KeyEventArgs e)
        {
            if (!CheckCurrentFocusElementPos())
            {
                return;
            }

            if (null != _currentCustomTabControlElement)
            {
                // Compares the wrapper object with the current entry.
                if (_currentCustomTabControlElement.Equals(_totalFocusElements[_currentFocusElementPos]))
                {
                    // Only the first entry into a custom element passes ResetCustomTabControlInfo;
                    // later keys pass null, so the callback arrives only with that first call.
                    _currentCustomTabControlElement.ElementTabFunction(new CustomTabControlEventArgs(e, null));
                    return;
                }
                else
                {
                    _currentCustomTabControlElement = null;
                }
            }

            CalculateNextTabFocusElementPostion();

            // Deferred with BeginInvoke so the focus change happens after this key handler
            // returns; the start position is taken when the delegate runs.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)delegate()
            {
                _setFocusStartPos = _currentFocusElementPos;
                SetTargetPosElementKeyboardFocus(e, _currentFocusElementPos, true);
            });
        }

        /// <summary>
        /// Mirror of DeposeKeyDownTabMessage for Shift+Tab: it steps backward and searches backward
        /// for a focusable entry.
        /// </summary>
        private void DeposeKeyDownShiftTabMessage(KeyEventArgs e)
        {
            if (!CheckCurrentFocusElementPos())
            {
                return;
            }

            if (null != _currentCustomTabControlElement)
            {

                if (_currentCustomTabControlElement.Equals(_totalFocusElements[_currentFocusElementPos]))
                {
                    _currentCustomTabControlElement.ElementTabFunction(new CustomTabControlEventArgs(e, null));
                    return;
                }
                else
                {
                    _currentCustomTabControlElement = null;
                }
            }

            CalculateNextShiftTabFocusElementPosition();

            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)delegate()
            {
                _setFocusStartPos = _currentFocusElementPos;
                SetTargetPosElementKeyboardFocus(e, _currentFocusElementPos, false);
            });
        }

        /// <summary>
        /// Arrow-key movement inside the scope list that holds the focused element. Unlike Tab,
        /// this needs the focused element itself to be in a scope; its ancestors are not searched.
        /// </summary>
        private void DeposeKeyDownDirectionMessage(Key direction, ref KeyEventArgs e)
        {
            if (!CheckCurrentFocusElementPos())
            {
                return;
            }

            FrameworkElement currentFocus = Keyboard.FocusedElement as FrameworkElement;

            bool isInGroup = false;

            // 0 as Global Menu ID
            for (_currentGroupId = Group_GlobalMenu; _currentGroupId < _scopeList.Count; _currentGroupId++)
            {
                foreach (var element in _scopeList[_currentGroupId])
                {
                    if (!element.Element.Equals(currentFocus))
                    {
                        continue;
                    }
                    isInGroup = true;
                    break;
                }
                if (isInGroup)
                {
                    break;
                } 
            }

            // The loop variable is an index into _scopeList. Reaching Count means no scope
            // contains the focused element, so the key is swallowed without moving focus.
            if (_currentGroupId == _scopeList.Count)
            {
                _currentGroupId = N_A;
            }

            if (N_A == _currentGroupId)
            {
                e.Handled = true;
                return;
            }

            if (0 == _scopeList[_currentGroupId].Count)
            {
                return;
            }
            //if current group has one element , need key event work what has specified
            if (1 == _scopeList[_currentGroupId].Count)
            {
                // A single-element scope passes arrow keys only to its ElementDirectionFunction;
                // without one, the key changes nothing here.
                if (_scopeList[_currentGroupId][0].ElementDirectionFunction != null)
                {
                    _scopeList[_currentGroupId][0].ElementDirectionFunction(e);
                    e.Handled = true;
                }
                return;
            }

            // Index of the focused element within the scope; it equals Count when the element is
            // missing, which ends handling.
            int groupCurrentPosition = 0;

            foreach (var item in _scopeList[_currentGroupId])
            {
                if (item.Element.Equals(currentFocus))
                {
                    break;
                }
                groupCurrentPosition++;
            }

            if (groupCurrentPosition == _scopeList[_currentGroupId].Count)
            {
                return;
            }

            // Left searches backward for a focusable element. At index 0 it tries only the last
            // element, so no further entries are tried after wrapping. With [a, b, c, d] focused
            // on c and b disabled, b is skipped and a gets focus; if a is disabled too, d is
            // tried, and if d also fails, focus stays on c.
            if (Key.Left == direction)
            {
                while (groupCurrentPosition >= 0)
                {
                    if (0 == groupCurrentPosition)
                    {
                        if (IsTargetFocusable(_scopeList[_currentGroupId][_scopeList[_currentGroupId].Count - 1].Element))
                        {
                            Keyboard.Focus(_scopeList[_currentGroupId][_scopeList[_currentGroupId].Count - 1].Element);
                            FireSetKeyboardFocusEvent(_scopeList[_currentGroupId][_scopeList[_currentGroupId].Count - 1].Element, e);
                            e.Handled = true;
                        }
                        break;
                    }
                    if (IsTargetFocusable(_scopeList[_currentGroupId][--groupCurrentPosition].Element))
                    {
                        Keyboard.Focus(_scopeList[_currentGroupId][groupCurrentPosition].Element);
                        FireSetKeyboardFocusEvent(_scopeList[_currentGroupId][groupCurrentPosition].Element, e);
                        e.Handled = true;
                        break;
                    }
                }
            }

            // Right searches forward. At the last index it tries the first element, then falls
            // back to the first focusable element from the start of the scope, which can be the
            // focused one itself. With [a, b, c] focused on b and c disabled, c fails, the next
            // pass is at the last index and a gets focus.
            if (Key.Right == direction)
            {
                while (groupCurrentPosition < _scopeList[_currentGroupId].Count)
                {
                    if (groupCurrentPosition == _scopeList[_currentGroupId].Count - 1)
                    {
                        if (IsTargetFocusable(_scopeList[_currentGroupId][0].Element))
                        {
                            Keyboard.Focus(_scopeList[_currentGroupId][0].Element);
                            FireSetKeyboardFocusEvent(_scopeList[_currentGroupId][0].Element, e);
                            e.Handled = true;
                        }
                        else
                        {
                            foreach (var item in _scopeList[_currentGroupId])
                            {
                                if (IsTargetFocusable(item.Element))
                                {
                                    Keyboard.Focus(item.Element);
                                    FireSetKeyboardFocusEvent(item.Element, e);
                                    e.Handled = true;
                                    break;
                                }
                                continue;
                            }
                            
                        }
                        break;
                    }
                    if (IsTargetFocusable(_scopeList[_currentGroupId][++groupCurrentPosition].Element))
                    {
                        Keyboard.Focus(_scopeList[_currentGroupId][groupCurrentPosition].Element);
                        FireSetKeyboardFocusEvent(_scopeList[_currentGroupId][groupCurrentPosition].Element, e);
                        e.Handled = true;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Get Instance of ObrinixFocusManager
        /// </summary>
        /// <returns></returns>
		 public static ObrinixFocusManager GetInstance()
        {
            // Creation is not locked; the first caller creates the shared instance.
            if (null == _Instance)
            {
                _Instance = new ObrinixFocusManager();
            }
            return _Instance;
        }
        /// <summary>
        /// UIItemsView owns this API only in this project
        /// </summary>
        /// <param name="group"></param>
        /// <param name="defaultFocusElement"></param>
		 public void AddRule(ObrinixFocusElementsGroup group, FrameworkElement defaultFocusElement = null)
        {
            // Both derived lists are rebuilt from scratch because the Generate methods append.
            // Unlike ReplaceRule, the group is appended even when a group with the same ID is
            // already registered.
            _scopeList.Clear();

            if (null != _totalFocusElements)
            {
                _totalFocusElements.Clear();
            }

            if (null == _focusElementsGroups)
            {
                _focusElementsGroups = new List<ObrinixFocusElementsGroup>();
            }

            _focusElementsGroups.Add(group);

            GenerateTabIndex();
            GenerateScopes();

            // The default element gets focus only if it is focusable now. The position then moves
            // to its Tab-list index, and stays unchanged when it has none, as with a TabIndex of
            // N_A.
            if (null != defaultFocusElement && IsTargetFocusable(defaultFocusElement))
            {
                Keyboard.Focus(defaultFocusElement);
                FireSetKeyboardFocusEvent(defaultFocusElement, null);
                for (int i = 0; i < _totalFocusElements.Count; i++)
                {
                    if (_totalFocusElements[i].Element.Equals(defaultFocusElement))
                    {
                        _currentFocusElementPos = i;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// BackstageDevice & FactoryMenu owns this API only in this project
        /// </summary>
        /// <param name="group"></param>
        /// <param name="defaultFocusElement"></param>
        public void ReplaceRule(ObrinixFocusElementsGroup group, FrameworkElement defaultFocusElement = null)
        {
            // A null group leaves all state untouched; the check comes before any list is cleared.
            if (null == group)
            {
                return;
            }

            _scopeList.Clear();

            if (null != _totalFocusElements)
            {
                _totalFocusElements.Clear();
            }

            if (null == _focusElementsGroups)
            {
                _focusElementsGroups = new List<ObrinixFocusElementsGroup>();
            }

            // Replaces a registered group with the same ID in place, or appends the group when the
            // ID is new.
            CheckAndReplaceEqualGroup(group);

            GenerateTabIndex();
            GenerateScopes();

            if (null != defaultFocusElement && IsTargetFocusable(defaultFocusElement))
            {
                Keyboard.Focus(defaultFocusElement);
                FireSetKeyboardFocusEvent(defaultFocusElement, null);
                for (int i = 0; i < _totalFocusElements.Count; i++)
                {
                    if (_totalFocusElements[i].Element.Equals(defaultFocusElement))
                    {
                        _currentFocusElementPos = i;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Remove a rule when this rule' UI is not use   <only request for this project>
        /// </summary>
        /// <param name="groupID"></param>
		 public void RemoveGroup(int groupID)
        {
            // Removes at most the first group with this ID, then rebuilds both derived lists, even
            // when no group matched. The current position is not reset here;
            // CheckCurrentFocusElementPos clamps it on the next navigation key.
            if (null == _focusElementsGroups || 0 == _focusElementsGroups.Count)
            {
                return;
            }

            for (int i = 0; i < _focusElementsGroups.Count; i++)
            {
                if (_focusElementsGroups[i].ID == groupID)
                {
                    _focusElementsGroups.RemoveAt(i);
                    break;
                }
            }

            if (null != _scopeList)
            {
                _scopeList.Clear();
            }

            if (null != _totalFocusElements)
            {
                _totalFocusElements.Clear();
            }

            GenerateTabIndex();
            GenerateScopes();
        }
        #endregion
		

		 /// <summary>
		 /// src is the entry before the newly focused one in Tab-list order, and dec is the element
		 /// receiving focus, as raised by SetTargetPosElementKeyboardFocus.
		 /// </summary>
		 public delegate void TabFocusedChangedHandler(FrameworkElement src, FrameworkElement dec);
    }
}
