/*
 * Provides the application-initialization page of the settings dialog, with two commands that
 * reset the app. The first read of Control builds the panel, attaches both command bindings to it
 * and sets the sheet as its data context. Each command asks for confirmation in a message box. On
 * OK it stores an AppInitializedAction value on the AppSettingMgr singleton and calls RestartApp.
 * Save separately applies and clears any pending entries in SheetModifiedValue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;
using System.Diagnostics;
using Obrinix.Common;
using System.Windows.Threading;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public class InitializeSettingSheet : AppSettingSheetBase
    {
        private UserControl _control;

        public override int SheetID
        {
            get { return (int)AppSettingID.AppSet_Initialize; }
        }

        public override string SheetName
        {
            get
            {
                return ComDef.GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_08");
            }
        }

        public override UserControl Control
        {
            get
            {
                // The panel is built only on the first read and cached, so the command bindings
                // are added to it just once.
                if (_control == null)
                {
                    InitializeSettingPanel view = new InitializeSettingPanel();
                    _control = view;

                    AS_InitializeApp_Command = new RoutedCommand();
                    AS_InitializeApp_CmdBinding = new CommandBinding(AS_InitializeApp_Command, AS_InitializeApp_CmdBinding_Executed, AS_InitializeApp_CmdBinding_CanExecute);
                    _control.CommandBindings.Add(AS_InitializeApp_CmdBinding);

                    AS_RelieveApp_Command = new RoutedCommand();
                    AS_RelieveApp_CmdBinding = new CommandBinding(AS_RelieveApp_Command, AS_RelieveAllDevice_CmdBinding_Executed, AS_RelieveAllDevice_CmdBinding_CanExecute);
                    _control.CommandBindings.Add(AS_RelieveApp_CmdBinding);

                    // With the sheet as DataContext, the panel's bindings resolve against this
                    // object's public properties, such as the two RoutedCommand instances.
                    view.DataContext = this;
                    // Runs after the bindings and DataContext are in place, so the data it
                    // prepares is set up on a panel that is already wired.
                    PrepareData();
                    LOG.Info("Prepare InitializeSheet Data.", this);
                }

                return _control;

            }
        }

        public InitializeSettingSheet()
        {
            // A dictionary is created only when none exists, so an existing one is kept. Save
            // needs it to be non-null.
            if (null == SheetModifiedValue)
            {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }
        }


        #region ISheet 成员

        #region 确定按钮事件处理
        public override void Save()
        {
            // ApplySettings is called only when there are pending changes. Clearing afterwards
            // stops the next Save from applying them again.
            if (SheetModifiedValue.Count > 0)
            {
                ViewMode.ApplySettings(this, SheetModifiedValue);
                SheetModifiedValue.Clear();
            }
            // This runs on every Save, including when nothing was pending.
            FireValueNoModified(this, null);
        }
        #endregion

        #endregion

        #region AS_InitializeApp_Command

        public RoutedCommand AS_InitializeApp_Command { get; set; }
        private CommandMessageArgs AS_InitializeApp_CommandParam { get; set; }

        //命令关联
        public CommandBinding AS_InitializeApp_CmdBinding { get; private set; }
        private void AS_InitializeApp_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SettingMsgBoxResult result = SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_09_01_01"),
                string.Empty, SettingMsgBoxBtn.OKCancel, SettingMsgBoxImg.Message, _ownerWnd);
            if (result == SettingMsgBoxResult.OK)
            {
                // The flag is set before RestartApp is called. If the user picks Cancel, neither
                // the flag nor the running app changes.
                AppSettingMgr.GetInstance().IsAppInitialized = AppInitializedAction.INITIALIZE_APP;
                RestartApp();
            }
        }

        

        private void RestartApp()
        {
            // BeginInvoke queues the work on the current thread's dispatcher, so it runs after
            // this command handler has returned.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(()=>
            {
                CloseAppSettingWnd();
                
                // This call sits between closing the settings window and closing the main window,
                // so the restart is started before the current process shuts down.
                OBRINIXTool.RestartApp();
                
                // CloseMainWindow only asks the main window to close, and its return value is
                // ignored here.
                CloseCurrentApp();
            }));
        }

        private string GetObrinixProcessPath()
        {
            return System.Windows.Forms.Application.ExecutablePath;
        }

        private void CloseAppSettingWnd()
        {
            if (_ownerWnd != null)
            {
                _ownerWnd.Close();
            }
        }

        private void CloseCurrentApp()
        {
            Process thisProc = Process.GetCurrentProcess();
            thisProc.CloseMainWindow();
        }

        void AS_InitializeApp_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This always returns true, so these bindings never disable the controls that use the
            // command.
            e.CanExecute = true;
        }

        #endregion

        #region AS_RelieveApp_Command

        public RoutedCommand AS_RelieveApp_Command { get; set; }
        private CommandMessageArgs AS_RelieveApp_CommandParam { get; set; }

        //命令关联
        public CommandBinding AS_RelieveApp_CmdBinding { get; private set; }
        private void AS_RelieveAllDevice_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SettingMsgBoxResult result = SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_09_14"),
                string.Empty, SettingMsgBoxBtn.OKCancel, SettingMsgBoxImg.Message, _ownerWnd);
            if (result == SettingMsgBoxResult.OK)
            {
                // This follows the same path as the initialize command, but stores RELIEVE_APP as
                // the flag value.
                AppSettingMgr.GetInstance().IsAppInitialized = AppInitializedAction.RELIEVE_APP;
                RestartApp();
            }
        }

        void AS_RelieveAllDevice_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion
    }
}
