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
            return SignData(message, this.asmKeyPriv);
        }
        public AsymmetricKeyParameter ReadAsymmetricKeyParameterFromFile(string pemFilename)
        {

            using (var fileStream = File.OpenText(pemFilename))
            {
                var pemReader = new PemReader(fileStream);
                return (AsymmetricKeyParameter)pemReader.ReadObject();
            }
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
                var RdrCert = new PemReader(FS_CertPubKey);
                var x509Cert = (X509Certificate)RdrCert.ReadObject();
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
            return signerAlg.GenerateSignature();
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
        public static string PrivateP2KeyEnc = "LS0tLS1CRUdJTiBSU0EgUFJJVkFURSBLRVktLS0tLQ0KTUlJQ1d3SUJBQUtCZ1FDdnhSTGJ1NE5RZjh0N3A5Y3UwbjQ0dFpiNVcyUUFacFUvVmpyTVd3WkFJaWFZUzJaTA0KRGdaQUhzcnlrdXA2cUF6eDlxajFDOEtGSGJiU05QaHBnZ2xwbE5ONDhVMW5VZGtzNXVUQ2pZZFBPRHpMVWtPUQ0KZHVUOEwza2FSU2QxNFFwakVGVXhGbnVJL01SRFQxdWpyaEptdFJ2UlltMVdpNDc1Z2Q2c3dJL1NQd0lEQVFBQg0KQW9HQVNLM3BwVmc4N1IxYXEyLzBaMVQ4Z2tCOEEvSEpRTzBxQzMyQlpKekMwZVFOSjI0T0J6enVVcmNvM2ZMbg0KNS8zekZGNFU4UGFDNFg0dTZXNmp4U1RTOU5oNmNwWlFzME9nMHRNdUpvSktNV2hlZ2ltUGs2RHZwMkNjaXdZWQ0KYU9wZDBuMEU1ZkRIa2hqdlZJOUxhOVJ3SWprSWdEamY1OWh3VGprZTVwMWNmSGtDUVFEa3l5K0ZjV0VlaHJpbQ0KNGJ5UTJDaEJ2dlRqemJ2TmE3QU50OVRmSHJMRXB5V3JWRGR2NG5oNVVPcnFTMHFsMG93cXNJMXQ1cGxTSEFWTg0KUXpGQXRiTWpBa0VBeEt2RGlKRFNabnhBaWJuTFhYK05hd0o4TkR0K29sdVFzYzBhRzJ0QlBPQzVQb0VYK21vNA0KQVlZckRiQ3dHSDBvVGplRnpqcEZCUCt0WTArMk4vRVVOUUpBR0hWWUtTM0xzaFc0MjY0NkdFbmpVOVAwSGY0Ng0KVzJWdHRxbTJTZnZnSklHeDF6VHprRFJucUtCcjNJd2IrTW9mVGRqOTVZZkhVQzNLcTAzSmtCOWNmUUpBR1kvUg0KbkVCbWVGZVI4OVNvTUFEU0dxUjZERGZuWDZiVENha0V5YWVKRlNhSUxTMk9Oa2Z6KzQ2NnJjN1hOSGVmODNxWA0KODVQelFKRVNzaU84SlUwNk9RSkFIeW9iZlJLV2J1bmZKeHVyZ3lCSkMrNFUvWC91aVo2S25iZVozYnhTQmU3Vg0KK2hjb2ZacW1QMGpyb3AzdithZVc4WHNrVk12UWZTT29PbE5DaDFMcHhnPT0NCi0tLS0tRU5EIFJTQSBQUklWQVRFIEtFWS0tLS0tDQo=";
        public static string CertifP2Enc = "LS0tLS1CRUdJTiBDRVJUSUZJQ0FURS0tLS0tDQpNSUlDQkRDQ0FXMmdBd0lCQWdJVUxsckxVVXRja21hUkdDdHhhRUhmbHdGbjRnTXdEUVlKS29aSWh2Y05BUUVMDQpCUUF3RkRFU01CQUdBMVVFQXd3SlkzbHVaVlp2SUZBeU1CNFhEVEkyTVRJeU5ERTVNREV4T0ZvWERUTTJNVEl5DQpNVEU1TURFeE9Gb3dGREVTTUJBR0ExVUVBd3dKWTNsdVpWWnZJRkF5TUlHZk1BMEdDU3FHU0liM0RRRUJBUVVBDQpBNEdOQURDQmlRS0JnUUN2eFJMYnU0TlFmOHQ3cDljdTBuNDR0WmI1VzJRQVpwVS9WanJNV3daQUlpYVlTMlpMDQpEZ1pBSHNyeWt1cDZxQXp4OXFqMUM4S0ZIYmJTTlBocGdnbHBsTk40OFUxblVka3M1dVRDallkUE9EekxVa09RDQpkdVQ4TDNrYVJTZDE0UXBqRUZVeEZudUkvTVJEVDF1anJoSm10UnZSWW0xV2k0NzVnZDZzd0kvU1B3SURBUUFCDQpvMU13VVRBZEJnTlZIUTRFRmdRVWlidWRNbjZUQjNIanh1SExiaXV3eE8yYm9WNHdId1lEVlIwakJCZ3dGb0FVDQppYnVkTW42VEIzSGp4dUhMYml1d3hPMmJvVjR3RHdZRFZSMFRBUUgvQkFVd0F3RUIvekFOQmdrcWhraUc5dzBCDQpBUXNGQUFPQmdRQjVnbDloM0dYOHc2S1EzMHFpNS9WenpkSGxxVXgwS0svRVZQcVZUaGtXQ29xdCt4NVM0cWppDQo3SGVKTHpqdzd4KytJdmFmUkJ5UUVGVDQyZWFhN1pYYjEwVFgxUEsxQ1FWNUhRb05EbTFZamlWRWNpRStnSnNIDQpQeXpRZnJGeFo5bGlFUmIveDN1a2RKRnpQNE5QaUVQZ2ZzVWttemZ1YnRXZlgwdWI0RUFPL2c9PQ0KLS0tLS1FTkQgQ0VSVElGSUNBVEUtLS0tLQ0K";
    }
}
