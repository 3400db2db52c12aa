/*
 * Tracks custom task panes per PowerPoint document window, and finds or hides them in the window
 * last reported as active. Callers must pass window changes to ActiveWindowChanged, because
 * AddTaskPane, the finders and HideTaskPanes all key on the stored window.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;

namespace Dorrilia.PowerPointAddIn.UI.Logic
{
    public class TaskPaneController
    {
        #region Fields

        /// <summary>
        /// Maps each window to the panes added while it was active. The key must not be null,
        /// because Dictionary lookups throw ArgumentNullException on a null key.
        /// </summary>
        private Dictionary<DocumentWindow, ICollection<CustomTaskPane>> _customTaskPanesDict 
            = new Dictionary<DocumentWindow, ICollection<CustomTaskPane>>();

        private DocumentWindow _activeWindow;

        private ICollection<CustomTaskPane> _customTaskPanesContextual
        {
            get
            {
                if (_customTaskPanesDict.ContainsKey(_activeWindow))
                {

                    return _customTaskPanesDict[_activeWindow];
                }

                // A window with no panes gets a new empty collection, so the loops below run zero
                // times. Items added to that collection are not kept.
                return new System.Collections.ObjectModel.Collection<CustomTaskPane>();
            }
        }
        
        #endregion

        public TaskPaneController(DocumentWindow activeWindow)
        {
            _activeWindow = activeWindow;
        }

        public void ActiveWindowChanged(DocumentWindow activeWindow)
        {
            _activeWindow = activeWindow;
        }

        public void AddTaskPane(CustomTaskPane taskPane)
        {
            // The first pane for a window creates its collection, and later panes are appended,
            // duplicates included.
            if (_customTaskPanesDict.ContainsKey(_activeWindow))
            {
                _customTaskPanesDict[_activeWindow].Add(taskPane);
            }
            else
            {
                _customTaskPanesDict.Add(_activeWindow, new System.Collections.ObjectModel.Collection<CustomTaskPane>() { taskPane });
            }
        }
        
        private T FindTaskPaneControl<T>() where T : UserControl
        {
            // Returns the control of the first pane whose control is a T, or null.
            foreach (CustomTaskPane nextPane in _customTaskPanesContextual)
            {
                if (nextPane.Control is T)
                {
                    return nextPane.Control as T;
                }
            }

            return null;
        }
           
        
        private CustomTaskPane FindTaskPane<T>() where T : UserControl
        {
            foreach (CustomTaskPane nextPane in _customTaskPanesContextual)
            {
                if (nextPane.Control is T)
                {
                    return nextPane;
                }
            }

            return null;
        }

        public void HideTaskPanes(CustomTaskPane paneToIgnore)
        {
            foreach (CustomTaskPane nextPane in _customTaskPanesContextual)
            {
                // Panes are compared by reference, so passing null hides every pane of the active
                // window.
                if (nextPane != paneToIgnore)
                {
                    nextPane.Visible = false;
                }
            }
        }
       
    }
}
