/*
 * Plain container for lists of customers, workspaces, model-to-customer mappings and models, plus
 * a LoadModels flag. The lists have no initializers, so they are null until assigned.
 */
using System.Collections.Generic;
using Dorrilia.Office.Api.Common;

namespace Dorrilia.Office.AddIn.UI.WPF.Entities
{
    public class ViewSelectionData
    {
        public List<Customer> Customers { get; set; }
        public List<Workspace> Workspaces { get; set; }
        public List<ModelCustomer> ModelMap { get; set; }
        public List<Model> Models { get; set; }
        public bool LoadModels { get; set; }
    }
}
