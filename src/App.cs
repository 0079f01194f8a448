/*
 * Sets the app's root to MainPage inside a NavigationPage, hiding that page's navigation bar.
 */
using Xamarin.Forms;

namespace CynoRen
{
    public class App : Application
    {
        public App()
        {
            MainPage mainPage = new MainPage();
            NavigationPage.SetHasNavigationBar(mainPage, false);
            MainPage = new NavigationPage(mainPage);
        }
    }
}
