// Part of the SQL Server stand-in (stubs/SqlServer): rewrites the T-SQL the site sends into MariaDB SQL.
// Works by rule over tokens (string literals kept whole), one parenthesis level at a time:
// [names] and "names" -> `names`; schemas dbo/samabco/bravavex dropped; TOP n -> LIMIT n; isnull, getdate, len,
// DATEDIFF(day), DATEADD, CONVERT with styles 103 and 120; string + -> CONCAT; date +/- days -> INTERVAL;
// LIKE classes [_] [-]; N'..' -> '..'; date literals as SQL Server (us_english) reads them;
// a batch that is only a procedure name and SELECT * FROM tvf(args) -> CALL.
// Backslashes in literals are doubled: MariaDB must run without NO_BACKSLASH_ESCAPES.
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
    public static class TSqlRewriter
    {
        enum K { Ws, Str, Name, Num, Var, Op, Group, Call }

        class Item
        {
            public K Kind; public string Text, Raw, Fn; public bool Dropped;
            public Item(K kind, string text, string fn = null) { Kind = kind; Text = Raw = text; Fn = fn; }
        }

        const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        static readonly HashSet<string> Schemas = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dbo", "samabco", "bravavex" };
        static readonly HashSet<string> Funcs = new HashSet<string> { "isnull", "getdate", "len", "datediff", "dateadd", "convert" };
        // plain names in T-SQL that MariaDB reserves (tbl_mst_location has int2, int3, int4): quoted
        static readonly Regex Reserved = new Regex(@"^int[234]$", I);
        static readonly Regex ProcOnly = new Regex(@"^\s*((?:\[[^\]]+\]|[\w#]+)(?:\s*\.\s*(?:\[[^\]]+\]|\w+))*)\s*;?\s*$", I);
        static readonly Regex Tvf = new Regex(@"^\s*select\s+\*\s+from\s+([\w`]+)\s*\((.*)\)\s*;?\s*$", I);
        static readonly Regex UsDate = new Regex(@"^(\d{1,2})/(\d{1,2})/(\d{4})(?:\s+(\d{1,2}):(\d{2})(?::(\d{2}))?\s*([AP]M)?)?$", I);
        static readonly Regex IsoDate = new Regex(@"^(\d{4}-\d{2}-\d{2})[T ](\d{2}:\d{2}(?::\d{2}(?:\.\d+)?)?)Z?$", I);
        static readonly Dictionary<string, string> Styles = new Dictionary<string, string> { ["103"] = "%d/%m/%Y", ["120"] = "%Y-%m-%d %H:%i:%s" };
        static readonly Dictionary<string, string> Units = new Dictionary<string, string> { ["mm"] = "MONTH" };

        public static string Rewrite(string tsql)
        {
            if (string.IsNullOrWhiteSpace(tsql)) return tsql;
            var m = ProcOnly.Match(tsql);
            if (m.Success && !Regex.IsMatch(m.Groups[1].Value, @"^(commit|rollback|begin|end|return|select)$", I))
                return "CALL " + Translate(m.Groups[1].Value) + "()";
            var sql = Translate(tsql);
            m = Tvf.Match(sql);
            return m.Success ? "CALL " + m.Groups[1].Value + "(" + m.Groups[2].Value + ")" : sql;
        }

        static string Translate(string tsql)
        {
            var t = Tokens(tsql); var all = new List<Item>(); int i = 0;
            while (i < t.Count) { all.AddRange(Level(t, ref i, out bool closed)); if (closed) all.Add(t[i - 1]); }
            return Join(all);
        }

        static List<Item> Tokens(string s)
        {
            var r = new List<Item>(); int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i]; int j = i + 1;
                if (char.IsWhiteSpace(c)) { while (j < n && char.IsWhiteSpace(s[j])) j++; r.Add(new Item(K.Ws, s.Substring(i, j - i))); }
                else if (c == '-' && j < n && s[j] == '-') { while (j < n && s[j] != '\n') j++; r.Add(new Item(K.Ws, " ")); }
                else if (c == '/' && j < n && s[j] == '*') { j = s.IndexOf("*/", j + 1); j = j < 0 ? n : j + 2; r.Add(new Item(K.Ws, " ")); }
                else if (c == '\'' || (c == 'N' || c == 'n') && j < n && s[j] == '\'')
                {   // N'..' loses its N; '' stays; a backslash is doubled (it is plain text in T-SQL)
                    if (c != '\'') j++;
                    var sb = new StringBuilder("'");
                    for (; j < n; j++)
                        if (s[j] == '\'') { if (j + 1 < n && s[j + 1] == '\'') { sb.Append("''"); j++; } else { j++; break; } }
                        else sb.Append(s[j] == '\\' ? "\\\\" : s[j].ToString());
                    r.Add(new Item(K.Str, sb.Append('\'').ToString()));
                }
                else if (c == '[' || c == '"' || c == '`' || char.IsLetter(c) || c == '_' || c == '#')
                {   // a name: parts joined by dots, quoted parts in backticks, a known schema part dropped
                    var parts = new List<string>(); j = i;
                    while (true)
                    {
                        if ("[\"`".IndexOf(s[j]) >= 0)
                        {
                            int e = s.IndexOf(s[j] == '[' ? ']' : s[j], j + 1); if (e < 0) e = n;
                            parts.Add("`" + s.Substring(j + 1, e - j - 1) + "`"); j = Math.Min(e + 1, n);
                        }
                        else if (s[j] == '*') parts.Add(s[j++].ToString());
                        else { int k = j; while (j < n && (char.IsLetterOrDigit(s[j]) || "_#$".IndexOf(s[j]) >= 0)) j++; var w = s.Substring(k, j - k); parts.Add(Reserved.IsMatch(w) ? "`" + w + "`" : w); }
                        if (j + 1 < n && s[j] == '.' && (char.IsLetter(s[j + 1]) || "_[\"`*".IndexOf(s[j + 1]) >= 0)) j++; else break;
                    }
                    bool drop = parts.Count > 1 && Schemas.Contains(parts[0].Trim('`'));
                    r.Add(new Item(K.Name, string.Join(".", parts.Skip(drop ? 1 : 0))) { Dropped = drop });
                }
                else if (char.IsDigit(c) || c == '.' && j < n && char.IsDigit(s[j]))
                { while (j < n && (char.IsDigit(s[j]) || s[j] == '.')) j++; r.Add(new Item(K.Num, s.Substring(i, j - i))); }
                else if (c == '@') { while (j < n && (char.IsLetterOrDigit(s[j]) || "_@#$".IndexOf(s[j]) >= 0)) j++; r.Add(new Item(K.Var, s.Substring(i, j - i))); }
                else
                {
                    if (j < n && Array.IndexOf(new[] { "<=", ">=", "<>", "!=", "+=", "-=", "*=", "/=" }, s.Substring(i, 2)) >= 0) j++;
                    r.Add(new Item(K.Op, s.Substring(i, j - i)));
                }
                i = j;
            }
            return r;
        }

        // One parenthesis level: inner levels become Group or Call items, then the level's own rules run.
        static List<Item> Level(List<Item> t, ref int i, out bool closed)
        {
            var r = new List<Item>(); closed = false;
            while (i < t.Count)
            {
                var x = t[i++];
                if (x.Kind == K.Op && x.Text == ")") { closed = true; break; }
                if (x.Kind != K.Op || x.Text != "(") { r.Add(x); continue; }
                var inner = Level(t, ref i, out _);
                int p = r.Count - 1; bool ws = p >= 0 && r[p].Kind == K.Ws; if (ws) p--;
                string fn = p >= 0 && r[p].Kind == K.Name ? r[p].Text.Trim('`').ToLowerInvariant() : null;
                if (fn != null && (!ws || Funcs.Contains(fn) || r[p].Dropped))
                {
                    var name = r[p].Text; r.RemoveRange(p, r.Count - p);
                    r.Add(Call(name, fn, inner));
                }
                else r.Add(new Item(K.Group, "(" + Join(inner) + ")"));
            }
            return Rules(r);
        }

        static Item Call(string name, string fn, List<Item> inner)
        {
            var a = new List<List<Item>> { new List<Item>() };
            foreach (var x in inner) if (x.Kind == K.Op && x.Text == ",") a.Add(new List<Item>()); else a[a.Count - 1].Add(x);
            string A(int k) => k < a.Count ? Join(a[k]).Trim() : "";
            string Unit() => Units.TryGetValue(A(0).ToLowerInvariant(), out var u) ? u : A(0).ToUpperInvariant();
            string all = Join(inner), text = null;
            switch (fn)
            {
                case "isnull": text = "IFNULL(" + all + ")"; break;
                case "getdate": text = "NOW()"; break;
                case "len": text = "CHAR_LENGTH(RTRIM(" + all + "))"; break;   // LEN ignores trailing blanks
                case "datediff": text = $"DATEDIFF({A(2)}, {A(1)})"; break;   // day boundaries crossed, the only unit used
                // Only mm is mapped. Any other DATEADD unit is passed on upper-cased, so a T-SQL
                // abbreviation such as dd or yy reaches MariaDB as DD or YY, which are not MariaDB
                // interval units.
                case "dateadd": text = $"DATE_ADD({A(2)}, INTERVAL {A(1)} {Unit()})"; break;
                case "convert":
                    // Only styles 103 and 120 are translated. A CONVERT without a style, or with
                    // another style, is passed on unchanged as convert(type, value), while
                    // MariaDB's CONVERT takes the value first and the type second.
                    if (a.Count > 2 && Styles.TryGetValue(A(2), out var f))
                    {
                        var c = Regex.Match(A(0), @"^n?(var)?char\b\s*(\(\s*(\d+)\s*\))?", I);
                        var lit = a[1].Where(x => x.Kind != K.Ws).ToList();   // the literal as written, not as a date literal
                        if (!c.Success) text = $"STR_TO_DATE({(lit.Count == 1 ? lit[0].Raw : A(1))}, '{f}')";
                        else text = c.Groups[3].Success ? $"LEFT(DATE_FORMAT({A(1)}, '{f}'), {c.Groups[3]})" : $"DATE_FORMAT({A(1)}, '{f}')";
                    }
                    break;
            }
            return new Item(K.Call, text ?? name + "(" + all + ")", fn);
        }

        static int Prev(List<Item> r, int i) { do i--; while (i >= 0 && r[i].Kind == K.Ws); return i; }
        static int Next(List<Item> r, int i) { do i++; while (i < r.Count && r[i].Kind == K.Ws); return i; }
        static bool Is(List<Item> r, int i, string pattern) => i >= 0 && i < r.Count && r[i].Kind != K.Str && Regex.IsMatch(r[i].Text, "^(" + pattern + ")$", I);
        static string Join(IEnumerable<Item> items) => string.Concat(items.Select(x => x.Text));

        // The rules of one level (a statement, or what stands inside one pair of parentheses).
        static List<Item> Rules(List<Item> r)
        {
            for (int i = 0; i < r.Count; i++)
            {
                var x = r[i]; int p = Prev(r, i), q = Next(r, i);
                // A literal right after LIKE only has its one-character classes rewritten. A class
                // of several characters, such as [a-c], stays as written, and MariaDB's LIKE,
                // which has no bracket classes, matches it as plain text, unlike SQL Server.
                if (x.Kind == K.Str)
                    x.Text = Is(r, p, "like") ? LikeClasses(x.Text) : DateLiteral(x.Text);
                else if (Is(r, i, "top") && Is(r, p, "select|distinct|all") && q < r.Count && (r[q].Kind == K.Num || r[q].Kind == K.Group || r[q].Kind == K.Var))
                {   // TOP n -> LIMIT n at the end of this SELECT (before UNION, ';' or the level's end)
                    // Only the count moves into LIMIT. A PERCENT or WITH TIES after it stays where
                    // it was and is not translated, whereas in SQL Server those words change how
                    // many rows come back.
                    var n = r[q].Text.Trim('(', ')', ' ');
                    r.RemoveRange(i, q - i + 1);
                    int e = i; while (e < r.Count && !Is(r, e, ";|union|except|intersect")) e++;
                    while (e > i && r[e - 1].Kind == K.Ws) e--;
                    r.Insert(e, new Item(K.Op, " LIMIT " + n));
                    i--;
                }
                else if (Is(r, i, @"\+|-") && p >= 0 && q < r.Count && IsDate(r[p]) && (r[q].Kind == K.Num || r[q].Kind == K.Group))
                    r[q] = new Item(K.Group, "INTERVAL " + r[q].Text + " DAY");   // datetime +/- n means n days
            }
            for (int i = 0; i < r.Count; i++)
            {   // a + chain with a string literal in it is string concatenation
                if (!Operand(r[i])) continue;
                var ops = new List<int> { i };
                for (int o = Next(r, i); Is(r, o, @"\+") && Next(r, o) < r.Count && Operand(r[Next(r, o)]); o = Next(r, ops.Last()))
                    ops.Add(Next(r, o));
                // Only chains with a string literal in them become CONCAT. A + between two string
                // columns or variables stays +, which MariaDB treats as numeric addition rather
                // than joining the strings as SQL Server does.
                if (ops.Count < 2 || !ops.Any(k => r[k].Kind == K.Str)) continue;
                var concat = new Item(K.Call, "CONCAT(" + string.Join(", ", ops.Select(k => r[k].Text)) + ")", "concat");
                r.RemoveRange(i, ops.Last() - i + 1); r.Insert(i, concat);
            }
            return r;
        }

        static bool Operand(Item x) => x.Kind == K.Str || x.Kind == K.Num || x.Kind == K.Var || x.Kind == K.Call || x.Kind == K.Group ||
            x.Kind == K.Name && !Regex.IsMatch(x.Text, "^(end|select|where|and|or|like|then|else|when|case|in|is|on|as|by)$", I);

        static bool IsDate(Item x) => x.Kind == K.Call && Regex.IsMatch(x.Fn, "^(getdate|now|udf_getdate)$") ||
            x.Kind == K.Name && Regex.IsMatch(x.Text, @"(^|[._`])dt`?$|_dt`?$|date`?$", I);

        // LIKE classes of one character: [_] and [%] become escaped, [-] and others the plain character.
        static string LikeClasses(string lit) =>
            Regex.Replace(lit, @"\[([^\]])\]", m => m.Groups[1].Value == "_" || m.Groups[1].Value == "%" ? "\\\\" + m.Groups[1].Value : m.Groups[1].Value);

        // 'M/d/yyyy[ h:mm[:ss][ AM]]' (us_english) and ISO 'yyyy-MM-ddTHH:mm:ss[Z]' ("u" format) -> 'yyyy-MM-dd HH:mm:ss'.
        static string DateLiteral(string lit)
        {
            var v = lit.Substring(1, lit.Length - 2);
            var m = UsDate.Match(v);
            if (m.Success)
            {
                var s = $"{m.Groups[3].Value}-{int.Parse(m.Groups[1].Value):00}-{int.Parse(m.Groups[2].Value):00}";
                if (m.Groups[4].Success)
                {
                    int h = int.Parse(m.Groups[4].Value);
                    if (m.Groups[7].Success) h = h % 12 + (m.Groups[7].Value.ToUpperInvariant() == "PM" ? 12 : 0);
                    s += $" {h:00}:{m.Groups[5].Value}:{(m.Groups[6].Success ? m.Groups[6].Value : "00")}";
                }
                return "'" + s + "'";
            }
            m = IsoDate.Match(v);
            return m.Success ? $"'{m.Groups[1].Value} {m.Groups[2].Value}'" : lit;
        }
    }
}
