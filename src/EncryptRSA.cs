using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Engines;

namespace _cyneVo
{
    /// <summary>
    /// A rsa crypt example
    /// </summary>
    public class EncryptRSA
    {
        public EncryptRSA()
        {
            SetKeysFromPrivate(Private2048Key);
        }
        public AsymmetricKeyParameter PublicKey { get; set; }
        public AsymmetricKeyParameter PrivateKey { get; set; }
        public AsymmetricKeyParameter ReadAsymmetricKeyParameterFromFile(string pemFilename)
        {

            var fileStream = File.OpenText(pemFilename);
            var pemReader = new PemReader(fileStream);
            var KeyParameter = (AsymmetricKeyParameter)pemReader.ReadObject();
            return KeyParameter;
        }
        public AsymmetricCipherKeyPair ReadAsymmetricCipherKeyPairFromFile(string privateKeyFileName)
        {
            AsymmetricCipherKeyPair key;
            using (var fileStream = File.OpenText(privateKeyFileName))
                key = (AsymmetricCipherKeyPair)new PemReader(fileStream).ReadObject();
            return key;
        }
        public void SetPublicKey(string aKey)
        {
            using (TextReader TR = new StringReader(aKey))
            {
                PemReader PR = new PemReader(TR);
                PublicKey = (AsymmetricKeyParameter)PR.ReadObject();
            }
        }
        public void SetPrivateKey(string aKey)
        {
            AsymmetricCipherKeyPair kp;
            TextReader TR = new StringReader(aKey);
            try
            {
                PemReader PR = new PemReader(TR);
                kp = (AsymmetricCipherKeyPair)PR.ReadObject();
                PrivateKey = kp.Private;
            }
            finally
            {
                if (TR != null)
                    ((IDisposable)TR).Dispose();
            }
        }
        public void SetKeysFromPrivate(string aKey)
        {
            AsymmetricCipherKeyPair kp;
            TextReader TR = new StringReader(aKey);
            try
            {
                PemReader PR = new PemReader(TR);
                kp = (AsymmetricCipherKeyPair)PR.ReadObject();
                PrivateKey = kp.Private;
                PublicKey = kp.Public;

            }
            finally
            {
                if (TR != null)
                    ((IDisposable)TR).Dispose();
            }
        }

        public string Encrypt(string inputMessage, bool IsBase64Url = true)
        {
            UTF8Encoding utf8encoder = new UTF8Encoding();
            try
            {
                byte[] inputBytes = utf8encoder.GetBytes(inputMessage);
                IAsymmetricBlockCipher eng = new RsaEngine();
                eng.Init(true, PublicKey);
                var testBytes = eng.ProcessBlock(inputBytes, 0, inputBytes.Length);
                string Ret = "";
                if (IsBase64Url)
                    Ret = Base64Url.ToBase64ForUrlString(testBytes);
                else
                    Ret = Convert.ToBase64String(testBytes);
                return Ret;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception encrypting file! More info:");
                Console.WriteLine(e.Message);
                throw e;
            }
        }

