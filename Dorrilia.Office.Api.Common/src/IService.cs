using System;
using System.Collections.Generic;

namespace Dorrilia.Office.Api.Common
{
	/// <summary>
	/// Contract every data object calls through; each object keeps the IService it was built with
	/// and uses it for all later lookups, so one session serves the whole object graph.
	/// </summary>
	public interface IService
	{
		/*Closes connections on this session and releases context associated with this session. This method is idempotent.*/

		void Close();

		/*Retrieves info about the models that a customer has licences to access, as a list of [ModelCustomer]
		[Param] The ID of the customer*/

		List<ModelCustomer> GetCustomerModels(Guid customerId);

		/*Retrieves info about all customers that the user has access to, as a list of Customer objects*/

		List<Customer> GetCustomers();

		/*Retrieves info about customers and the workspaces within their models to which the proxy has access, as a list of [ModelCustomer].
		The name that is used in [ModelCustomer] for each call is the user's name input for their local machine.*/

		List<ModelCustomer> GetModelMap();

		/*Gets the path.*/

		string GetPath();

		/*Retrieves the service location (URL).*/

		Uri GetServiceLocation();

		/*Retrieves info about the authenticated user, in a [User] object*/

		User GetUser();

		/*Retrieves information about a workspace, as a [Workspace] object
		[Param] The ID of the workspace*/

		Workspace GetWorkspace(Guid workspaceId);

		/*Retrieves a list of [Workspace] objects for all of the workspaces to which the user has access*/

		List<Workspace> GetWorkspaces();

		/*Indicates whether proxy has CAS ticket.
		Note: CAS tickets are no longer in use. This method is deprecated and will be deleted in a future release*/

		bool HasCasTicket();

		/*Allows the user to set the proxy endpoint of the service interface (the URL)*/

		void SetProxyLocation(Uri proxyLocation);

		/*Returns a view of data, as a [View] object
		[Param] The object that fully identifies the view*/

		View GetView(IViewRequest request);

		/*Checks that the views are accessible to the user
		[Param] The object that fully identifies the view*/

		bool IsViewAccessible(IViewRequest request);

		/*Retrieves a list of all the modules on a model, as a List of [Module] objects*/

		List<Module> GetModules(Guid workspaceId, Model model);

		/*Retrieves a list of all the views on a module, as a List of [View] objects*/

		List<View> GetViews(Guid workspaceId, Guid modelId, Module module);
	}
}
