/*
 * Runs a small SMTP server on a loopback port chosen by the system. One background thread accepts
 * clients one at a time and talks to each until QUIT or until the connection closes. At each DATA
 * it stores a message with the sender and recipients gathered since MAIL. Dispose stops the
 * listener, which ends the thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Pelvirio.Tests.Support
{
    /// <summary>
    /// A local SMTP listener for the mail tests: accepts any AUTH PLAIN/LOGIN, records each message
    /// (envelope recipients and the raw DATA), and stops when disposed.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reads back once the listener has
        /// started.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Thread _thread;

        public sealed class Message
        {
            public string From;
            public List<string> Recipients = new List<string>();
            public string Data;
        }

        public List<Message> Messages { get; } = new List<Message>();
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public SmtpSink()
        {
            _listener.Start();
            // A background thread, so a blocked accept cannot keep the test process alive.
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        private void Serve()
        {
            // Clients are served one after another, so a second connection waits until the first
            // ends. Stopping the listener makes the blocked accept throw, which ends the loop
            // quietly.
            try
            {
                while (true)
                    using (var client = _listener.AcceptTcpClient())
                        Converse(client.GetStream());
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Converse(Stream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            var message = new Message();
            writer.WriteLine("220 localhost sink");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // The verb is the text before the first space, upper-cased, so commands match
                // whatever their case.
                string verb = line.Split(' ')[0].ToUpperInvariant();
                // EHLO answers with a two-line reply offering both the PLAIN and the LOGIN forms
                // of AUTH.
                if (verb == "EHLO")
                    writer.Write("250-localhost\r\n250 AUTH PLAIN LOGIN\r\n");
                else if (verb == "AUTH" && line.ToUpperInvariant().StartsWith("AUTH LOGIN"))
                {
                    // AUTH LOGIN gets two fixed challenges; the line after each is read and
                    // ignored, and then success is returned.
                    writer.WriteLine("334 VXNlcm5hbWU6");
                    reader.ReadLine();
                    writer.WriteLine("334 UGFzc3dvcmQ6");
                    reader.ReadLine();
                    writer.WriteLine("235 ok");
                }
                else if (verb == "AUTH")
                {
                    // AUTH PLAIN with its credentials on the same line has three words and is
                    // accepted at once. With only two words, one prompt is sent and the next line
                    // is read first.
                    if (line.Split(' ').Length < 3)
                    {
                        writer.WriteLine("334 ");
                        reader.ReadLine();
                    }
                    writer.WriteLine("235 ok");
                }
                else if (verb == "MAIL")
                {
                    // "MAIL FROM:" is 10 characters long, so the rest is the sender; a new Message
                    // also starts the recipients afresh.
                    message = new Message { From = line.Substring(10).Trim() };
                    writer.WriteLine("250 ok");
                }
                else if (verb == "RCPT")
                {
                    // "RCPT TO:" is 8 characters long. The angle brackets are then stripped, so
                    // "RCPT TO:<x>" records "x".
                    message.Recipients.Add(line.Substring(8).Trim().Trim('<', '>'));
                    writer.WriteLine("250 ok");
                }
                else if (verb == "DATA")
                {
                    writer.WriteLine("354 go on");
                    var data = new StringBuilder();
                    // A line holding a lone dot ends the data. A leading dot on any other line is
                    // the dot added for transparency, so it is removed, as SMTP requires.
                    while ((line = reader.ReadLine()) != null && line != ".")
                        data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                    message.Data = data.ToString();
                    // The list is locked because this thread adds to it while the tests read it.
                    lock (Messages) Messages.Add(message);
                    writer.WriteLine("250 queued");
                }
                else if (verb == "QUIT")
                {
                    writer.WriteLine("221 bye");
                    return;
                }
                else
                    writer.WriteLine("250 ok");
            }
        }

        public void Dispose()
        {
            // Stopping the listener closes its socket, which ends the accept loop.
            _listener.Stop();
        }
    }
}
