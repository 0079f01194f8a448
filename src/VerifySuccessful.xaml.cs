/*
 * Shown after a successful verification, this page loads a JSON string table chosen by the current
 * UI culture's display name and copies its entries into its labels and buttons. Its two handlers
 * either restart at a fresh MainPage or ask the current process to close its main window.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifySuccessful : ContentPage
    {
        public VerifySuccessful()
        {
            InitializeComponent();

            /// Initialise Language
            dynamic Lang = null;
            // The "traditional" test must come before the plain "chinese" test, because a
            // Traditional Chinese display name also contains "chinese".
            if (System.Globalization.CultureInfo.CurrentUICulture.DisplayName.ToLower().IndexOf("traditional") > -1 && System.Globalization.CultureInfo.CurrentUICulture.DisplayName.ToLower().IndexOf("chinese") > -1)
            {
                Lang = JsonConvert.DeserializeObject(lang.TCLangJson);
            }
            else if (System.Globalization.CultureInfo.CurrentUICulture.DisplayName.ToLower().IndexOf("chinese") > -1)
            {
                Lang = JsonConvert.DeserializeObject(lang.SCLangJson);
            }
            else
            {
                // Any culture whose display name lacks "chinese" falls back to English.
                Lang = JsonConvert.DeserializeObject(lang.ENLangJson);
            }

            /// Update the Interface Language
            UnlockedLabel.Text = Lang.P4R1;
            Hints.Text = Lang.Hints;
            Close.Text = Lang.Finish;
            Reset.Text = Lang.Back;

            // Keys here are one step ahead of the control names: label P4R1 shows key P4R2.
            P4R1.Text = Lang.P4R2;
            P4R2.Text = Lang.P4R3;
        }


        /// <summary>
        /// Reset the Application to Default Page
        /// </summary>
        public void ResetTheApp(System.Object sender, System.EventArgs e)
        {
            MainPage mainPage = new MainPage();
            NavigationPage.SetHasNavigationBar(mainPage, false);
            // Replacing the root page drops the current navigation stack, so Back cannot return to
            // this page.
            Application.Current.MainPage = new NavigationPage(mainPage);
        }


        /// <summary>
        /// Close the Application
        /// </summary>
        public void CloseApp(System.Object sender, System.EventArgs e)
        {
            System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
        }
    }
}
