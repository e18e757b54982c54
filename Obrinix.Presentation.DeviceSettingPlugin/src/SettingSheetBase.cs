/*
 * Abstract base for device setting sheets. Derived sheets supply the identifier, title, root flag,
 * hosted UserControl and the Save and Load logic, while the base stores a settable DeviceOperator
 * and owner window. Subscribers attach to ValueModified, ValueSaved and PropertyChanged through
 * lock-free add and remove accessors, and the protected FireValueModified, FireValueSaved and
 * OnPropertyChanged methods raise them. GetChildTypes returns null by default, and the remaining
 * helpers log errors, set the owner window's cursor and hide the owning DeviceSettingWnd.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
#endregion
namespace Obrinix.Presentation.DeviceSettingPlugin
{
    public abstract class SettingSheetBase : ISettingSheet, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate fields for the two custom events; the Fire methods invoke these fields
        /// directly.
        /// </summary>
        EventHandler<AsyncEventWithNoDataArgs> _valueModified;
        EventHandler<AsyncEventWithDataArgs<bool>> _valueSaved;

        #region ISettingSheet Members

        public abstract int Id
        {
            get;
        }

        public abstract string Name
        {
            get;
        }

        public abstract bool IsRoot
        {
            get;
        }

        public abstract UserControl Control
        {
            get;
        }

        public abstract void Save(bool isSave = true);

        public abstract void Load(bool isReload = false);

        public virtual event EventHandler<AsyncEventWithNoDataArgs> ValueModified
        {
            add
            {
                EventHandler<AsyncEventWithNoDataArgs> temp = _valueModified;
                EventHandler<AsyncEventWithNoDataArgs> cmp;
                // Adds a handler without a lock: it combines the list it read with the new
                // handler, and CompareExchange stores the result only if the field still holds
                // that list; otherwise the loop retries with the newer list. Example: two threads
                // both read list A, and one stores A+x; the other's exchange then returns A+x
                // instead of A, so it recombines to get A+x+y.
                do
                {
                    cmp = temp;
                    temp = System.Threading.Interlocked.CompareExchange(
                        ref _valueModified, (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Combine(cmp, value), cmp);
                }
                while (temp != cmp);
            }
            remove
            {
                EventHandler<AsyncEventWithNoDataArgs> temp = _valueModified;
                EventHandler<AsyncEventWithNoDataArgs> cmp;
                do
                {
                    // Same retry loop using Delegate.Remove; removing a handler that is absent
                    // leaves the list unchanged, and removing the last handler sets the field to
                    // null.
                    cmp = temp;
                    temp = System.Threading.Interlocked.CompareExchange(
                        ref _valueModified, (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Remove(cmp, value), cmp);
                }
                while (temp != cmp);
            }
        }

        /// <summary>
        /// Uses the same compare-and-retry accessors as ValueModified, over the _valueSaved field.
        /// </summary>
        public virtual event EventHandler<AsyncEventWithDataArgs<bool>> ValueSaved
        {
            add
            {
                EventHandler<AsyncEventWithDataArgs<bool>> temp = _valueSaved;
                EventHandler<AsyncEventWithDataArgs<bool>> cmp;
                do
                {
                    cmp = temp;
                    temp = System.Threading.Interlocked.CompareExchange(
                        ref _valueSaved, (EventHandler<AsyncEventWithDataArgs<bool>>)Delegate.Combine(cmp, value), cmp);
                }
                while (temp != cmp);
            }
            remove
            {
                EventHandler<AsyncEventWithDataArgs<bool>> temp = _valueSaved;
                EventHandler<AsyncEventWithDataArgs<bool>> cmp;
                do
                {
                    cmp = temp;
                    temp = System.Threading.Interlocked.CompareExchange(
                        ref _valueSaved, (EventHandler<AsyncEventWithDataArgs<bool>>)Delegate.Remove(cmp, value), cmp);
                }
                while (temp != cmp);
            }
        }

        /// <summary>
        /// The base reports no children by returning null rather than an empty array, so any caller
        /// that iterates the result must handle null.
        /// </summary>
        public virtual Type[] GetChildTypes()
        {
            return null;
        }

        /// <summary>
        /// These properties are plain and field-backed: setting them raises no PropertyChanged, and
        /// derived classes can read the protected fields directly.
        /// </summary>
        protected DeviceOperator _settingViewModel;
        public virtual DeviceOperator SettingViewModel
        {
            get
            {
                return _settingViewModel;
            }
            set
            {
                _settingViewModel = value;
            }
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
        #endregion
        #region INotifyPropertyChanged Members
        PropertyChangedEventHandler _propertyChangedEx;
        /// <summary>
        /// Uses the same compare-and-retry accessors as ValueModified, over _propertyChangedEx.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler temp = _propertyChangedEx;
                PropertyChangedEventHandler cmp;
                do
                {
                    cmp = temp;
                    temp = System.Threading.Interlocked.CompareExchange(
                        ref _propertyChangedEx, (PropertyChangedEventHandler)Delegate.Combine(cmp, value), cmp);
                }
                while (temp != cmp);
            }
            remove
            {
                PropertyChangedEventHandler temp = _propertyChangedEx;
                PropertyChangedEventHandler cmp;
                do
                {
                    cmp = temp;
                    temp = System.Threading.Interlocked.CompareExchange(
                        ref _propertyChangedEx, (PropertyChangedEventHandler)Delegate.Remove(cmp, value), cmp);
                }
                while (temp != cmp);
            }
        }
        /// <summary>
        /// Raises PropertyChanged with this sheet as the sender; with no subscribers it does
        /// nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChangedEx != null)
                _propertyChangedEx(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The sender is the sheet argument, which may differ from this instance.
        /// </summary>
        protected void FireValueModified(ISettingSheet sheet, object obj)
        {
            if (_valueModified != null)
            {
                _valueModified(sheet, new AsyncEventWithNoDataArgs(null, false, null));
            }
        }
        /// <summary>
        /// isSavedSuc becomes the event's data value and defaults to true, so a caller passes false
        /// to report a failed save.
        /// </summary>
        protected void FireValueSaved(ISettingSheet sheet, object obj, bool isSavedSuc = true)
        {
            if (_valueSaved != null)
            {
                _valueSaved(sheet, new AsyncEventWithDataArgs<bool>(isSavedSuc, null, false, null, null));
            }
        }
        #endregion
        /// <summary>
        /// Each sheet instance gets its own logger, bound to the device-setting configuration.
        /// </summary>
        protected PresentationLog _log = new PresentationLog(LoggerConfig.DeviceSetting);
        protected bool _isLoaded = false;
        // 记录errorcode或者Exception日志
        protected void ErrorOrErrorcodeLog(Exception e,int errorcode,string name)
        {
            // An exception takes precedence: when e is non-null the errorcode is not logged. Both
            // paths log at Info level, prefixed with name.
            if (e != null)
                _log.Info(name + ": error=" + e.Message, this);
            else
                _log.Info(name + ": errorcode=" + errorcode, this);
        }

        protected int TestErrorCode(int orgincode)
        {
            return orgincode;
        }

        /// <summary>
        /// Write-only; setting it before an owner window is assigned has no effect.
        /// </summary>
        protected Cursor CurrentWndCursor
        {
            set
            {
                if (_ownerWnd != null)
                {
                    _ownerWnd.Cursor = value;
                }
            }
        }

        protected void HideCurrentWnd()
        {
            // Acts only when the owner is a DeviceSettingWnd; with another window type, or none,
            // nothing happens.
            DeviceSettingWnd settingDialog = _ownerWnd as DeviceSettingWnd;
            if (settingDialog != null)
            {
                // Empties the container grid before hiding, so the window no longer holds the
                // sheet controls.
                settingDialog.ContainerGrid.Children.Clear();
                settingDialog.Hide();
            }
        }
    }
}
