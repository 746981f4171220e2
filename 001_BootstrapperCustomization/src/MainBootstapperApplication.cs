/*
 * Runs a custom WiX bootstrapper front end that either drives a silent uninstall to completion or
 * shows a WPF wizard and pumps its dispatcher until the dispatcher stops. The running object is
 * stored in the static Instance, so other code can reach the engine, the wizard and the message
 * helpers. In the silent path, Detect, Plan and Apply are chained through their completion events,
 * and the calling thread blocks on a ManualResetEvent until the chain finishes or fails. In both
 * paths FinalResult is the code handed to Engine.Quit, and a reboot follows the UI path when
 * IsRestartRequired is true.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(BootstrapperCustomization.MainBootstapperApplication))]

namespace BootstrapperCustomization
{
    class MainBootstapperApplication : BootstrapperApplication
    {
        // The caption of every message box and the wizard's title.
        public const string Caption = "CenoPDF Setup";

        public static MainBootstapperApplication Instance { get; private set; }

        public static Dispatcher Dispatcher { get; set; }

        public int FinalResult { get; set; }

        public bool IsOffice64Bit { get; set; }

        public bool IsRestartRequired { get; set; }

        /// <summary>
        /// Collapses every launch action other than Install to Uninstall, so a Repair or Modify
        /// command, for example, reports Uninstall.
        /// </summary>
        public LaunchAction Action
        {
            get
            {
                return Command.Action == LaunchAction.Install ? Command.Action : LaunchAction.Uninstall;
            }
        }

        /// <summary>
        /// Created just before Detect in the silent path, then set by the ApplyComplete handler on
        /// success or by HandleSilentInstallError on any failing step, which releases the WaitOne
        /// in SilentUninstall.
        /// </summary>
        private ManualResetEvent _engineWorkFinishedSignal;

        private WizardDialog _wizardDialog;
        public WizardDialog Wizard { get { return _wizardDialog; } }

        /// <summary>
        /// Read from the wizard only after Show, once the window handle exists, and later passed to
        /// Engine.Apply.
        /// </summary>
        private IntPtr _mainWindowsHandle;

        protected override void Run()
        {
            Engine.Log(LogLevel.Standard, "*** Customized Bootstrapper application started ***");
            Engine.Log(LogLevel.Standard, "LaunchAction = " + Command.Action.ToString());
            Engine.Log(LogLevel.Standard, "Display = " + Command.Display.ToString());

            // Guards against a second Run in the same process, and the warning is owned by the
            // earlier instance's wizard.
            if (MainBootstapperApplication.Instance != null)
            {
                Engine.Log(LogLevel.Error, "Internal error. There are more than one application is running.");
                MainBootstapperApplication.Instance.ShowMessage("Internal error. There are more than one application is running. Please contact support@vendor.example.",
                                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            MainBootstapperApplication.Instance = this;

            // An uninstall without full UI skips the wizard entirely and quits with whatever
            // status the silent chain stored in FinalResult.
            if (Command.Action == LaunchAction.Uninstall && Command.Display != Display.Full)
            {
                SilentUninstall();
                Engine.Quit(FinalResult);
                Engine.Log(LogLevel.Standard, "Called Engine.Quit()");
                return;
            }

            // Captured before the wizard is created so ShowMessage can marshal onto the thread
            // that owns the window.
            MainBootstapperApplication.Dispatcher = Dispatcher.CurrentDispatcher;

            Engine.Log(LogLevel.Standard, "Show main dialog box.");
            _wizardDialog = new WizardDialog();
            _wizardDialog.Show();

            Engine.Log(LogLevel.Standard, "Get hwnd of main window.");
            _mainWindowsHandle = new WindowInteropHelper(_wizardDialog).Handle;
            Engine.Log(LogLevel.Standard, "_mainWindowsHandle = " + _mainWindowsHandle.ToString());

            // Blocks here pumping window messages until the dispatcher is shut down, so
            // FinalResult and IsRestartRequired are read only after that.
            Dispatcher.Run();

            Engine.Log(LogLevel.Standard, "Finished from Dispatcher.Run(). FinalResult = " + FinalResult.ToString());

            Engine.Quit(FinalResult);
            Engine.Log(LogLevel.Standard, "Called Engine.Quit()");

            if (IsRestartRequired)
            {
                ExitWindows.Reboot();
            }
        }

        /// <summary>
        /// This function must be called from main thread.
        /// It starts the installation process.
        /// </summary>
        public void Apply()
        {
            Engine.Apply(_mainWindowsHandle);
        }

        // Show the message box from main thread.
        public MessageBoxResult ShowMessage(string message, MessageBoxButton btn, MessageBoxImage icon)
        {
            return ShowMessage(message, btn, icon, MessageBoxResult.None);
        }

        // Show the message box from main thread.
        public MessageBoxResult ShowMessage(string message, MessageBoxButton btn, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            // Invoke runs DoShowMessage synchronously on the dispatcher's thread and waits, so a
            // caller on another thread gets back the button the user clicked.
            return (MessageBoxResult)Dispatcher.Invoke(new Func<string, MessageBoxButton, MessageBoxImage, MessageBoxResult,
                MessageBoxResult>(DoShowMessage), message, btn, icon, defaultResult);
        }

        // This function must be called from main window.
        public MessageBoxResult DoShowMessage(string message, MessageBoxButton btn, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            // Passing the wizard as owner makes the box modal to that window.
            return MessageBox.Show(_wizardDialog, message, Caption, btn, icon, defaultResult);
        }

        // Silent uninstall.
        private void SilentUninstall()
        {
            Engine.Log(LogLevel.Standard, "Inside SilentUninstall()");

            // Handlers are attached before Detect starts so that no completion event is missed.
            this.DetectComplete += new EventHandler<DetectCompleteEventArgs>(MainBootstapperApplication_DetectComplete);
            this.PlanComplete += new EventHandler<PlanCompleteEventArgs>(MainBootstapperApplication_PlanComplete);
            this.ApplyComplete += new EventHandler<ApplyCompleteEventArgs>(MainBootstapperApplication_ApplyComplete);
            _engineWorkFinishedSignal = new ManualResetEvent(false);

            Engine.Log(LogLevel.Standard, "Start Detect()");
            Engine.Detect();
            Engine.Log(LogLevel.Standard, "Start WaitOne()");
            // Blocks until one of the completion handlers sets the signal, either on success or on
            // the first failure.
            _engineWorkFinishedSignal.WaitOne();
            Engine.Log(LogLevel.Standard, "Finished WaitOne()");
        }

        private void MainBootstapperApplication_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            Engine.Log(LogLevel.Standard, "Inside MainBootstapperApplication_DetectComplete.");

            // A negative status means the step failed, while zero or positive moves the chain on
            // to the next step.
            if (e.Status >= 0)
            {
                Engine.Plan(LaunchAction.Uninstall);
            }
            else
            {
                HandleSilentInstallError(e.Status);
            }
        }

        /// <summary>
        /// Shared failure exit for Detect, Plan and Apply, which stores the status as the quit code
        /// and releases the waiting thread, ending the chain early.
        /// </summary>
        private void HandleSilentInstallError(int status)
        {
            FinalResult = status;
            // X8 prints the two's complement, so a status of -1 gives "0xFFFFFFFF".
            string msg = String.Format("Installation failed. Error code: 0x{0:X8}", status);
            MainBootstapperApplication.Instance.Engine.Log(LogLevel.Error, msg);
            _engineWorkFinishedSignal.Set();
        }

        private void MainBootstapperApplication_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            Engine.Log(LogLevel.Standard, "Inside MainBootstapperApplication_PlanComplete.");

            if (e.Status >= 0)
            {
                // IntPtr.Zero is passed because the silent path has no window to give the engine.
                Engine.Apply(IntPtr.Zero);
            }
            else
            {
                HandleSilentInstallError(e.Status);
            }
        }

        private void MainBootstapperApplication_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            Engine.Log(LogLevel.Standard, "Inside MainBootstapperApplication_ApplyComplete.");

            if (e.Status >= 0)
            {
                // On success the non-negative apply status becomes the quit code.
                FinalResult = e.Status;
                string msg = String.Format("Apply successfully. Error code: 0x{0:X8}", e.Status);
                MainBootstapperApplication.Instance.Engine.Log(LogLevel.Standard, msg);
                _engineWorkFinishedSignal.Set();
            }
            else
            {
                HandleSilentInstallError(e.Status);
            }
        }
    }
}
