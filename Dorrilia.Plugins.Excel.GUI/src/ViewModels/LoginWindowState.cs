/*
 * There are three login window states: one basic and two SSO.
 */
namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
	public enum LoginWindowState
	{
		BasicLogin,
		SSOEdit,
		SSOEnter
	}
}
