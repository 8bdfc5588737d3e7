// Part of the SQL Server stand-in (stubs/SqlServerStandIn): result sets in SQL Server's types, and
// PostgreSQL errors as SQL Server's numbers and texts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn
{
    public sealed class Column
    {
        public string Name;
        public Type Type;
        public string PgType;
    }

    /// <summary>One statement's outcome: rows with their columns, or only a row count (-1 for none).</summary>
    public sealed class Result
    {
        public List<Column> Columns;
        public List<object[]> Rows = new List<object[]>();
        public long RowCount = -1;
    }

    public static class ResultWriter
    {
        public static void Write(TokenWriter w, Result result)
        {
            var wr = w.Raw;
            var kinds = new List<Action<object>>();
            wr.Write((byte)0x81);
            wr.Write((ushort)result.Columns.Count);
            for (int c = 0; c < result.Columns.Count; c++)
            {
                Column col = result.Columns[c];
                var values = result.Rows.Select(r => r[c]).Where(v => v != null && !(v is DBNull)).ToList();
                wr.Write(0);
                // Every column is reported as nullable, where SQL Server marks NOT NULL columns as
                // such.
                wr.Write((ushort)0x0009); // nullable, read-write unknown
                Type t = col.Type;
                // A bigint column whose values all fit in int is sent as int, while SQL Server
                // keeps a column's declared type whatever its values.
                if (t == typeof(int) || t == typeof(short) || t == typeof(byte) || (t == typeof(long) && values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue)))
                {
                    wr.Write((byte)0x26); wr.Write((byte)4);
                    kinds.Add(v => { if (v == null) wr.Write((byte)0); else { wr.Write((byte)4); wr.Write(Convert.ToInt32(v)); } });
                }
                else if (t == typeof(long))
                {
                    wr.Write((byte)0x26); wr.Write((byte)8);
                    kinds.Add(v => { if (v == null) wr.Write((byte)0); else { wr.Write((byte)8); wr.Write((long)v); } });
                }
                else if (t == typeof(bool))
                {
                    wr.Write((byte)0x68); wr.Write((byte)1);
                    kinds.Add(v => { if (v == null) wr.Write((byte)0); else { wr.Write((byte)1); wr.Write((byte)((bool)v ? 1 : 0)); } });
                }
                else if (t == typeof(decimal))
                {
                    var m = Regex.Match(col.PgType ?? "", @"\((\d+),(\d+)\)");
                    byte precision = m.Success ? byte.Parse(m.Groups[1].Value) : (byte)38;
                    byte scale = m.Success ? byte.Parse(m.Groups[2].Value)
                        : (byte)Math.Min(10, values.Select(v => (int)((decimal.GetBits((decimal)v)[3] >> 16) & 0xFF)).DefaultIfEmpty(0).Max());
                    wr.Write((byte)0x6A); wr.Write((byte)17); wr.Write(precision); wr.Write(scale);
                    kinds.Add(v =>
                    {
                        if (v == null) { wr.Write((byte)0); return; }
                        decimal d = Math.Round((decimal)v, scale);
                        var magnitude = BigInteger.Abs(new BigInteger(d * (decimal)Math.Pow(10, scale)));
                        var bytes = new byte[16];
                        byte[] raw = magnitude.ToByteArray();
                        Array.Copy(raw, bytes, Math.Min(raw.Length, 16));
                        wr.Write((byte)17); wr.Write((byte)(d < 0 ? 0 : 1)); wr.Write(bytes);
                    });
                }
                else if (t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(DateOnly))
                {
                    wr.Write((byte)0x6F); wr.Write((byte)8);
                    kinds.Add(v =>
                    {
                        if (v == null) { wr.Write((byte)0); return; }
                        DateTime d = v is DateTimeOffset o ? o.LocalDateTime : v is DateOnly only ? only.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                        int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                        uint ticks = (uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                        if (ticks >= 25920000) { days++; ticks = 0; }
                        wr.Write((byte)8); wr.Write(days); wr.Write(ticks);
                    });
                }
                else if (t == typeof(double) || t == typeof(float))
                {
                    wr.Write((byte)0x6D); wr.Write((byte)8);
                    kinds.Add(v => { if (v == null) wr.Write((byte)0); else { wr.Write((byte)8); wr.Write(Convert.ToDouble(v)); } });
                }
                else if (t == typeof(byte[]))
                {
                    wr.Write((byte)0xA5); wr.Write((ushort)0xFFFF);
                    kinds.Add(v => Plp(wr, (byte[])v));
                }
                else
                {
                    // A text column becomes nvarchar(max) only when a value is longer than 4000
                    // characters, not by its declared type as in SQL Server.
                    bool max = values.Any(v => Convert.ToString(v).Length > 4000);
                    wr.Write((byte)0xE7); wr.Write(max ? (ushort)0xFFFF : (ushort)8000); wr.Write(TokenWriter.Collation);
                    kinds.Add(v =>
                    {
                        byte[] text = v == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(v));
                        if (max) Plp(wr, text);
                        else if (text == null) wr.Write((ushort)0xFFFF);
                        else { wr.Write((ushort)text.Length); wr.Write(text); }
                    });
                }
                w.BVarChar(col.Name);
            }

            foreach (object[] row in result.Rows)
            {
                wr.Write((byte)0xD1);
                for (int c = 0; c < row.Length; c++)
                    kinds[c](row[c] is DBNull ? null : row[c]);
            }
        }

        private static void Plp(System.IO.BinaryWriter wr, byte[] data)
        {
            if (data == null) { wr.Write(ulong.MaxValue); return; }
            wr.Write((ulong)data.Length);
            if (data.Length > 0) { wr.Write(data.Length); wr.Write(data); }
            wr.Write(0);
        }
    }

    public static class Errors
    {
        /// <summary>SQL Server's number and text for what PostgreSQL refused.</summary>
        public static (int Number, string Text) FromPostgres(Exception ex, Database db)
        {
            if (!(ex is PostgresException pg)) return (50000, ex.Message);
            var none = new Dictionary<string, string>();
            string table = db.Spell(pg.TableName ?? "", none), column = db.Spell(pg.ColumnName ?? "", none), constraint = pg.ConstraintName ?? "";
            switch (pg.SqlState)
            {
                case "23505":
                    var key = Regex.Match(pg.Detail ?? "", @"=\((.*)\)");
                    return (2627, "Violation of " + (constraint.EndsWith("_pkey") ? "PRIMARY" : "UNIQUE") + " KEY constraint '" + constraint + "'. Cannot insert duplicate key in object 'dbo." + table +
                        "'. The duplicate key value is (" + (key.Success ? key.Groups[1].Value : "") + ").");
                case "23503":
                    return (547, (pg.Detail ?? "").Contains("still referenced")
                        ? "The DELETE statement conflicted with the REFERENCE constraint \"" + constraint + "\". The conflict occurred in table \"dbo." + table + "\"."
                        : "The INSERT statement conflicted with the FOREIGN KEY constraint \"" + constraint + "\". The conflict occurred in table \"dbo." + table + "\".");
                case "23502":
                    return (515, "Cannot insert the value NULL into column '" + column + "', table 'dbo." + table + "'; column does not allow nulls. INSERT fails.");
                case "42P01":
                    var name = Regex.Match(pg.MessageText, "\"(.*)\"");
                    return (208, "Invalid object name '" + (name.Success ? name.Groups[1].Value : "") + "'.");
                case "42703":
                    var col = Regex.Match(pg.MessageText, "column \"?([^\" ]+)\"?( of relation \"[^\"]*\")? does not exist");
                    return (207, "Invalid column name '" + (col.Success ? col.Groups[1].Value : "") + "'.");
                case "22P02":
                case "22007":
                case "22008":
                    // The text is PostgreSQL's message, not SQL Server's own wording for a failed
                    // conversion.
                    return (245, "Conversion failed: " + pg.MessageText);
                case "22001":
                    return (8152, "String or binary data would be truncated.");
                default:
                    return (50000, pg.MessageText);
            }
        }
    }
}
