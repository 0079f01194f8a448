/*
 * Lets the user request a key for an account and moves on to the verification page once the server
 * accepts it. The constructor picks a language table from the UI culture, fills the page's texts
 * and prefills the account. The button handler disables the button and calls Request, which posts
 * the form to SelectedHostUrl plus "api.php". On success Request saves the account and swaps the
 * main page. On failure it shakes the entry and shows an alert. ResetButton re-enables the button
 * from every outcome.
 */
using System;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestPage : ContentPage
    {
        /// <summary>
        /// Default texts for the failure alert; the constructor replaces both with the localized
        /// values.
        /// </summary>
        string RequestFail = "Request Failed";
        string OKText = "OK";
        public RequestPage()
        {
            InitializeComponent();
            dynamic res = null;
            // The Traditional check must come first, because a display name containing both words
            // would otherwise match the plain "chinese" branch and get the Simplified table.
            if (System.Globalization.CultureInfo.CurrentUICulture.DisplayName.ToLower().IndexOf("traditional") > -1 && System.Globalization.CultureInfo.CurrentUICulture.DisplayName.ToLower().IndexOf("chinese") > -1)
            {
                res = JsonConvert.DeserializeObject(lang.TCLangJson); // Traditional Chinese
            }else if(System.Globalization.CultureInfo.CurrentUICulture.DisplayName.ToLower().IndexOf("chinese") > -1)
            {
                res = JsonConvert.DeserializeObject(lang.SCLangJson); // Simple Chinese
            }else{
                res = JsonConvert.DeserializeObject(lang.ENLangJson); // English
            }
            // res is dynamic, so these members are looked up at run time in the deserialized JSON,
            // and each language table must hold every key read here.
            Account.Text = res.Account;
            AccountEntry.Placeholder = res.LoginAccount;
            Hints.Text = res.Hints;
            RequestButton.Text = res.Request;
            P2R1.Text = res.P2R1;
            P2R2.Text = res.P2R2;
            OKText = res.OK;
            RequestFail = res.RequestFail;
            // The persisted property is checked second, so it wins when both values exist.
            if(SharedLibrary.Account != ""){
                AccountEntry.Text = SharedLibrary.Account;
            }
            if(Application.Current.Properties.ContainsKey("Account")){
                AccountEntry.Text = Application.Current.Properties["Account"].ToString();
            }
        }
        public void SendRequest(object sender, EventArgs args)
        {
            // Disabled so the request is not sent twice while pending; every branch of Request's
            // try/catch re-enables it through ResetButton.
            RequestButton.IsEnabled = false;
            Request(AccountEntry.Text);
        }

        /// <summary>
        /// As async void, its exceptions never reach SendRequest; the catch logs them and
        /// re-enables the button without showing an alert.
        /// </summary>
        public async void Request(string Account)
        {
            
            using var HttpClient = new HttpClient();
            try{
                var PostData = new FormUrlEncodedContent(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string, string>("cmd", "key")
                    ,new System.Collections.Generic.KeyValuePair<string, string>("account", Account)
                });
                Console.WriteLine("ZZZ->" + SharedLibrary.SelectedHostUrl + "api.php");
                // The path is plain string concatenation, so SelectedHostUrl must end with a slash
                // for the URL to join correctly.
                using var response = await HttpClient.PostAsync(new Uri(SharedLibrary.SelectedHostUrl + "api.php"), PostData);
                if(response.IsSuccessStatusCode){
                    string content = await response.Content.ReadAsStringAsync();
                    Console.WriteLine("XXX->" + content);
                    // The body must match one of the two spellings exactly; any extra whitespace
                    // or text counts as failure.
                    if(content == "sucess" || content == "success"){
                        SharedLibrary.Account = Account;
                        Application.Current.Properties["Account"] = Account;
                        // Saved before navigating, so the next RequestPage prefills this account.
                        await Application.Current.SavePropertiesAsync();
                        ResetButton();
                        VerifyPage verifyPage = new VerifyPage();    
                        NavigationPage.SetHasNavigationBar(verifyPage, false);
                        // Replacing MainPage rather than pushing leaves no back navigation to this
                        // page.
                        Application.Current.MainPage = new NavigationPage(verifyPage);                     
                    }else{
                        ResetButton();
                        ErrorAccount();
                        await DisplayAlert("", RequestFail, OKText);
                    }
                }else{
                    ResetButton();
                    ErrorAccount();
                    await DisplayAlert("", RequestFail, OKText);
                }
            }catch(Exception e){
                Console.WriteLine(e);
                ResetButton();
            }
        }

        public void ErrorAccount()
        {
            // The thread only queues work onto the main thread. The animation runs four 5-unit
            // bounces at 250 ms per step, about 2000 ms in total, then restores the white
            // background.
            new System.Threading.Thread(new ThreadStart(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    AccountEntry.BackgroundColor = Color.Pink;
                    await AccountEntry.TranslateTo(0,-5,250);
                    await AccountEntry.TranslateTo(0,0,250);
                    await AccountEntry.TranslateTo(0,-5,250);
                    await AccountEntry.TranslateTo(0,0,250);
                    await AccountEntry.TranslateTo(0,-5,250);
                    await AccountEntry.TranslateTo(0,0,250);
                    await AccountEntry.TranslateTo(0,-5,250);
                    await AccountEntry.TranslateTo(0,0,250);
                    AccountEntry.BackgroundColor = Color.White;
                });
            })).Start();
        }

        public void ResetButton(){
            // Marshals onto the main thread, so it can be called from any thread.
            new System.Threading.Thread(new ThreadStart(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RequestButton.IsEnabled = true;
                    });
                })).Start();
        }
    }
}
