/*
 * Code-behind for the panel that AppSettingEPGListSheet builds and binds; the constructor loads
 * the markup, whose FontSizeCB and LimitAgeComboBox elements the sheet reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;


namespace Obrinix.Presentation.AppSettingPlugin
{
    public partial class ASEPGListSettingPanel : UserControl
    {
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIChanged;
        public ASEPGListSettingPanel()
        {
            InitializeComponent();
        }
    }
}
