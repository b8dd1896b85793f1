// Stand-in for the POLCARD payment terminal, a device: a small TCP server speaking the frames that 012's
// Poloczenie sends and GetStatus reads (two header bytes, the second the body length, then '|'-separated
// ASCII fields).
//   mono PolcardTerminal.exe 127.0.0.1 8282
// It answers the opening frame (2841111) with its TID; a purchase, cash-back or refund frame (2811111) with
// 2810000 and result 0000 and an authorisation code for a positive amount, or ODMOWA for a zero amount; the
// last-transaction (2811211), cut-off report (2881211) and cut-off (2881111) commands from what it did.
// Every frame it receives is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PolcardTerminal
{
    static class Program
    {
        const string Tid = "POLC0001";
        static readonly List<string> batch = new List<string>();
        static string last = "";
        static readonly Random random = new Random();

        static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Parse(args[0]), int.Parse(args[1]));
            listener.Start();
            Console.WriteLine("POLCARD terminal at " + args[0] + ":" + args[1]);
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    try { Serve(client.GetStream()); }
                    catch (IOException) { }
                }
            }
        }

        static void Serve(NetworkStream stream)
        {
            while (true)
            {
                var header = Read(stream, 2);
                if (header == null) return;
                var body = Encoding.ASCII.GetString(Read(stream, header[1]) ?? new byte[0]);
                Console.WriteLine("<- " + body);
                var fields = body.Split('|');
                var reply = Answer(fields);
                Console.WriteLine("-> " + reply);
                // Header and body in one write: the client reads a frame in one receive.
                var bytes = new byte[] { 0x00, (byte)reply.Length }.Concat(Encoding.ASCII.GetBytes(reply)).ToArray();
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        static string Answer(string[] fields)
        {
            switch (fields.Length > 1 ? fields[1] : "")
            {
                case "2841111":
                    return "|2840000|0|||" + Tid;
                case "2811111":
                    // Fields: type (00 purchase, 09 cash-back, 20 refund to card), 000, amount, cash-back.
                    long amount = long.Parse(fields[4]);
                    if (amount <= 0)
                        return "|ODMOWA|";
                    var code = random.Next(100000, 1000000).ToString();
                    last = "|2810000|" + fields[2] + "|000|0000|" + code + "|" + fields[4] + "|";
                    batch.Add(fields[2] + ":" + amount);
                    return last;
                case "2811211":
                    return "|2811211|" + last.TrimStart('|');
                case "2881211":
                    return "|2881211|" + batch.Count + "|" + string.Join(";", batch) + "|";
                case "2881111":
                    var report = "|2881111|" + batch.Count + "|" + string.Join(";", batch) + "|";
                    batch.Clear();
                    return report;
                default:
                    return "|2830010|";
            }
        }

        static byte[] Read(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0) return null;
                read += n;
            }
            return buffer;
        }
    }
}
