/*
 * Talks to an update service whose base address comes from Settings.Latest_Revision_URL, using
 * three GET endpoints: resource download, version lookup and a health check. SaveRemoteZipFile
 * gets a module archive through GetZipFile, which buffers it in memory, then writes each entry
 * into the target directory. GetClientVersion reads the version from a response header rather than
 * the body, and Ping turns any failure into false.
 */
using Galtenex.Common.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Galtenex.Start
{
    public class Downloader
    {
        /// <summary>
        /// Download the updated module zip file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dirToSave"></param>
        public static void SaveRemoteZipFile(string fileName, string dirToSave)
        {
            // The whole archive is downloaded by GetZipFile before any entry is opened or written.
            using (ZipArchive za = ZipArchive.OpenOnStream(GetZipFile(fileName), FileMode.Open, FileAccess.Read, false))
            {
                foreach (string filename in za.FileNames)
                {
                    var zipfile = za.GetFile(filename);
                    // Each entry is written to dirToSave under its Name, and FileMode.Create
                    // replaces any existing file of that name.
                    using (var stream = new FileStream(Path.Combine(dirToSave, zipfile.Name), FileMode.Create))
                    using (var zipStream = zipfile.GetStream(FileMode.Open, FileAccess.Read))
                    {
                        zipStream.CopyTo(stream);
                    }
                }
            }

        }

        private static Stream GetZipFile(string fileName)
        {
            UriBuilder uriBuilder = new UriBuilder(Settings.Latest_Revision_URL + "/GetResource");
            // fileName is inserted into the query as given, so "Core.zip" yields
            // ResourceName=Core.zip&ResourceType=Module.
            uriBuilder.Query = "ResourceName=" + fileName + "&ResourceType=Module";

            var request = WebRequest.Create(uriBuilder.Uri);
            request.Method = "Get";
            using (WebResponse response = request.GetResponse())
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    // The body is copied into memory so the returned stream outlives the response,
                    // which is disposed as this method returns; the caller owns mStream.
                    MemoryStream mStream = new MemoryStream();
                    responseStream.CopyTo(mStream);
                    return mStream;
                }
            }
        }

        /// <summary>
        /// Get the updated client version from the GALTENEXConvert API.
        /// </summary>
        public static string GetClientVersion()
        {
            UriBuilder uriBuilder = new UriBuilder(Settings.Latest_Revision_URL + "/GetVersion");

            var request = WebRequest.Create(uriBuilder.Uri);
            request.Method = "Get";

            using (WebResponse response = request.GetResponse())
            {
                // Headers.Get returns null when the response has no ClientVersion header.
                return response.Headers.Get("ClientVersion");
            }

        }

        /// <summary>
        /// Pings the associate API to check if it is up.
        /// Returns true if able to establish a connection.
        /// </summary>
        public static bool Ping()
        {
            UriBuilder uriBuilder = new UriBuilder(Settings.Latest_Revision_URL + "/Ping");

            var request = WebRequest.Create(uriBuilder.Uri);
            request.Method = "Get";
            try
            {
                // Status codes that make GetResponse throw, as well as connection errors, reach
                // the empty catch and yield false.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch
            {
            }
            return false;
        }

    }
}
