/*
 * Ribbon button whose label is always UIStrings.Ribbon_DataSourcesSplit, whatever label the
 * constructor receives.
 */
using System;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Integrations.Common.Settings.Global;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.WPF.UI;

namespace Dorrilia.PowerPointAddIn.Ribbon
{
    public class RibbonServerButton : RibbonButton
    {
        private IApplicationSettings _appSettings;

        /// <summary>Ribbon item for Server</summary>
        public RibbonServerButton()
        { }

        public RibbonServerButton (bool isLarge, RibbonImage image, string label, string screenTip, string superTip, Action click) :
            base(isLarge, image, label, screenTip, superTip, click)
        { }

        /// <summary>
        /// Overrides the base GetLabel without calling it, so OnGetLabel handlers are never raised
        /// for this button.
        /// </summary>
        protected override string GetLabel()
        {
            return UIStrings.Ribbon_DataSourcesSplit;
        }
    }
}
