// Part of the SQL Server stand-in (stubs/SqlServerStandIn): reading and writing TDS 7.4 packets and tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>TDS packets: an 8-byte header, messages split into packets ending with EOM.</summary>
    public sealed class TdsStream
    {
        public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, Login7 = 16, TransactionManager = 14, PreLogin = 18;
        private readonly Stream _stream;
        /// <summary>
        /// Fixed at 4096 bytes; SQL Server instead takes the packet size the client asks for in
        /// LOGIN7 and confirms it with an ENVCHANGE.
        /// </summary>
        private const int PacketSize = 4096;

        public TdsStream(Stream stream) { _stream = stream; }

        public bool ResetConnection { get; private set; }

        /// <summary>Reads one whole message; null when the client has gone.</summary>
        public byte[] ReadMessage(out byte type)
        {
            var body = new MemoryStream();
            type = 0;
            ResetConnection = false;
            while (true)
            {
                byte[] header = ReadExactly(8);
                if (header == null) return null;
                type = header[0];
                // Status bit 0x08 only sets this flag, while SQL Server itself resets the session
                // state before it runs the request.
                if ((header[1] & 0x08) != 0) ResetConnection = true;
                int length = (header[2] << 8) | header[3];
                byte[] data = ReadExactly(length - 8);
                if (data == null) return null;
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n;
                try { n = _stream.Read(buffer, read, count - read); }
                catch (IOException) { return null; }
                if (n == 0) return null;
                read += n;
            }
            return buffer;
        }

        public void Send(byte type, byte[] payload)
        {
            int offset = 0, id = 1;
            do
            {
                int chunk = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + chunk >= payload.Length;
                var packet = new byte[chunk + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((chunk + 8) >> 8);
                packet[3] = (byte)(chunk + 8);
                // Bytes 4 to 5 (SPID) and 7 (window) stay zero, while SQL Server puts the
                // session's SPID there.
                packet[6] = (byte)id++;
                Buffer.BlockCopy(payload, offset, packet, 8, chunk);
                _stream.Write(packet, 0, packet.Length);
                offset += chunk;
            } while (offset < payload.Length);
            _stream.Flush();
        }
    }

    /// <summary>Builds a reply of TDS tokens.</summary>
    public sealed class TokenWriter
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream _ms = new MemoryStream();
        private readonly BinaryWriter _w;

        public TokenWriter() { _w = new BinaryWriter(_ms, Encoding.Unicode); }

        public byte[] ToArray() => _ms.ToArray();
        public BinaryWriter Raw => _w;

        public void BVarChar(string s) { s = s ?? ""; _w.Write((byte)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { s = s ?? ""; _w.Write((ushort)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(byte kind, string newValue, string oldValue)
        {
            var body = new TokenWriter();
            body._w.Write(kind);
            body.BVarChar(newValue);
            body.BVarChar(oldValue);
            Token(0xE3, body.ToArray());
        }

        public void EnvChangeBytes(byte kind, byte[] newValue, byte[] oldValue)
        {
            var body = new TokenWriter();
            body._w.Write(kind);
            body._w.Write((byte)newValue.Length); body._w.Write(newValue);
            body._w.Write((byte)oldValue.Length); body._w.Write(oldValue);
            Token(0xE3, body.ToArray());
        }

        public void LoginAck()
        {
            var body = new TokenWriter();
            body._w.Write((byte)1);
            // The TDS version here and the server version below are fixed values, where SQL Server
            // reports its own build.
            body._w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            body.BVarChar("Microsoft SQL Server");
            body._w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            Token(0xAD, body.ToArray());
        }

        public void Error(int number, string message, byte severity = 16, byte state = 1)
        {
            var body = new TokenWriter();
            body._w.Write(number);
            body._w.Write(state);
            body._w.Write(severity);
            body.UsVarChar(message);
            body.BVarChar("STANDIN");
            body.BVarChar("");
            // The line number is always 1 and the procedure name empty, whereas SQL Server reports
            // the failing line.
            body._w.Write(1);
            Token(0xAA, body.ToArray());
        }

        private void Token(byte token, byte[] body)
        {
            _w.Write(token);
            _w.Write((ushort)body.Length);
            _w.Write(body);
        }

        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        /// <summary>curCmd tells SqlClient whether the count is of rows read (SELECT) or changed.</summary>
        public void Done(byte token, ushort status, long rowCount, bool select = true)
        {
            _w.Write(token);
            _w.Write(status);
            _w.Write((ushort)(select ? 0xC1 : 0xC3));
            _w.Write(rowCount);
        }

        public void ReturnStatus(int value) { _w.Write((byte)0x79); _w.Write(value); }
    }

    /// <summary>Reads the parts of LOGIN7, RPC and transaction requests.</summary>
    public sealed class TdsReader
    {
        private readonly byte[] _data;
        public int Position;

        public TdsReader(byte[] data, int position = 0) { _data = data; Position = position; }

        public bool AtEnd => Position >= _data.Length;
        public byte Byte() => _data[Position++];
        public ushort UShort() { ushort v = BitConverter.ToUInt16(_data, Position); Position += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(_data, Position); Position += 4; return v; }
        public uint UInt() { uint v = BitConverter.ToUInt32(_data, Position); Position += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(_data, Position); Position += 8; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(_data, Position, b, 0, n); Position += n; return b; }
        public string Unicode(int chars) { string s = Encoding.Unicode.GetString(_data, Position, chars * 2); Position += chars * 2; return s; }
        public string BVarChar() => Unicode(Byte());
        public string UsVarChar() => Unicode(UShort());

        /// <summary>Skips ALL_HEADERS (TDS 7.2 and later).</summary>
        public void SkipAllHeaders()
        {
            // The headers are skipped whole, so a transaction descriptor in them is not read,
            // while SQL Server uses it to tie the request to a transaction.
            int total = BitConverter.ToInt32(_data, Position);
            Position += total;
        }

        /// <summary>Partially length-prefixed bytes: chunks up to a zero terminator; null for PLP NULL.</summary>
        public byte[] Plp()
        {
            ulong total = (ulong)Long();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = Int();
                if (chunk == 0) break;
                ms.Write(_data, Position, chunk);
                Position += chunk;
            }
            return ms.ToArray();
        }
    }
}
