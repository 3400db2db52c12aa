using Dorrilia.Office.Api.Common;
using Dorrilia.Office.BusinessLibrary.Product;
using Dorrilia.Office.Interfaces.Views;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using System;

namespace Dorrilia.Office.BusinessLibrary.Security
{
    /// <summary>
    /// Container to hold pertinent information about the logged in user
    /// </summary>
    public static class LoginState
    {
        private static User userInfo;
        /// <summary>
        /// Used by SetAddress when it is given a null address.
        /// </summary>
        private static readonly Uri DEFAULT_SERVICE_LOCATION = new Uri("https://api.vendor.example");
        private static readonly Uri UAT_SERVICE_LOCATION = new Uri("https://api-uat.vendor.example");
        private static readonly Uri BETA_SERVICE_LOCATION = new Uri("https://api-beta.vendor.example");

        /// <summary>
        /// Gets or sets the Service
        /// </summary>
        /// <value>
        /// The service.
        /// </value>
        public static IService Service { get; set; }

        /// <summary>
        /// Gets or sets the Credentials
        /// </summary>
        /// <value>
        /// The credentials.
        /// </value>
        public static Credentials User { get; set; }

        /// <summary>
        /// Gets or sets the CasTicket
        /// </summary>
        /// <value>
        /// The cas ticket.
        /// </value>
        public static CasTicket Ticket { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [test mode].
        /// </summary>
        /// <value>
        /// <c>true</c> if [test mode]; otherwise, <c>false</c>.
        /// </value>
        public static bool TestMode { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether [logged in].
        /// </summary>
        /// <value>
        /// <c>true</c> if [logged in]; otherwise, <c>false</c>.
        /// </value>
        public static bool LoggedIn { get; set; }

        /// <summary>
        /// Gets or sets the service location.
        /// </summary>
        /// <value>
        /// The service location.
        /// </value>
        public static Uri ServiceLocation { get; set; }

        /// <summary>
        /// Gets or sets the user info.
        /// </summary>
        /// <value>
        /// The user info.
        /// </value>
        public static User UserInfo
        {
            // Lazily fetched from the service once; a null result is not cached, so later reads
            // retry while a service is set.
            get
            {
                if ((userInfo == null) && (Service != null))
                {
                    var ui = Service.GetUser();
                    if (ui != null)
                    {
                        userInfo = ui;
                    }
                }

                return userInfo;
            }
            set
            {
                userInfo = value;
            }
        }

        /// <summary>
        /// Sets the service.
        /// </summary>
        /// <param name="service">The service.</param>
        public static void SetService(IService service)
        {
            // Swapping in a different service clears all session state first, so a new service
            // never inherits another session's user or ticket.
            if (Service != null && Service != service)
            {
                logout();
            }
            Service = service;
        }

        /// <summary>
        /// Set the service location
        /// </summary>
        /// <param name="address">The address.</param>
        public static void SetAddress(Uri address)
        {
            // A null address falls back to the production default rather than leaving the location
            // unset.
            if (address == null)
            {
                address = DEFAULT_SERVICE_LOCATION;
            }

            ServiceLocation = address;
        }

        /// <summary>
        /// Logouts this instance and reset the State
        /// </summary>
        public static void logout()
        {
            // Resets every piece of session state together, including the cached user info and the
            // displayed first name.
            Service = null;
            User = null;
            Ticket = null;
            UserInfo = null;
            LoggedIn = false;
            ProductHelper.LoggedInUserFirstName = null;
        }

        /// <summary>
        /// Gets the Service Location
        /// </summary>
        /// <returns>Return <see cref="Uri"/> Service Location</returns>
        public static Uri GetAddress()
        {
            return ServiceLocation;
        }
    }
}
