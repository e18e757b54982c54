/*
 * Moves keyboard focus among groups of WPF controls with the arrow keys. CreateRule splits the
 * controls of an element list into one ordered list per distinct GroupId and copies each element's
 * TabIndex onto its control. The KeyDown handler, handed out through KeyDownHandler for the
 * hosting code to call, finds the group holding the focused control and moves focus to the
 * previous or next control in it, wrapping at both ends. Arrow order follows the list passed to
 * CreateRule, not the TabIndex values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using Obrinix.Common.Utility;


namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// VNTの設定用フォーカス処理
    /// </summary>
    public class ObrinixSettingFocusManager
    {
        /// <summary>
        /// KeyDown時に処理を割り込む
        /// </summary>
        private KeyDownEventHandler<KeyEventArgs> _keyDownHandler;

        /// <summary>
        /// KeyDown時に処理を割り込む
        /// </summary>
        public KeyDownEventHandler<KeyEventArgs> KeyDownHandler
        {
            get { return this._keyDownHandler; }
            set { this._keyDownHandler = value; }
        }

        /// <summary>
        /// 最上位から見るべて制御したいコントロールを格納しているリスト
        /// </summary>
        private List<ObrinixSettingFocusElement> _topWindowElements;

        /// <summary>
        /// 現在アクティブなグループID  初期化用-1
        /// </summary>
        private int _currentGroupId = -1;

        /// <summary>
        /// フォーック順序と制御対象のコントロールを格納したリスト
        /// </summary>
        private List<List<Control>> _scopeList = new List<List<Control>>();

        /// <summary>
        /// 対象ウィンドウのグループのIDを格納したリスト
        /// </summary>
        private List<int> _topWindowGroupsId = new List<int>();

        /// <summary>
        /// 全体を制御する静的なインスタンス
        /// </summary>
        private static ObrinixSettingFocusManager _Instance;

        /// <summary>
        /// VNTの設定用フォーカス処理用のコンストラクタ
        /// </summary>
        public ObrinixSettingFocusManager()
        {
            // Binds the private KeyDown method once per instance, so the handler given out always
            // acts on this instance's groups.
            this.KeyDownHandler = new KeyDownEventHandler<KeyEventArgs>(this.KeyDown);
        }



        /// <summary>
        /// Ids are taken in first-seen order, and each group keeps the list order of its controls:
        /// for elements with group ids 2, 1, 2 the ids become [2, 1] and the scopes [[first,
        /// third], [second]]. Both branches of the first test only add an id not yet present.
        /// CreateRule clears both lists before calling this; otherwise the new scopes would be
        /// appended to the old ones.
        /// </summary>
        private void GenerateScopes()
        {
            // 対象ウィンドウのグループのIDを抽出
            foreach (ObrinixSettingFocusElement vsf in this._topWindowElements)
            {
                if (_topWindowGroupsId.Count == 0)
                    _topWindowGroupsId.Add(vsf.GroupId);
                else
                {
                    if (_topWindowGroupsId.IndexOf(vsf.GroupId) < 0)
                        _topWindowGroupsId.Add(vsf.GroupId);
                }
            }

            // 生成
            foreach (int id in _topWindowGroupsId)
            {
                var container = new List<System.Windows.Controls.Control>();
                foreach (var son in this._topWindowElements)
                {
                    if (id == son.GroupId)
                        container.Add(son.Element);
                }
                // Every id came from an element, so each container has at least one control; the
                // navigation code indexes Count - 1 and needs every scope to be non-empty.
                if (container.Count != 0)
                    this._scopeList.Add(container);
            }
        }

        /// <summary>
        /// グループ掲示の間で移動するため、各グループのTabIndexは０から一貫させて管理する
        /// </summary>
        private void GenerateTabIndex()
        {
            if (this._topWindowElements == null)
                return;

            // 現在どのグループで使用しているか掴む
            foreach (var dale in this._topWindowElements)
            {
                dale.Element.TabIndex = dale.TabIndex;
            }
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same object afterward.
        /// </summary>
        public static ObrinixSettingFocusManager GetInstance()
        {
            if (_Instance == null)
            {
                _Instance = new ObrinixSettingFocusManager();
            }
            return _Instance;
        }

        /// <summary>
        /// Replaces any earlier rule. Because the id and scope lists are cleared first, a null or
        /// empty list leaves no scopes, and the key handler then does nothing. The default control,
        /// if given, gets keyboard focus only after the scopes are built.
        /// </summary>
        public void CreateRule(List<ObrinixSettingFocusElement> list, Control defaultFocusControl = null)
        {
            this._topWindowGroupsId.Clear();
            this._topWindowElements = list;
            this._scopeList.Clear();

            if (this._topWindowElements == null || this._topWindowElements.Count == 0)
                return;

            this.GenerateScopes();
            this.GenerateTabIndex();

            if (defaultFocusControl != null)
                Keyboard.Focus(defaultFocusControl);
        }


        /// <summary>
        /// Tab passes the first test but falls to the default case, so it is left unhandled and
        /// keeps normal Tab traversal. Up acts like Left and Down like Right.
        /// </summary>
        private void KeyDown(object sender, ref KeyEventArgs e)
        {
            if (Key.Left != e.Key &&
                Key.Up != e.Key &&
                Key.Down != e.Key &&
                Key.Right != e.Key &&
                Key.Tab != e.Key)
            {
                return;
            }

            Control current = Keyboard.FocusedElement as Control;
            if (current == null || this._scopeList.Count == 0)
                return;

            // currentのGroupIdとTabIndexを見つける
            bool find = false;
            int tabindex = 0;
            // Walks the groups in scope order and stops at the first group holding the focused
            // control. If no group holds it, the index runs past the end and is reset to 0.
            // DeposeKeyDownDirectionMessage then finds no match in group 0 either, so Left goes to
            // that group's last control and Right to its first.
            this._currentGroupId = 0;
            while (this._currentGroupId < this._scopeList.Count)
            {
                foreach (Control con in this._scopeList[this._currentGroupId])
                {
                    if (con.Equals(current))
                    {
                        find = true;
                        break;
                    }
                    tabindex++;
                }

                if (find)
                    break;
                this._currentGroupId++;
            }

            if (this._currentGroupId == this._scopeList.Count)
                this._currentGroupId = 0;

            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                    DeposeKeyDownDirectionMessage(current, Key.Left, this._currentGroupId);
                    e.Handled = true;

                    break;

                case Key.Right:
                case Key.Down:
                    DeposeKeyDownDirectionMessage(current, Key.Right, this._currentGroupId);
                    e.Handled = true;
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Finds the control's position in the group and moves to its neighbour, wrapping around.
        /// In a group of three, Left from index 0 goes to index 2, and Right from index 2 goes to
        /// index 0.
        /// </summary>
        private void DeposeKeyDownDirectionMessage(Control control, Key direction, int groupId)
        {
            int tabindex = 0;
            foreach (Control con in this._scopeList[groupId])
            {
                if (con.Equals(control))
                {
                    break;
                }
                tabindex++;
            }

            if (Key.Left == direction)
            {
                // 配列の０番だった場合、最後にいく
                if (tabindex == 0)
                {
                    Keyboard.Focus(this._scopeList[groupId][this._scopeList[groupId].Count - 1]);
                }
                else
                {
                    this._scopeList[groupId][tabindex - 1].Focus();
                    Keyboard.Focus(this._scopeList[groupId][tabindex - 1]);
                }
            }

            if (Key.Right == direction)
            {
                if (tabindex >= (this._scopeList[groupId].Count - 1))
                {
                    Keyboard.Focus(this._scopeList[groupId][0]);
                }
                else
                {
                    Keyboard.Focus(this._scopeList[groupId][tabindex + 1]);
                }
            }
        }
    }

    /// <summary>
    /// Describes one control for CreateRule. GroupId chooses the scope it navigates in, and
    /// TabIndex is written to the control's own TabIndex. Its place in the list passed to
    /// CreateRule decides its arrow key order.
    /// </summary>
    public class ObrinixSettingFocusElement
    {
        public int GroupId { get; set; }

        public Control Element { get; set; }

        public int TabIndex { get; set; }

        public ObrinixSettingFocusElement(int groupId, int tabIndex, Control element)
        {
            this.GroupId = groupId;
            this.TabIndex = tabIndex;
            this.Element = element;
        }
    }
}
