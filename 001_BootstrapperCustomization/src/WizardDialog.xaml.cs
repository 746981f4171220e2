using System;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperCustomization
{
    /// <summary>
    /// The wizard of every launch but a silent uninstall: it detects when it opens, plans the
    /// application's action when its button is pressed and applies once the plan is complete;
    /// closing it ends the dispatcher loop that Run waits in.
    /// </summary>
    public partial class WizardDialog : Window
    {
        // Set once the chain has ended, in success or failure; the button then closes the window.
        private bool _finished;

        public WizardDialog()
        {
            InitializeComponent();
            Title = MainBootstapperApplication.Caption;

            MainBootstapperApplication app = MainBootstapperApplication.Instance;
            ActionButton.Content = app.Action == LaunchAction.Install ? "Install" : "Uninstall";

            // The engine raises these on its own thread; each goes on on this window's thread.
            app.DetectComplete += (sender, e) => Dispatcher.BeginInvoke(new Action(() => OnDetectComplete(e)));
            app.PlanComplete += (sender, e) => Dispatcher.BeginInvoke(new Action(() => OnPlanComplete(e)));
            app.ApplyComplete += (sender, e) => Dispatcher.BeginInvoke(new Action(() => OnApplyComplete(e)));
            Loaded += (sender, e) => app.Engine.Detect();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Run waits in Dispatcher.Run; shutting the dispatcher down lets it go on to Engine.Quit.
            Dispatcher.InvokeShutdown();
        }

        private void ActionButton_Click(object sender, RoutedEventArgs e)
        {
            if (_finished)
            {
                Close();
                return;
            }

            ActionButton.IsEnabled = false;
            StatusText.Text = "Working...";
            MainBootstapperApplication.Instance.Engine.Plan(MainBootstapperApplication.Instance.Action);
        }

        private void OnDetectComplete(DetectCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                StatusText.Text = "Ready.";
                ActionButton.IsEnabled = true;
            }
            else
            {
                Fail(e.Status);
            }
        }

        private void OnPlanComplete(PlanCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                // Apply must be called from the main thread, which this handler runs on.
                MainBootstapperApplication.Instance.Apply();
            }
            else
            {
                Fail(e.Status);
            }
        }

        private void OnApplyComplete(ApplyCompleteEventArgs e)
        {
            MainBootstapperApplication app = MainBootstapperApplication.Instance;
            app.IsRestartRequired = e.Restart == ApplyRestart.RestartRequired;

            if (e.Status >= 0)
            {
                app.FinalResult = e.Status;
                Finish(String.Format("Finished. Result code: 0x{0:X8}", e.Status));
            }
            else
            {
                Fail(e.Status);
            }
        }

        /// <summary>
        /// A negative status ends the chain: it becomes the exit code and is reported to the user.
        /// </summary>
        private void Fail(int status)
        {
            MainBootstapperApplication.Instance.FinalResult = status;
            string msg = String.Format("Installation failed. Error code: 0x{0:X8}", status);
            Finish(msg);
            MainBootstapperApplication.Instance.ShowMessage(msg, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void Finish(string status)
        {
            StatusText.Text = status;
            ActionButton.Content = "Close";
            ActionButton.IsEnabled = true;
            _finished = true;
        }
    }
}
