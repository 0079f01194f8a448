using Android.Security.Keystore;
using Android.Support.V4.Hardware.Fingerprint;
using Java.Security;
using Javax.Crypto;

namespace CynoRen.Droid
{
    /// <summary>
    /// Gives the fingerprint scan a cipher set to encrypt with an AES key from the Android
    /// keystore. The key is made on first use and works only after the user authenticates.
    /// </summary>
    public class CryptoObjectHelper
    {
        static readonly string KEY_NAME = "CynoRen.FingerPrintKey";
        static readonly string KEYSTORE_NAME = "AndroidKeyStore";
        static readonly string TRANSFORMATION = KeyProperties.KeyAlgorithmAes + "/" + KeyProperties.BlockModeCbc + "/" + KeyProperties.EncryptionPaddingPkcs7;

        public FingerprintManagerCompat.CryptoObject BuildCryptoObject()
        {
            KeyStore keyStore = KeyStore.GetInstance(KEYSTORE_NAME);
            keyStore.Load(null);
            if (!keyStore.IsKeyEntry(KEY_NAME))
            {
                KeyGenerator keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, KEYSTORE_NAME);
                keyGenerator.Init(new KeyGenParameterSpec.Builder(KEY_NAME, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                    .SetBlockModes(KeyProperties.BlockModeCbc)
                    .SetEncryptionPaddings(KeyProperties.EncryptionPaddingPkcs7)
                    .SetUserAuthenticationRequired(true)
                    .Build());
                keyGenerator.GenerateKey();
            }
            Cipher cipher = Cipher.GetInstance(TRANSFORMATION);
            cipher.Init(CipherMode.EncryptMode, keyStore.GetKey(KEY_NAME, null));
            return new FingerprintManagerCompat.CryptoObject(cipher);
        }
    }
}
