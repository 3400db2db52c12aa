using System.Security;

namespace Dorrilia.Office.Api.Common
{
	/*The Credentials class has support only for BASIC authentication to an Dorrilia user account.*/
	public sealed class Credentials
	{
		public enum Scheme
		{
			BASIC
		}

		private readonly Scheme scheme;

		private readonly string userName;

		private readonly SecureString passphrase;

		/// <summary>
		/// The scheme is always BASIC; the passphrase is held as given, so its lifetime belongs to
		/// the caller.
		/// </summary>
		public Credentials(string userName, SecureString passphrase)
		{
			scheme = Scheme.BASIC;
			this.userName = userName;
			this.passphrase = passphrase;
		}

		public Scheme GetScheme()
		{
			return scheme;
		}

		public string GetUserName()
		{
			return userName;
		}

		public SecureString GetPassphrase()
		{
			return passphrase;
		}
	}
}
