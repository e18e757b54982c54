/*
 * Shows the playback settings page and reports each user edit through the UIChanged event as a
 * pair of a setting category and its value, the selected index for most entries. The owner pushes
 * stored values in through the UpdateUI methods, and setting a control that way fires the same
 * selection handlers. Two flags keep those loads from being reported for the forward and rewind
 * lists. The replay, quality and buffer handlers instead check IsLoaded, so values set before the
 * control is loaded are not sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.AppSettingPlugin
{
  public partial class ISAppViewSettingPanel : UserControl
  {
    /// <summary>
    /// Raised with the changed category and its value; the owner subscribes to collect the edits.
    /// </summary>
    public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIChanged;

    /// <summary>
    /// While true, forward and rewind changes are not reported; LockUIChangedEvent and
    /// ReleaseUIChangedEvent bracket loads of stored values.
    /// </summary>
    private bool IsDataLoadedFromDB;

    /// <summary>
    /// Set by IsDataPrepared and cleared only at the end of the rewind handler, so it mutes forward
    /// changes until the rewind selection next changes.
    /// </summary>
    private bool IsDataPrepareFromDB;

    #region Constructor And Destructor
    /// <summary>
    /// Sets the one-shot mute; for example, after this call UpdateUIForwardTime(2) and then
    /// UpdateUIRewindTime(1) both go unreported, and the rewind handler then clears the flag.
    /// </summary>
    public void IsDataPrepared()
    {
      this.IsDataPrepareFromDB = true;
    }

    /// <summary>
    /// Mutes forward and rewind reports until ReleaseUIChangedEvent is called.
    /// </summary>
    public void LockUIChangedEvent()
    {
      this.IsDataLoadedFromDB = true;
    }

    public void ReleaseUIChangedEvent()
    {
      this.IsDataLoadedFromDB = false;
    }

    public ISAppViewSettingPanel()
    {
      this.InitializeComponent();


    }
    #endregion

    #region SeekTime
    private void CB_ForwardTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var value = this.CB_ForwardTime.SelectedIndex;
      // A change is reported only when neither mute flag is set, so values loaded from storage do
      // not come back as edits.
      if ((!IsDataPrepareFromDB) && (!IsDataLoadedFromDB))
      {
        this.UIChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, dynamic>>(
                    new KeyValuePair<AppSettingCategoryID, dynamic>(AppSettingCategoryID.ForwardTimeIndex, value)));
      }
    }

    private void CB_RewindTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var value = this.CB_RewindTime.SelectedIndex;
      if ((!IsDataPrepareFromDB) && (!IsDataLoadedFromDB))
      {
        this.UIChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, dynamic>>(
                    new KeyValuePair<AppSettingCategoryID, dynamic>(AppSettingCategoryID.RewindTimeIndex, value)));
      }
      // Runs whether or not the change was reported, which ends the one-shot mute.
      this.IsDataPrepareFromDB = false;
    }

    public void UpdateAppFrontControlValue(bool isFront)
    {
    }

    /// <summary>
    /// Setting SelectedIndex fires CB_ForwardTime_SelectionChanged when the index actually changes.
    /// </summary>
    public void UpdateUIForwardTime(int forwardTimeIndex)
    {
      this.CB_ForwardTime.SelectedIndex = forwardTimeIndex;
    }

    public void UpdateUIRewindTime(int rewindTimeIndex)
    {
      this.CB_RewindTime.SelectedIndex = rewindTimeIndex;
    }
    #endregion

    #region Jimaku Language
    /// <summary>
    /// 刷新日语字幕语言UI
    /// </summary>
    /// <param name="language"></param>
    public void UpdateUIJimakuLanguage(AppSettingSuperLaguageEnum language)
    {
      // Any value other than the three handled ones leaves all radio buttons as they are.
      switch (language)
      {
        case AppSettingSuperLaguageEnum.FirstLanguage:
          this.RB_JimakuFirstLanguage.IsChecked = true;
          break;
        case AppSettingSuperLaguageEnum.SecondLanguage:
          this.RB_JimakuSecondLanguage.IsChecked = true;
          break;
        case AppSettingSuperLaguageEnum.NoLanguage:
          this.RB_JimakuNoLanguage.IsChecked = true;
          break;
      }
    }
    #endregion

    #region SubTitle Language
    /// <summary>
    /// 刷新默认字幕语言UI
    /// </summary>
    /// <param name="language"></param>
    public void UpdateUISubTieleLanguage(AppSettingSuperLaguageEnum language)
    {
      switch (language)
      {
        case AppSettingSuperLaguageEnum.FirstLanguage:
          this.RB_FirstLanguage.IsChecked = true;
          break;
        case AppSettingSuperLaguageEnum.SecondLanguage:
          this.RB_SecondLanguage.IsChecked = true;
          break;
        case AppSettingSuperLaguageEnum.NoLanguage:
          this.RB_NoLanguage.IsChecked = true;
          break;
      }
    }
    #endregion

    #region RePlaySetting
    private void CB_RePlayValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Ignores selection changes made before the control is loaded, such as the initial
      // assignment.
      if (this.IsLoaded == false)
      {
        return;
      }

      var value = RePlaySetting.SelectedIndex;
      this.UIChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, dynamic>>(
                  new KeyValuePair<AppSettingCategoryID, dynamic>(AppSettingCategoryID.ReplayIndex, value)));
    }
    #endregion

    #region ViewQualityControl
    /// <summary>
    /// 当值改变时
    /// </summary>
    /// <param name="sender">触发者</param>
    /// <param name="e">附加数据</param>
    private void ViewQualitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (this.IsLoaded == false)
      {
        return;
      }

      // Only the category is sent, with a null value.
      this.UIChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, dynamic>>(
          new KeyValuePair<AppSettingCategoryID, dynamic>(AppSettingCategoryID.ViewQuality, null)));
    }
    #endregion

    #region CB_LiveBufferSize
    //选择值变更时
    private void CB_LiveBufferSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      using (var methodInOut = new MethodInOut("[ISAppViewSettingPanel] CB_LiveBufferSize_SelectionChanged()"))
      {
        // Before loading, the change is only logged and not reported.
        if (!this.IsLoaded)
        {
          methodInOut.Info("skip (!this.IsLoaded)");
        }
        else
        {
          this.UIChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, dynamic>>(
    new KeyValuePair<AppSettingCategoryID, dynamic>(AppSettingCategoryID.LiveBufferIndex, this.CB_LiveBufferSize.SelectedIndex)));
        }
        methodInOut.Result("");
      }
    }
    //刷新UI状态


    public void UpdateUILiveBufferSize(int index)
    {

      using (var methodInOut = new MethodInOut("[ISAppViewSettingPanel] UpdateUILiveBufferSize({0})", index))
      {

        // Assigning the index fires CB_LiveBufferSize_SelectionChanged if it differs, and that
        // handler reports it once the control is loaded.
        CB_LiveBufferSize.SelectedIndex = index;
        methodInOut.Result("");
      }
    }

    #endregion
  }
}
