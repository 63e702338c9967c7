// The unit's stand-in, not the unit: a Modbus TCP server on 127.0.0.1 that loads its registers from
// a text file, answers reads of holding and input registers, stores writes, and treats the
// unit-mode parameter as the unit does. Nothing more of the unit is there.
//
// Register file, one entry a line, '#' starts a comment:
//   <parameter name> <value>   a parameter of the unit's database, at the holding register address
//                              that RtdbConstStorage gives, encoded by its type
//   input <word> <word> ...    the next input registers, from 0 on (the history log)
//
// Run: UnitStandIn.exe <register file> <port>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Valbetra.Dornezo.Rtdb;

namespace UnitStandIn
{
    public sealed class UnitStandIn : IDisposable
    {
        private const int NegateBit = 0x8000;
        private readonly ushort[] holding = new ushort[65536];
        private readonly ushort[] input = new ushort[65536];
        private readonly int unitModeAddress;
        private readonly TcpListener listener;

        public UnitStandIn(string registerFile, int port)
        {
            var storage = new RtdbConstStorage();
            unitModeAddress = storage.Find(ParameterNames.prmUnitMode).Address;
            var inputCount = 0;
            foreach (var line in File.ReadAllLines(registerFile))
            {
                var fields = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0)
                {
                    continue;
                }

                if (fields[0] == "input")
                {
                    foreach (var word in fields.Skip(1))
                    {
                        input[inputCount++] = ushort.Parse(word, CultureInfo.InvariantCulture);
                    }

                    continue;
                }

                var config = storage.Find((ParameterNames)Enum.Parse(typeof(ParameterNames), fields[0]));
                var raw = RtdbDataConverter.ToRaw(double.Parse(fields[1], CultureInfo.InvariantCulture), config.Type);
                holding[config.Address] = raw.Words[0].Value;
                holding[config.Address + 1] = raw.Words[1].Value;
            }

            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>The port listened on; with port 0 the one the system chose.</summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private static void Main(string[] args)
        {
            using (var unit = new UnitStandIn(args[0], int.Parse(args[1], CultureInfo.InvariantCulture)))
            {
                Console.WriteLine("Unit stand-in on 127.0.0.1:{0} with {1}; Ctrl+C ends it.", unit.Port, args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        var header = ReadExactly(stream, 7);
                        var request = ReadExactly(stream, (header[4] << 8 | header[5]) - 1);
                        byte[] answer;
                        lock (holding)
                        {
                            answer = Answer(request);
                        }

                        var frame = new byte[7 + answer.Length];
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((answer.Length + 1) >> 8);
                        frame[5] = (byte)(answer.Length + 1);
                        frame[6] = header[6];
                        Array.Copy(answer, 0, frame, 7, answer.Length);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        private byte[] Answer(byte[] request)
        {
            var function = request[0];
            var address = request[1] << 8 | request[2];
            var count = request[3] << 8 | request[4];
            switch (function)
            {
                case 3:
                case 4:
                    var registers = function == 3 ? holding : input;
                    var answer = new byte[2 + count * 2];
                    answer[0] = function;
                    answer[1] = (byte)(count * 2);
                    for (var i = 0; i < count; i++)
                    {
                        answer[2 + i * 2] = (byte)(registers[address + i] >> 8);
                        answer[3 + i * 2] = (byte)registers[address + i];
                    }

                    return answer;
                case 16:
                    var unitMode = holding[unitModeAddress];
                    for (var i = 0; i < count; i++)
                    {
                        holding[address + i] = (ushort)(request[6 + i * 2] << 8 | request[7 + i * 2]);
                    }

                    if (address <= unitModeAddress && unitModeAddress < address + count)
                    {
                        var written = holding[unitModeAddress];
                        holding[unitModeAddress] = (ushort)((written & NegateBit) != 0
                            ? unitMode & ~(written & ~NegateBit)
                            : unitMode | written);
                    }

                    return request.Take(5).ToArray();
                default:
                    return new[] { (byte)(function | 0x80), (byte)1 };
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("Connection closed");
                }

                read += n;
            }

            return buffer;
        }
    }
}
