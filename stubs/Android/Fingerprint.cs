// Stand-in for the Android support library's fingerprint API and the device's fingerprint sensor.
// The sensor is set for a run by FINGERPRINT_SENSOR: none, unenrolled, or enrolled (the default);
// "finger good" and "finger bad" on the terminal touch it. It is not Android.
using System;
using Android.Content;
using Android.OS;
using Javax.Crypto;

namespace Android.Support.V4.OS
{
    public class CancellationSignal
    {
        internal bool IsCanceled;

        public void Cancel() => IsCanceled = true;
    }
}

namespace Android.Support.V4.Hardware.Fingerprint
{
    public class FingerprintManagerCompat
    {
        static string Sensor => Environment.GetEnvironmentVariable("FINGERPRINT_SENSOR") ?? "enrolled";

        /// <summary>The scan that waits for a touch; Phone only touches the sensor on the UI thread.</summary>
        static CryptoObject waitingCrypto;
        static V4.OS.CancellationSignal waitingCancel;
        static AuthenticationCallback waitingCallback;

        public static FingerprintManagerCompat From(Context context) => new FingerprintManagerCompat();

        public bool IsHardwareDetected => Sensor != "none";

        public bool HasEnrolledFingerprints => Sensor == "enrolled";

        public void Authenticate(CryptoObject crypto, int flags, V4.OS.CancellationSignal cancel, AuthenticationCallback callback, Handler handler)
        {
            waitingCrypto = crypto;
            waitingCancel = cancel;
            waitingCallback = callback;
        }

        /// <summary>A good finger ends the scan with success; a bad one fails it and the scan goes on.</summary>
        internal static bool Touch(bool good)
        {
            if (waitingCallback == null || waitingCancel.IsCanceled)
                return false;
            AuthenticationCallback callback = waitingCallback;
            if (!good)
            {
                callback.OnAuthenticationFailed();
                return true;
            }
            var result = new AuthenticationResult { CryptoObject = waitingCrypto };
            waitingCallback = null;
            waitingCrypto.Cipher.Authorized = true;
            callback.OnAuthenticationSucceeded(result);
            return true;
        }

        public class CryptoObject
        {
            public CryptoObject(Cipher cipher) { Cipher = cipher; }

            public Cipher Cipher { get; }
        }

        public class AuthenticationResult
        {
            public CryptoObject CryptoObject { get; internal set; }
        }

        public abstract class AuthenticationCallback
        {
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }

            public virtual void OnAuthenticationError(int errMsgId, Java.Lang.ICharSequence errString) { }

            public virtual void OnAuthenticationFailed() { }

            public virtual void OnAuthenticationHelp(int helpMsgId, Java.Lang.ICharSequence helpString) { }
        }
    }
}
