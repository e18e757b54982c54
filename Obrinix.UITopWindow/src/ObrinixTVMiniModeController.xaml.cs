/*
 * A mini-mode TV control bar that turns button clicks into events for its host. Each click handler
 * first raises ButtonsClickEvent, then any handler-specific event. The broadcasting-type button
 * asks subscribers for the current selection through a ref callback, advances it one step, and
 * reports the new value back. The current type starts from the last played channel's saved info.
 * The host also drives the previous/next buttons' enabled state and gets focus elements for
 * five-way navigation.
 */
namespace Obrinix.UITopWindow
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using Obrinix.Presentation.ComDef;
    using Obrinix.Common;
    using Obrinix.Common.Utility;

    /// <summary>
    /// ObrinixTVMiniModeController.xaml 的交互逻辑
    /// </summary>
    public partial class ObrinixTVMiniModeController : UserControl
    {
        /// <summary>
        /// 开始或停止录屏时的事件代理
        /// </summary>
        public delegate void StartOrStopRecordHandler();

        /// <summary>
        /// 获取当前选中的播放带
        /// </summary>
        /// <param name="selectedBroadcastingType"></param>
        public delegate void GetSelectedBroadcastingTypeHandler(ref BroadcastingType selectedBroadcastingType);

        /// <summary>
        /// 设置当前选中的播放带
        /// </summary>
        /// <param name="bct"></param>
        public delegate ChannelItem SetSelectedBroadcastingType(BroadcastingType bct);

        /// <summary>
        /// Backing delegate for ButtonsClickEvent. Every click handler in this class invokes it
        /// before doing anything else.
        /// </summary>
        private System.Action _ButtonsClickEvent;
        /// <summary>
        /// 按钮点击事件
        /// </summary>
        public event System.Action ButtonsClickEvent
        {
            add
            {
                _ButtonsClickEvent += value;
            }
            remove
            {
                _ButtonsClickEvent -= value;
            }
        }

        /// <summary>
        /// 开始或停止录屏
        /// </summary>
        private StartOrStopRecordHandler _StartOrStopRecordEvent;
        /// <summary>
        /// 开始或停止录屏事件
        /// </summary>
        public event StartOrStopRecordHandler StartOrStopRecordEvent
        {
            add
            {
                _StartOrStopRecordEvent += value;
            }
            remove
            {
                _StartOrStopRecordEvent -= value;
            }
        }

        /// <summary>
        /// Its handlers return a ChannelItem, but the invocation below discards the result.
        /// </summary>
        private SetSelectedBroadcastingType _SetSelectedBroadcastingType;
        /// <summary>
        /// 设置当前选中的播放带
        /// </summary>
        public event SetSelectedBroadcastingType SetSelectedBroadcastingTypeEvent
        {
            add
            {
                _SetSelectedBroadcastingType += value;
            }
            remove
            {
                _SetSelectedBroadcastingType -= value;
            }
        }


        private BroadcastingType _CurrentBroadcastingType;
        /// <summary>
        /// 获取当前正在播放的广播类型
        /// </summary>
        public BroadcastingType CurrentBroadcastingType
        {
            // Setting this from outside changes the starting point of the next broadcasting-type
            // step without raising any event.
            get { return _CurrentBroadcastingType; }
            set { _CurrentBroadcastingType = value; }
        }


        /// <summary>
        /// Because the delegate takes its argument by ref, each subscriber in the chain can
        /// overwrite _CurrentBroadcastingType, and the next subscriber sees the updated value.
        /// </summary>
        private GetSelectedBroadcastingTypeHandler _GetSelectedBroadcastingTypeHandler;
        /// <summary>
        /// 获取当前选中的播放带
        /// </summary>
        public event GetSelectedBroadcastingTypeHandler GetSelectedBroadcastingTypeEvent
        {
            add
            {
                _GetSelectedBroadcastingTypeHandler += value;
            }
            remove
            {
                _GetSelectedBroadcastingTypeHandler -= value;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public ObrinixTVMiniModeController()
        {
            this.InitializeComponent();
            // Seeds the current type from the saved last-played channel, so the first
            // broadcasting-type click steps from that type when no
            // GetSelectedBroadcastingTypeEvent subscriber overrides it.
            _CurrentBroadcastingType = ProgramInfoSaver.Instance.GetLastPlayChannelInfo().broadcastingType;
        }

        /// <summary>
        /// 录屏按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecStartOrStopButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ButtonsClickEvent != null)
            {
                _ButtonsClickEvent();
            }

            // ButtonsClickEvent has already been raised at this point. The record event is raised
            // only when the sender is a ToggleButton.
            var senderButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (senderButton == null)
            {
                return;
            }

            bool isChecked = senderButton.IsChecked.Value;
            if (_StartOrStopRecordEvent != null)
            {
                _StartOrStopRecordEvent();
            }
        }

        private void BroadcastingTypeButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ButtonsClickEvent != null)
            {
                _ButtonsClickEvent();
            }

            if (_GetSelectedBroadcastingTypeHandler != null)
            {
                // This runs before NextBct so the step starts from the selection the subscribers
                // report rather than from a stale local value.
                _GetSelectedBroadcastingTypeHandler(ref _CurrentBroadcastingType);
            }
            // NextBct picks the following type using the broadcasting-type table from the device
            // manager's enabled global functions, and the result replaces the stored type.
            _CurrentBroadcastingType = OBRINIXUtil.NextBct(_CurrentBroadcastingType, ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl);
            if (_SetSelectedBroadcastingType != null)
            {
                //通知公共区域，当前选中的播放带改变了。
                _SetSelectedBroadcastingType(_CurrentBroadcastingType);
            }
        }

        /// <summary>
        /// 设置上一个、下一个频道的状态
        /// </summary>
        /// <param name="e"></param>
        public void SetPreAndNextChannelButtonState(SwitchBroadcastingTypeResult e)
        {
            // Both buttons are disabled for any failure result, whether the channel list is null
            // or empty. They are enabled only on Success.
            if (e != SwitchBroadcastingTypeResult.Success)
            {
                PreButton.IsEnabled = false;
                NextButton.IsEnabled = false;
            }
            else
            {
                PreButton.IsEnabled = true;
                NextButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Builds a new list on each call, in the order previous, next, broadcasting type, record
        /// and volume, with each button wrapped together with its own pair of numeric arguments.
        /// </summary>
        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            List<ObrinixFocusElement> focusElementsList = new List<ObrinixFocusElement>();
            ObrinixFocusElement miniModePlay = new ObrinixFocusElement(45, 45, PreButton, null, null);
            ObrinixFocusElement miniModeNextChannel = new ObrinixFocusElement(46, 46, NextButton, null, null);
            ObrinixFocusElement miniModeBct = new ObrinixFocusElement(47, 47, BroadcastingTypeButton, null, null);
            ObrinixFocusElement miniModeRecord = new ObrinixFocusElement(48, 48, RecStartOrStopButton, null, null);
            ObrinixFocusElement miniModeVolume = new ObrinixFocusElement(49, 49, VolumnControlButton, null, null);
            focusElementsList.Add(miniModePlay);
            focusElementsList.Add(miniModeNextChannel);
            focusElementsList.Add(miniModeBct);
            focusElementsList.Add(miniModeRecord);
            focusElementsList.Add(miniModeVolume);
            return focusElementsList;
        }

        /// <summary>
        /// Clears tab focus on the same five buttons that GetFiveWayFocusElementsList exposes, so
        /// no highlight remains after focus leaves this bar.
        /// </summary>
        public void ClearControlFocusStatus()
        {
            VolumnControlButton.IsTabFocused = false;
            PreButton.IsTabFocused = false;
            NextButton.IsTabFocused = false;

            BroadcastingTypeButton.IsTabFocused = false;
            RecStartOrStopButton.IsTabFocused = false;
        }

        /// <summary>
        /// This handler only raises ButtonsClickEvent.
        /// </summary>
        private void PreButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ButtonsClickEvent != null)
            {
                _ButtonsClickEvent();
            }
        }

        /// <summary>
        /// Like PreButton_Click, this handler only raises ButtonsClickEvent.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ButtonsClickEvent != null)
            {
                _ButtonsClickEvent();
            }
        }
    }
}
