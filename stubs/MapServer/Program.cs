// Stand-in for the map server: the program reaches it as its HTTP proxy (App.config) and gets the
// files below www/ instead of those of the real map and download hosts. Only the path of a request
// counts, the host is ignored. Listens on 127.0.0.1:8080, answers 200 with the file or 404, then
// closes the connection.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace MapServer
{
    public static class Program
    {
        private static readonly string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "www")) + Path.DirectorySeparatorChar;

        public static void Main()
        {
            var listener = new TcpListener(IPAddress.Loopback, 8080);
            listener.Start();
            Console.WriteLine("Map server stand-in on http://127.0.0.1:8080/, serving " + root);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string requestLine = reader.ReadLine();
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    string[] parts = (requestLine ?? "").Split(' ');
                    byte[] body = parts.Length == 3 ? Find(parts[1]) : null;
                    string head = body == null
                        ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                        : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    Console.WriteLine(requestLine + " -> " + (body == null ? "404" : "200"));
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    if (body != null)
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        // The target is "http://host/path" from a proxy client, "/path" from a direct one.
        private static byte[] Find(string target)
        {
            if (!Uri.TryCreate(new Uri("http://localhost/"), target, out Uri uri))
            {
                return null;
            }
            string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
            return path.StartsWith(root, StringComparison.Ordinal) && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}
