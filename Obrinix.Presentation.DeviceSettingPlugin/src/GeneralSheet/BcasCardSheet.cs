using System;
using System.Windows.Controls;
using GetString = Obrinix.Presentation.ComDef.GetString;
using System.Windows.Input;
using Obrinix.Common;

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// B-CAS card information setting sheet
    /// </summary>
    public class BcasCardSheet : SettingSheetBase
    {
        /// <summary>
        /// item id
        /// </summary>
        public override int Id
        {
            get
            {
                // Id sets this page's position among sibling pages.
                return (int)SheetCategoryId.General_BcasCard;
            }
        }

        /// <summary>
        /// item name
        /// </summary>
        public override string Name
        {
            get
            {
                return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_06");
            }
        }

        ///<summary> Is the parent node </summary>
        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }

        /// <summary> setting item UI </summary>
        private UserControl _control;
        /// <summary> setting item UI </summary>
        public override UserControl Control
        {
            get
            {
                // The control is built once and reused, so the command binding exists only while
                // the UI does.
                if (_control == null)
                {
                    var uc = new BcasCardUC();

                    ///<summary> command button </summary>
                    AgainGetButtonCmd = new RoutedCommand();
                    AgainGetButtonCmdBinding = new CommandBinding(AgainGetButtonCmd, GetCardInfoCmdBinding_Executed, GetCardInfoCmdBinding_CanExecute);
                    uc.CommandBindings.Add(AgainGetButtonCmdBinding);

                    _control = uc;
                    _control.DataContext = this;
                }
                return _control;
            }
        }

        /// <summary>
        /// Save (this sheet has nothing to save)
        /// </summary>
        /// <param name="isSave">Whether to save</param>
        public override void Save(bool isSave = true)
        {
            ///<summary> Save corresponding operation </summary>
        }

        /// <summary>
        /// Load card information
        /// </summary>
        public override void Load(bool isReload = false)
        {
            // Card information is fetched once per sheet instance unless a reload is requested
            // through F5 or the Reload button.
            if (_isLoaded && !isReload)
            {
                return;
            }

            ///<summary> Card information get result </summary>
            EventHandler<AsyncEventWithDataArgs<Object>> bcasinfogetHandler = null;
            // The handler removes itself on the first response, so each request handles exactly
            // one reply, whether it succeeded or failed.
            bcasinfogetHandler = (s, e) =>
            {
                _settingViewModel.BcasInfoGetUpdate -= bcasinfogetHandler;

                Common.Setting.WebApi.BcasInfoGetResponse response = e.Data as Common.Setting.WebApi.BcasInfoGetResponse;
                if (response == null)
                {
                    // A reply with no response object is dropped silently and leaves the previous
                    // values on screen.
                    return;
                }

                // Success requires no exception, an error code of 0 and a status of 1. Anything
                // else clears the fields and shows an error.
                if (e.Error != null || response.errorcode != 0 || response.status != 1)
                {
                    ///<summary> Error </summary>
                    BcasInfoGetError(response.errorcode, response.status, e.Error);
                    return;
                }

                string loginfo = "BcasInfoGetResponse: info=" + response.info + " cardId=" + response.cardId;
                _log.Info(loginfo, this);

                CardType = response.info;
                CardID = response.cardId;

                ErrorVisibility = false;
            };

            _settingViewModel.BcasInfoGetUpdate += bcasinfogetHandler;

            _settingViewModel.BCASInfoGet();

            // The sheet is marked loaded when the request is sent, not when the reply arrives, so
            // a failed fetch isn't retried until an explicit reload.
            _isLoaded = true;
        }

        /// <summary>
        /// BcasInfoGet error
        /// </summary>
        /// <param name="errorcode">Error code</param>
        /// <param name="status">Status code</param>
        /// <param name="e">Communication error</param>
        private void BcasInfoGetError(int errorcode, int status, Exception e)
        {
            String errorinfo = String.Empty;

            //1:success 2:network error otherwise:device error
            if (e != null)
            {
                ///<summary> network error </summary>
                CardType = string.Empty;
                CardID = string.Empty;

                ErrorVisibility = true;
                ErrorText = GetString.GetResourceFromResourceDictionary("D_SET_DEV_11_05");

                return;
            }

            switch (status)
            {
                case 0:
                    errorinfo = GetString.GetResourceFromResourceDictionary("D_SET_DEV_11_06");
                    CardType = string.Empty;
                    CardID = string.Empty;

                    ErrorVisibility = true;
                    ErrorText = GetString.GetResourceFromResourceDictionary("D_SET_DEV_11_06");

                    break;

                case 2:
                    errorinfo = GetString.GetResourceFromResourceDictionary("D_SET_DEV_11_05");
                    CardType = string.Empty;
                    CardID = string.Empty;

                    ErrorVisibility = true;
                    ErrorText = GetString.GetResourceFromResourceDictionary("D_SET_DEV_11_05");
                    break;

                default:
                    break;
            }

            // Statuses 0 and 2 were handled above. Any other failure, including status 1 with a
            // nonzero error code, falls through to the device-error text.
            if (errorinfo != String.Empty)
            {
                return;
            }

            ///<summary> Device error </summary>
            CardType = string.Empty;
            CardID = string.Empty;

            ErrorVisibility = true;
            ErrorText = GetString.GetResourceFromResourceDictionary("D_SET_DEV_11_05");
        }

        /// <summary>
        /// card info
        /// </summary>
        private string _cardType = string.Empty;
        public string CardType
        {
            get
            {
                return _cardType;
            }
            set
            {
                _cardType = value;
                OnPropertyChanged("CardType");
            }
        }

        private string _cardID = string.Empty;
        public string CardID
        {
            get
            {
                return _cardID;
            }
            set
            {
                _cardID = value;                
                OnPropertyChanged("CardID");
            }
        }

        private bool _errorvisable;
        /// <summary>
        /// Error Visibility
        /// </summary>
        public bool ErrorVisibility
        {
            get { return _errorvisable; }
            private set
            {
                _errorvisable = value;
                OnPropertyChanged("ErrorVisibility");
            }
        }

        private string _errortext = string.Empty;
        /// <summary>
        /// Error Text
        /// </summary>
        public string ErrorText
        {
            get { return _errortext; }
            private set
            {
                _errortext = value;
                OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// Get button command
        /// </summary>
        public RoutedCommand AgainGetButtonCmd { get; private set; }
        /// <summary>
        /// Get button command binding
        /// </summary>
        public CommandBinding AgainGetButtonCmdBinding { get; private set; }
        /// <summary>
        /// Get button command binding executed event
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event parameters</param>
        private void GetCardInfoCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ///<summary> re set </summary>
            Load(true);
        }

        /// <summary>
        /// Get button command binding executable
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event parameters</param>
        private void GetCardInfoCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reload is always available, even while an earlier request is still pending.
            e.CanExecute = true;
        }
    }
}
