using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace LordaTra
{
    /// <summary>
    /// Checks the digital signature of a golden image file. A signed file is its content, then the
    /// 32-byte SHA-256 hash of that content, then the 64-byte ECDSA P-256 signature of that hash
    /// (r followed by s, 32 bytes each).
    /// </summary>
    public static class EccDigitalSignature
    {
        internal const int hashLength = 32;
        internal const int signatureLength = 64;

        // The public key (P-256 point X, Y) that golden image signatures are checked against.
        // This is a generated key that stands in for the maker's signing key, which is not part of
        // this source: replace both arrays with the X and Y of the maker's public key. No private
        // key belongs in this source.
        private static readonly byte[] publicKeyX = new byte[]
        {
            0xC5, 0x16, 0xDA, 0x69, 0xF4, 0xAB, 0x51, 0x43,
            0x42, 0x06, 0xB2, 0xC3, 0xC2, 0x41, 0x6F, 0x04,
            0x59, 0x56, 0x79, 0xB9, 0x7F, 0x38, 0x45, 0x11,
            0xDF, 0x3E, 0x50, 0xEA, 0x50, 0xA0, 0xE3, 0x55
        };
        private static readonly byte[] publicKeyY = new byte[]
        {
            0xA5, 0x04, 0xB3, 0x8F, 0x20, 0x64, 0x9C, 0x86,
            0x1E, 0x23, 0x27, 0x2A, 0x3F, 0xF5, 0x0B, 0x41,
            0x7B, 0x98, 0x76, 0x87, 0x92, 0x9C, 0x21, 0x2C,
            0xB8, 0x77, 0x12, 0x38, 0x9C, 0x21, 0x96, 0x52
        };

        /// <summary>
        /// Returns true only when the file holds a hash and a signature, the hash is the SHA-256 of
        /// the content before it, and the signature of that hash is valid for the public key above.
        /// Any error (unreadable file, no ECDSA on this runtime) returns false.
        /// </summary>
        public static bool VerifyDigitalSignature(string pathFilename)
        {
            try
            {
                byte[] rawData = System.IO.File.ReadAllBytes(pathFilename);
                if (rawData.Length < hashLength + signatureLength)
                {
                    return false;
                }
                int contentLength = rawData.Length - (hashLength + signatureLength);
                byte[] storedHash = new byte[hashLength];
                Array.Copy(rawData, contentLength, storedHash, 0, hashLength);
                byte[] signature = new byte[signatureLength];
                Array.Copy(rawData, contentLength + hashLength, signature, 0, signatureLength);

                // The stored hash must be the hash of the content
                byte[] hash;
                using (SHA256 sha256 = SHA256.Create())
                {
                    hash = sha256.ComputeHash(rawData, 0, contentLength);
                }
                if (!hash.SequenceEqual(storedHash))
                {
                    return false;
                }

                // The signature must be the key's signature of that hash
                return VerifySignature(hash, signature);
            }
            catch
            {
                return false;
            }
        }

        // Kept in its own method so that a runtime without ECDSA fails here, inside the caller's
        // catch, and not before the hash check has run.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool VerifySignature(byte[] hash, byte[] signature)
        {
            ECParameters parameters = new ECParameters
            {
                Curve = ECCurve.NamedCurves.nistP256,
                Q = new ECPoint { X = publicKeyX, Y = publicKeyY }
            };
            using (ECDsa ecdsa = ECDsa.Create(parameters))
            {
                return ecdsa.VerifyHash(hash, signature);
            }
        }
    }
}
