/*
 * Settings sheet for an account ID and password. Reading Control lazily builds the panel, loads
 * both stored values through ViewMode and makes the sheet the panel's DataContext. Each property
 * setter replaces its entry in SheetModifiedValue, fires the modified notification and
 * PropertyChanged, and Save hands the whole dictionary to ViewMode.ApplySettings before clearing
 * it. A PasswordBox cannot be data-bound, so the BindedPassword attached property and the
 * PasswordChanged handler relay edits in both directions. The static IsFirstStartTVSheet flag
 * keeps the change raised when Loaded writes the stored password from being recorded as an edit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Reflection;

using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using ObrinixElevateWarpper;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// tallelixアカウントの設定タブ
    /// </summary>
    public class AppSettingTalleLixSheet : AppSettingSheetBase
    {
        /// <summary>
        /// Cached panel; null until Control is first read.
        /// </summary>
        private UserControl _control;

        private string _talleLixID = String.Empty;
        private string _talleLixPassword = String.Empty;

        public AppSettingTalleLixSheet()
        {
            // Creates the dictionary only when the base class has not already provided one.
            if (SheetModifiedValue == null)
            {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }
        }

        #region Sheet

        /// <summary>
        /// SheetID
        /// </summary>
        public override int SheetID
        {
            get { return (int)AppSettingID.AppSet_TalleLix; }
        }

        /// <summary>
        /// SheetName
        /// </summary>
        public override string SheetName
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_14"); }
        }

        #endregion Sheet


        /// <summary>
        /// UIC埋め込み
        /// </summary>
        /// <returns></returns>
        public override UserControl Control
        {
            get
            {
                // PrepareData runs before DataContext is set, so the first binding pass already
                // sees the loaded values. Because the setters record changes, this also fills
                // SheetModifiedValue with both entries.
                if (_control == null)
                {
                    LOG.Info("Create TalleLixSheet control:",this);
                    ASTalleLixSettingPanel ucTalleLixSetting = new ASTalleLixSettingPanel();
                    ucTalleLixSetting.Loaded += hts_Loaded;
                    _control = ucTalleLixSetting;

                    PrepareData();
                    _control.DataContext = this;
                }
                return _control;
            }
        }

        void hts_Loaded(object sender, RoutedEventArgs e)
        {
            ASTalleLixSettingPanel pnl = _control as ASTalleLixSettingPanel;
            if (pnl != null)
            {
                // The flag is raised around the password assignment so the PasswordChanged event
                // it triggers is skipped, then lowered for real typing.
                IsFirstStartTVSheet = true;
                SetPasswordDefalutValue();
                IsFirstStartTVSheet = false;
                //hyperlink設定
                pnl.hyperlink.NavigateUri = new System.Uri(String.Format("https://www.tallelix.net/support/member/02/"));
                // Same remove-then-add pattern as below, keeping one navigation handler per
                // hyperlink.
                pnl.hyperlink.RequestNavigate -= hyperlink_RequestNavigate;
                pnl.hyperlink.RequestNavigate += hyperlink_RequestNavigate;
                // These handlers are removed before being added on every Loaded, so a control
                // loaded more than once keeps a single subscription.
                pnl.TalleLixIDBox.TextChanged -= new TextChangedEventHandler(TalleLixIDBox_TextChanged);
                pnl.TalleLixIDBox.TextChanged += new TextChangedEventHandler(TalleLixIDBox_TextChanged);
                pnl.TalleLixPasswordBox.PasswordChanged -= new RoutedEventHandler(PasswordBoxPasswordChanged);
                pnl.TalleLixPasswordBox.PasswordChanged += new RoutedEventHandler(PasswordBoxPasswordChanged);
            }
        }

        //hyperlink_RequestNavigate
        void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Hands the link to the shell; any launch failure is swallowed so it does not
                // propagate into the UI.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception)
            { }
        }

        #region ISettingSheet

        /// <summary>
        /// 初期設定
        /// </summary>
        public override void PrepareData()
        {
            // Account first, then password; each assignment records a pending change.
            PrepareTalleLixAccountData();
            PrepareTalleLixPasswordData();
        }

        /// <summary>
        /// 設定値をModel層に適用する。
        /// </summary>
        public void PrepareTalleLixAccountData()
        {
            // Goes through the property setter, so the loaded value is also written into
            // SheetModifiedValue.
            TalleLixID = ViewMode.GetTalleLixAccountValue();
        }

        /// <summary>
        /// 設定値をModel層に適用する。
        /// </summary>
        public void PrepareTalleLixPasswordData()
        {
            TalleLixPassword = ViewMode.GetTalleLixPasswordValue();
        }

        /// <summary>
        /// Reloads the stored values, which replaces the pending entries with those values rather
        /// than emptying the dictionary.
        /// </summary>
        public override void UndoDefaultValueModified()
        {
            PrepareTalleLixAccountData();
            PrepareTalleLixPasswordData();
        }

        /// <summary>
        /// 設定値を保存。
        /// </summary>
        public override void Save()
        {
            // With no pending entries nothing is applied or notified. Otherwise it applies,
            // reports no modification, then clears, in that order.
            if (SheetModifiedValue.Count > 0)
            {
                ViewMode.ApplySettings(this, SheetModifiedValue);
                FireValueNoModified(this, null);
                SheetModifiedValue.Clear();
            }
        }
        #endregion ISettingSheet

        #region Tv Account

        //ユーザーがテキストボックスに入力した場合のイベント
        void TalleLixIDBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The new panel is created on the current UI thread, so its Dispatcher is that
            // thread's dispatcher.
            ASTalleLixSettingPanel pnl = new ASTalleLixSettingPanel();
            TextBox textBox = sender as TextBox;
            if (textBox == null)
                return;
            pnl.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Dispatcher sends the last event only so
                //  e.Changes holds all the needed TextChange objects
                var changes = new TextChange[e.Changes.Count];
                e.Changes.CopyTo(changes, 0);

                var replaceText = textBox.Text;

                // Assigning only on a real difference keeps the setter, which records and
                // notifies, from firing when the binding has already pushed the same text.
                if (textBox.Text != TalleLixID)
                    TalleLixID = textBox.Text;
                
            }),System.Windows.Threading.DispatcherPriority.Send);

        }

        /// <summary>
        /// ホームネットTVアカウント
        /// </summary>
        public string TalleLixID
        {
            get { return _talleLixID; }
            // Remove-then-add replaces any earlier entry, so the dictionary holds at most one
            // value per category. Every assignment notifies, even when the value is unchanged.
            set
            {
                _talleLixID = value;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.TalleLixAccount))
                    SheetModifiedValue.Remove(AppSettingCategoryID.TalleLixAccount);
                SheetModifiedValue.Add(AppSettingCategoryID.TalleLixAccount, _talleLixID);
                FireValueModified(null, this);
                OnPropertyChanged("TalleLixID");
            }
        }

        /// <summary>
        /// ホームネットTVパスワード
        /// </summary>
        //アカウントとパスワードの設定　20150319
        public string TalleLixPassword
        {
            get { return _talleLixPassword; }
            set 
            {
                // Same pattern as TalleLixID, under the TalleLixPassword category key.
                _talleLixPassword = value;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.TalleLixPassword))
                    SheetModifiedValue.Remove(AppSettingCategoryID.TalleLixPassword);
                SheetModifiedValue.Add(AppSettingCategoryID.TalleLixPassword, _talleLixPassword);
                FireValueModified(null, this);
                OnPropertyChanged("TalleLixPassword");
            }
        }

        /// <summary>
        /// Reads the last password copied into the attached property, used to tell real edits from
        /// echoes.
        /// </summary>
        public static string GetBindedPassword(DependencyObject obj)
        {
            return (string)obj.GetValue(BindedPasswordProperty);
        }

        public static void SetBindedPassword(DependencyObject obj, string value)
        {
            obj.SetValue(BindedPasswordProperty, value);
        }
        
        /// <summary>
        /// Static, so it is shared by every sheet instance; it starts true, so the first password
        /// change event is skipped.
        /// </summary>
        public static bool IsFirstStartTVSheet = true;
        /// <summary>
        /// Attached string property, default empty; its callback copies new values into the
        /// PasswordBox.
        /// </summary>
        public static DependencyProperty BindedPasswordProperty =
            DependencyProperty.RegisterAttached("BindedPassword",
            typeof(string), typeof(AppSettingTalleLixSheet),
            new UIPropertyMetadata(string.Empty, OnBindedPasswordChanged));

        private static void OnBindedPasswordChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {

            PasswordBox pb = obj as PasswordBox;
            if (pb != null)
            {
                // A null value clears the box instead of failing.
                pb.Password = (e.NewValue == null) ? string.Empty : e.NewValue.ToString();
            }
        }

        //ユーザーがパスワードBoxに入力した場合のイベント
        void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Example: bound copy "ab", user types "abc": they differ, so the copy becomes "abc",
            // the property records it and the caret moves to the end. The callback then sets the
            // same text, raising PasswordChanged again, but the comparison now matches and nothing
            // loops.
            PasswordBox pb = sender as PasswordBox;
            var bindedPassword = GetBindedPassword(pb);
            // The change raised while Loaded assigns the stored password is skipped, and only text
            // that differs from the bound copy is treated as an edit.
            if (!IsFirstStartTVSheet && string.Compare(bindedPassword, pb.Password) != 0)
            {

                SetBindedPassword(pb, pb.Password);
                TalleLixPassword = pb.Password;
                // Start is Length + 1 with length 0, placing an empty selection after the last
                // character.
                SetPasswordBoxSelection(pb, pb.Password.Length + 1, 0);
            }
            // Cleared after every event, so at most one event is skipped each time the flag is
            // raised.
            IsFirstStartTVSheet = false;
        }

        //パスワードBoxにデフォルト値を設定
        void SetPasswordDefalutValue()
        {
            // Before Control has been read there is no panel, and nothing is set.
            ASTalleLixSettingPanel pnl = _control as ASTalleLixSettingPanel;
            if (pnl != null)
            {
                // Reads the stored password again from ViewMode instead of the TalleLixPassword
                // field.
                pnl.TalleLixPasswordBox.Password = ViewMode.GetTalleLixPasswordValue();
            }
        }

        //パスワードBoxの文字列の一番右に、カーソルを表示させる
        static void SetPasswordBoxSelection(PasswordBox passwordBox, int start, int length)
        {
            // PasswordBox has no public Select, so the non-public instance method is found by
            // reflection and invoked with start and length.
            MethodInfo select = passwordBox.GetType().GetMethod("Select",
            BindingFlags.Instance | BindingFlags.NonPublic);
            select.Invoke(passwordBox, new object[] { start, length });
        }
        #endregion Tv Account
    }

}
