using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace _cyneVo
{
    public class EncryptSAFT
    {
        private AsymmetricCipherKeyPair asmKeyPriv;
        
        public EncryptSAFT()
        {
            this.asmKeyPriv = GetKeyPair();
        }
        public string GetEncSignString(string message)
        {
            string res = SignData(message, this.asmKeyPriv);

            return res;
        }
        public AsymmetricKeyParameter ReadAsymmetricKeyParameterFromFile(string pemFilename)
        {

            var fileStream = File.OpenText(pemFilename);
            var pemReader = new PemReader(fileStream);
            var KeyParameter = (AsymmetricKeyParameter)pemReader.ReadObject();
            return KeyParameter;
        }
        public AsymmetricCipherKeyPair GetAsymmetricKeyParameter()
        {
            TextReader FS_Private = new StringReader(PrivateP2Key);
            TextReader FS_Public = new StringReader(PublicP2Key);
            var RdrPriv = new PemReader(FS_Private);
            var prv = RdrPriv.ReadObject();
            RdrPriv = new PemReader(FS_Public);
            var pub = RdrPriv.ReadObject();

            return (AsymmetricCipherKeyPair)prv;
        }
        public AsymmetricCipherKeyPair GetKeyPair()
        {
            AsymmetricKeyParameter prv, pub;
            using (var FS_Private = new StringReader(PrivateP2Key))
            {                
                var RdrPriv = new PemReader(FS_Private);
                var prvKp = (AsymmetricCipherKeyPair)RdrPriv.ReadObject();
                prv = prvKp.Private;

            };
            var cert = CertifP2;
            using (var FS_CertPubKey = new StringReader(cert))
            {
                var RdrPriv = new PemReader(FS_CertPubKey);
                var x509Cert = (X509Certificate)RdrPriv.ReadObject();
                pub = x509Cert.GetPublicKey();
            };
            return new AsymmetricCipherKeyPair(pub, prv);
        }


        public string SignData(string msg, AsymmetricCipherKeyPair privKey)
        {
            try
            {
                byte[] msgBytes = System.Text.Encoding.UTF8.GetBytes(msg);

                
                var signer = Org.BouncyCastle.Security.SignerUtilities.GetSigner("SHA-256withRSA");
                
                signer.Init(true, privKey.Private);
                signer.BlockUpdate(msgBytes, 0, msgBytes.Length);
                byte[] sigBytes = signer.GenerateSignature();
                return Convert.ToBase64String(sigBytes);
            }
            catch (Exception exp)
            {
                Console.WriteLine("Signing Failed: " + exp.ToString());
                return null;
            }
        }

        public bool VerifySignature(AsymmetricKeyParameter pubKey, string signature, string msg)
        {
            try
            {
                byte[] msgBytes = System.Text.Encoding.UTF8.GetBytes(msg);
                byte[] sigBytes = Convert.FromBase64String(signature);

                var signer = Org.BouncyCastle.Security.SignerUtilities.GetSigner("SHA-256withRSA");
                signer.Init(false, pubKey);
                signer.BlockUpdate(msgBytes, 0, msgBytes.Length);
                return signer.VerifySignature(sigBytes);
            }
            catch (Exception exp)
            {
                Console.WriteLine("Verification failed with the error: " + exp.ToString());
                return false;
            }
        }

        public bool ValidateSha256WithRsa(AsymmetricKeyParameter key, byte[] base64DecodingSignStr, byte[] srcByte)
        {
            var signer = Org.BouncyCastle.Security.SignerUtilities.GetSigner("SHA-256withRSA");
            signer.Init(false, key);
            signer.BlockUpdate(srcByte, 0, srcByte.Length);
            return signer.VerifySignature(base64DecodingSignStr);
        }

        public byte[] SignSha256WithRsa(AsymmetricKeyParameter key, byte[] data)
        {
            var signerAlg = Org.BouncyCastle.Security.SignerUtilities.GetSigner("SHA-256withRSA");
            signerAlg.Init(true, key);
            signerAlg.BlockUpdate(data, 0, data.Length);
            var signedData = signerAlg.GenerateSignature();
            return signedData;
        }

        /// <summary>
        /// Public key SAT P2
        /// </summary>
        public static string PublicP2Key
        {
            get
            {
                var base64EncodedBytes = System.Convert.FromBase64String(PublicP2KeyEnc);
                string msg = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
                return msg;
            }
        }
        /// <summary>
        /// Private key SAT P2
        /// </summary>
        public static string PrivateP2Key
        {
            get
            {
                var base64EncodedBytes = System.Convert.FromBase64String(PrivateP2KeyEnc);
                string msg = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
                return msg;
            }

        }
        /// <summary>
        /// Certificado SAT P2
        /// </summary>
        public static string CertifP2
        {
            get
            {
                var base64EncodedBytes = System.Convert.FromBase64String(CertifP2Enc);
                string msg = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
                return msg;
            }

        }
        public static string PublicP2KeyEnc = "LS0tLS1CRUdJTiBQVUJMSUMgS0VZLS0tLS0NCk1JR2ZNQTBHQ1NxR1NJYjNEUUVCQVFVQUE0R05BRENCaVFLQmdRQzE4WmYvQllyU2hjbmpzcDBRL1crQlFHNkgNCm56eUpRdHdSeWMyMGZsZWFVT3gzbUR6MklHZGJCeFJiZkxDRnZFMnp5RFhVMzcxVFQ0NmkyVkQyTmRBRGVEdTINCmZ6RW5zNDk5Sk5GdHdmQmFPb21mUFZ1ZS9UeHpxd0xaVHZ1dWNsMUp3cmlia1V2SXJLVWJXYnNkZlJ1VmNHaEYNCm9ZWEc5QjRvcVVtUnBqcm5kUUlEQVFBQg0KLS0tLS1FTkQgUFVCTElDIEtFWS0tLS0tDQo=";
        public static string PrivateP2KeyEnc = "PRIVATE_P2_KEY_BASE64_PLACEHOLDER";
        public static string CertifP2Enc = "CERTIFICATE_P2_BASE64_PLACEHOLDER";
    }
}
