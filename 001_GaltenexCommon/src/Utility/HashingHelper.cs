/*
 * Hashes bytes, or a string's ASCII bytes, with MD5 and returns the 16-byte digest as 32 lowercase
 * hex characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Galtenex.Common.Utility
{
    public static class HashingHelper
    {
        public static string ComputeMd5(byte[] bytes)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            var retVal = md5.ComputeHash(bytes);
            string hashString = String.Empty;
            foreach (byte retByte in retVal)
            {
                // "x2" keeps a leading zero, so byte 10 becomes "0a" and every byte adds exactly
                // two characters.
                hashString += retByte.ToString("x2");
            }
            return hashString;
        }

        public static string ComputeMd5(string str)
        {
            // Non-ASCII characters all encode to '?', so strings differing only in such characters
            // hash alike.
            byte[] encodedPassword = Encoding.ASCII.GetBytes(str);
            return ComputeMd5(encodedPassword);
        }
    }
}
