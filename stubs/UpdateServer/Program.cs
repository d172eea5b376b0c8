// Stand-in for the update server http://updates.example/ (003_Updater fetches
// Drivers/MeldeVo_x64/MeldeVo_Release.txt, MeldeVo_Update.txt and the files the list names).
// It serves the files of a folder over HTTP (GET and HEAD) on 127.0.0.1 only; the updater reaches
// it as its proxy (http_proxy=http://127.0.0.1:PORT), so a request line may carry the full address.
// Usage: mono UpdateServer.exe <folder> [port]   (port 0 or none: any free port, printed on start)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UpdateServer
{
    public class Program
    {
        static string RootFolder;

        static void Main(string[] args)
        {
            RootFolder = Path.GetFullPath(args[0]);

            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 0);

            listener.Start();

            Console.WriteLine("Listening on http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/ serving " + RootFolder);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();

                Thread serve = new Thread(new ParameterizedThreadStart(m_Serve));
                serve.IsBackground = true;
                serve.Start(client);
            }
        }

        // Answers one request: "GET /path HTTP/1.1" or, through a proxy, "GET http://host/path HTTP/1.1"
        static void m_Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);

                string[] request = (reader.ReadLine() ?? "").Split(' ');

                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                if (request.Length < 2)
                {
                    return;
                }

                Uri uri = new Uri(new Uri("http://127.0.0.1/"), request[1]);

                string file = Path.GetFullPath(Path.Combine(RootFolder, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));

                byte[] body = new byte[0];

                string status = "404 Not Found";

                if (file.StartsWith(RootFolder + Path.DirectorySeparatorChar) && File.Exists(file))
                {
                    body = File.ReadAllBytes(file);

                    status = "200 OK";
                }

                Console.WriteLine(request[0] + " " + uri.AbsolutePath + " " + status);

                byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");

                stream.Write(header, 0, header.Length);

                if (request[0] != "HEAD")
                {
                    stream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
