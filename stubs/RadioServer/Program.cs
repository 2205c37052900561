// Stand-in for the stations' Icecast servers: `RadioServer FOLDER PORT` listens on 127.0.0.1 only.
// For each GET it takes the last part of the address asked for and serves the file of that name in
// FOLDER as audio/mpeg, over and over like a live station, until the listener leaves; 404 where there
// is no such file. The radio client reaches it as its proxy: http_proxy=http://127.0.0.1:PORT.
using System.Net;
using System.Net.Sockets;
using System.Text;

string folder = args[0];
var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
listener.Start();
Console.WriteLine($"Serving {folder} on {listener.LocalEndpoint}");

while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() => Serve(client)) { IsBackground = true }.Start();
}

void Serve(TcpClient client)
{
    using (client)
    using (NetworkStream stream = client.GetStream())
    {
        try
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            // "GET http://icecast.radiofrance.fr/fip-hifi.aac HTTP/1.1", then the headers up to a blank line
            string target = reader.ReadLine()?.Split(' ')[1] ?? "";
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }

            // Only the last part of the address picks the file, whereas Icecast matches the mount
            // by its whole path.
            string path = Path.Combine(folder, target.Substring(target.LastIndexOf('/') + 1));
            if (!File.Exists(path))
            {
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                return;
            }
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: audio/mpeg\r\nConnection: close\r\n\r\n"));
            byte[] audio = File.ReadAllBytes(path);
            while (true)
                stream.Write(audio);
        }
        catch (IOException)
        {
            // the listener has left
        }
    }
}
