// Part of the SQL Server stand-in (stubs/SqlServerStandIn): the PostgreSQL database behind a SQL
// Server database, its helper functions, its schema script and the spelling of its names.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Npgsql;

namespace SqlServerStandIn
{
    public sealed class Database
    {
        private static readonly ConcurrentDictionary<string, Database> Opened = new ConcurrentDictionary<string, Database>();
        private readonly string _connectionString;
        private readonly ConcurrentDictionary<string, string> _names = new ConcurrentDictionary<string, string>();

        // T-SQL built-ins that PostgreSQL lacks, and SQL Server's conversions it does not make.
        private const string Helpers = @"
CREATE TABLE IF NOT EXISTS __standin_names (lower_name text PRIMARY KEY, spelled text NOT NULL);
CREATE OR REPLACE FUNCTION isnull_s(a anyelement, b text) RETURNS anyelement LANGUAGE plpgsql AS $f$
DECLARE r ALIAS FOR $0;
BEGIN
  IF a IS NOT NULL THEN RETURN a; END IF;
  IF b IS NULL THEN RETURN NULL; END IF;
  EXECUTE format('SELECT %L::%s', b, pg_typeof(a)) INTO r;
  RETURN r;
END $f$;
CREATE OR REPLACE FUNCTION len(s text) RETURNS int LANGUAGE sql IMMUTABLE AS $f$ SELECT length(rtrim(s)) $f$;
CREATE OR REPLACE FUNCTION col_length(t text, c text) RETURNS int LANGUAGE sql AS $f$
  SELECT COALESCE(character_maximum_length, 8)::int FROM information_schema.columns
  WHERE table_schema = current_schema() AND table_name = lower(t) AND column_name = lower(c) $f$;
CREATE OR REPLACE FUNCTION object_id(n text, kind text DEFAULT NULL) RETURNS int LANGUAGE sql AS $f$
  SELECT to_regclass(lower(n))::oid::bigint::int $f$;
CREATE OR REPLACE FUNCTION standin_bool_eq_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $f$ SELECT $1 = ($2 <> 0) $f$;
DO $d$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
    CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '=' AND oprleft = 'boolean'::regtype AND oprright = 'integer'::regtype) THEN
    CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = standin_bool_eq_int);
  END IF;
END $d$;
UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;";

        private Database(string connectionString) { _connectionString = connectionString; }

        public static Database Open(Settings settings, string name)
        {
            return Opened.GetOrAdd(name.ToLowerInvariant(), key =>
            {
                var admin = new NpgsqlConnectionStringBuilder(settings.PostgreSql) { Database = "postgres", Pooling = false };
                using (var conn = new NpgsqlConnection(admin.ConnectionString))
                {
                    conn.Open();
                    using (var check = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @n", conn))
                    {
                        check.Parameters.AddWithValue("n", key);
                        // A database that does not exist is created here on first login, where SQL
                        // Server refuses a login to a database it lacks.
                        if (check.ExecuteScalar() == null)
                            using (var create = new NpgsqlCommand("CREATE DATABASE \"" + key + "\"", conn))
                                create.ExecuteNonQuery();
                    }
                }

                var db = new Database(new NpgsqlConnectionStringBuilder(settings.PostgreSql) { Database = key, IncludeErrorDetail = true }.ConnectionString);
                using (NpgsqlConnection conn = db.Connect())
                {
                    using (var cmd = new NpgsqlCommand(Helpers, conn)) cmd.ExecuteNonQuery();
                    using (var cmd = new NpgsqlCommand("SELECT lower_name, spelled FROM __standin_names", conn))
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read()) db._names[reader.GetString(0)] = reader.GetString(1);
                    using (var cmd = new NpgsqlCommand("SELECT count(*) FROM pg_tables WHERE schemaname = current_schema() AND tablename <> '__standin_names'", conn))
                        if ((long)cmd.ExecuteScalar() == 0 && File.Exists(settings.SchemaScript))
                            new Interpreter(db, conn, null, new List<NpgsqlParameter>()).Run(File.ReadAllText(settings.SchemaScript));
                }
                return db;
            });
        }

        public static void Forget(string name) => Opened.TryRemove(name.ToLowerInvariant(), out _);

        public NpgsqlConnection Connect()
        {
            var conn = new NpgsqlConnection(_connectionString);
            conn.Open();
            return conn;
        }

        /// <summary>Keeps the spelling of the names a CREATE or ALTER statement uses.</summary>
        public void LearnNames(List<Tok> tokens)
        {
            using (NpgsqlConnection conn = Connect())
                foreach (Tok t in tokens.Where(t => t.Kind == TokKind.Word || t.Kind == TokKind.Quoted))
                {
                    string lower = t.Text.ToLowerInvariant();
                    if (lower == t.Text || !_names.TryAdd(lower, t.Text)) continue;
                    using (var cmd = new NpgsqlCommand("INSERT INTO __standin_names VALUES (@l, @s) ON CONFLICT DO NOTHING", conn))
                    {
                        cmd.Parameters.AddWithValue("l", lower);
                        cmd.Parameters.AddWithValue("s", t.Text);
                        cmd.ExecuteNonQuery();
                    }
                }
        }

        /// <summary>The statement's own spellings, an alias after AS before any other use.</summary>
        public Dictionary<string, string> NamesFor(List<Tok> tokens)
        {
            var names = new Dictionary<string, string>();
            for (int i = 1; i < tokens.Count; i++)
                if (tokens[i - 1].Is("AS") && (tokens[i].Kind == TokKind.Word || tokens[i].Kind == TokKind.Quoted))
                    names[tokens[i].Text.ToLowerInvariant()] = tokens[i].Text;
            foreach (Tok t in tokens.Where(t => t.Kind == TokKind.Word || t.Kind == TokKind.Quoted))
                names.TryAdd(t.Text.ToLowerInvariant(), t.Text);
            return names;
        }

        /// <summary>A result column's name as SQL Server would give it.</summary>
        public string Spell(string pgName, Dictionary<string, string> statementNames)
        {
            if (pgName == "?column?") return "";
            if (statementNames.TryGetValue(pgName, out string spelled)) return spelled;
            return _names.TryGetValue(pgName, out spelled) ? spelled : pgName;
        }
    }
}
