// Part of the SQL Server stand-in (stubs/SqlServerStandIn): T-SQL to PostgreSQL, construct by
// construct, and the batch interpreter that runs IF / ELSE / BEGIN ... END itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Npgsql;

namespace SqlServerStandIn
{
    public enum TokKind { Word, Quoted, Str, Num, Var, Op }

    public sealed class Tok
    {
        public TokKind Kind;
        public string Text;
        public Tok(TokKind kind, string text) { Kind = kind; Text = text; }
        public string Up => Kind == TokKind.Word ? Text.ToUpperInvariant() : null;
        public bool Is(string word) => Up == word;
        public override string ToString() => Text;
    }

    public static class Lexer
    {
        public static List<Tok> Tokenize(string sql)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && At(sql, i + 1) == '-') { while (i < sql.Length && sql[i] != '\n') i++; continue; }
                if (c == '/' && At(sql, i + 1) == '*') { int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal); i = end < 0 ? sql.Length : end + 2; continue; }
                if (c == '\'' || ((c == 'N' || c == 'n') && At(sql, i + 1) == '\''))
                {
                    if (c != '\'') i++;
                    var sb = new StringBuilder();
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == '\'') { if (At(sql, i + 1) == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(sql[i++]);
                    }
                    list.Add(new Tok(TokKind.Str, sb.ToString()));
                    continue;
                }
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    int end = sql.IndexOf(close, i + 1);
                    // A ]] inside brackets is not read as one escaped ] as in SQL Server; the name
                    // ends at the first ].
                    list.Add(new Tok(TokKind.Quoted, sql.Substring(i + 1, end - i - 1)));
                    i = end + 1;
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    int start = i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    string word = sql.Substring(start, i - start);
                    list.Add(new Tok(word[0] == '@' ? TokKind.Var : TokKind.Word, word));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(sql, i + 1))))
                {
                    int start = i;
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    list.Add(new Tok(TokKind.Num, sql.Substring(start, i - start)));
                    continue;
                }
                string two = i + 1 < sql.Length ? sql.Substring(i, 2) : "";
                if (two == "<>" || two == "<=" || two == ">=" || two == "!=") { list.Add(new Tok(TokKind.Op, two)); i += 2; continue; }
                list.Add(new Tok(TokKind.Op, c.ToString()));
                i++;
            }
            return list;
        }

        private static char At(string s, int i) => i < s.Length ? s[i] : '\0';
    }

    /// <summary>One statement of a batch: a plain statement, an IF with its branches, or a BEGIN ... END block.</summary>
    public sealed class Stmt
    {
        public List<Tok> Tokens;          // plain statement
        public List<Tok> Condition;       // IF
        public Stmt Then, Else;
        public List<Stmt> Block;          // BEGIN ... END
    }

    public sealed class BatchParser
    {
        private static readonly HashSet<string> Starters = new HashSet<string>
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "IF", "BEGIN", "END", "ELSE",
            "DECLARE", "SET", "PRINT", "RETURN", "EXEC", "EXECUTE", "TRUNCATE", "WITH"
        };

        private readonly List<Tok> _t;
        private int _i;

        public BatchParser(List<Tok> tokens) { _t = tokens; }

        public List<Stmt> ParseAll()
        {
            var list = new List<Stmt>();
            while (true)
            {
                SkipSemicolons();
                if (_i >= _t.Count) return list;
                list.Add(Parse());
            }
        }

        private void SkipSemicolons() { while (_i < _t.Count && _t[_i].Text == ";") _i++; }

        private Stmt Parse()
        {
            SkipSemicolons();
            Tok first = _t[_i];
            if (first.Is("IF"))
            {
                _i++;
                var cond = Collect(isCondition: true);
                var stmt = new Stmt { Condition = cond, Then = Parse() };
                SkipSemicolons();
                if (_i < _t.Count && _t[_i].Is("ELSE")) { _i++; stmt.Else = Parse(); }
                return stmt;
            }
            if (first.Is("BEGIN") && !(_i + 1 < _t.Count && (_t[_i + 1].Is("TRAN") || _t[_i + 1].Is("TRANSACTION"))))
            {
                _i++;
                var block = new List<Stmt>();
                while (true)
                {
                    SkipSemicolons();
                    if (_i >= _t.Count) break;
                    if (_t[_i].Is("END")) { _i++; break; }
                    block.Add(Parse());
                }
                return new Stmt { Block = block };
            }
            return new Stmt { Tokens = Collect(isCondition: false) };
        }

        /// <summary>Tokens up to the end of a statement (or an IF's condition) at depth 0.</summary>
        private List<Tok> Collect(bool isCondition)
        {
            var list = new List<Tok>();
            int depth = 0, cases = 0;
            string head = isCondition ? "IF" : _t[_i].Up;
            while (_i < _t.Count)
            {
                Tok t = _t[_i];
                if (t.Text == "(") depth++;
                else if (t.Text == ")") depth--;
                else if (depth == 0)
                {
                    if (t.Text == ";") break;
                    if (t.Is("CASE")) cases++;
                    else if (t.Is("END") && cases > 0) { cases--; list.Add(t); _i++; continue; }
                    else if (list.Count > 0 && t.Up != null && Starters.Contains(t.Up) && cases == 0)
                    {
                        Tok prev = list[list.Count - 1];
                        // Statements without semicolons are split at the Starters keywords, where
                        // SQL Server uses its full grammar; an unlisted keyword such as MERGE
                        // stays joined to the statement before it.
                        bool continues = (t.Is("SELECT") && ((head == "INSERT" && !list.Any(x => x.Is("VALUES"))) || prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT")) && !list.Any(x => x.Is("SELECT") && head == "INSERT"))
                            || (t.Is("SET") && head == "UPDATE")
                            || (t.Is("DROP") && head == "ALTER")
                            || (t.Is("DELETE") && prev.Is("ON"));
                        if (!continues) break;
                    }
                }
                list.Add(t);
                _i++;
            }
            return list;
        }
    }

    public static class Translator
    {
        /// <summary>
        /// TINYINT becomes smallint, which allows values outside SQL Server's 0 to 255, and
        /// DATETIME keeps whole milliseconds instead of SQL Server's 1/300-second steps.
        /// </summary>
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            { "NVARCHAR", "varchar" }, { "NCHAR", "char" }, { "DATETIME", "timestamp(3)" }, { "DATETIME2", "timestamp" },
            { "SMALLDATETIME", "timestamp(0)" }, { "BIT", "boolean" }, { "IMAGE", "bytea" }, { "VARBINARY", "bytea" },
            { "NTEXT", "text" }, { "TINYINT", "smallint" }, { "MONEY", "numeric(19,4)" }, { "FLOAT", "float8" },
            { "UNIQUEIDENTIFIER", "uuid" }
        };

        public static bool IsDdl(List<Tok> t) => t.Count > 0 && (t[0].Is("CREATE") || t[0].Is("ALTER") || t[0].Is("DROP"));

        public static string Translate(List<Tok> input)
        {
            var t = new List<Tok>(input);
            bool ddl = IsDdl(t);
            MoveTopToLimit(t);

            var sb = new StringBuilder();
            for (int i = 0; i < t.Count; i++)
            {
                Tok k = t[i];
                string text;
                switch (k.Kind)
                {
                    case TokKind.Str: text = "'" + k.Text.Replace("'", "''") + "'"; break;
                    case TokKind.Quoted:
                        text = k.Text.All(ch => ch < 128 && (char.IsLetterOrDigit(ch) || ch == '_')) ? k.Text : "\"" + k.Text.Replace("\"", "\"\"") + "\"";
                        break;
                    case TokKind.Word:
                        text = Word(t, ref i, ddl);
                        break;
                    default: text = k.Text; break;
                }
                if (sb.Length > 0 && !(text == "." || text == "," || text == ")" || (sb[sb.Length - 1] == '.') || (sb[sb.Length - 1] == '(')))
                    sb.Append(' ');
                sb.Append(text);
            }
            return sb.ToString();
        }

        private static string Word(List<Tok> t, ref int i, bool ddl)
        {
            Tok k = t[i];
            string up = k.Up;
            bool call = i + 1 < t.Count && t[i + 1].Text == "(";
            bool afterAs = i > 0 && t[i - 1].Is("AS");

            // LOCALTIMESTAMP gives PostgreSQL's transaction start time, whereas GETDATE gives the
            // time of each call.
            if (up == "GETDATE" && call) { i += 2; return "LOCALTIMESTAMP"; }
            // LIKE always becomes case-insensitive ILIKE, where SQL Server's LIKE follows the
            // collation.
            if (up == "LIKE") return "ILIKE";
            if (up == "ISNULL" && call)
            {
                var args = Arguments(t, i + 1);
                bool lazy = args.Count == 2 && args[1].Count == 1 && args[1][0].Kind == TokKind.Str && !(args[0].Count == 1 && args[0][0].Kind == TokKind.Str);
                // COALESCE takes its type from all its arguments, whereas SQL Server's ISNULL uses
                // the type of the first argument.
                return lazy ? "isnull_s" : "COALESCE";
            }
            if (up == "IDENTITY" && ddl)
            {
                if (call) i = Close(t, i + 1);
                return "GENERATED BY DEFAULT AS IDENTITY";
            }
            if (up == "OUTER" && i + 1 < t.Count && t[i + 1].Is("APPLY"))
            {
                int close = Close(t, i + 2);
                int alias = close + 1 < t.Count && t[close + 1].Is("AS") ? close + 2 : close + 1;
                t.Insert(alias + 1, new Tok(TokKind.Word, "ON TRUE"));
                i++;
                return "LEFT JOIN LATERAL";
            }
            if (up == "CROSS" && i + 1 < t.Count && t[i + 1].Is("APPLY")) { i++; return "CROSS JOIN LATERAL"; }
            if ((ddl || afterAs) && (up == "NVARCHAR" || up == "VARCHAR" || up == "VARBINARY") && call && t[i + 2].Is("MAX"))
            {
                i += 3;
                return up == "VARBINARY" ? "bytea" : "text";
            }
            if ((ddl || afterAs) && Types.TryGetValue(up, out string type))
            {
                if (type == "bytea" && call) i = Close(t, i + 1);
                return type;
            }
            return k.Text;
        }

        /// <summary>Index of the ')' that closes the '(' at open.</summary>
        private static int Close(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")" && --depth == 0) return i;
            }
            return t.Count - 1;
        }

        private static List<List<Tok>> Arguments(List<Tok> t, int open)
        {
            var args = new List<List<Tok>> { new List<Tok>() };
            int close = Close(t, open), depth = 0;
            for (int i = open + 1; i < close; i++)
            {
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")") depth--;
                if (depth == 0 && t[i].Text == ",") { args.Add(new List<Tok>()); continue; }
                args[args.Count - 1].Add(t[i]);
            }
            return args;
        }

        /// <summary>SELECT TOP n ... becomes SELECT ... LIMIT n at the end of that SELECT's scope.</summary>
        private static void MoveTopToLimit(List<Tok> t)
        {
            for (int s = t.Count - 1; s >= 0; s--)
            {
                if (!t[s].Is("SELECT")) continue;
                int at = s + 1;
                if (at < t.Count && t[at].Is("DISTINCT")) at++;
                // TOP is moved only after SELECT or SELECT DISTINCT, and only its count: a
                // following PERCENT or WITH TIES stays in place, though SQL Server reads them as
                // part of TOP.
                if (at >= t.Count || !t[at].Is("TOP")) continue;
                List<Tok> count;
                int after;
                if (t[at + 1].Text == "(") { int close = Close(t, at + 1); count = t.GetRange(at + 1, close - at); after = close + 1; }
                else { count = new List<Tok> { t[at + 1] }; after = at + 2; }
                t.RemoveRange(at, after - at);

                int depth = 0, end = t.Count;
                for (int i = s + 1; i < t.Count; i++)
                {
                    if (t[i].Text == "(") depth++;
                    else if (t[i].Text == ")") { if (depth == 0) { end = i; break; } depth--; }
                    else if (depth == 0 && (t[i].Text == ";" || t[i].Is("UNION"))) { end = i; break; }
                }
                t.Insert(end, new Tok(TokKind.Word, "LIMIT"));
                t.InsertRange(end + 1, count);
            }
        }
    }

    /// <summary>Runs a batch: IF conditions are asked of PostgreSQL, each plain statement is translated and run.</summary>
    public sealed class Interpreter
    {
        private readonly Database _db;
        private readonly NpgsqlConnection _pg;
        private readonly NpgsqlTransaction _tx;
        private readonly List<NpgsqlParameter> _parameters;
        private readonly List<Result> _results = new List<Result>();

        public Interpreter(Database db, NpgsqlConnection pg, NpgsqlTransaction tx, List<NpgsqlParameter> parameters)
        {
            _db = db; _pg = pg; _tx = tx; _parameters = parameters;
        }

        public List<Result> Run(string sql)
        {
            foreach (Stmt s in new BatchParser(Lexer.Tokenize(sql)).ParseAll())
                Run(s);
            return _results;
        }

        private void Run(Stmt s)
        {
            if (s.Block != null) { foreach (Stmt inner in s.Block) Run(inner); return; }
            if (s.Condition != null)
            {
                // The condition is run by PostgreSQL as SELECT CASE WHEN ... THEN 1 ELSE 0 END
                // after translation, so it must be valid there, while SQL Server evaluates IF
                // itself.
                var probe = new List<Tok> { new Tok(TokKind.Word, "SELECT"), new Tok(TokKind.Word, "CASE"), new Tok(TokKind.Word, "WHEN") };
                probe.AddRange(s.Condition);
                probe.AddRange(Lexer.Tokenize("THEN 1 ELSE 0 END"));
                Result r = Execute(probe);
                Stmt branch = Convert.ToInt32(r.Rows[0][0]) == 1 ? s.Then : s.Else;
                if (branch != null) Run(branch);
                return;
            }
            if (s.Tokens.Count == 0) return;
            _results.Add(Execute(s.Tokens));
            if (Translator.IsDdl(s.Tokens)) _db.LearnNames(s.Tokens);
        }

        private Result Execute(List<Tok> tokens)
        {
            var nulls = new HashSet<string>(_parameters.Where(p => p.Value == DBNull.Value).Select(p => "@" + p.ParameterName), StringComparer.OrdinalIgnoreCase);
            var values = new HashSet<string>(_parameters.Where(p => p.Value != DBNull.Value).Select(p => "@" + p.ParameterName), StringComparer.OrdinalIgnoreCase);
            // Null parameters are written into the SQL as NULL and not sent, so PostgreSQL gets no
            // type for them, unlike SQL Server, which keeps each parameter's declared type.
            List<Tok> statement = tokens.Select(t => t.Kind == TokKind.Var && nulls.Contains(t.Text) ? new Tok(TokKind.Word, "NULL") : t).ToList();
            // A parameter with a value is not NULL, so "@p IS [NOT] NULL" is answered here: a text
            // parameter goes untyped, and PostgreSQL can't type it from that test alone.
            for (int i = 0; i + 2 < statement.Count; i++)
            {
                if (statement[i].Kind != TokKind.Var || !values.Contains(statement[i].Text) || !statement[i + 1].Is("IS"))
                    continue;
                int end = statement[i + 2].Is("NOT") ? i + 3 : i + 2;
                if (end < statement.Count && statement[end].Is("NULL"))
                {
                    statement[i] = new Tok(TokKind.Word, end == i + 3 ? "TRUE" : "FALSE");
                    statement.RemoveRange(i + 1, end - i);
                }
            }
            string sql = Translator.Translate(statement);
            using (var cmd = new NpgsqlCommand(sql, _pg, _tx))
            {
                foreach (NpgsqlParameter p in _parameters.Where(p => p.Value != DBNull.Value))
                    cmd.Parameters.Add(p.Clone());
                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    var result = new Result();
                    if (reader.FieldCount > 0)
                    {
                        var names = _db.NamesFor(tokens);
                        result.Columns = Enumerable.Range(0, reader.FieldCount).Select(c => new Column
                        {
                            Name = _db.Spell(reader.GetName(c), names),
                            Type = reader.GetFieldType(c),
                            PgType = reader.GetDataTypeName(c)
                        }).ToList();
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            result.Rows.Add(row);
                        }
                        result.RowCount = result.Rows.Count;
                    }
                    else
                        result.RowCount = reader.RecordsAffected;
                    return result;
                }
            }
        }
    }
}
