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

            using (var fileStream = File.OpenText(pemFilename))
            {
                var pemReader = new PemReader(fileStream);
                return (AsymmetricKeyParameter)pemReader.ReadObject();
            }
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
                    TR.Dispose();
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
                    TR.Dispose();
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
                var cipherBytes = eng.ProcessBlock(inputBytes, 0, inputBytes.Length);
                string Ret = "";
                if (IsBase64Url)
                    Ret = Base64Url.ToBase64ForUrlString(cipherBytes);
                else
                    Ret = Convert.ToBase64String(cipherBytes);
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
                var plainBytes = eng.ProcessBlock(enc, 0, enc.Length);
                plain = System.Text.Encoding.UTF8.GetString(plainBytes);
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
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), strength));
            return generator.GenerateKeyPair();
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
                    TR.Dispose();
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
        private static string Private2048KeyEnc = "LS0tLS1CRUdJTiBSU0EgUFJJVkFURSBLRVktLS0tLQpNSUlFb3dJQkFBS0NBUUVBb01BaktsTHErbUVMUjgzcmNCaUV4b3d6MEJFUGZtS2xJemtTckUvYkdBNkhFd24yCnhPbnl1ZkpoQXlZTGJNbUtSZC9DamdpeVg3SDVESWZsZTFnVndCeW5KeGZFemQrTUtpcklpMHJVSWRNRDNMbWIKellXbTZHdzRQK25ma1prTVovZUJHZy9HSm5naUVEczdsMkk3S2lOT0kwNmtSR2lCN1JnNXJLdlZieXpDVGZFTwpLZEhoSjFucXFVaXhwUDduZzJLellGWW52UUJucXVuZlJCdE51NENzbmVDZHphekw3WVdOUFJneSs3NjFMSkg3CmRmREN4N0FXd0txdG1xTVhIRk9mL1FlWThRbkRCMEFSZUVvSXdsOURxSzJLd05LTEtZWEdSQXptWXdxMDVOWEEKTC9weldpaXptSUlJYlpCOUs1YkwwZUZKWUVNMzk5M2E5b1BoclFJREFRQUJBb0lCQUNjb1RwaWRmS3hUamVBbQpudEtlUWwrc0lPWHU5ZmQ3TjQ5U05JU0JhbFVjbXRZdUwreXRNV21PeTRkdEVjems5amdKcHZhYTB6cWcyNUlzCkcyQTFwNHkxM2hqVmZ5VUlMcmhKMWpLcUhtMEQzalc3QitNalNySmt4RG43Y2pDaEY4Yk9vV1gwRURob1BLSDQKRDg3VFNLYTkxV2VmM1Q5bHRycUcwMnZHcXRYcTdjc2VTYWN1bk11VG1HM0d0b0xaUS9Ic2t5b3JZOWhWMWdxVApJVGZuNTJaN0NJN0NDN3BiTTF0REtnZ1ZHN2RSamxIdjYzM1lNOFpmYTlLcGgrTUJ3YStSdU1ZdkNoeU92ZGVvCnNJT214NnF4RzY0ZHY2NHZod05nWjR6MWZiclBCaUt5Qlo0WnloZFFjMU9lUllRNGRIbnNrakxMMnU3Q01PZmQKYkRvSHpXRUNnWUVBM2REUklQNG9yQnlSdk9sditaa05lSElBVFdYUDc0bndVL3dTWTUwRUx6M3Q1YUhHWjM2ZwpqWHdoZTlHU2I1REhMR3F3dFpJcnBLMkhhNjk5UGFFRzVzWGFTdTd5UVVKQ2FSZFZ0cHhoalkvMi9GdytFSHdrCkFyU1NGWWdCMFdUNFdNbUN4MklYS2lOWlo3eVVJRld5M3crd1hFZm1sMEtrdjZHQXRxVWFTU0VDZ1lFQXVZWWwKeDNpR1F2QXFDcEdnQU95c1BSRzBhNUk1OC9CNG1ycnJBSDg0SWNpaVZkOFNaaDhGaTZqNWlZMXZvUTNoOFptRwpwY3kvV01hdFhKRDlTZjVhdTBKTVlOak1ub29jYzNqSTVidGF6TEVDZzErTEZTR2d6SllyNUtMK29aUHFHa3paCkpwT1pYYUpTUVRLNzFCemFjWURWT1NqYmY1Ykhuby9XeU1FUnl3MENnWUFCaFFtNXdTUUVNZG5wd211cStScDMKaGNoc3YxTFNZRTZPTkw3bmdjN2loL2tXUnFwMlVRN0dpV0F0V2YwMzJIVVUzOUpBSERWQ1ZwSUQ4ZHJZemo2ZQozQ0ludTBWYm54bVhZTHFNbXJ1c1haMGlrM3MxWDdSYmRHTS8xSU8yckl0ckNFNW1FVXo1VSs2cjRFWGZodGJICjRuS2gzemc4TncrcjVHNWVVZmxCSVFLQmdHR0VNYmQza3ByOHdoeHNEejV0S051d3dyVUlWNDN4aUhOTWJOb0cKQk9zOUdwY29lZk5UdXdaOSt5eGlPNXJjUVRkTkM0bDY1ZGswRlV2aXFrQ0tnZ2FNQXJtbE8yamFEN3BpY3JiTwpsQnVqcno1K3FneWhjSFFaTzFraWs5VTZlb0w0Z2V2VkNYZytLaDQ3SEorUnl3QitSNVdUOUV4TVpRRGplbkpyCmlYN0JBb0dCQUp2Y05nNVN1TUpVMnE3MUNORmZlekRTV1BFcitwdTNxNlJXR011eFQybUU2WGI1bTNXdXN3ZGQKUHZXNWN1S2UrSHJHWnRQaUhJTFplTG1WeUR1dWlIM01JeGtTb0RJN01EUjEzb1dpYnZTRy9tekpvUjYwcThIRwo0S3lmY0F5aGNvVjhURTI3eGxBcjh4dS9EOHdNNHAySHN1dHN6ZWdpUFRURUdYU015TnVVCi0tLS0tRU5EIFJTQSBQUklWQVRFIEtFWS0tLS0tCg==";
        private static string Private1024KeyEnc = "LS0tLS1CRUdJTiBSU0EgUFJJVkFURSBLRVktLS0tLQ0KTUlJQ1d3SUJBQUtCZ1FDdW9NTGsrRW42cXltV0Rlby9GbmEzd3VSUlpHR3VoUERPdkdsS1FkbWo2TXliRm9QZQ0KRDhBT3lDVExUYTA0cnFNcWpWWnIzaTVtUUNHOHM2eGNuWUlHeGVVWlQvRGZuNER0TzRkdzVmaUh5dG9WRkZqUA0KdlZidmV3VnZKOTIxSVVzU2N0TmVCbTJmSXlCdU9SSWt6OXAwK1RNbW5YazNpZGlOajVqeElLT3BoUUlEQVFBQg0KQW9HQVBaZ2VwanlkZTNrYjlmMTZmajRpS2Jib2FYMEtwMC9rMEViTXJKQ0ZmN2NCVkVLZ3lKYXRtNGtrMFVEWQ0KdElHRXMrR2VkZldzVUF5VzJjUldLMlN6RTdNM3FwVGJPcW1GV0JoS0l3Q3BWYXg0SnhzbTdvbnVuV29nSnF0RA0KWG93K2ZGMmdLeUtRemRpS1FwQnVyZUFCSm90RklGeWZSUjV0L1J3NEhLM2xmZ0VDUVFEY2owR3FEbFlYdU9JbQ0KUnAzYkIzZ3JTTFY0V29mK3FrWGdkc2drcTNRblJCL1oweDdrTlFHWHd5MEpsUXFDRDdrWXRWU05ka3VLMzVSMQ0KdWU4NlJwV2hBa0VBeXJBYU9QckdFL0QxQVIzNExaUkdSSGhrMkNDNXdsYWtkUG1VYWViTE1SUVk5WElWdXBCUw0KVDVyTGY5VUNaYmxMNHRmTFpmK2YzMlhSc2dXMjFoVUJaUUpBVThNUUEvNUgwZUNEK2xkTk1kWm5XOERVTWkzbg0KZ2Q2MmhPVjNZdjIrTWY5Y1BVUkJjaGR6VUdodUhUcDk4Q0Q2Z1ppejBMbUJQTzltR1VPUXg4ZndvUUpBSExRZA0Kc280SStRLzVrbVB0SG45T0NDcElsYmJrdDVuUGhtVkYyRTEvM3Y1cW5tKytsZ0lVTmdQRTUrQ0JpMmhYVDlPaA0Ka1Z0SEI3c0NuRVJrNVNKcVpRSkFCNmlwVFl4TkcwYXZqRGQ3c0xhdUJCOFBLWFRwSlNQZ3FwSEpEbkhlZ0NlcQ0KNVNHY1NQZFU0STk5d3BrdWFSTG0xRTgrcEVZN20zUjVUY2pqbzVQcXlBPT0NCi0tLS0tRU5EIFJTQSBQUklWQVRFIEtFWS0tLS0tDQo=";
        private static string Public1024KeyEnc = "LS0tLS1CRUdJTiBQVUJMSUMgS0VZLS0tLS0NCk1JR2ZNQTBHQ1NxR1NJYjNEUUVCQVFVQUE0R05BRENCaVFLQmdRREZsbXJtcWd5S3loL2piYktFcTc1NSttaXANCmZ0R2JDWnhOUE84TW12N2JJUjlzQWZVUlFiQXE3RGloYy94OWNOUTQ2ZFVwNUZ2SVJiNzFhTjdiM084aE1CU28NCmhZYVF2WWY5V3gzR1Y1bmNVc1dxeVNaY1JDVjU3MnFZRzlXa3YvRDFzYmFVdk1Xejc1MTZkQTJMR0JNT3lzT04NCk9GQW41OVA2bzg0d3VpNjBad0lEQVFBQg0KLS0tLS1FTkQgUFVCTElDIEtFWS0tLS0t";
    }
}
