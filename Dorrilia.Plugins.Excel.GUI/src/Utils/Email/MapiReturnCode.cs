/*
 * Names the integer result codes of Simple MAPI calls, from 0 for success up to 26 for an
 * unsupported operation. SUCCESS is an alias of OK, so both hold 0 and compare equal.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Dorrilia.Plugins.Excel.GUI.Utils.Email
{
	public enum MapiReturnCode
	{
		OK = 0,
		SUCCESS = OK,
		USER_ABORTED = 1,
		GENERAL_MAPI_FAILURE = 2,
		MAPI_LOGIN_FAILURE = 3,
		DISK_FULL = 4,
		INSUFFICIENT_MEMORY = 5,
		ACCESS_DENIED = 6,
		UNKNOWN = 7,
		TOO_MANY_SESSIONS = 8,
		TOO_MANY_FILES_WERE_SPECIFIED = 9,
		TOO_MANY_RECIPIENTS_WERE_SPECIFIED = 10,
		A_SPECIFIED_ATTACHMENT_WAS_NOT_FOUND = 11,
		ATTACHMENT_OPEN_FAILURE = 12,
		ATTACHMENT_WRITE_FAILURE = 13,
		UNKNOWN_RECIPIENT = 14,
		BAD_RECIPIENT_TYPE = 15,
		NO_MESSAGES = 16,
		INVALID_MESSAGE = 17,
		TEXT_TOO_LARGE = 18,
		INVALID_SESSION = 19,
		TYPE_NOT_SUPPORTED = 20,
		A_RECIPIENT_WAS_SPECIFIED_AMBIGUOUSLY = 21,
		MESSAGE_IN_USE = 22,
		NETWORK_FAILURE = 23,
		INVALID_EDIT_FIELDS = 24,
		INVALID_RECIPIENTS = 25,
		NOT_SUPPORTED = 26
	}
}
