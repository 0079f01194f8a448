/*
 * Runs fingerprint sign-in on Android and is registered as the Xamarin.Forms dependency for
 * IFingerprint. FingerPrintChecking fills the static fingerprintManager and checks the hardware.
 * If the check fails it shows a dialog with a message; otherwise it sets FingerChecking and calls
 * StartListeningForFingerPrints, which starts authentication and shows a popup. The nested
 * callback later reads the static dialogView and flags to report the result. All of this relies on
 * MainActivity.context already being set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using Java.Security;
using Javax.Crypto;
using Android.Support.V4.OS;
using Android.Support.V4.Hardware.Fingerprint;
using Android.Security.Keystore;

[assembly: Xamarin.Forms.Dependency(typeof(CynoRen.Droid.FingerPrint_Android))]

namespace CynoRen.Droid
{
    /// <summary>
    /// Most state is static, so every instance and the nested callback share one dialog, one signal
    /// and one manager.
    /// </summary>
    internal class FingerPrint_Android : FormsAppCompatActivity, IFingerprint, IDialogInterfaceOnCancelListener
    {

        //Fingerprint score shower
        public static AlertDialog.Builder builder;
        /// <summary>
        /// Holds whichever popup was shown last; both the callback and StopListeningForFingerprints
        /// dismiss it.
        /// </summary>
        public static AlertDialog dialogView;

        /// <summary>
        /// Receives the results of the Authenticate call made in StartListeningForFingerPrints.
        /// </summary>
        private class MyAuthCallbackSample : FingerprintManagerCompat.AuthenticationCallback
        {
            /// <summary>
            /// Input for DoFinal once the cipher has been unlocked by a matching fingerprint.
            /// </summary>
            private static readonly byte[] SECRET_BYTES = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            private static readonly string TAG = "X:" + typeof(MyAuthCallbackSample).Name;

            public MyAuthCallbackSample()
            {

            }


            public override void OnAuthenticationSucceeded(FingerprintManagerCompat.AuthenticationResult result)
            {
                // Without a cipher, success is ignored and the popup stays open.
                if (result.CryptoObject.Cipher != null)
                {
                    try
                    {
                        //Callback from FingerPrintManger when user fingerprint get scan and checked
                        byte[] bytes = result.CryptoObject.Cipher.DoFinal(SECRET_BYTES);

                        // The output is only logged, as Base64.
                        Android.Util.Log.Debug(TAG, "Fingerprint authentication succeeded, doFinal results: {0}", Convert.ToBase64String(bytes));

                        // Marks the check as finished and publishes success through
                        // SharedLibrary.passCodeChecking for the shared code.
                        FingerChecking = false;
                        SharedLibrary.passCodeChecking = true;

                        dialogView.Dismiss();
                    }
                    catch (BadPaddingException ex)
                    {
                        // On a crypto failure the flags stay unchanged and the popup stays open.
                        Android.Util.Log.Error(TAG, "Failed to encrypt the data with the generated key." + ex);
                    }
                    catch (IllegalBlockSizeException ex)
                    {
                        Android.Util.Log.Error(TAG, "Failed to encrypt the data with the generated key." + ex);
                    }
                }
            }

            public override void OnAuthenticationError(int errMsgId, Java.Lang.ICharSequence errString)
            {

            }

            /// <summary>
            /// A print that does not match only updates the popup text; the sensor keeps listening
            /// for another try.
            /// </summary>
            public override void OnAuthenticationFailed()
            {
                //Callback from Fingerprint Manger when scan success but fingerprint not matched

                dialogView.FindViewById<TextView>(Resource.Id.fingerScore).Text = "未能識別，請再次確認";
            }

            public override void OnAuthenticationHelp(int helpMsgId, Java.Lang.ICharSequence helpString)
            {

            }
        }

        /// <summary>
        /// Closes only the dialog passed in.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {

            //Dismisss the faceid popup if use click back button
            dialog.Dismiss();
        }

        public void FingerPrintChecking(Action successAction, Action failAction)
        {
            // Needs MainActivity.context, so MainActivity.OnCreate must have run first.
            fingerprintManager = FingerprintManagerCompat.From(MainActivity.context);
            // Missing hardware or having no enrolled fingerprints both lead to the same
            // no-hardware dialog.
            if (!fingerprintManager.IsHardwareDetected || !fingerprintManager.HasEnrolledFingerprints)
            {
                SharedLibrary.ScannerHardware = false;
                UnsupportedHardware();
                return;
            }

            // Must be set before the call, or StartListeningForFingerPrints returns at once.
            FingerChecking = true;
            StartListeningForFingerPrints();
        }

        public static bool FingerChecking = false;

        public static Android.Support.V4.OS.CancellationSignal CancellationSignal;

        public static FingerprintManagerCompat fingerprintManager;


        /// <summary>
        /// Does nothing unless a check is in progress; it does not clear FingerChecking itself.
        /// </summary>
        public static void StopListeningForFingerprints()
        {
            if (FingerChecking)
            {
                //Cancel FingerPrintManger if the dialog are dismiss

                CancellationSignal.Cancel();
                // Cleared so the next start's CancellationSignal?.Cancel has nothing left to
                // cancel.
                CancellationSignal = null;
                dialogView.Dismiss();
            }
        }

        public static void UnsupportedHardware()
        {
            //Show the No hardware Dialog

            builder = new AlertDialog.Builder(MainActivity.context);
            var inflater = (LayoutInflater)MainActivity.context.GetSystemService(Context.LayoutInflaterService);
            var layoutView = inflater.Inflate(Resource.Layout.popup_finger_layout, null);
            builder.SetView(layoutView);
            dialogView = builder.Show();
            // Keeps the dialog from closing on an outside tap, so only the cancel button or the
            // back key closes it.
            dialogView.SetCanceledOnTouchOutside(false);
            dialogView.FindViewById<TextView>(Resource.Id.fingerScore).Text = "未有設定指紋/面部識別，請使用SMS驗證";

            dialogView.FindViewById<Button>(Resource.Id.buttonCancel).Click += delegate {
                dialogView.Dismiss();
            };
        }

        public static void StartListeningForFingerPrints()
        {
            if (!FingerChecking)
            {
                return;
            }

            //Check if user scan the fingerprint or cancel
            CryptoObjectHelper cryptoObjectHelper = new CryptoObjectHelper();
            // Cancels any earlier pending authentication, so only one runs at a time.
            CancellationSignal?.Cancel();
            CancellationSignal = new Android.Support.V4.OS.CancellationSignal();
            // Passes flags 0 and a null handler; the results go to a new MyAuthCallbackSample.
            fingerprintManager.Authenticate(cryptoObjectHelper.BuildCryptoObject(), 0, CancellationSignal, new MyAuthCallbackSample(), null);


            builder = new AlertDialog.Builder(MainActivity.context);
            var inflater = (LayoutInflater)MainActivity.context.GetSystemService(Context.LayoutInflaterService);
            var layoutView = inflater.Inflate(Resource.Layout.popup_finger_layout, null);
            builder.SetView(layoutView);
            dialogView = builder.Show();
            dialogView.SetCanceledOnTouchOutside(false);


            // StopListeningForFingerprints runs before FingerChecking is cleared; if the order
            // were swapped it would skip cancelling the sensor.
            dialogView.FindViewById<Button>(Resource.Id.buttonCancel).Click += delegate {
                StopListeningForFingerprints();
                SharedLibrary.ScannerHardware = false;
                FingerChecking = false;
            };
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            switch (requestCode)
            {
                // 101 is the request code this handler answers; any other code is ignored.
                case 101:
                    // An empty grantResults array counts as a refusal.
                    if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                    {
                        FingerChecking = true;
                        StartListeningForFingerPrints();
                    }
                    else
                    {
                        SharedLibrary.ScannerHardware = false;
                    }
                    break;
            }
        }

    }
}
