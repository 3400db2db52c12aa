/*
 * Backs a message dialog that has a title, up to two lines of text and a set of buttons chosen
 * from a MessageBoxButton value. The constructor turns that value into four visibility flags and
 * binds each button command to its own handler. The caller must assign DialogWindow before any
 * command runs. Each handler then records the exact choice in the DialogResult field and sets the
 * window's own true or false result, which closes a window shown with ShowDialog. Callers read the
 * field afterwards, because the window result alone cannot tell Yes from OK or No from Cancel.
 */
#region

using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Dorrilia.UI.Classes;
using Dorrilia.UI.ViewModels;

#endregion

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
	public class MessageDialogViewModel : BaseViewModel
	{
		public string Title { get; set; } = string.Empty;
		public string Message1 { get; set; } = string.Empty;
		public string Message2 { get; set; } = string.Empty;

		public bool IsOKButtonVisible { get; set; } = true;
		public bool IsCancelButtonVisible { get; set; } = true;
		public bool IsYesButtonVisible { get; set; } = true;
		public bool IsNoButtonVisible { get; set; } = true;

		/// <summary>
		/// Only the four button handlers set this field, so it keeps DialogResult.None until a
		/// button is pressed.
		/// </summary>
		public DialogResult DialogResult;
		public Window DialogWindow { get; set; }

		public ICommand YesCommand { get; set; }
		public ICommand NoCommand { get; set; }
		public ICommand OKCommand { get; set; }
		public ICommand CancelCommand { get; set; }

		/// <summary>
		/// Gives an empty title and message with only the OK button visible.
		/// </summary>
		public MessageDialogViewModel()
			: this(string.Empty, string.Empty, MessageBoxButton.OK)
		{
		}

		public MessageDialogViewModel(string title, string message, MessageBoxButton buttons)
			: this(title, message, string.Empty, buttons)
		{
		}

		public MessageDialogViewModel(string title, string message1, string message2, MessageBoxButton buttons)
		{
			Title = title;
			Message1 = message1;
			Message2 = message2;

			// Every case assigns all four flags, so the true defaults above never survive
			// construction; for example, YesNoCancel shows Yes, No and Cancel and hides OK.
			switch (buttons)
			{
				case MessageBoxButton.OK:
					IsOKButtonVisible = true;
					IsCancelButtonVisible = false;
					IsYesButtonVisible = false;
					IsNoButtonVisible = false;
					break;
				case MessageBoxButton.OKCancel:
					IsOKButtonVisible = true;
					IsCancelButtonVisible = true;
					IsYesButtonVisible = false;
					IsNoButtonVisible = false;
					break;
				case MessageBoxButton.Cancel:
					IsOKButtonVisible = false;
					IsCancelButtonVisible = true;
					IsYesButtonVisible = false;
					IsNoButtonVisible = false;
					break;
				case MessageBoxButton.YesNo:
					IsOKButtonVisible = false;
					IsCancelButtonVisible = false;
					IsYesButtonVisible = true;
					IsNoButtonVisible = true;
					break;
				case MessageBoxButton.YesNoCancel:
					IsOKButtonVisible = false;
					IsCancelButtonVisible = true;
					IsYesButtonVisible = true;
					IsNoButtonVisible = true;
					break;
				// Only an integer cast to MessageBoxButton outside its named values can reach this
				// case.
				default:
					throw new System.ArgumentException("'buttons' is not a valid MessageBoxButton value");
			}

			YesCommand = new RelayCommand(x => YesClicked());
			NoCommand = new RelayCommand(x => NoClicked());
			OKCommand = new RelayCommand(x => OKClicked());
			CancelCommand = new RelayCommand(x => CancelClicked());
		}

		private void CancelClicked()
		{
			// A command that fires before DialogWindow is assigned stops here, before the
			// DialogResult field is changed.
			if (DialogWindow == null)
			{
				throw new System.NullReferenceException("DialogWindow is null");
			}

			DialogResult = DialogResult.Cancel;
			DialogWindow.DialogResult = false;
		}

		private void OKClicked()
		{
			if (DialogWindow == null)
			{
				throw new System.NullReferenceException("DialogWindow is null");
			}

			DialogResult = DialogResult.OK;
			DialogWindow.DialogResult = true;
		}

		private void NoClicked()
		{
			if (DialogWindow == null)
			{
				throw new System.NullReferenceException("DialogWindow is null");
			}

			DialogResult = DialogResult.No;
			DialogWindow.DialogResult = false;
		}

		private void YesClicked()
		{
			if (DialogWindow == null)
			{
				throw new System.NullReferenceException("DialogWindow is null");
			}

			DialogResult = DialogResult.Yes;
			DialogWindow.DialogResult = true;

		}
	}
}
