/*
 * Holds a user's details along with the service that created the user.
 */
using System;

namespace Dorrilia.Office.Api.Common
{
	public class User
	{
		public Guid Id { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string UserType { get; set; }

		public IService Service { get; protected set; }

		public User(IService service)
		{
			Service = service;
		}

		public User(IService service, Guid id, string firstName, string lastName, string email, string userType)
			: this(service)
		{
			Id = id;
			FirstName = firstName;
			LastName = lastName;
			Email = email;
			UserType = userType;
		}

		public override string ToString()
		{
			// Prints "not set" while Id is Guid.Empty. Otherwise the fields are joined by single
			// spaces, so a null Email shows as a double space.
			return Guid.Empty.Equals(Id)
				? "not set"
				: $"{Id} {Email} {FirstName} {LastName} {UserType}";
		}
	}
}
