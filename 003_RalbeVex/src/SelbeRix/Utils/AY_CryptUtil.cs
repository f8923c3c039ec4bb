using System;
using System.Security.Cryptography;

namespace SelbeRix.Utils
{
    public static class AY_CryptUtil
    {
        /// <summary>
        /// Checks an RSA signature (PKCS#1 v1.5 over SHA-1, as the store signs purchases) of data
        /// with a 2048-bit public key given as DER SubjectPublicKeyInfo. Any other key size, a
        /// key or signature that cannot be read, or a mismatch gives false.
        /// </summary>
        public static bool VerifySignature_2048_Bit_PKCS1_v1_5(byte[] data, byte[] signature, byte[] publicKey)
        {
            if (data == null || signature == null || publicKey == null || publicKey.Length == 0)
            {
                return false;
            }
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    int read;
                    rsa.ImportSubjectPublicKeyInfo(publicKey, out read);
                    if (read != publicKey.Length || rsa.KeySize != 2048)
                    {
                        return false;
                    }
                    return rsa.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
