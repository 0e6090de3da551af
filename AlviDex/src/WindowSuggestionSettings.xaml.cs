/*
 * Lets the user switch dashboard suggestions on or off, authorize this machine by signing in or by
 * pairing with a code, and remove that authorization. Every action goes through the shared
 * DashboardSuggestionService, and each handler ends with RefreshState so the status text and the
 * deauthorize button match the service's state. Pairing takes two awaited service calls, start
 * then wait, that share one CancellationTokenSource held in a field, so closing the window can
 * cancel a pairing that is still running.
 */
namespace AlviDex
{
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Per-machine settings, authorization and device pairing for the dashboard
    /// suggestion feature.
    /// </summary>
    public partial class WindowSuggestionSettings : Window
    {
        private readonly DashboardSuggestionService service;
        /// <summary>
        /// Non-null only while BtnPair_Click is running; OnClosed cancels through it.
        /// </summary>
        private CancellationTokenSource pairingCts;

        /// <summary>
        /// The fields are filled from the service's saved settings, so the dialog opens showing the
        /// current configuration.
        /// </summary>
        public WindowSuggestionSettings(DashboardSuggestionService service)
        {
            this.InitializeComponent();
            this.service = service;

            this.ChkEnabled.IsChecked = service.Settings.Enabled;
            // Falls back to the machine name when no device name is saved, so the login and
            // pairing calls always get a name unless the user clears the box.
            this.TxtDeviceName.Text = string.IsNullOrEmpty(service.Settings.DeviceName)
                ? System.Environment.MachineName
                : service.Settings.DeviceName;

            this.RefreshState();
        }

        private void RefreshState()
        {
            this.TxtState.Text = this.service.DescribeAuthState();
            this.BtnDeauthorize.IsEnabled = this.service.HaveCredential;
        }

        private void ChkEnabled_Changed(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as disabled. The
            // change is saved at once; there is no separate apply step.
            this.service.Settings.Enabled = this.ChkEnabled.IsChecked == true;
            this.service.Settings.Save();
            this.RefreshState();
        }

        /// <summary>
        /// The button stays disabled while the call is pending, which stops a second concurrent
        /// login. Exceptions are caught here because an async void handler has nowhere else to send
        /// them.
        /// </summary>
        private async void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            this.BtnLogin.IsEnabled = false;
            this.TxtLoginStatus.Text = "Authorizing...";
            try
            {
                var error = await this.service.LoginAuthorizeAsync(
                    this.TxtUsername.Text.Trim(),
                    this.TxtPassword.Password,
                    this.TxtDeviceName.Text.Trim());

                // The service returns null on success and an error message otherwise, so one
                // assignment covers both outcomes.
                this.TxtLoginStatus.Text = error
                    ?? "This machine is authorized. Suggestions will work from now on.";
                if (error == null)
                {
                    // Clear the password once the sign-in has succeeded.
                    this.TxtPassword.Clear();
                }
            }
            catch (SuggestionUnavailableException ex)
            {
                this.TxtLoginStatus.Text = ex.Message;
            }
            catch (System.Exception ex)
            {
                this.TxtLoginStatus.Text = "Authorization failed: " + ex.Message;
            }
            finally
            {
                this.BtnLogin.IsEnabled = true;
                this.RefreshState();
            }
        }

        private async void BtnPair_Click(object sender, RoutedEventArgs e)
        {
            this.BtnPair.IsEnabled = false;
            // A new source is made for each attempt, so a cancelled earlier attempt does not
            // affect this one.
            this.pairingCts = new CancellationTokenSource();
            try
            {
                var deviceName = this.TxtDeviceName.Text.Trim();
                this.TxtPairStatus.Text = "Requesting a pairing code...";
                var session = await this.service.StartPairingAsync(deviceName, this.pairingCts.Token);

                this.TxtPairCode.Text = session.UserCode;
                this.TxtPairCode.Visibility = Visibility.Visible;
                // Integer division rounds down, so 599 seconds shows as 9 minutes.
                this.TxtPairStatus.Text =
                    "Ask a staff member to approve this code on the dashboard's Devices page. "
                    + $"The code expires in {session.ExpiresInSeconds / 60} minutes.";

                // The code stays on screen for the whole wait; as with login, null means success.
                var error = await this.service.WaitForPairingAsync(session, deviceName, this.pairingCts.Token);
                this.TxtPairStatus.Text = error
                    ?? "Paired. Suggestions will work on this machine from now on.";
            }
            catch (System.OperationCanceledException)
            {
                this.TxtPairStatus.Text = "Pairing cancelled.";
            }
            catch (SuggestionUnavailableException ex)
            {
                this.TxtPairStatus.Text = ex.Message;
            }
            catch (System.Exception ex)
            {
                this.TxtPairStatus.Text = "Pairing failed: " + ex.Message;
            }
            finally
            {
                // Hidden on every exit path, so a stale code is never left showing.
                this.TxtPairCode.Visibility = Visibility.Collapsed;
                this.BtnPair.IsEnabled = true;
                // Cleared so that closing the window after pairing has ended cancels nothing.
                this.pairingCts = null;
                this.RefreshState();
            }
        }

        private void BtnDeauthorize_Click(object sender, RoutedEventArgs e)
        {
            // Both status lines are reset afterwards because an earlier login or pairing message
            // would no longer be true.
            this.service.Unpair();
            this.TxtPairStatus.Text = "This machine is no longer authorized.";
            this.TxtLoginStatus.Text = "";
            this.RefreshState();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // A pending pairing poll must not outlive the dialog.
            this.pairingCts?.Cancel();
            base.OnClosed(e);
        }
    }
}
