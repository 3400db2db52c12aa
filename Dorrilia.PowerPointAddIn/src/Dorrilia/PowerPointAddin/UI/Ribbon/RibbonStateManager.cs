/*
 * Tracks which ribbon state applies and asks the ribbon to redraw when it changes.
 * RibbonStateManager picks a logged-in or logged-out state from LoginState.LoggedIn, each built on
 * the shared ButtonContainer.
 */
using Dorrilia.Office.BusinessLibrary.Security;
using Microsoft.Office.Core;

namespace Dorrilia.PowerPointAddIn.UI.Ribbon
{
    public class RibbonStateManager : RibbonStateManagerBase
    {
        public RibbonStateManager(IRibbonUI ribbon)
            : base(ribbon)
        { }

        public override IRibbonState GetRibbonState()
        {
            IRibbonState result = null;
            if (LoginState.LoggedIn)
            {
                result = new LoggedInState(ButtonContainer);
            }
            else
            {
                result = new LoggedOutState(ButtonContainer);
            }

            return result;
        }
    }

    public abstract class RibbonStateManagerBase
    {
        private IRibbonUI _ribbon;

        public IRibbonState CurrentState;

        public RibbonButtonContainer ButtonContainer { get; private set; }

        protected RibbonStateManagerBase(IRibbonUI ribbon)
        {
            ButtonContainer = new RibbonButtonContainer();
            _ribbon = ribbon;
        }

        public abstract IRibbonState GetRibbonState();

        public void RefreshState(bool forceRefresh = false)
        {            
            // CurrentState must be seeded before the first refresh; RibbonHelper's constructor
            // does this.
            if (CurrentState == null)
            {
                throw new System.ArgumentException(Office.Resources.LocalisedResource.ExceptionNullRibbon);
            }

            IRibbonState oldState = CurrentState;
            CurrentState = GetRibbonState();

            // States are compared by type only. Logging in after a LoggedOutState changes the
            // type, so StateChanged is raised and the ribbon is invalidated. A repeat of the same
            // state does neither unless forceRefresh is true.
            if (forceRefresh || oldState.GetType() != CurrentState.GetType())
            {
                CurrentState.StateChanged();
                _ribbon.Invalidate();
            }
        }
    }


}
