/*
 * Maps deployment codes to service URLs, and builds and encrypts fixed-layout licence strings.
 * BuildLicence produces a plaintext licence: country (2 chars), Ico (8), generation date ddMMyyyy
 * (8), deployment padded to 4, validity date (8) and 8 random digits. The LicenceEncryptor
 * constructor slices that text into fields at fixed offsets. BuildEncryptedLicence then shifts the
 * country letters and the date and random digits, using per-position keys taken from Ico and the
 * random part. Ico and the deployment are copied unchanged. BuildDecryptedLicence reverses
 * EncryptedLicence with the same keys, so it must run after EncryptedLicence is set.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Galtenex.Common.Deployment
{
    public class CommonDeploymentHelper
    {
        static public string GetUrlFromDeployment(string deployment)
        {
            switch (deployment)
            {
                case "IXRENO":
                    return "https://prod-ha.client.example/app/api/Data";
                case "ZZD2":
                    return "https://prod-ha.client.example/appD2/api/Data";
                case "ZZMT":
                    return "https://test-ha.client.example/appTest/api/Data";
                default:
                    return $"https://app{deployment}.service.example/api/data";
            }
        }
    }
    public class LicenceEncryptor
    {
        /// <summary>
        /// Raw plaintext substrings kept for rebuilding; randomPart also supplies the second key
        /// digit at each position.
        /// </summary>
        string generationDateString;
        string validityDateString;
        string paddedDeployment;
        string randomPart;


        // Properties
        public string Country { get; private set; }
        public string Ico { get; private set; }
        public DateTime GenerationDate { get; private set; }
        public DateTime ValidityDate { get; private set; }
        public string Deployment { get; private set; }

        public string DecryptedLicence { get; private set; }
        public string EncryptedLicence { get; private set; }

        /// <summary>
        /// Fields must be filled before BuildEncryptedLicence, which reads Ico and randomPart as
        /// keys. EncryptedLicence must exist before BuildDecryptedLicence slices it.
        /// </summary>
        public LicenceEncryptor(string decryptedLicence)
        {
            Country = GetCountryFromLicence(decryptedLicence);
            Ico = GetIcoFromLicence(decryptedLicence);
            generationDateString = GetGenerationDateStringFromLicence(decryptedLicence);
            GenerationDate = GetGenerationDateFromLicence(decryptedLicence);
            paddedDeployment = GetPaddedDeploymentFromLicence(decryptedLicence);
            Deployment = GetDeploymentFromDecryptedLicence(decryptedLicence);
            validityDateString = GetValidityDateStringFromLicence(decryptedLicence);
            ValidityDate = GetValidityDateFromLicence(decryptedLicence);
            randomPart = GetRandomPartFromLicence(decryptedLicence);

            EncryptedLicence = BuildEncryptedLicence();
            DecryptedLicence = BuildDecryptedLicence();
        }

        // Static methods to extract data from licence
        private static string GetCountryFromLicence(string licence)
        {
            return licence.Substring(0, 2);
        }

        private static string GetIcoFromLicence(string licence)
        {
            return licence.Substring(2, 8);
        }

        /// <summary>
        /// Works on encrypted text because Ico is copied unencrypted at the same offset.
        /// </summary>
        static public string GetIcoFromEncryptedLicence(string encryptedLicence)
        {
            return GetIcoFromLicence(encryptedLicence);
        }


        private static string GetGenerationDateStringFromLicence(string licence)
        {
            return licence.Substring(10, 8);
        }

        private static DateTime GetGenerationDateFromLicence(string licence)
        {
            string dateString = GetGenerationDateStringFromLicence(licence);
            // ParseExact throws FormatException unless the eight characters form a valid day,
            // month and year in that order.
            return DateTime.ParseExact(dateString, "ddMMyyyy", null);
        }

        private static string GetPaddedDeploymentFromLicence(string licence)
        {
            return licence.Substring(18, 4);
        }

        private static string GetDeploymentFromDecryptedLicence(string decryptedLicence)
        {
            string paddedDeployment = GetPaddedDeploymentFromLicence(decryptedLicence);

            // Two full 4-letter codes map to other names; anything else is a 3-letter code padded
            // with '@', so "ABC@" gives "ABC".
            if (paddedDeployment == "DVLP")
                return "DEV";
            if (paddedDeployment == "PROD")
                return "RTM";

            return paddedDeployment.Replace("@", string.Empty);
        }

        /// <summary>
        /// The padded deployment is copied unchanged into the encrypted licence, so the plaintext
        /// parser works on it too.
        /// </summary>
        static public string GetDeploymentFromEncryptedLicence(string encryptedLicence)
        {
            return GetDeploymentFromDecryptedLicence(encryptedLicence);
        }

        private static string GetValidityDateStringFromLicence(string licence)
        {
            return licence.Substring(22, 8);
        }

        private static DateTime GetValidityDateFromLicence(string licence)
        {
            string dateString = GetValidityDateStringFromLicence(licence);
            return DateTime.ParseExact(dateString, "ddMMyyyy", null);
        }

        private static string GetRandomPartFromLicence(string licence)
        {
            // Everything from offset 30 onward; BuildLicence always makes this 8 digits.
            return licence.Substring(30);
        }

        // Instance methods to build encrypted and decrypted licences
        private string BuildEncryptedLicence()
        {
            // Each character maps to exactly one output character, so the encrypted string keeps
            // the same field offsets as the plaintext.
            StringBuilder sb = new StringBuilder();
            sb.Append(EncryptWord(Country));
            sb.Append(Ico);
            sb.Append(EncryptStringNumber(generationDateString));
            sb.Append(paddedDeployment);
            sb.Append(EncryptStringNumber(validityDateString));
            sb.Append(EncryptStringNumber(randomPart));
            return sb.ToString();
        }

        private string BuildDecryptedLicence()
        {
            // Extract Country
            string encryptedCountry = GetCountryFromLicence(EncryptedLicence);

            // Extract ICO
            string encryptedIco = GetIcoFromLicence(EncryptedLicence);

            // Extract GenerationDate
            string encryptedGenerationDate = GetGenerationDateStringFromLicence(EncryptedLicence);

            // Extract Deployment
            string encryptedPaddedDeployment = GetPaddedDeploymentFromLicence(EncryptedLicence);

            // Extract ValidityDate
            string encryptedValidityDate = GetValidityDateStringFromLicence(EncryptedLicence);

            // Extract random part
            string encryptedRandomPart = GetRandomPartFromLicence(EncryptedLicence);

            // Rebuild licence
            StringBuilder sb = new StringBuilder();
            sb.Append(DecryptWord(encryptedCountry));
            sb.Append(encryptedIco);
            sb.Append(DecryptStringNumber(encryptedGenerationDate));
            sb.Append(paddedDeployment);
            sb.Append(DecryptStringNumber(encryptedValidityDate));
            sb.Append(DecryptStringNumber(encryptedRandomPart));
            return sb.ToString();
        }

        private string EncryptWord(string word)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < word.Length; ++i)
            {
                // Position i of every field is keyed by Ico[i] and randomPart[i], counted from the
                // start of the field, not of the licence.
                sb.Append(EncryptChar(word[i], Ico[i], randomPart[i]));
            }
            return sb.ToString();
        }

        private string DecryptWord(string cryptedWord)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < cryptedWord.Length; ++i)
            {
                sb.Append(DecryptChar(cryptedWord[i], Ico[i], randomPart[i]));
            }
            return sb.ToString();
        }

        private string EncryptStringNumber(string number)
        {
            StringBuilder sb = new StringBuilder();
            // Ico has 8 characters, so an input longer than 8 would index past it and throw
            // IndexOutOfRangeException.
            for (int i = 0; i < number.Length; ++i)
            {
                sb.Append(EncryptDigit(number[i], Ico[i], randomPart[i]));
            }
            return sb.ToString();
        }

        private string DecryptStringNumber(string cryptedNumber)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < cryptedNumber.Length; ++i)
            {
                sb.Append(DecryptDigit(cryptedNumber[i], Ico[i], randomPart[i]));
            }
            return sb.ToString();
        }

        // Helper encryption and decryption functions
        private char EncryptDigit(char digit, char plusDigit1, char plusDigit2)
        {
            // Adds 16 plus both key digits' numeric values, turning the digit into a letter; '5'
            // with keys '3' and '4' gives 53+16+3+4 = 76, 'L'.
            return (char)(digit + 16 + plusDigit1 - 48 + plusDigit2 - 48);
        }

        private char DecryptDigit(char letter, char minusDigit1, char minusDigit2)
        {
            // Exact inverse of EncryptDigit: 'L' (76) with keys '3' and '4' gives
            // 76-52+48-51+48-16 = 53, '5'.
            return (char)(letter - minusDigit2 + 48 - minusDigit1 + 48 - 16);
        }

        char EncryptChar(char c, char digit1, char digit2)
        {
            int plus1 = digit1 - 48;
            int plus2 = digit2 - 48;
            int plus = plus1 + plus2;
            // Caesar shift within A–Z by the sum of the two key digits; 'C' with keys '2','3'
            // gives (67+5-65)%26 = 7, 'H', and 'Z' wraps to 'E'.
            int index = (c + plus - 65) % 26;
            return (char)(65 + index);
        }

        char DecryptChar(char c, char digit1, char digit2)
        {
            int plus1 = digit1 - 48;
            int plus2 = digit2 - 48;
            int plus = plus1 + plus2;
            int index = c - 65;
            // Returned when no letter A–Z maps to the input, for example when the input is not an
            // upper-case letter.
            char original = '#';  //just in case
            // Tries each letter until its shift matches; for 'H' with shift 5, 'C' gives
            // (67+5-65)%26 = 7.
            for (int i = 65; i <= 90; ++i)
            {
                if ((i + plus - 65) % 26 == index)
                {
                    original = (char)i;
                    break;
                }
            }
            return original;
        }

        // Static method to generate a new licence
        public static string BuildLicence(string deployment, string ico, DateTime validityDate, string country = "CZ")
        {
            // A 3-letter code is padded with '@' so the later fields stay at offsets 22 and 30.
            if (deployment.Length == 3)
                deployment += "@";
            return $"{country}{ico}{DateTime.Today.ToString("ddMMyyyy")}{deployment}{validityDate.ToString("ddMMyyyy")}{GetRandomNumberString(8, ico)}";
        }

        // Helper method to generate random number string
        static string GetRandomNumberString(int length, string ico)
        {
            StringBuilder sb = new StringBuilder();
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] data = new byte[length];
                rng.GetBytes(data);
                for (int i = 0; i < data.Length; ++i)
                {
                    // With Ico digit '9' the random digit is 0–8, and with '0' it is 1–9. This
                    // keeps each position's key sum between 1 and 17, so EncryptChar never shifts
                    // by 0 or 18.
                    if (ico[i] == '9')
                    {
                        // Requires ico to have at least length characters.
                        sb.Append((char)((data[i] % 9) + 48));
                    }
                    else if (ico[i] == '0')
                    {
                        sb.Append((char)((data[i] % 9) + 1 + 48));
                    }
                    else
                        sb.Append((char)((data[i] % 10) + 48));
                }
            }
            return sb.ToString();
        }
    }

    
}
