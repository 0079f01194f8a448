/*
 * Builds the start screen of an unlock flow. The constructor picks a language table from the
 * device UI culture and fills the button and hint labels from it. A tap starts a fingerprint check
 * through the platform `IFingerprint` service. It also starts one background poll that waits for
 * `SharedLibrary.passCodeChecking` to become true, then clears that flag and swaps the app's root
 * page on the main thread.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CynoRen
{
	public partial class MainPage : ContentPage
	{
        /// <summary>
        /// Set while a poll loop is running, so repeated taps do not start a second loop; the loop
        /// clears it once the flag it waits for is seen.
        /// </summary>
        bool CheckingObserve = false;
		public MainPage()
		{
			InitializeComponent();
            
            dynamic jObj;

            // Matching uses English words in the lowercased display name, for example "Chinese
            // (Traditional, Hong Kong SAR)" selects the traditional table. Any other Chinese name
            // selects the simplified table, and a name without these English words falls back to
            // English.
            if (CultureInfo.CurrentUICulture.DisplayName.ToLower().IndexOf("traditional") > -1 && CultureInfo.CurrentUICulture.DisplayName.ToLower().IndexOf("chinese") > -1)
            {
                jObj = JsonConvert.DeserializeObject(lang.TCLangJson);
            }
            else if (CultureInfo.CurrentUICulture.DisplayName.ToLower().IndexOf("chinese") > -1)
            {
                jObj = JsonConvert.DeserializeObject(lang.SCLangJson);
            }
            else
            {
                jObj = JsonConvert.DeserializeObject(lang.ENLangJson);
            }

            // Only these six keys are read here, so each language table must define them.
            UnlockButton.Text = jObj.StartUnlock;

            Hints.Text = jObj.Hints;
            P1R1.Text = jObj.P1R1;
            P1R2.Text = jObj.P1R2;
            P1R3.Text = jObj.P1R3;
            P1R4.Text = jObj.P1R4;
        }

        public void StartUnlock(object sender, System.EventArgs args)
        {
            // The fingerprint check is requested on every tap, even while a poll from an earlier
            // tap is still running.
            DependencyService.Get<IFingerprint>().FingerPrintChecking(null, null);

            try
            {

                if (!CheckingObserve)
                {
                    CheckingObserve = true;
                    Task.Run(() =>
                    {
                        CheckingObserveTask();
                    });
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Polls every 200 ms until the fingerprint code sets passCodeChecking; each wait schedules
        /// the next poll on a timer, so a long wait does not grow the stack.
        /// </summary>
        private void CheckingObserveTask()
        {
            if (CheckingObserve)
            {
                if (!SharedLibrary.passCodeChecking)
                {
                    // The continuation runs on a pool thread, not the UI thread.
                    Task.Delay(200).ContinueWith(t => CheckingObserveTask());
                }
                else
                {
                    SharedLibrary.passCodeChecking = false;
                    CheckingObserve = false;

                    // `NextPage` replaces `Application.Current.MainPage`, which must happen on the
                    // UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        NextPage();
                    });
                }
            }
        }
        public void NextPage()
        {
            // With no host selected, nothing happens; polling has already stopped, so the next tap
            // starts it again.
            if (SharedLibrary.SelectedHostUrl != null)
            {
                RequestPage rp = new RequestPage();
                NavigationPage.SetHasNavigationBar(rp, false);
                Application.Current.MainPage = new NavigationPage(rp);
            }
        }
    }
}
