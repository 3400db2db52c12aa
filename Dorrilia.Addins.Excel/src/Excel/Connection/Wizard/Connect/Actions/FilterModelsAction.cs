/*
 * Carries a filter string for the connect wizard's model list as an action; two instances are
 * equal when they have exactly the same runtime type and equal Filter strings.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions
{
    public class FilterModelsAction : IConnectAction, IAction
    {
       public FilterModelsAction(string filter)
       {
           this.Filter = filter;
       }

       public string Filter { get; }

       public override bool Equals(object obj)
       {
           if (obj == null || this.GetType() != obj.GetType())
           {
               return false;
           }

           return ((FilterModelsAction)obj).Filter.Equals(this.Filter);
       }

       public override int GetHashCode()
       {            
           return base.GetHashCode();
       }
    }
}
