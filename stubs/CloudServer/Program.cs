// Stand-in for the field app's cloud service (not in the repository): a console program that serves
// a data folder over HTTP on 127.0.0.1. It checks sign-ins against the folder's users.xml, answers
// the data exchange routes the app's DataExchange calls (/dex: XML documents of its classes) and the
// REST lists InSphereApi reads (/api: JSON), and stores what the app sends.
using System;
using System.IO;
using System.Threading;

namespace CloudServer
{
    public static class Program
    {
        /// <summary>
        /// CloudServer [--port N] [--data FOLDER] [--dex-version V]: serves until "quit" is typed or
        /// the process is ended (with no input, as in the background, it serves on). The data folder defaults to SampleData beside the program (copied, so
        /// the sample stays as it is, to a temporary folder).
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 8085;
            string data = null;
            string version = "3.1";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--dex-version") version = args[i + 1];
            }
            if (data == null)
            {
                data = Path.Combine(Path.GetTempPath(), "CloudServer-" + port);
                CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData"), data);
            }

            using (var server = new Server(data, port, version))
            {
                server.Start();
                Console.WriteLine("CloudServer serving " + data + " on http://127.0.0.1:" + port + "/");
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                }
                if (line == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        public static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            foreach (string folder in Directory.GetDirectories(source))
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
        }
    }
}