        public string Decrypt(string inputMessage)
        {
            UTF8Encoding utf8encoder = new UTF8Encoding();
            byte[] enc = null;
            string plain = "";
            try
            {
                byte[] inputBytes = utf8encoder.GetBytes(inputMessage);
                IAsymmetricBlockCipher eng = new RsaEngine();
                eng.Init(false, PrivateKey);
                enc = Base64Url.FromBase64ForUrlString(inputMessage);
                var testBytes = eng.ProcessBlock(enc, 0, enc.Length);
                plain = System.Text.Encoding.UTF8.GetString(testBytes);
                return plain;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception encrypting file! More info:");
                Console.WriteLine(e.Message);
                throw e;
            }
        }
        public AsymmetricCipherKeyPair GetNewKeys(int strength = 2048)
        {
            AsymmetricCipherKeyPair keys;
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), strength));
            keys = generator.GenerateKeyPair();
            return keys;
        }
        public void CreateKeys()
        {
            var keys = GetNewKeys();
            this.PublicKey = keys.Public;
            this.PrivateKey = keys.Private;
        }
        public string GetPublicKeyFromPrivate(string aKey) {
            string pKey = "";
            AsymmetricCipherKeyPair kp;
            TextReader TR = new StringReader(aKey);
            try
            {
                PemReader PR = new PemReader(TR);
                kp = (AsymmetricCipherKeyPair)PR.ReadObject();                
                StringWriter sw = new StringWriter();
                PemWriter pWrt = new PemWriter(sw);
                pWrt.WriteObject(kp.Public);
                pKey=sw.ToString();
                sw.Dispose();             
            }
            finally
            {
                if (TR != null)
                    ((IDisposable)TR).Dispose();
            }
            return pKey;
        }
        public string GetPublicKey()
        {
            StringWriter sw = new StringWriter();
            PemWriter pWrt = new PemWriter(sw);
            pWrt.WriteObject(this.PublicKey);
            string ret = sw.ToString();
            sw.Dispose();
            return ret;
        }
        public string GetPrivateKey()
        {
            StringWriter sw = new StringWriter();
            PemWriter pWrt = new PemWriter(sw);
            pWrt.WriteObject(this.PrivateKey);
            string ret = sw.ToString();
            sw.Dispose();
            return ret;
        }
        public void SavePublicKey(string FileName)
        {
            using (var sw = File.CreateText(FileName))
            {
                PemWriter pWrt = new PemWriter(sw);
                pWrt.WriteObject(this.PublicKey);
            }
        }
        public void SavePrivateKey(string FileName)
        {
            using (var sw = File.CreateText(FileName))
            {
                PemWriter pWrt = new PemWriter(sw);
                pWrt.WriteObject(this.PrivateKey);
            }
        }
        public static string getValueHashed(string msg)
        {
            string hash = "";
            byte[] data = System.Text.Encoding.UTF8.GetBytes(msg);
            byte[] hashData = new SHA256CryptoServiceProvider().ComputeHash(data);
            for (int i = 0; i < hashData.Length; i++)
                hash += hashData[i].ToString("x2");
            return hash;
        }
 
        /// <summary>
        /// Public 2048 key
        /// </summary>
        public static string Public2048Key
        {
            get
            {
                var base64EncodedBytes = System.Convert.FromBase64String(Public2048KeyEnc);
                string msg =  System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
                return msg;
            }

        }
        /// <summary>
        /// Private 2048 key
        /// </summary>
        public static string Private2048Key
        {
            get {
                var base64EncodedBytes = System.Convert.FromBase64String(Private2048KeyEnc);
                string msg = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
                return msg;
            }

        }
        /// <summary>
        /// Default Private 1024 key
        /// </summary>
        public static string Private1024Key
        {
            get
            {
                var base64EncodedBytes = System.Convert.FromBase64String(Private1024KeyEnc);
                string msg = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
                return msg;
            }
        }

        /// <summary>
        /// Default Public 1024 key
        /// </summary>
        public static string Public1024Key
        {
            get
            {
                var base64EncodedBytes = System.Convert.FromBase64String(Public1024KeyEnc);
                string msg = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
                return msg;
            }
        }

        private static string Public2048KeyEnc = "LS0tLS1CRUdJTiBQVUJMSUMgS0VZLS0tLS0KTUlJQklqQU5CZ2txaGtpRzl3MEJBUUVGQUFPQ0FROEFNSUlCQ2dLQ0FRRUFuWHMvMXpweXhrMTh2WEsvNVpLRwpSRDNpNVd2RitBNy9hd0dma29tYlJ3STJ0cW5QV0lqbEtQRVR1MERYUFpldVlsRGhCaTl5SzBxc000VUs5OHB6CkhaRDA2bnQrZ3djc3BpdzYzalh5dlNxSEMyblNMem04K3BESDMydnhqS0hMZFBWekdPOEo2VzVic21DcnE3ZkcKV1IvUjlMamVkTDVNUE5acFVNYUVtNHN0T0VzbjF3VFpQT01pdUhqbUZFcXc0UEYvME1QV3NpUExWSnYvVWJ2eApVK0JPUnZ5cVR0T1UzdUtrM1FYcVI2cC90cndnUGFIL1Awd3pKVStJZ1FpMTZZTnZPUThZdXNUY1JVVzR4THp3CkVIMndWbEI5WG4vMGkrK0NnSzJ3SkFsT1JYL1V5T2VQL0p3TEtjc3RSRUJSelVqSmFKTjArZVdwdGNUczJ4NUMKcFFJREFRQUIKLS0tLS1FTkQgUFVCTElDIEtFWS0tLS0t";
        private static string Private2048KeyEnc = "PRIVATE_2048_KEY_BASE64_PLACEHOLDER";
        private static string Private1024KeyEnc = "PRIVATE_1024_KEY_BASE64_PLACEHOLDER";
        private static string Public1024KeyEnc = "LS0tLS1CRUdJTiBQVUJMSUMgS0VZLS0tLS0NCk1JR2ZNQTBHQ1NxR1NJYjNEUUVCQVFVQUE0R05BRENCaVFLQmdRREZsbXJtcWd5S3loL2piYktFcTc1NSttaXANCmZ0R2JDWnhOUE84TW12N2JJUjlzQWZVUlFiQXE3RGloYy94OWNOUTQ2ZFVwNUZ2SVJiNzFhTjdiM084aE1CU28NCmhZYVF2WWY5V3gzR1Y1bmNVc1dxeVNaY1JDVjU3MnFZRzlXa3YvRDFzYmFVdk1Xejc1MTZkQTJMR0JNT3lzT04NCk9GQW41OVA2bzg0d3VpNjBad0lEQVFBQg0KLS0tLS1FTkQgUFVCTElDIEtFWS0tLS0t";
    }
}
