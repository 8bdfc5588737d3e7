// Part of the SQL Server stand-in (stubs/SqlServerStandIn): one client connection, from PRELOGIN to
// its requests, answered from PostgreSQL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    public sealed class Session
    {
        private readonly TcpClient _client;
        private readonly Settings _settings;
        private TdsStream _tds;
        private Database _db;
        private NpgsqlConnection _pg;
        private NpgsqlTransaction _transaction;
        private long _transactionId;

        public Session(TcpClient client, Settings settings) { _client = client; _settings = settings; }

        public void Run()
        {
            using (_client)
            {
                _tds = new TdsStream(_client.GetStream());
                try
                {
                    while (true)
                    {
                        byte[] message = _tds.ReadMessage(out byte type);
                        if (message == null) return;
                        // A reset only rolls back an open transaction, while SQL Server also
                        // resets the session's settings and temporary objects.
                        if (_tds.ResetConnection && _transaction != null) EndTransaction(false);
                        switch (type)
                        {
                            case TdsStream.PreLogin: SendPreLogin(); break;
                            case TdsStream.Login7: if (!Login(message)) return; break;
                            case TdsStream.SqlBatch: Batch(message); break;
                            case TdsStream.Rpc: Rpc(message); break;
                            case TdsStream.TransactionManager: TransactionRequest(message); break;
                            case TdsStream.Attention:
                                var w = new TokenWriter();
                                w.Done(0xFD, TokenWriter.DoneAttention, 0);
                                _tds.Send(TdsStream.Reply, w.ToArray());
                                break;
                        }
                    }
                }
                catch (IOException) { }
                finally
                {
                    _transaction?.Dispose();
                    _pg?.Dispose();
                }
            }
        }

        private void SendPreLogin()
        {
            // VERSION, ENCRYPTION (not supported: the login and everything after it stay plain),
            // INSTOPT, THREADID, MARS.
            var data = new List<byte[]> { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var ms = new MemoryStream();
            int offset = data.Count * 5 + 1;
            for (int i = 0; i < data.Count; i++)
            {
                ms.WriteByte((byte)i);
                ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
                ms.WriteByte((byte)(data[i].Length >> 8)); ms.WriteByte((byte)data[i].Length);
                offset += data[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (byte[] d in data) ms.Write(d, 0, d.Length);
            _tds.Send(TdsStream.Reply, ms.ToArray());
        }

        private bool Login(byte[] message)
        {
            string Field(int at)
            {
                int offset = BitConverter.ToUInt16(message, at), length = BitConverter.ToUInt16(message, at + 2);
                return Encoding.Unicode.GetString(message, offset, length * 2);
            }

            string user = Field(40);
            int pwOffset = BitConverter.ToUInt16(message, 44), pwLength = BitConverter.ToUInt16(message, 46);
            var pw = new byte[pwLength * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                byte b = (byte)(message[pwOffset + i] ^ 0xA5);
                pw[i] = (byte)((b << 4) | (b >> 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            string database = Field(68);
            if (string.IsNullOrEmpty(database)) database = "master";

            var w = new TokenWriter();
            // Only the one login of the settings is accepted, where SQL Server checks against its
            // own logins.
            if (user != _settings.Login || password != _settings.Password)
            {
                w.Error(18456, "Login failed for user '" + user + "'.", 14);
                w.Done(0xFD, TokenWriter.DoneError, 0);
                _tds.Send(TdsStream.Reply, w.ToArray());
                return false;
            }

            try
            {
                _db = Database.Open(_settings, database);
                try { _pg = _db.Connect(); }
                catch (PostgresException gone) when (gone.SqlState == "3D000")
                {
                    // Dropped since it was opened: make it again.
                    Database.Forget(database);
                    _db = Database.Open(_settings, database);
                    _pg = _db.Connect();
                }
            }
            catch (Exception ex)
            {
                w.Error(4060, "Cannot open database \"" + database + "\" requested by the login. " + ex.Message, 11);
                w.Done(0xFD, TokenWriter.DoneError, 0);
                _tds.Send(TdsStream.Reply, w.ToArray());
                return false;
            }

            w.EnvChange(1, database, "master");
            w.EnvChangeBytes(7, TokenWriter.Collation, new byte[0]);
            // The packet size is always given as 4096, where SQL Server answers with the size the
            // client asked for.
            w.EnvChange(4, "4096", "4096");
            w.LoginAck();
            w.Done(0xFD, 0, 0);
            _tds.Send(TdsStream.Reply, w.ToArray());
            return true;
        }

        private void Batch(byte[] message)
        {
            var r = new TdsReader(message);
            r.SkipAllHeaders();
            string sql = r.Unicode((message.Length - r.Position) / 2);
            Execute(sql, new List<NpgsqlParameter>(), false);
        }

        private void Rpc(byte[] message)
        {
            var r = new TdsReader(message);
            r.SkipAllHeaders();
            ushort nameLength = r.UShort();
            string proc = nameLength == 0xFFFF ? "#" + r.UShort() : r.Unicode(nameLength);
            r.UShort();
            var values = new List<(string Name, object Value)>();
            while (!r.AtEnd)
            {
                string name = r.BVarChar();
                r.Byte();
                values.Add((name, ReadParameterValue(r)));
            }

            // Only sp_executesql, by name or by its id 10, is carried out, and any other procedure
            // gets error 2812, while SQL Server runs its other system procedures too.
            if (proc != "#10" && !proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var w = new TokenWriter();
                w.Error(2812, "Could not find stored procedure '" + proc + "'.");
                w.Done(0xFE, TokenWriter.DoneError, 0);
                _tds.Send(TdsStream.Reply, w.ToArray());
                return;
            }

            // The second value of sp_executesql, the parameter declarations, is skipped, so
            // declared types are not applied and each value keeps the type it was sent in, whereas
            // SQL Server converts each value to its declared type.
            var parameters = values.Skip(2).Select(v => ToParameter(v.Name, v.Value)).ToList();
            Execute(values[0].Value as string ?? "", parameters, true);
        }

        /// <summary>
        /// Text goes to PostgreSQL untyped, so that it converts it from the context as SQL Server
        /// converts implicitly; other values keep their type. A NULL is written into the statement
        /// itself (see Interpreter), where it needs no type.
        /// </summary>
        private static NpgsqlParameter ToParameter(string name, object value)
        {
            name = name.TrimStart('@');
            switch (value)
            {
                case null: return new NpgsqlParameter(name, DBNull.Value);
                case string text: return new NpgsqlParameter(name, NpgsqlDbType.Unknown) { Value = text };
                case DateTime d: return new NpgsqlParameter(name, NpgsqlDbType.Timestamp) { Value = DateTime.SpecifyKind(d, DateTimeKind.Unspecified) };
                default: return new NpgsqlParameter(name, value);
            }
        }

        private static object ReadParameterValue(TdsReader r)
        {
            byte type = r.Byte();
            switch (type)
            {
                case 0x30: return (int)r.Byte();
                case 0x32: return r.Byte() != 0;
                case 0x34: return (int)r.UShort();
                case 0x38: return r.Int();
                case 0x7F: return r.Long();
                case 0x26: // INTN
                {
                    r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    byte[] b = r.Bytes(len);
                    return len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b, 0) : len == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                }
                case 0x68: { r.Byte(); int len = r.Byte(); return len == 0 ? null : (object)(r.Byte() != 0); }
                case 0x6D: { r.Byte(); int len = r.Byte(); if (len == 0) return null; byte[] b = r.Bytes(len); return len == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0); }
                case 0x6A:
                case 0x6C:
                {
                    r.Byte(); r.Byte(); int scale = r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    bool positive = r.Byte() == 1;
                    var magnitude = new BigInteger(r.Bytes(len - 1).Concat(new byte[] { 0 }).ToArray());
                    decimal value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                    return positive ? value : -value;
                }
                case 0x6F: // DATETIMN
                {
                    r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    if (len == 4) { int days = r.UShort(); int minutes = r.UShort(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(minutes); }
                    int d = r.Int(); uint ticks = r.UInt();
                    return new DateTime(1900, 1, 1).AddDays(d).AddMilliseconds(Math.Round(ticks / 0.3));
                }
                case 0x28: // DATEN
                {
                    int len = r.Byte();
                    if (len == 0) return null;
                    byte[] b = r.Bytes(3);
                    return new DateTime(1, 1, 1).AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
                }
                case 0x2A: // DATETIME2N
                {
                    int scale = r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    byte[] b = r.Bytes(len);
                    long time = 0;
                    for (int i = len - 4; i >= 0; i--) time = (time << 8) | b[i];
                    int days = b[len - 3] | (b[len - 2] << 8) | (b[len - 1] << 16);
                    return new DateTime(1, 1, 1).AddDays(days).AddTicks(time * (long)Math.Pow(10, 7 - scale));
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                {
                    ushort max = r.UShort();
                    r.Bytes(5);
                    bool unicode = type == 0xE7 || type == 0xEF;
                    byte[] b;
                    if (max == 0xFFFF) b = r.Plp();
                    else { ushort len = r.UShort(); b = len == 0xFFFF ? null : r.Bytes(len); }
                    return b == null ? null : unicode ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
                case 0xA5: case 0xAD:
                {
                    ushort max = r.UShort();
                    if (max == 0xFFFF) return r.Plp();
                    ushort len = r.UShort();
                    return len == 0xFFFF ? null : r.Bytes(len);
                }
                case 0x22: case 0x23: case 0x63: // IMAGE, TEXT, NTEXT
                {
                    r.Int();
                    if (type != 0x22) r.Bytes(5);
                    int len = r.Int();
                    if (len == -1) return null;
                    byte[] b = r.Bytes(len);
                    return type == 0x22 ? b : type == 0x63 ? Encoding.Unicode.GetString(b) : (object)Encoding.Latin1.GetString(b);
                }
                case 0x1F: return null;
                default:
                    throw new NotSupportedException("TDS parameter type 0x" + type.ToString("X2"));
            }
        }

        private void TransactionRequest(byte[] message)
        {
            var r = new TdsReader(message);
            r.SkipAllHeaders();
            ushort request = r.UShort();
            var w = new TokenWriter();
            byte[] descriptor = BitConverter.GetBytes(_transactionId);
            // Only begin (5), commit (7) and rollback (8) are acted on; any other request, such as
            // a savepoint, gets a bare DONE and does nothing, where SQL Server would carry it out.
            switch (request)
            {
                case 5:
                    _transaction = _pg.BeginTransaction();
                    descriptor = BitConverter.GetBytes(++_transactionId);
                    w.EnvChangeBytes(8, descriptor, new byte[0]);
                    break;
                case 7:
                    EndTransaction(true);
                    w.EnvChangeBytes(9, new byte[0], descriptor);
                    break;
                case 8:
                    EndTransaction(false);
                    w.EnvChangeBytes(10, new byte[0], descriptor);
                    break;
            }
            w.Done(0xFD, 0, 0);
            _tds.Send(TdsStream.Reply, w.ToArray());
        }

        private void EndTransaction(bool commit)
        {
            if (_transaction == null) return;
            if (commit) _transaction.Commit(); else _transaction.Rollback();
            _transaction.Dispose();
            _transaction = null;
        }

        private void Execute(string sql, List<NpgsqlParameter> parameters, bool rpc)
        {
            var w = new TokenWriter();
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            try
            {
                var results = new Interpreter(_db, _pg, _transaction, parameters).Run(sql);
                for (int i = 0; i < results.Count; i++)
                {
                    Result result = results[i];
                    if (result.Columns != null) ResultWriter.Write(w, result);
                    ushort status = (ushort)((result.RowCount >= 0 ? TokenWriter.DoneCount : 0) | (!rpc && i < results.Count - 1 ? TokenWriter.DoneMore : 0));
                    if (rpc) status |= TokenWriter.DoneMore;
                    w.Done(done, status, Math.Max(result.RowCount, 0), result.Columns != null);
                }
                if (results.Count == 0 && !rpc) w.Done(0xFD, 0, 0);
                if (rpc) { w.ReturnStatus(0); w.Done(0xFE, 0, 0); }
            }
            catch (Exception ex)
            {
                var (number, text) = Errors.FromPostgres(ex, _db);
                Console.Error.WriteLine("error " + number + ": " + ex.Message + "\n  in: " + sql.Trim());
                w.Error(number, text);
                w.Done(rpc ? (byte)0xFE : (byte)0xFD, TokenWriter.DoneError, 0);
            }
            _tds.Send(TdsStream.Reply, w.ToArray());
        }
    }
}
