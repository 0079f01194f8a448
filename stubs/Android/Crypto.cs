// Stand-in for the Android keystore and the Java cipher API: an in-memory keystore and a Cipher
// over .NET's AES, with only the members that src/ calls. It is not Android.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Android.Security.Keystore;
using Java.Security;

namespace Android.Security.Keystore
{
    public static class KeyProperties
    {
        public const string KeyAlgorithmAes = "AES";
        public const string BlockModeCbc = "CBC";
        public const string EncryptionPaddingPkcs7 = "PKCS7Padding";
    }

    [Flags]
    public enum KeyStorePurpose { Encrypt = 1, Decrypt = 2 }

    public class KeyGenParameterSpec
    {
        internal string Alias;
        internal bool UserAuthenticationRequired;

        public class Builder
        {
            readonly KeyGenParameterSpec spec = new KeyGenParameterSpec();

            public Builder(string keystoreAlias, KeyStorePurpose purposes) { spec.Alias = keystoreAlias; }

            /// <summary>
            /// Block modes and paddings are ignored in this stub; Android limits the key to the
            /// ones set here.
            /// </summary>
            public Builder SetBlockModes(params string[] blockModes) => this;

            public Builder SetEncryptionPaddings(params string[] paddings) => this;

            public Builder SetUserAuthenticationRequired(bool required)
            {
                spec.UserAuthenticationRequired = required;
                return this;
            }

            public KeyGenParameterSpec Build() => spec;
        }
    }
}

namespace Java.Security
{
    public interface IKey { }

    /// <summary>The device's keystore: keys live in memory for as long as the device runs.</summary>
    public class KeyStore
    {
        internal static readonly Dictionary<string, IKey> Keys = new Dictionary<string, IKey>();

        public static KeyStore GetInstance(string type) => new KeyStore();

        public void Load(object param) { }

        public bool IsKeyEntry(string alias)
        {
            lock (Keys) return Keys.ContainsKey(alias);
        }

        public IKey GetKey(string alias, char[] password)
        {
            // A missing alias throws KeyNotFoundException here; Java's KeyStore.getKey returns
            // null for it.
            lock (Keys) return Keys[alias];
        }
    }
}

namespace Javax.Crypto
{
    public enum CipherMode { EncryptMode = 1 }

    public class BadPaddingException : Exception { }

    public class IllegalBlockSizeException : Exception { }

    class SecretKey : IKey
    {
        internal byte[] Bytes;
        internal bool UserAuthenticationRequired;
    }

    public class KeyGenerator
    {
        KeyGenParameterSpec spec;

        public static KeyGenerator GetInstance(string algorithm, string provider) => new KeyGenerator();

        public void Init(KeyGenParameterSpec spec) => this.spec = spec;

        public void GenerateKey()
        {
            using (var aes = Aes.Create())
                lock (KeyStore.Keys) KeyStore.Keys[spec.Alias] = new SecretKey { Bytes = aes.Key, UserAuthenticationRequired = spec.UserAuthenticationRequired };
        }
    }

    /// <summary>
    /// AES in the transformation's mode, with PKCS7 padding. A key that needs user authentication works
    /// only after the fingerprint sensor has authorised this cipher.
    /// </summary>
    public class Cipher
    {
        readonly Aes aes = Aes.Create();
        SecretKey key;
        internal bool Authorized;

        public static Cipher GetInstance(string transformation)
        {
            var cipher = new Cipher();
            cipher.aes.Mode = (System.Security.Cryptography.CipherMode)Enum.Parse(typeof(System.Security.Cryptography.CipherMode), transformation.Split('/')[1]);
            return cipher;
        }

        /// <summary>
        /// The mode is ignored and DoFinal always encrypts, whereas Android's Cipher also decrypts
        /// when initialised for it.
        /// </summary>
        public void Init(CipherMode mode, IKey key)
        {
            this.key = (SecretKey)key;
            aes.Key = this.key.Bytes;
            aes.GenerateIV();
        }

        public byte[] DoFinal(byte[] input)
        {
            if (key.UserAuthenticationRequired && !Authorized)
                throw new IllegalBlockSizeException();
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
                return encryptor.TransformFinalBlock(input, 0, input.Length);
        }
    }
}
