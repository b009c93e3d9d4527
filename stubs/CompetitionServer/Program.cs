// Stand-in for the competition data server, which is outside this project. It listens on 127.0.0.1,
// sends each line of FILE to every client that connects, then prints each line that the client sends
// until the client closes, and waits for the next client.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: CompetitionServer FILE [PORT]");
    return 1;
}

var lines = File.ReadAllLines(args[0]);
int port = args.Length > 1 ? int.Parse(args[1]) : 19183;

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("Listening on 127.0.0.1:" + port);

while (true)
{
    using (var client = listener.AcceptTcpClient())
    using (var stream = client.GetStream())
    using (var reader = new StreamReader(stream))
    using (var writer = new StreamWriter(stream) { AutoFlush = true })
    {
        Console.WriteLine("Client connected");
        try
        {
            foreach (var line in lines)
                writer.WriteLine(line);

            string received;
            while ((received = reader.ReadLine()) != null)
                Console.WriteLine("Received: " + received);
        }
        catch (IOException e) { Console.WriteLine(e.Message); }
        Console.WriteLine("Client disconnected");
    }
}
