/*
 * Tests shared helpers: dictionary translation through the static Localization, the exception
 * report extension, licence encryption and deployment URLs, temp-folder copying and path length
 * checks, MD5 and small extension methods. Localization is static state, so its test switches the
 * language back to CZ at the end.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Galtenex.Common;
using Galtenex.Common.Deployment;
using Galtenex.Common.Utility;
using Galtenex.Utility;
using Xunit;

namespace Galtenex.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Settings that Localization.Initialize reads: the current language, and the folder that
        /// holds the dictionaries.
        /// </summary>
        private class TestLocalizationSettings : ILocalizationSettings
        {
            public string Language { get; set; } = "CZ";
            public string SlovnikyFolder { get; set; }
        }

        [Fact]
        public void TextsAreTranslatedByTheDictionary()
        {
            // With null settings there is no dictionary to load, and changing the language throws.
            Localization.Initialize(null);
            Assert.Throws<NotSupportedException>(() => Localization.Language = "EN");

            string folder = FileSystemHelper.GetTempPath("Slovniky", Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "Resources", "Translate"));
            // A dictionary is named SLOVNIK_<from>_<to>.txt and has one "source|target" pair per
            // line. It includes an empty translation and an empty line.
            File.WriteAllLines(Path.Combine(folder, "Resources", "Translate", "SLOVNIK_CZ_EN.txt"), new[] { "Dobrý den|Good day", "Nashledanou|", "Soubor {0} má {1} řádků|File {0} has {1} lines", "" });
            Localization.Initialize(new TestLocalizationSettings { SlovnikyFolder = folder });
            Localization.Language = "EN";

            Assert.Equal("Good day", Localization.TranslateText("Dobrý den"));
            // An empty translation falls back to the source text.
            Assert.Equal("Nashledanou", Localization.TranslateText("Nashledanou"));
            // The format text is translated first, then filled with the arguments.
            Assert.Equal("File a.csv has 3 lines", Localization.TranslateMessage("Soubor {0} má {1} řádků", "a.csv", 3));
            // A count of 2 picks the second form.
            Assert.Equal("soubory", Localization.FormatPlural(2, "soubor", "soubory"));
            Localization.Language = "CZ";
            // Back in the base language, text is returned unchanged.
            Assert.Equal("Dobrý den", Localization.TranslateText("Dobrý den"));
        }

        [Fact]
        public void ReportHoldsInnerAggregatedTypeLoadAndExternalExceptions()
        {
            // The nesting has two inner exceptions, and the first of them has its own inner
            // exception.
            var aggregate = new AggregateException("souhrn", new InvalidOperationException("vnejsi", new IOException("vnitrni")), new FormatException("druha"));

            string report = aggregate.GetMessageIncludingInnerExceptions();

            // Every message at every depth must appear, and so must the full type name of the
            // deepest inner exception.
            foreach (string part in new[] { "souhrn", "vnejsi", "vnitrni", "druha", typeof(IOException).FullName })
            {
                Assert.Contains(part, report);
            }
            // The messages of loader exceptions are included.
            Assert.Contains("nenacteno", new ReflectionTypeLoadException(new Type[0], new Exception[] { new FileLoadException("nenacteno", "a.dll") }).GetMessageIncludingInnerExceptions());
            // For ExternalException, the error code is written as "ErrorCode: 5".
            Assert.Contains("ErrorCode: 5", new ExternalException("com", 5).GetMessageIncludingInnerExceptions());
        }

        [Fact]
        public void LicenceIsEncryptedAndReadBack()
        {
            // Built from a deployment code, the company number and a validity date. Country is
            // left out here.
            string licence = LicenceEncryptor.BuildLicence("DVLP", "12345678", new DateTime(2027, 12, 31));

            var encryptor = new LicenceEncryptor(licence);

            Assert.Equal(licence, encryptor.DecryptedLicence);
            Assert.NotEqual(licence, encryptor.EncryptedLicence);
            // With no country given, it defaults to CZ.
            Assert.Equal("CZ", encryptor.Country);
            Assert.Equal("12345678", LicenceEncryptor.GetIcoFromEncryptedLicence(encryptor.EncryptedLicence));
            // The code DVLP reads back as DEV.
            Assert.Equal("DEV", encryptor.Deployment);
            // The generation date is the day the licence is built.
            Assert.Equal(DateTime.Today, encryptor.GenerationDate);
            Assert.Equal(new DateTime(2027, 12, 31), encryptor.ValidityDate);
            // PROD reads back as RTM, and the country can be passed as a fifth argument.
            Assert.Equal("RTM", new LicenceEncryptor(LicenceEncryptor.BuildLicence("PROD", "90000009", DateTime.Today, "SK")).Deployment);
            // A code without a mapping is kept as it is.
            Assert.Equal("ABC", LicenceEncryptor.GetDeploymentFromEncryptedLicence(new LicenceEncryptor(LicenceEncryptor.BuildLicence("ABC", "12345678", DateTime.Today)).EncryptedLicence));

            // A code starting with ZZ leads to a separate host, with the rest of the code (D2) in
            // the path.
            Assert.Equal("https://prod-ha.client.example/appD2/api/Data", CommonDeploymentHelper.GetUrlFromDeployment("ZZD2"));
            // Any other code goes into the host name.
            Assert.Equal("https://appABC.service.example/api/data", CommonDeploymentHelper.GetUrlFromDeployment("ABC"));
        }

        [Fact]
        public async Task FoldersAndFilesAreCopiedInTemp()
        {
            string root = FileSystemHelper.GetTempPath("Testy", Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "zdroj", "Prilohy", "podslozka"));
            File.WriteAllText(Path.Combine(root, "zdroj", "Prilohy", "podslozka", "a.txt"), "obsah");
            File.WriteAllText(Path.Combine(root, "zdroj", "Prilohy", "b.txt"), "b");

            // Copies the named subfolder from source to target, with its nested folders and files.
            FileSystemHelper.CopyFolder(Path.Combine(root, "zdroj"), Path.Combine(root, "cil"), "Prilohy");
            string copied = Path.Combine(root, "cil", "Prilohy", "podslozka", "a.txt");
            // DeepCopy puts the folder's contents straight into the target, so a.txt sits directly
            // in kopie.
            new DirectoryInfo(Path.Combine(root, "zdroj", "Prilohy", "podslozka")).DeepCopy(Path.Combine(root, "kopie"));
            Assert.Equal("obsah", File.ReadAllText(Path.Combine(root, "kopie", "a.txt")));
            await FileSystemHelper.CopyFileAsync(copied, Path.Combine(root, "c.txt"));

            Assert.StartsWith(Path.Combine(Path.GetTempPath(), "Galtenex", "Testy"), root);
            Assert.Equal("b", File.ReadAllText(Path.Combine(root, "cil", "Prilohy", "b.txt")));
            Assert.Equal("obsah", File.ReadAllText(Path.Combine(root, "c.txt")));
            // "obsah" is written as five bytes.
            Assert.Equal(5, FileSystemHelper.GetFileSizeInBytes(copied));
            // By default a missing subfolder is an error.
            Assert.Throws<IOException>(() => FileSystemHelper.CopyFolder(root, root, "Nic"));
            // With false, a missing subfolder is skipped.
            FileSystemHelper.CopyFolder(root, root, "Nic", false);
            Assert.True(FileSystemHelper.MeetsMaxFileNameLengthToCopy(copied));
            // An added length that brings the total to one past 259 characters is refused.
            Assert.False(FileSystemHelper.MeetsMaxFileNameLengthToCopy(copied, 259 - copied.Length + 1));
            // Only 250 characters in all, yet refused, so the full length alone does not decide.
            Assert.False(FileSystemHelper.MeetsMaxFileNameLengthToCopy("/" + new string('x', 247) + "/a"));
            // Deletes the named folder under Galtenex/Testy.
            FileSystemHelper.ClearTemp("Testy", Path.GetFileName(root));
            Assert.False(Directory.Exists(root));
        }

        [Fact]
        public void Md5AndSmallExtensions()
        {
            // The well-known MD5 of "abc", in lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", HashingHelper.ComputeMd5("abc"));
            Assert.True(3.In(1, 2, 3));
            Assert.False("d".In("a", "b"));
            Assert.True(typeof(decimal).IsNumeric());
            Assert.False(typeof(string).IsNumeric());
            Assert.True(typeof(bool).IsBoolean());
            Assert.False(typeof(int).IsBoolean());
        }
    }
}
