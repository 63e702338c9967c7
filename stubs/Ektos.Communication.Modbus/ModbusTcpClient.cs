// Stand-in for the Ektos Modbus library's TCP client, which no registry serves: Modbus TCP framing
// for the three calls the configurator makes (read holding registers, read input registers, write
// multiple registers).
using System;
using System.IO;
using System.Net.Sockets;
using Ektos.Communication.Modbus.DataTypes;

namespace Ektos.Communication.Modbus
{
    public sealed class ModbusTcpClient : IDisposable
    {
        private const int MaxReadCount = 125;
        private const byte UnitId = 1;
        private readonly TcpClient tcp;
        private readonly NetworkStream stream;
        private ushort transactionId;

        public ModbusTcpClient(string host, int port, int timeoutMilliseconds)
        {
            tcp = new TcpClient();
            if (!tcp.ConnectAsync(host, port).Wait(timeoutMilliseconds))
            {
                tcp.Close();
                throw new IOException(string.Format("No answer from {0}:{1}", host, port));
            }

            tcp.ReceiveTimeout = timeoutMilliseconds;
            tcp.SendTimeout = timeoutMilliseconds;
            stream = tcp.GetStream();
        }

        /// <summary>Function 3. Longer reads are split into requests of at most 125 registers.</summary>
        public Word[] ReadHoldingRegisters(ushort address, int count)
        {
            return Read(3, address, count);
        }

        /// <summary>Function 4. Longer reads are split into requests of at most 125 registers.</summary>
        public Word[] ReadInputRegisters(ushort address, int count)
        {
            return Read(4, address, count);
        }

        /// <summary>Function 16.</summary>
        public void WriteMultipleRegisters(ushort address, Word[] values)
        {
            var pdu = new byte[6 + values.Length * 2];
            pdu[0] = 16;
            PutUInt16(pdu, 1, address);
            PutUInt16(pdu, 3, (ushort)values.Length);
            pdu[5] = (byte)(values.Length * 2);
            for (var i = 0; i < values.Length; i++)
            {
                PutUInt16(pdu, 6 + i * 2, values[i].Value);
            }

            Transact(pdu);
        }

        public void Dispose()
        {
            tcp.Close();
        }

        private Word[] Read(byte function, ushort address, int count)
        {
            var words = new Word[count];
            for (var done = 0; done < count; done += MaxReadCount)
            {
                var part = Math.Min(MaxReadCount, count - done);
                var pdu = new byte[5];
                pdu[0] = function;
                PutUInt16(pdu, 1, (ushort)(address + done));
                PutUInt16(pdu, 3, (ushort)part);
                var answer = Transact(pdu);
                for (var i = 0; i < part; i++)
                {
                    words[done + i] = new Word((ushort)(answer[2 + i * 2] << 8 | answer[3 + i * 2]));
                }
            }

            return words;
        }

        /// <summary>Sends one request PDU behind an MBAP header and returns the answer's PDU.</summary>
        private byte[] Transact(byte[] pdu)
        {
            var frame = new byte[7 + pdu.Length];
            PutUInt16(frame, 0, ++transactionId);
            PutUInt16(frame, 4, (ushort)(pdu.Length + 1));
            frame[6] = UnitId;
            Array.Copy(pdu, 0, frame, 7, pdu.Length);
            stream.Write(frame, 0, frame.Length);

            var header = ReadExactly(7);
            var answer = ReadExactly((header[4] << 8 | header[5]) - 1);
            if ((header[0] << 8 | header[1]) != transactionId)
            {
                throw new IOException("Modbus answer to another request");
            }

            if ((answer[0] & 0x80) != 0)
            {
                throw new IOException(string.Format("Modbus exception {0} for function {1}", answer[1], pdu[0]));
            }

            return answer;
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("Modbus connection closed");
                }

                read += n;
            }

            return buffer;
        }

        private static void PutUInt16(byte[] buffer, int offset, ushort value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)value;
        }
    }
}
