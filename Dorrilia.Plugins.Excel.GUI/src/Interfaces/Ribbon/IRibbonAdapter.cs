/*
 * Links string control ids to ribbon control view models. RegisterControl pairs an id with a view
 * model, and GetControls exposes the pairs read-only. The TryGet and TryOnAction methods answer
 * queries for a single id.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IRibbonAdapter
    {
        /// <summary>
        /// Each TryGet follows the .NET Try pattern: the out value is meaningful only when the
        /// method returns true.
        /// </summary>
        bool TryGetLabel(string controlId, out string label);

        bool TryGetSuperTip(string controlId, out string superTip);

        bool TryGetScreenTip(string controlId, out string screenTip);

        bool TryGetImage16(string controlId, out Bitmap image16);

        bool TryGetImage32(string controlId, out Bitmap image32);

        bool TryGetImage48(string controlId, out Bitmap image48);

        bool TryGetImage64(string controlId, out Bitmap image64);

        bool TryGetImage128(string controlId, out Bitmap image128);

        bool TryGetEnabled(string controlId, out bool isEnabled);

        bool TryGetVisibility(string controlId, out bool isVisible);

        bool TryGetPressed(string controlId, out bool isChecked);

        /// <summary>
        /// TryOnAction has no out value; its bool follows the same Try pattern.
        /// </summary>
        bool TryOnAction(string controlId);

        void RegisterControl(string controlId, IRibbonControl controlViewModel);

        IReadOnlyDictionary<string, IRibbonControl> GetControls();
    }
}
