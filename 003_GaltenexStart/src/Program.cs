using System;
using System.Linq;

namespace Galtenex.Start
{
    public static class Program
    {
        /// <summary>
        /// Galtenex.Start [folder] [module]...: checks the update server, prints the client version and downloads the modules into the folder.
        /// </summary>
        public static int Main(string[] args)
        {
            CULogger.fileCheck();
            if (!Downloader.Ping())
            {
                CULogger.writeError(CUAction.Ping, "Update server " + Settings.Latest_Revision_URL + " does not answer");
                return 1;
            }
            CULogger.writeLine(CUAction.Ping, Settings.Latest_Revision_URL);

            string version = Downloader.GetClientVersion();
            Console.WriteLine(version);
            CULogger.writeLine(CUAction.GetClientVersion, version);

            foreach (string module in args.Skip(1))
            {
                Downloader.SaveRemoteZipFile(module, args[0]);
                CULogger.writeLine(CUAction.SaveRemoteZipFile, module + " -> " + args[0]);
            }
            return 0;
        }
    }
}
