/*
 * Carries a navigation request between setup panels: the target panel, the panel it came from, and
 * an optional payload that becomes the target view model's `PanelMessage`.
 */
using System;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public class PanelMessageArgs
    {
        public PanelID _panelToID
        {
            get;
            private set;
        }

        public PanelID _panelFromID
        {
            get;
            private set;
        }

        public Object OtherObject
        {
            get;
            set;
        }
        /// <summary>
        /// The default origin `IS_InvalidedPanel` marks a request with no source panel.
        /// </summary>
        public PanelMessageArgs(PanelID toid, PanelID fromid = PanelID.IS_InvalidedPanel, Object obj = null)
        {
            this._panelFromID = fromid;
            this._panelToID = toid;
            this.OtherObject = obj;
        }

    }
}
