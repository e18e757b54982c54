/*
 * Defines an abstract base for one application-settings sheet. Subclasses must supply the sheet's
 * ID, name and UserControl, and may override the empty Save, PrepareData, UndoDefaultValueModified
 * and UnRegisterSheetEvent hooks. The base keeps the view model and owner window in plain fields.
 * Subclasses report edits through the protected Fire helpers, which raise the SheetValueModified
 * or SheetValueNotModified event. OnPropertyChanged does the same for property binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using System.Windows;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public abstract class AppSettingSheetBase : IAppSettingSheet, INotifyPropertyChanged
    {
        public abstract int SheetID { get; }

        public abstract string SheetName { get; }

        public abstract UserControl Control { get; }

        public virtual RoutedCommand AS_Default_Command { get; set; }

        public virtual CommandMessageArgs AS_Default_CommandParam { get; set; }

        public virtual CommandBinding AS_Default_CmdBinding { get; set; }

        public virtual event System.EventHandler<AsyncEventWithNoDataArgs> SheetValueModified;
        public virtual event System.EventHandler<AsyncEventWithNoDataArgs> SheetValueNotModified;

        public virtual Dictionary<AppSettingCategoryID, object> SheetModifiedValue { get; set; }

        private AppSettingViewModel _appViewModel;

        public AppSettingViewModel ViewMode
        {
            get { return _appViewModel; }
            set { _appViewModel = value; }
        }

        protected Window _ownerWnd;

        public virtual Window OwnerWnd
        {
            get
            {
                return _ownerWnd;
            }
            set
            {
                _ownerWnd = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        public virtual void Save()
        {

        }

        public virtual void PrepareData()
        {

        }

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool JudgeWhetherItemCountZero()
        {
            return false;
        }

        /// <summary>
        /// Does nothing when no handler is attached, so it can be called before anything binds to
        /// the sheet.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Fetches the instance from AppSettingLog on every read, because this class keeps no
        /// reference of its own.
        /// </summary>
        protected PresentationLog LOG
        {
            get
            {
                return AppSettingLog.GetLogInstance();
            }
        }


        public virtual void UndoDefaultValueModified()
        {
        }


        public virtual void UnRegisterSheetEvent()
        {
        }




        /// <summary>
        /// Handlers receive the sheet argument as the sender, which may differ from this. The event
        /// args are built the same way on every call, so they carry no detail about what changed.
        /// </summary>
        protected void FireValueModified(IAppSettingSheet sheet, Object obj)
        {
            if (SheetValueModified != null)
            {
                SheetValueModified.Invoke(sheet, new AsyncEventWithNoDataArgs(null, false, null));
            }
        }

        /// <summary>
        /// Works like FireValueModified but raises SheetValueNotModified. It does nothing when no
        /// handler is subscribed.
        /// </summary>
        protected void FireValueNoModified(IAppSettingSheet sheet, Object obj)
        {
            if (SheetValueNotModified != null)
            {
                SheetValueNotModified.Invoke(sheet, new AsyncEventWithNoDataArgs(null, false, null));
            }
        }

    }
}
