/*
 * Starts the Xamarin.Forms app as the launcher activity. It also keeps itself in a static context,
 * which the fingerprint code uses to get FingerprintManagerCompat and to build its dialogs.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content.Res;

namespace CynoRen.Droid
{
    /// <summary>
    /// Orientation and screen-size changes do not recreate the activity, so the stored context
    /// stays the same instance.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity, IDialogInterfaceOnCancelListener
    {
        public static Context context;

        /// <summary>
        /// Cancelling a dialog that uses this listener ends the whole activity.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {
            Console.WriteLine("DialogDismiss");
            Finish();
        }

        protected override void OnCreate(Bundle bundle)
        {
            string lang = Resources.Configuration.Locale.ToString();
            Android.Util.Log.Info("Lang", lang);


            // Set before base.OnCreate so the Forms activity uses these layouts.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;


            // Assigned before LoadApplication, so code that runs during app start-up can already
            // use it.
            context = this;
            base.OnCreate(bundle);

            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());

        }
    }

 
}
