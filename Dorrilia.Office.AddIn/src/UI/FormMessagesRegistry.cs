/*
 * Keeps one lazily created registry through which shown message dialogs are announced: callers get
 * it with GetInstance and raise OnMessageFormDisplayedEvent with the message's arguments, and
 * every subscriber receives each announcement.
 */
namespace Dorrilia.Office.AddIn.UI
{
    using AddIn.Data.Events;

    public class FormMessagesRegistry
    {
        #region Members

        private static FormMessagesRegistry _instance;

        #endregion

        #region Constructors

        private FormMessagesRegistry()
        {
        }

        public static FormMessagesRegistry GetInstance()
        {
            if (_instance == null)
            {
                _instance = new FormMessagesRegistry();
            }

            return _instance;
        }

        #endregion

        #region Events

        public event MessageBoxDisplay OnMessageFormDisplayedEvent;

        #endregion

        #region Methods

        public void TriggerMessageFormDisplayedEvent(MessageDisplayedEventArgs args)
        {
            // The null check skips raising when nobody has subscribed, because invoking a null
            // delegate would throw.
            if (OnMessageFormDisplayedEvent != null)
            {
                OnMessageFormDisplayedEvent(args);
            }
        }

        #endregion
    }
}
