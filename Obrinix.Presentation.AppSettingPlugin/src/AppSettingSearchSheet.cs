/*
 * Backs the search page of the application settings: it builds the view once, exposes the search
 * scope as four radio-style flags plus a keyword-link switch, and keeps pending changes in
 * SheetModifiedValue keyed by category. Command handlers update that dictionary and call
 * FireValueModified; Save hands the whole dictionary to ViewMode.ApplySettings and then empties
 * it. Each key is removed before it is added again, since Dictionary.Add throws on a duplicate
 * key. PrepareData reads the values back from ViewMode when the control is first created, and
 * UndoDefaultValueModified reads them again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Presentation.ComDef;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public class AppSettingSearchSheet : AppSettingSheetBase
    {
        /// <summary>
        /// Created on the first read of Control and reused afterwards.
        /// </summary>
        private UserControl _control;

        /// <summary>
        /// One flag per scope option, index 0 to 3; exactly one is true after PrepareSearchScope or
        /// the default command.
        /// </summary>
        private ObservableCollection<bool> searchScopeList = new ObservableCollection<bool>();

        /// <summary>
        /// Scope index last loaded or chosen; 3 is also the value the default command restores.
        /// </summary>
        private int currentSocpe = 3;

        private bool _keyWordLink = true;

        public AppSettingSearchSheet()
        {
            // The dictionary may already exist on the base, so it is only created when absent.
            if (SheetModifiedValue == null)
            {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, Object>();
            }
        }

        public override int SheetID
        {
            get { return (int)AppSettingID.AppSet_Search; }
        }

        public override string SheetName
        {
            get
            {
                return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_12");
            }
        }


        public override UserControl Control
        {
            get
            {
                if (_control == null)
                {
                    LOG.Info("Create VideoSheet control:", this);
                    
                    ASSearchSetting control = new ASSearchSetting();

                    // Each routed command is paired with a binding to its Executed and CanExecute
                    // handlers; adding the bindings to the control lets commands raised inside the
                    // view reach these handlers.
                    AS_Default_Command = new RoutedCommand();
                    AS_Default_CmdBinding = new CommandBinding(AS_Default_Command, AS_Default_CmdBinding_Executed, AS_Default_CmdBinding_CanExecute);

                    AS_SearchScope_Command = new RoutedCommand();
                    AS_SearchScope_CmdBinding = new CommandBinding(AS_SearchScope_Command, AS_SearchScope_CmdBinding_Executed, AS_SearchScope_CmdBinding_CanExecute);
                    
                    AS_KeyWordLink_Check_Command = new RoutedCommand();
                    AS_KeyWordLink_Check_CmdBinding = new CommandBinding(AS_KeyWordLink_Check_Command, AS_KeyWordLink_Check_CmdBinding_Executed, AS_KeyWordLink_Check_CmdBinding_CanExecute);

                    _control = control;

                    _control.CommandBindings.Add(AS_Default_CmdBinding);

                    _control.CommandBindings.Add(AS_SearchScope_CmdBinding);
                    _control.CommandBindings.Add(AS_KeyWordLink_Check_CmdBinding);
                    LOG.Info("added video sheet command over.", this);

                    // Values are loaded before DataContext is set, so the bindings first read
                    // loaded values rather than field defaults.
                    PrepareData();

                    _control.DataContext = this;
                }
                return _control;
            }
        }

        public ObservableCollection<bool> SearchScopeList
        {
            get 
            {
                return searchScopeList;
            }
            set
            {
                searchScopeList = value;
                // Notifies so the view rebinds to a replaced collection; changes inside the
                // collection are reported by ObservableCollection itself.
                OnPropertyChanged("SearchScopeList");
            }
        }
        

        public override void PrepareData()
        {
            PrepareSearchScope();
            PrepareKeyWordLink();
        }

        private void PrepareSearchScope()
        {
            currentSocpe = ViewMode.GetSearchScope();
            if (SearchScopeList != null)
            {
                SearchScopeList.Clear();
            }
            // Example: a stored scope of 2 gives false, false, true, false; any value other than
            // 0, 1 or 2 selects the last entry, as 3 does.
            switch (currentSocpe)
            {
                case 0:
                    SearchScopeList.Add(true);
                    SearchScopeList.Add(false);
                    SearchScopeList.Add(false);
                    SearchScopeList.Add(false);
                    break;
                case 1:
                    SearchScopeList.Add(false);
                    SearchScopeList.Add(true);
                    SearchScopeList.Add(false);
                    SearchScopeList.Add(false);
                    break;
                case 2:
                    SearchScopeList.Add(false);
                    SearchScopeList.Add(false);
                    SearchScopeList.Add(true);
                    SearchScopeList.Add(false);
                    break;
                case 3:
                default:
                    SearchScopeList.Add(false);
                    SearchScopeList.Add(false);
                    SearchScopeList.Add(false);
                    SearchScopeList.Add(true);
                    break;
            }
        }

        private void PrepareKeyWordLink()
        {
            // Goes through the setter, so loading also puts a KeyWordLink entry into
            // SheetModifiedValue.
            KeyWordLink = ViewMode.GetKeyWordLink();
        }

        public bool KeyWordLink
        {
            get
            {
                return _keyWordLink;
            }
            set
            {
                // Any earlier entry for this key is replaced, so the dictionary holds only the
                // latest value.
                _keyWordLink = value;

                //collect modified value
                if(SheetModifiedValue.ContainsKey(AppSettingCategoryID.KeyWordLink))
                    SheetModifiedValue.Remove(AppSettingCategoryID.KeyWordLink);

                SheetModifiedValue.Add(AppSettingCategoryID.KeyWordLink, _keyWordLink);
                OnPropertyChanged("KeyWordLink");
            }
        }
        private bool GetKeyWordLinkEvent()
        {
            return KeyWordLink;
        }

        private void AS_Default_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Pending changes are cleared first, so the Add of SearchScope below cannot meet an
            // existing key; the KeyWordLink setter then records its own entry.
            SheetModifiedValue.Clear();

            if (SearchScopeList != null)
            {
                SearchScopeList.Clear();
            }
            SearchScopeList.Add(false);
            SearchScopeList.Add(false);
            SearchScopeList.Add(false);
            SearchScopeList.Add(true);

            // Defaults: last scope entry selected and keyword link on.
            KeyWordLink = true;

            currentSocpe = 3;
            SheetModifiedValue.Add(AppSettingCategoryID.SearchScope, new AppSettingSearchScope { SearchScope = currentSocpe });

            FireValueModified(this, null);
        }

        /// <summary>
        /// Always enabled, like the other two CanExecute handlers.
        /// </summary>
        private void AS_Default_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public RoutedCommand AS_SearchScope_Command { get; set; }
        private CommandMessageArgs AS_SearchScope_CommandParam { get; set; }

        public CommandBinding AS_SearchScope_CmdBinding { get; private set; }
        private void AS_SearchScope_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The selected scope is the position of the first true flag: with false, true, false,
            // false this gives 1; if no flag is true, IndexOf gives -1 and that value is recorded.
            currentSocpe = SearchScopeList.IndexOf(true);
            AppSettingSearchScope scope = new AppSettingSearchScope();
            scope.SearchScope = currentSocpe;

            if(SheetModifiedValue.ContainsKey(AppSettingCategoryID.SearchScope))
                SheetModifiedValue.Remove(AppSettingCategoryID.SearchScope);
            SheetModifiedValue.Add(AppSettingCategoryID.SearchScope, scope);
            FireValueModified(this, null);
        }

        private void AS_SearchScope_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public RoutedCommand AS_KeyWordLink_Check_Command { get; set; }
        private CommandMessageArgs AS_KeyWordLink_Check_CommandParam { get; set; }

        public CommandBinding AS_KeyWordLink_Check_CmdBinding { get; private set; }
        private void AS_KeyWordLink_Check_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            LOG.Info("AppSetting * General Sheet * AS_KeyWordLink_CmdBinding_Executed", this);

            if(SheetModifiedValue.ContainsKey(AppSettingCategoryID.KeyWordLink))
                SheetModifiedValue.Remove(AppSettingCategoryID.KeyWordLink);
            // The current KeyWordLink value is recorded again, replacing any earlier entry, and
            // listeners are told the sheet has changes.
            SheetModifiedValue.Add(AppSettingCategoryID.KeyWordLink, KeyWordLink);
            FireValueModified(this, null);
        }

        private void AS_KeyWordLink_Check_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public override void Save()
        {
            // Nothing is applied when no change is pending; after applying, listeners are told
            // there are no changes, then the dictionary is emptied.
            if (SheetModifiedValue.Count > 0)
            {
                ViewMode.ApplySettings(this, SheetModifiedValue);

                FireValueNoModified(this, null);
                SheetModifiedValue.Clear();
            }
        }
        public override void UndoDefaultValueModified()
        {
            // Rereads both settings from ViewMode; the KeyWordLink setter records that value as a
            // pending entry again.
            PrepareSearchScope();
            PrepareKeyWordLink();
        }
    }
}
