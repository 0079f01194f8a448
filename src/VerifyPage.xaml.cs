/*
 * Shows a page where the user enters a verification code and sends it to a server for checking.
 * The constructor picks one of three language JSON strings from the current UI culture and fills
 * the labels and alert texts from it. A tap on the unlock button disables it and starts
 * VerifyAsync, which posts the code with SharedLibrary.Account to the selected host. A pass swaps
 * the app's root page to VerifySuccessful, while a rejection re-enables the button, shakes the
 * entry and shows an alert. GoBack instead swaps the root to RequestPage.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CynoRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyPage : ContentPage
    {
        /// <summary>
        /// Fallback texts for the failure alert; the constructor overwrites both with the chosen
        /// language's values.
        /// </summary>
        private string InvalidText = "Invalid Verification Code";
        private string OKText = "OK";
        public VerifyPage()
        {
            InitializeComponent();

            dynamic LocalizationJson;
            // Matching uses the lowercased culture display name: a name containing both
            // "traditional" and "chinese", such as "Chinese (Traditional, Taiwan)", selects the
            // traditional set, any other name with "chinese" the simplified set, and everything
            // else English.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.DisplayName.ToLower().IndexOf("traditional") > -1 && 
                    System.Threading.Thread.CurrentThread.CurrentUICulture.DisplayName.ToLower().IndexOf("chinese") > -1)
            {
                LocalizationJson = JsonConvert.DeserializeObject(lang.TCLangJson);
            }
            else if (System.Threading.Thread.CurrentThread.CurrentUICulture.DisplayName.ToLower().IndexOf("chinese") > -1) {
                LocalizationJson = JsonConvert.DeserializeObject(lang.SCLangJson);
            }
            else
            {
				LocalizationJson = JsonConvert.DeserializeObject(lang.ENLangJson);
            }
            VerifyCodeLabel.Text = LocalizationJson.VerifyCode;
            SMSVerifyEntry.Placeholder = LocalizationJson.EnterVerification;
            Hints.Text = LocalizationJson.Hints;
            GoBackButton.Text = LocalizationJson.Change;
            UnlockButton.Text = LocalizationJson.Verify;
            P3R1.Text = LocalizationJson.P3R1;
            GoBackLabel.Text = LocalizationJson.P3R2;
            InvalidText = LocalizationJson.P3R3;
            OKText = LocalizationJson.OK;

        }

        public void UnlockRequest(object sender, EventArgs args)
        {
            Console.WriteLine(UnlockButton.Text);
            // The button stays disabled while the request runs, so a second tap cannot send
            // another check; every path through VerifyAsync re-enables it.
            UnlockButton.IsEnabled = false;
            VerifyAsync(SMSVerifyEntry.Text);
        }

        public async void VerifyAsync(string Code)
        {
			using System.Net.Http.HttpClient HttpClient = new System.Net.Http.HttpClient();

			try
			{
                // The form body has three fields: cmd fixed to check, the account kept in
                // SharedLibrary, and the code as typed.
                System.Net.Http.FormUrlEncodedContent PostData = new System.Net.Http.FormUrlEncodedContent(new[]
                        {
                            new System.Collections.Generic.KeyValuePair<string, string>("cmd",      "check"),
                            new System.Collections.Generic.KeyValuePair<string, string>("account",    SharedLibrary.Account),
                            new System.Collections.Generic.KeyValuePair<string, string>("code",     Code)
                        });
                using System.Net.Http.HttpResponseMessage response = await HttpClient.PostAsync(
                    new Uri(SharedLibrary.SelectedHostUrl + "api.php"),
                    PostData
                );

                if (response.IsSuccessStatusCode)
                {                   
                    var content = await response.Content.ReadAsStringAsync();
                    // Only a body exactly equal to one of these two strings passes; any other body
                    // counts as an invalid code, just like a non-success status.
                    if (content == "sucess" || content == "success")
                    {
                        ResetButton();
                        VerifySuccessful verifySuccessful = new VerifySuccessful();
                        NavigationPage.SetHasNavigationBar(verifySuccessful, false);
                        // Replacing MainPage with a fresh NavigationPage leaves no back stack, so
                        // the user cannot return to this page.
                        App.Current.MainPage = new NavigationPage(verifySuccessful);
                    }
                    else {
                        ResetButton();
                        ErrorAccount();
                        await DisplayAlert("", InvalidText, OKText);
                    }

                }
                else {
                    ResetButton();
                    ErrorAccount();
                    await DisplayAlert("", InvalidText, OKText);
                }
            }catch (Exception e) {
                // A network or other failure only re-enables the button; no alert or shake is
                // shown.
                Console.WriteLine(e);
                ResetButton();
            }
        }

        public void GoBack(object sender, EventArgs e)
        {
            ResetButton();
			RequestPage requestPage = new RequestPage();
			NavigationPage.SetHasNavigationBar(requestPage, false);
			App.Current.MainPage = new NavigationPage(requestPage);
        }

        public void ResetButton()
        {
            // A new thread immediately queues the change onto the UI thread, so the button is
            // updated there after current UI work rather than inline.
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate { Device.BeginInvokeOnMainThread(delegate
            {
                UnlockButton.IsEnabled = true;
            }); })).Start();
        }

        public void ErrorAccount()
        {
            // Tints the entry pink and moves it up 5 units and back twice, each move taking 250
            // ms, so the shake lasts about one second before the white background returns.
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate { Device.BeginInvokeOnMainThread(async delegate
            {
                SMSVerifyEntry.BackgroundColor = Color.Pink;
                await SMSVerifyEntry.TranslateTo(0, -5, 250);
                await SMSVerifyEntry.TranslateTo(0, 0, 250);
                await SMSVerifyEntry.TranslateTo(0, -5, 250);
                await SMSVerifyEntry.TranslateTo(0, 0, 250);
                SMSVerifyEntry.BackgroundColor = Color.White;
            }); })).Start();

        }
    }
}
