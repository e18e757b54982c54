/*
 * A window whose constructor loads its markup, takes its title from the APP_NAME resource, and
 * forwards its Closed event to UACClosedHandler with null arguments when a handler is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public partial class AppUAC : Window
    {
        public EventHandler<Obrinix.Common.AsyncEventWithNoDataArgs> UACClosedHandler;
        public AppUAC()
        {
            this.InitializeComponent();
            this.Title = ComDef.GetString.GetResourceFromResourceDictionary("APP_NAME");
            this.Closed += AppUAC_Closed;
        }

        void AppUAC_Closed(object sender, EventArgs e)
        {
            if (UACClosedHandler != null)
            {
                UACClosedHandler(this, null);
            }
        }
    }
}
