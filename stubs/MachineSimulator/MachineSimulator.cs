// Stand-in for the real exercise machines, for trying and testing the discovery programs
// (DiscoveryBikeTcp and DiscoveryTreadmillTCP): it listens on <ip>:3000 and answers only their
// identity request with the model code it was started with.
//   MachineSimulator <ip> bike|treadmill <model code>
//   e.g. MachineSimulator 127.0.0.2 bike "R 1"   or   MachineSimulator 127.0.0.3 treadmill 7
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MachineSimulator
{
    /// <summary>
    /// One simulated machine; every accepted connection is served on its own thread.
    /// </summary>
    public class SimulatedMachine
    {
        private TcpListener listener;
        private byte[] risposta;
        private bool isBike;

        /// <summary>
        /// When set, each reply goes out in two writes 200 ms apart (its first byte, then the
        /// rest), as a device whose reply arrives in more than one segment.
        /// </summary>
        public bool SplitReply;

        /// <summary>
        /// A bike answers "I\r" with its code and "\r"; a treadmill answers 0xC8 with 0xD8 and its
        /// code as four ASCII characters, zero-padded on the left (7 is sent as "0007").
        /// </summary>
        public SimulatedMachine(string ip, string kind, string code)
        {
            listener = new TcpListener(IPAddress.Parse(ip), 3000);
            isBike = (kind == "bike");
            if (isBike)
            {
                risposta = Encoding.ASCII.GetBytes(code + "\r");
            }
            else if (kind == "treadmill" && code.Length <= 4)
            {
                risposta = new byte[5];
                risposta[0] = 0xD8;
                Encoding.ASCII.GetBytes(code.PadLeft(4, '0'), 0, 4, risposta, 1);
            }
            else
            {
                throw new ArgumentException("kind must be bike or treadmill, a treadmill code at most 4 characters");
            }
        }

        public void Start()
        {
            listener.Start();
            Thread accetta = new Thread(AcceptLoop);
            accetta.IsBackground = true;
            accetta.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    Socket client = listener.AcceptSocket();
                    Thread servi = new Thread(() => Serve(client));
                    servi.IsBackground = true;
                    servi.Start();
                }
            }
            catch
            {
                // Stop closed the listener.
            }
        }

        /// <summary>
        /// Answers each request (in one write unless SplitReply) and stays silent to anything
        /// else, until the peer closes.
        /// </summary>
        private void Serve(Socket client)
        {
            byte[] buf = new byte[256];
            try
            {
                int letti;
                while ((letti = client.Receive(buf)) > 0)
                {
                    bool richiesta = isBike
                        ? Encoding.ASCII.GetString(buf, 0, letti) == "I\r"
                        : (letti == 1 && buf[0] == 0xC8);
                    if (richiesta)
                    {
                        if (SplitReply)
                        {
                            client.Send(risposta, 0, 1, SocketFlags.None);
                            Thread.Sleep(200);
                            client.Send(risposta, 1, risposta.Length - 1, SocketFlags.None);
                        }
                        else
                        {
                            client.Send(risposta);
                        }
                    }
                }
            }
            catch
            {
            }
            client.Close();
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: MachineSimulator <ip> bike|treadmill <model code>");
                return 2;
            }
            SimulatedMachine machine = new SimulatedMachine(args[0], args[1], args[2]);
            machine.Start();
            Console.WriteLine("{0} {1} \"{2}\" listening on {0}:3000 (Ctrl+C to stop)", args[0], args[1], args[2]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
