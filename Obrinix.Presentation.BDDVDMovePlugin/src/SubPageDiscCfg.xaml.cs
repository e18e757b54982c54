/*
 * Holds the disc quality combo box and lets the owning page attach one SelectionChanged handler at
 * a time. AddComboEvents swaps in a new handler, and ReleaseComboEvents detaches it so the page
 * can be collected. A text-press command steps the combo to the next item, wrapping to the first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Common.Exception;
using Obrinix.Presentation.ScheduleDialog;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    public partial class SubPageDiscCfg : UserControl
    {
        /// <summary>
        /// Starts true; the page only stores the flag for callers to read and set.
        /// </summary>
        public bool VirginCombo
        {
            get { return bVirginCombo; }
            set { bVirginCombo = value; }
        }

        private bool bVirginCombo = true;

        private SelectionChangedEventHandler _ComboEventHandler;

        // Constructors
        public SubPageDiscCfg()
        {
            InitializeComponent();
        }

        public void AddComboEvents(SelectionChangedEventHandler comboEventHandler)
        {
            // Removing the old handler first stops repeated calls from stacking handlers that
            // would each fire.
            if (_ComboEventHandler != null)
            {
                this.qualityCombo.SelectionChanged -= _ComboEventHandler;
            }

            _ComboEventHandler = comboEventHandler;
            this.qualityCombo.SelectionChanged += _ComboEventHandler;
        }

        public void ReleaseComboEvents()
        {
            this.qualityCombo.SelectionChanged -= _ComboEventHandler;
            _ComboEventHandler = null;//Note that the events have to be released. Otherwise, this object cannot be GC because of the reference from event handling
        }

        private void ComboBoxTextPress_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ComboBoxTextPress_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            SeparatedComboBox comboBox = sender as SeparatedComboBox;

            // Adding Count keeps the value non-negative: with 3 items, index 2 gives (2+1+3)%3 =
            // 0, and no selection (-1) also gives 0, the first item.
            comboBox.SelectedIndex = (comboBox.SelectedIndex + 1 + comboBox.Items.Count) % comboBox.Items.Count;
        }
    }

}
