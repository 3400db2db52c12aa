namespace Dorrilia.Office.AddIn.Views
{
    using Dorrilia.Office.ClientLibrary.Enums;
    using Dorrilia.Office.ClientLibrary.Interfaces;
    using Dorrilia.WPF.UI.Views;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

#pragma warning disable SA1201 // Elements must appear in the correct order - DependencyProperty

    /// <summary>
    /// Interaction logic for ProgressDialog.xaml.
    /// </summary>
    public partial class ProgressDialog : DorriliaWindow, IProgressDialog
    {
        /// <summary>
        /// Contains the Dependency Property <see cref="ShowCancelProperty"/>.
        /// </summary>
        public static readonly DependencyProperty ShowCancelProperty = DependencyProperty.Register("ShowCancel", typeof(bool), typeof(ProgressDialog), new PropertyMetadata(false));

        /// <summary>
        /// Shown through bindings in the XAML; nothing in this class writes it.
        /// </summary>
        public static readonly DependencyProperty ErrorStatusTextProperty = DependencyProperty.Register("ErrorStatusText", typeof(string), typeof(ProgressDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty NotificationTextProperty = DependencyProperty.Register("NotificationText", typeof(string), typeof(ProgressDialog), new PropertyMetadata(null));

        /// <summary>
        /// Increment amount per round to increase the progress bar by.
        /// </summary>
        private double _percentageIncrement;

        public string NotificationText
        {
            get { return (string)GetValue(NotificationTextProperty); }
            set { SetValue(NotificationTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the cancel button
        /// </summary>
        public bool ShowCancel
        {
            get
            {
                return (bool)this.GetValue(ShowCancelProperty);
            }

            set
            {
                this.SetValue(ShowCancelProperty, value);
            }
        }

        public string ErrorStatusText
        {
            get { return (string)GetValue(ErrorStatusTextProperty); }
            set { SetValue(ErrorStatusTextProperty, value); }
        }

        /// <summary>
        /// Upper bound for IncrementProgress and CompleteProgress. UpdateProgress does not clamp to
        /// it.
        /// </summary>
        public double Cap { get; set; }

        public bool IsCancelled { get; private set; } = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressDialog"/> class.
        /// </summary>
        /// <param name="title">Title to set.</param>
        /// <param name="message">Message text to add.</param>
        public ProgressDialog(string title, string message)
            : base()
        {
            this.InitializeComponent();
            this.lblTitle.Text = title;
            this.lblProgressMessage.Text = message;
            // Default step of 5 percent, so 20 increments fill the bar when Cap is 100.
            this._percentageIncrement = 5;
            this.Cap = 100;
            this.ShowCancel = false;

            this.Loaded += (sender, args) =>
            {
                // The owner is set only after load, once the window has a handle to attach to.
                ViewManager.SetWindowOwner(this);
            };
        }
        /// <summary>
        /// Update the progress bar with a new percentage and new message.
        /// </summary>
        /// <param name="newProgress">new value for the progress bar.</param>
        /// <param name="newMessage">New message to display.</param>
        public void UpdateProgress(double newProgress, string newMessage, NotificationTypes notificationType = NotificationTypes.NormalProgress)
        {
            // The work is queued asynchronously on the UI thread, so this can be called from
            // worker threads and returns before the bar changes.
            this.progressBar.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new DispatcherOperationCallback((a) =>
                    {
                        // Any value above 100 switches the dialog to notification mode: the bar is
                        // hidden and the message goes to the notification control. The bar value
                        // is left unchanged.
                        if (newProgress > 100)
                        {
                            lblProgressMessage.Visibility = Visibility.Collapsed;
                            ctrlNotification.Visibility = Visibility.Visible;
                            this.progressBar.Visibility = Visibility.Hidden;
                            NotificationText = newMessage;
                            ctrlNotification.IconType = notificationType;
                            return null;
                        }

                        this.progressBar.Value = newProgress;
                        this.lblProgressMessage.Text = newMessage;

                        return null;
                    }), null);
        }

        /// <summary>
        /// Update the progress bar by the increment.
        /// </summary>
        public void IncrementProgress()
        {
            this.progressBar.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new DispatcherOperationCallback((a) =>
                    {
                        this.progressBar.Value = this.progressBar.Value + this._percentageIncrement;
                        // Clamped after adding, so with a Cap of 90 and a step of 5, a value of 88
                        // ends at 90.
                        this.progressBar.Value = Math.Min(this.progressBar.Value, this.Cap);

                        return null;
                    }), null);
        }

        /// <summary>
        /// Set the percentage the progress bar will change by.
        /// </summary>
        /// <param name="newIncrement">Value to change the ProgressBar results by.</param>
        public void SetIncrementAmount(double newIncrement)
        {
            this.progressBar.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new DispatcherOperationCallback((a) =>
                    {
                        // Set on the UI thread, so reading IncrementAmmount right after this call
                        // can still return the old step.
                        this._percentageIncrement = newIncrement;

                        return null;
                    }), null);
        }

        /// <summary>
        /// Gets the current value increment on the ProgressBar.
        /// </summary>
        public double IncrementAmmount
        {
            get { return this._percentageIncrement; }
        }

        /// <summary>
        /// Gets the current value of the progress bar
        /// </summary>
        public double CurrentValue
        {
            get
            {
                // Invoke is synchronous, so a caller on a worker thread blocks until the UI thread
                // answers.
                return (double)this.progressBar.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new DispatcherOperationCallback((a) =>
                    {
                        return this.progressBar.Value;
                    }), null);
            }
        }

        /// <summary>
        /// Sets the progress to finished (100%).
        /// </summary>
        public void CompleteProgress()
        {
            this.progressBar.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new DispatcherOperationCallback((a) =>
                    {
                        this.progressBar.Value = this.Cap;

                        return null;
                    }), null);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Set before closing so the caller can tell a cancel from a normal completion.
            this.IsCancelled = true;
            this.Close();
        }

        /// <summary>
        /// This hides the Window.Close method and can be called from any thread; non-UI callers
        /// block until the window closes.
        /// </summary>
        public void Close()
        {
            if (this.Dispatcher.CheckAccess())
            {
                base.Close();
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                {
                    base.Close();
                }));
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, so the state is checked first.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
