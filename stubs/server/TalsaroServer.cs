// Stand-in for the project's PHP server endpoint (xyz.endpoint): a plain HTTP/1.1 server on 127.0.0.1 that answers any path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TalsaroStandIn
{
    // Start(port, dataFolder) listens on 127.0.0.1 (port 0 = a free port, reported in Port); Dispose stops it.
    // Requests are handled one at a time, so the table files in the data folder are read and written safely.
    public sealed class TalsaroServer : IDisposable
    {
        public int Port;
        public string DataFolder;
        readonly TcpListener listener;
        readonly Requests requests;
        readonly object gate = new object();
        readonly HashSet<TcpClient> clients = new HashSet<TcpClient>();

        TalsaroServer(int port, string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            if (!Directory.Exists(DataFolder))
            {
                throw new DirectoryNotFoundException("no data folder " + DataFolder);
            }
            requests = new Requests(DataFolder);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "TalsaroServer" }.Start();
        }

        public static TalsaroServer Start(int port, string dataFolder)
        {
            return new TalsaroServer(port, dataFolder);
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient c in clients)
                {
                    c.Close();
                }
                clients.Clear();
            }
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;   // stopped
                }
                lock (clients)
                {
                    clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        // One connection: requests one after another (keep-alive) until the client closes it.
        void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                while (true)
                {
                    string head = ReadHead(stream);
                    if (head == null)
                    {
                        return;
                    }
                    string[] lines = head.Split("\r\n");
                    string[] start = lines[0].Split(' ');
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 1; i < lines.Length; i++)
                    {
                        int colon = lines[i].IndexOf(':');
                        if (colon > 0)
                        {
                            headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                        }
                    }
                    if (start.Length != 3)
                    {
                        Write(stream, "400 Bad Request", Answer.Plain(""), false);
                        return;
                    }
                    if (Header(headers, "Expect").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    {
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    }
                    byte[] body = ReadBody(stream, headers);
                    bool keep = start[2] == "HTTP/1.1" && !Header(headers, "Connection").Equals("close", StringComparison.OrdinalIgnoreCase);
                    Answer answer;
                    string status = "200 OK";
                    try
                    {
                        lock (gate)
                        {
                            answer = Handle(start[1], Header(headers, "Content-Type"), body);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("TalsaroServer: " + e);
                        status = "500 Internal Server Error";
                        answer = Answer.Plain(e.Message);
                    }
                    Write(stream, status, answer, keep);
                    if (!keep)
                    {
                        return;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (clients)
                {
                    clients.Remove(client);
                }
                client.Close();
            }
        }

        static string Header(Dictionary<string, string> headers, string name)
        {
            string v;
            return headers.TryGetValue(name, out v) ? v : "";
        }

        // The request line and headers, up to the empty line; null when the client closed the connection.
        static string ReadHead(Stream stream)
        {
            StringBuilder s = new StringBuilder();
            while (s.Length < 4 || s[s.Length - 1] != '\n' || s[s.Length - 2] != '\r' || s[s.Length - 3] != '\n' || s[s.Length - 4] != '\r')
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                if (s.Length > 65536)
                {
                    throw new IOException("request head too long");
                }
                s.Append((char)b);
                if (s.Length == 2 && s.ToString() == "\r\n")
                {
                    s.Clear();   // a blank line between requests
                }
            }
            return s.ToString(0, s.Length - 4);
        }

        static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
        {
            MemoryStream body = new MemoryStream();
            if (Header(headers, "Transfer-Encoding").Equals("chunked", StringComparison.OrdinalIgnoreCase))
            {
                while (true)
                {
                    string line = ReadLine(stream);
                    int size = Convert.ToInt32(line.Split(';')[0].Trim(), 16);
                    if (size == 0)
                    {
                        while (ReadLine(stream).Length > 0)
                        {
                        }
                        return body.ToArray();
                    }
                    body.Write(ReadExactly(stream, size));
                    ReadLine(stream);
                }
            }
            string length = Header(headers, "Content-Length");
            return length.Length == 0 ? new byte[0] : ReadExactly(stream, int.Parse(length));
        }

        static string ReadLine(Stream stream)
        {
            StringBuilder s = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0)
                {
                    throw new IOException("connection closed");
                }
                if (b != '\r')
                {
                    s.Append((char)b);
                }
            }
            return s.ToString();
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] data = new byte[count];
            stream.ReadExactly(data, 0, count);
            return data;
        }

        static void Write(Stream stream, string status, Answer answer, bool keep)
        {
            string head = "HTTP/1.1 " + status + "\r\nContent-Type: " + answer.ContentType + "\r\nContent-Length: " + answer.Body.Length
                + (keep ? "" : "\r\nConnection: close") + "\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(answer.Body);
            stream.Flush();
        }

        // The enciphered request is the query field r (GET), or the form field datas (POST, urlencoded or multipart,
        // where the device save also sends the fields icon and bindata).
        Answer Handle(string target, string contentType, byte[] body)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            byte[] bindata = null;
            int query = target.IndexOf('?');
            if (query >= 0)
            {
                ReadUrlEncoded(target.Substring(query + 1), fields);
            }
            if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                bindata = ReadMultipart(contentType, body, fields);
            }
            else if (body.Length > 0)
            {
                ReadUrlEncoded(Encoding.Latin1.GetString(body), fields);
            }
            string crypted;
            if (!fields.TryGetValue("datas", out crypted) && !fields.TryGetValue("r", out crypted))
            {
                return Answer.Text("*NOK");
            }
            string plain = Cipher.Decrypt(crypted);
            if (plain == null)
            {
                return Answer.Text("*NOK");
            }
            string icon;
            return requests.Handle(plain, fields.TryGetValue("icon", out icon) ? icon : "", bindata);
        }

        static void ReadUrlEncoded(string text, Dictionary<string, string> fields)
        {
            foreach (string pair in text.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                {
                    fields[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
            }
        }

        // The text parts go to FIELDS (Unity's WWWForm sends them in UTF-8); the part named bindata is returned as bytes.
        static byte[] ReadMultipart(string contentType, byte[] body, Dictionary<string, string> fields)
        {
            int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return null;
            }
            string boundary = contentType.Substring(at + 9).Split(';')[0].Trim().Trim('"');
            string all = Encoding.Latin1.GetString(body);   // one char a byte, so binary parts survive
            byte[] bindata = null;
            foreach (string part in all.Split("--" + boundary))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (part.StartsWith("--") || split < 0)
                {
                    continue;
                }
                string head = part.Substring(0, split);
                string content = part.Substring(split + 4);
                if (content.EndsWith("\r\n"))
                {
                    content = content.Substring(0, content.Length - 2);
                }
                int n = head.IndexOf("name=\"", StringComparison.OrdinalIgnoreCase);
                if (n < 0)
                {
                    continue;
                }
                string name = head.Substring(n + 6, head.IndexOf('"', n + 6) - n - 6);
                if (name == "bindata")
                {
                    bindata = Encoding.Latin1.GetBytes(content);
                }
                else
                {
                    fields[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(content));
                }
            }
            return bindata;
        }
    }
}
