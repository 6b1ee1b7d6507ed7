// Test stand-in for SQL Server (not the real product): T-SQL lexer, statement splitter and rewriter to SQLite.
using System.Text;

namespace SqlServerStub;

public class SqlErr : Exception
{
	public int Number;
	public SqlErr(string m, int n = 50000) : base(m) { Number = n; }
}

public class Tok
{
	// K: w word, q quoted identifier, s string, n number, x hex blob, v @var, g @@var, t #temp, o operator, r raw SQLite text
	public char K; public string T; public int S, E;
	public string U => T.ToUpperInvariant();
	public bool Is(params string[] w) => (K == 'w') && w.Any(x => string.Equals(T, x, StringComparison.OrdinalIgnoreCase));
	public bool Op(string o) => K == 'o' && T == o;
	public bool Name => K == 'w' || K == 'q';
	public Tok(char k, string t, int s = 0, int e = 0) { K = k; T = t; S = s; E = e; }
	public override string ToString() => K switch
	{
		'q' or 't' => "`" + T.Replace("`", "``") + "`",   // not "x": SQLite would read an unknown "x" as a string
		's' => "'" + T.Replace("'", "''") + "'",
		'x' => "X'" + T + "'",
		'v' => "@" + T.ToLowerInvariant(),
		_ => T
	};
}

/// <summary>A token or a bracketed group: ( ... ) or CASE ... END.</summary>
public class Node
{
	public Tok Tk; public Tok Open, Close; public List<Node> Kids;
	public bool IsGroup => Kids != null;
	public bool Paren => IsGroup && Open.Op("(");
	public bool Is(params string[] w) => Tk != null && Tk.Is(w);
	public bool Op(string o) => Tk != null && Tk.Op(o);
	public static Node L(Tok t) => new Node { Tk = t };
	public static Node Raw(string s) => new Node { Tk = new Tok('r', s) };
	public static Node Group(List<Node> kids) => new Node { Open = new Tok('o', "("), Close = new Tok('o', ")"), Kids = kids };
	public override string ToString() => Sql.Emit(new List<Node> { this });
}

public static class Sql
{
	// ---------------- lexer ----------------
	static bool IdStart(char c) => char.IsLetter(c) || c == '_';
	static bool IdPart(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#' || c == '@';
	public static List<Tok> Lex(string s)
	{
		var r = new List<Tok>(); int i = 0, n = s.Length;
		while (i < n)
		{
			char c = s[i];
			if (char.IsWhiteSpace(c)) { i++; continue; }
			int st = i;
			if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
			if (c == '/' && i + 1 < n && s[i + 1] == '*')
			{
				int depth = 0;
				while (i < n)
				{
					if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
					else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
					else i++;
				}
				continue;
			}
			if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
			if (c == '\'')
			{
				var sb = new StringBuilder(); i++;
				while (true)
				{
					if (i >= n) throw new SqlErr("Unclosed quotation mark after the character string '" + sb + "'.", 105);
					if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
					sb.Append(s[i++]);
				}
				r.Add(new Tok('s', sb.ToString(), st, i)); continue;
			}
			// Backtick-quoted names are read as identifiers here, but SQL Server has no backtick
			// quoting and reports a syntax error for them.
			if (c == '[' || c == '"' || c == '`')
			{
				char close = c == '[' ? ']' : c; var sb = new StringBuilder(); i++;
				while (true)
				{
					if (i >= n) throw new SqlErr("Unclosed quotation mark before the character string '" + sb + "'.", 105);
					if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
					sb.Append(s[i++]);
				}
				r.Add(new Tok('q', sb.ToString(), st, i)); continue;
			}
			if (c == '@' || c == '#')
			{
				int k = i + 1; while (k < n && (s[k] == '@' || s[k] == '#')) k++;
				int j = k; while (j < n && IdPart(s[j])) j++;
				if (j > k)
				{
					char kind = c == '#' ? 't' : (k - i >= 2 ? 'g' : 'v');
					r.Add(new Tok(kind, kind == 't' ? s.Substring(i, j - i) : s.Substring(k, j - k), st, j)); i = j; continue;
				}
			}
			if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
			{
				int j = i + 2; while (j < n && Uri.IsHexDigit(s[j])) j++;
				string hex = s.Substring(i + 2, j - i - 2); if (hex.Length % 2 == 1) hex = "0" + hex;
				r.Add(new Tok('x', hex, st, j)); i = j; continue;
			}
			if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
			{
				int j = i; while (j < n && (char.IsDigit(s[j]) || s[j] == '.')) j++;
				if (j < n && (s[j] == 'e' || s[j] == 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || ((s[j + 1] == '-' || s[j + 1] == '+') && j + 2 < n && char.IsDigit(s[j + 2]))))
				{ j += 2; while (j < n && char.IsDigit(s[j])) j++; }
				r.Add(new Tok('n', s.Substring(i, j - i), st, j)); i = j; continue;
			}
			if (IdStart(c))
			{
				int j = i; while (j < n && IdPart(s[j])) j++;
				r.Add(new Tok('w', s.Substring(i, j - i), st, j)); i = j; continue;
			}
			string two = i + 1 < n ? s.Substring(i, 2) : "";
			if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=" or "*=" or "/=" or "||" or "::")
			{ r.Add(new Tok('o', two, st, i + 2)); i += 2; continue; }
			r.Add(new Tok('o', c.ToString(), st, i + 1)); i++;
		}
		return r;
	}

	// ---------------- statement splitting ----------------
	static readonly HashSet<string> StartKw = new(StringComparer.OrdinalIgnoreCase) {
		"SELECT","INSERT","UPDATE","DELETE","DECLARE","SET","IF","ELSE","BEGIN","END","EXEC","EXECUTE","CREATE","ALTER","DROP",
		"TRUNCATE","WHILE","RETURN","PRINT","USE","COMMIT","ROLLBACK","WITH","MERGE","DISABLE","ENABLE","RAISERROR","THROW","BREAK","CONTINUE" };

	/// <summary>Splits a batch into statement token lists (IF/ELSE/BEGIN/END become their own pieces).</summary>
	public static List<List<Tok>> Split(List<Tok> toks)
	{
		var res = new List<List<Tok>>(); var cur = new List<Tok>();
		int depth = 0, caseDepth = 0; bool bodySeen = false, restIsBody = false;
		for (int i = 0; i < toks.Count; i++)
		{
			var t = toks[i];
			if (restIsBody) { cur.Add(t); continue; }
			if (t.Op(";") && depth == 0) { if (cur.Count > 0) res.Add(cur); cur = new List<Tok>(); bodySeen = false; continue; }
			if (depth == 0 && caseDepth == 0 && t.K == 'w' && StartKw.Contains(t.T) && cur.Count > 0 && IsBoundary(toks, i, cur, ref bodySeen))
			{ res.Add(cur); cur = new List<Tok>(); bodySeen = false; }
			if (depth == 0 && t.Is("VALUES")) bodySeen = true;   // INSERT ... VALUES (...) is complete; a following SELECT starts anew
			if (t.Op("(")) depth++;
			else if (t.Op(")")) depth--;
			else if (t.Is("CASE")) caseDepth++;
			else if (t.Is("END") && caseDepth > 0) caseDepth--;
			cur.Add(t);
			if (cur.Count >= 2 && cur[0].Is("CREATE", "ALTER") && (cur[^1].Is("PROC", "PROCEDURE", "FUNCTION", "TRIGGER", "VIEW")) && (cur.Count == 2 || cur.Count == 4 && cur[1].Is("OR")))
				restIsBody = true;
		}
		if (cur.Count > 0) res.Add(cur);
		return res;
	}

	static bool IsBoundary(List<Tok> toks, int i, List<Tok> cur, ref bool bodySeen)
	{
		var t = toks[i]; var first = cur[0]; var prev = cur[^1]; string w = t.U;
		switch (w)
		{
			case "SELECT":
				if (prev.Is("UNION", "ALL", "EXCEPT", "INTERSECT")) return false;
				if (first.Is("INSERT", "WITH") && !bodySeen) { bodySeen = true; return false; }
				if (first.Is("DECLARE") && cur.Any(x => x.Is("CURSOR"))) return false;
				return true;
			case "INSERT": case "UPDATE": case "DELETE": case "MERGE":
				if (prev.Is("ON", "FOR", "AFTER", "OF", "THEN") || prev.Op(",")) return false;
				if (first.Is("WITH") && !bodySeen) { bodySeen = true; return false; }
				return true;
			case "SET":
				if ((first.Is("UPDATE") || first.Is("WITH") && bodySeen) && !cur.Any(x => x.Is("SET"))) return false;
				if (first.Is("ALTER")) return false;
				return true;
			case "WITH":
				return i + 2 < toks.Count && toks[i + 1].Name && (toks[i + 2].Is("AS") || toks[i + 2].Op("(")) && !prev.Is("START", "RESTART");
			case "DROP":
				return !first.Is("ALTER");
			case "EXEC": case "EXECUTE":
				if (first.Is("INSERT") && !bodySeen) { bodySeen = true; return false; }
				return true;
			case "IF":
				return !(first.Is("DROP", "CREATE") && cur.Count <= 3);
		}
		return true;
	}

	// ---------------- tree ----------------
	public static List<Node> Tree(List<Tok> toks)
	{
		int i = 0; var r = TreeLevel(toks, ref i, null);
		if (i < toks.Count) throw new SqlErr("Incorrect syntax near ')'.", 102);
		return r;
	}
	static List<Node> TreeLevel(List<Tok> toks, ref int i, string closer)
	{
		var list = new List<Node>();
		while (i < toks.Count)
		{
			var t = toks[i];
			if (closer == ")" && t.Op(")")) return list;
			if (closer == "END" && t.Is("END")) return list;
			if (closer == null && t.Op(")")) return list;
			i++;
			if (t.Op("(") || t.Is("CASE"))
			{
				var kids = TreeLevel(toks, ref i, t.Op("(") ? ")" : "END");
				if (i >= toks.Count) throw new SqlErr(t.Op("(") ? "Incorrect syntax near '('." : "Incorrect syntax near the keyword 'CASE'.", 102);
				list.Add(new Node { Open = t, Kids = kids, Close = toks[i++] });
			}
			else list.Add(Node.L(t));
		}
		return list;
	}
	public static string Emit(List<Node> nodes)
	{
		var sb = new StringBuilder();
		void Rec(List<Node> l)
		{
			foreach (var n in l)
			{
				if (n.IsGroup) { sb.Append(n.Open).Append(' '); Rec(n.Kids); sb.Append(n.Close).Append(' '); }
				else sb.Append(n.Tk).Append(' ');
			}
		}
		Rec(nodes); return sb.ToString().TrimEnd();
	}
	public static List<List<Node>> SplitComma(List<Node> l)
	{
		var r = new List<List<Node>> { new() };
		foreach (var n in l) { if (n.Op(",")) r.Add(new()); else r[^1].Add(n); }
		return r;
	}

	// ---------------- rewriting T-SQL spellings to SQLite ----------------
	public class Ctx
	{
		public Func<string, object> SysVar;          // @@NAME -> value
		public Func<string, string> Catalog;         // catalog prefix -> schema name to use (null = same database)
		public HashSet<string> TableVars = new(StringComparer.OrdinalIgnoreCase);
		public Func<string, List<List<Node>>, Node> TableFunc;  // inline table-valued function call -> (its SELECT)
	}
	static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase) { "NOLOCK", "READUNCOMMITTED", "UPDLOCK", "ROWLOCK", "HOLDLOCK", "TABLOCK", "TABLOCKX", "PAGLOCK", "READPAST", "XLOCK", "NOWAIT", "INDEX", "READCOMMITTED", "SERIALIZABLE", "REPEATABLEREAD", "FORCESEEK" };
	static readonly HashSet<string> Kw = new(StringComparer.OrdinalIgnoreCase) {
		"SELECT","FROM","WHERE","AND","OR","NOT","AS","ON","JOIN","INNER","LEFT","RIGHT","OUTER","CROSS","FULL","WHEN","THEN","ELSE","END",
		"LIKE","IN","BETWEEN","IS","ORDER","GROUP","BY","HAVING","SET","VALUES","INTO","UNION","ALL","EXCEPT","INTERSECT","DISTINCT","TOP",
		"LIMIT","OFFSET","ESCAPE","DESC","ASC","RETURN","IF","EXISTS","INSERT","UPDATE","DELETE","WITH","DECLARE","EXEC","EXECUTE","PRINT",
		"BEGIN","WHILE","CASE","COLLATE","USING","APPLY","PARTITION","ROWS","FETCH","NEXT","ONLY","FOR","WHERE","GLOB","REGEXP","MATCH" };

	public static string Rewrite(List<Tok> toks, Ctx cx) => Emit(RewriteNodes(Tree(toks), cx, true));

	public static List<Node> RewriteNodes(List<Node> l, Ctx cx, bool top = false)
	{
		l = new List<Node>(l);
		// 1) token-level spellings
		for (int j = 0; j < l.Count; j++)
		{
			var n = l[j];
			Node At(int k) => k < l.Count ? l[k] : null;
			if (n.IsGroup) { n.Kids = RewriteNodes(n.Kids, cx); continue; }
			var t = n.Tk;
			// NEXT VALUE FOR [dbo.]name
			if (t.Is("NEXT") && At(j + 1)?.Is("VALUE") == true && At(j + 2)?.Is("FOR") == true)
			{
				int k = j + 3; if (At(k + 1)?.Op(".") == true) k += 2;
				var nm = At(k)?.Tk; if (nm == null || !nm.Name) throw new SqlErr("Incorrect syntax near 'FOR'.", 102);
				l.RemoveRange(j, k - j + 1); l.Insert(j, Node.Raw("nextval('" + nm.T.Replace("'", "''") + "')")); continue;
			}
			// catalog.dbo.name / catalog..name / dbo.name
			if (t.Name && At(j + 1)?.Op(".") == true)
			{
				bool dbo2 = At(j + 2)?.Tk?.Name == true && At(j + 2).Tk.T.Equals("dbo", StringComparison.OrdinalIgnoreCase) && At(j + 3)?.Op(".") == true;
				bool dotdot = At(j + 2)?.Op(".") == true;
				if ((dbo2 || dotdot) && At(dbo2 ? j + 4 : j + 3)?.Tk?.Name == true)
				{
					string schema = cx.Catalog?.Invoke(t.T);
					l.RemoveRange(j, dbo2 ? 4 : 3);
					if (schema != null) { l.Insert(j, Node.L(new Tok('q', schema))); l.Insert(j + 1, Node.L(new Tok('o', "."))); j++; }
					j--; continue;
				}
				if (t.T.Equals("dbo", StringComparison.OrdinalIgnoreCase) && At(j + 2)?.Tk?.Name == true) { l.RemoveRange(j, 2); j--; continue; }
				if (t.T.Equals("sys", StringComparison.OrdinalIgnoreCase) && At(j + 2)?.Tk?.Name == true)
				{ l[j] = Node.L(new Tok('w', "sys_" + At(j + 2).Tk.T.ToLowerInvariant())); l.RemoveRange(j + 1, 2); continue; }
			}
			if (t.K == 'g')
			{
				var v = cx.SysVar?.Invoke(t.U) ?? throw new SqlErr($"Must declare the scalar variable \"@@{t.T}\".", 137);
				l[j] = Node.Raw(Literal(v)); continue;
			}
			if (t.K == 'v' && cx.TableVars.Contains(t.T)) { l[j] = Node.L(new Tok('q', "@" + t.T.ToLowerInvariant())); continue; }
			if (t.Is("COLLATE") && At(j + 1)?.Tk?.Name == true)
			{
				// Only the "_CI" part of a collation name is looked at. A case-insensitive
				// collation becomes NOCASE. Any other collation is dropped, and the comparison
				// falls back to SQLite's default. Accent, width and kana settings in the name have
				// no effect, whereas SQL Server applies the whole collation.
				if (At(j + 1).Tk.U.Contains("_CI")) l[j + 1] = Node.L(new Tok('w', "NOCASE")); else { l.RemoveRange(j, 2); j--; }
				continue;
			}
			// Table hints are removed outright, so they change no locking or index choice. In SQL
			// Server they do.
			if (t.Is("WITH") && At(j + 1)?.Paren == true && At(j + 1).Kids.Count > 0 && At(j + 1).Kids[0].Tk is Tok h && Hints.Contains(h.T))
			{ l.RemoveRange(j, 2); j--; continue; }
			var g = At(j + 1);
			if (t.Name && g != null && g.Paren && cx.TableFunc?.Invoke(t.T, SplitComma(g.Kids)) is Node tf) { l[j] = tf; l.RemoveAt(j + 1); continue; }
			if (t.K == 'w' && g != null && g.Paren)
			{
				switch (t.U)
				{
					case "ISNULL": l[j] = Node.Raw("IFNULL"); break;
					case "LEFT": l[j] = Node.Raw("tsql_left"); break;
					case "RIGHT": l[j] = Node.Raw("tsql_right"); break;
					case "CONVERT": case "TRY_CONVERT": case "CAST": case "TRY_CAST":
						{
							List<Node> expr, type; Node style = null;
							if (t.U.EndsWith("CAST"))
							{
								int a = g.Kids.FindLastIndex(x => x.Is("AS"));
								if (a < 0) throw new SqlErr("Incorrect syntax near 'CAST'.", 102);
								expr = g.Kids.GetRange(0, a); type = g.Kids.GetRange(a + 1, g.Kids.Count - a - 1);
							}
							else
							{
								var parts = SplitComma(g.Kids);
								if (parts.Count < 2) throw new SqlErr("Incorrect syntax near 'CONVERT'.", 102);
								type = parts[0]; expr = parts[1]; if (parts.Count > 2) style = Node.Group(parts[2]);
							}
							if (style != null) expr = new List<Node> { Node.Raw("tsql_style"), Node.Group(new List<Node>(expr) { Node.L(new Tok('o', ",")), style }) };
							var tw = type.Count > 0 ? type[0].Tk : null;
							if (tw != null && tw.Is("NVARCHAR", "VARCHAR", "NCHAR", "CHAR") && type.Count == 2 && type[1].Paren && type[1].Kids.Count == 1 && type[1].Kids[0].Tk?.K == 'n')
							{
								l[j] = Node.Raw("tsql_str");
								g.Kids = new List<Node>(expr) { Node.L(new Tok('o', ",")), type[1].Kids[0], Node.L(new Tok('o', ",")), Node.Raw(tw.Is("NCHAR", "CHAR") ? "1" : "0") };
							}
							else if (tw != null && tw.Is("DATE") && type.Count == 1) { l[j] = Node.Raw("tsql_todate"); g.Kids = expr; }
							else if (tw != null && tw.Is("DECIMAL", "NUMERIC") && type.Count == 2 && type[1].Paren && type[1].Kids.Count == 3)
							{   // CAST(x AS DECIMAL(p,s)) rounds to s digits
								// The value goes through a double and is rounded to the scale. The
								// precision is never checked, so a value too large for
								// DECIMAL(p,s) passes through here. SQL Server raises an
								// arithmetic overflow error for it.
								l[j] = Node.Raw("round"); var inner = new List<Node>(expr) { Node.L(new Tok('w', "AS")), Node.L(new Tok('w', "REAL")) };
								g.Kids = new List<Node> { Node.Raw("CAST"), Node.Group(inner), Node.L(new Tok('o', ",")), type[1].Kids[2] };
							}
							else { l[j] = Node.Raw("CAST"); g.Kids = new List<Node>(expr) { Node.L(new Tok('w', "AS")) }; g.Kids.AddRange(type); }
							break;
						}
					case "DATEADD": case "DATEDIFF": case "DATEPART": case "DATENAME": case "DATEDIFF_BIG":
						if (g.Kids.Count > 0 && g.Kids[0].Tk?.K == 'w') g.Kids[0] = Node.L(new Tok('s', g.Kids[0].Tk.T));
						break;
					case "NVARCHAR": case "VARCHAR": case "VARBINARY": case "NCHAR": case "CHAR": case "BINARY":
						if (g.Kids.Count == 1 && g.Kids[0].Is("MAX")) l.RemoveAt(j + 1);
						break;
				}
			}
		}
		// 2) TOP n -> LIMIT n ; OFFSET/FETCH -> LIMIT/OFFSET ; FOR XML PATH('') -> group_concat
		string limit = null;
		for (int j = 0; j < l.Count; j++)
		{
			if (!l[j].Is("SELECT")) continue;
			int k = j + 1; if (k < l.Count && l[k].Is("DISTINCT", "ALL")) k++;
			if (k < l.Count && l[k].Is("TOP") && k + 1 < l.Count)
			{
				limit = Emit(new List<Node> { l[k + 1] }); int cnt = 2;
				// SQL Server accepts TOP ... PERCENT, but here it always raises an error.
				if (k + cnt < l.Count && l[k + cnt].Is("PERCENT")) throw new SqlErr("TOP ... PERCENT is not supported by this stand-in.");
				// WITH TIES is dropped, so rows that tie with the last one are not added to the
				// result as SQL Server would add them.
				if (k + cnt + 1 < l.Count && l[k + cnt].Is("WITH") && l[k + cnt + 1].Is("TIES")) cnt += 2;
				l.RemoveRange(k, cnt);
			}
		}
		for (int j = 0; j + 2 < l.Count; j++)
			if (l[j].Is("OFFSET") && l[j + 2].Is("ROWS", "ROW"))
			{
				string off = Emit(new List<Node> { l[j + 1] }), lim = "-1"; int end = j + 3;
				if (end + 4 < l.Count && l[end].Is("FETCH")) { lim = Emit(new List<Node> { l[end + 2] }); end += 5; }
				l.RemoveRange(j, Math.Min(end, l.Count) - j); l.Insert(j, Node.Raw($"LIMIT {lim} OFFSET {off}")); break;
			}
		int fx = l.FindIndex(n => n.Is("FOR"));
		if (fx > 0 && fx + 2 < l.Count && l[fx + 1].Is("XML") && l[fx + 2].Is("PATH"))
		{
			l.RemoveRange(fx, l.Count - fx);
			int sel = l.FindIndex(n => n.Is("SELECT")), from = l.FindIndex(n => n.Is("FROM"));
			if (from < 0) from = l.Count;
			var items = l.GetRange(sel + 1, from - sel - 1);
			l.RemoveRange(sel + 1, from - sel - 1);
			l.Insert(sel + 1, Node.Raw("group_concat(" + Emit(AddRewrite(items)) + ", '')"));
		}
		// 3) '+' -> tsql_add(a,b) (T-SQL '+' concatenates strings)
		l = AddRewrite(l);
		if (limit != null) l.Add(Node.Raw("LIMIT " + limit));
		return l;
	}

	static bool Operand(Node n) => n.IsGroup || n.Tk.K != 'o' && !(n.Tk.K == 'w' && Kw.Contains(n.Tk.T)) || n.Op(".") || n.Op("*") || n.Op("/") || n.Op("%") || n.Op("+") || n.Op("-") || n.Op("&") || n.Op("|") || n.Op("^") || n.Op("~") || n.Is("OVER") || n.Is("NULL");
	static bool EndsOperand(Node n) => n.IsGroup || n.Tk.K != 'o' && !(n.Tk.K == 'w' && Kw.Contains(n.Tk.T) && !n.Is("NULL"));
	static List<Node> AddRewrite(List<Node> l)
	{
		if (!l.Any(n => n.Op("+"))) return l;
		var res = new List<Node>(); int i = 0;
		while (i < l.Count)
		{
			if (!Operand(l[i]) || l[i].Is("OVER")) { res.Add(l[i++]); continue; }
			int s = i; i++;
			while (i < l.Count && Operand(l[i]))
			{   // two operands in a row without an operator: the second is an alias (a call or OVER(...) continues)
				bool call = l[i].Paren && (l[i - 1].Tk != null && (l[i - 1].Tk.K is 'w' or 'r') || l[i - 1].Is("OVER"));
				if (EndsOperand(l[i - 1]) && !l[i - 1].Is("OVER") && !call && !l[i].Is("OVER") && (l[i].IsGroup || l[i].Tk.K != 'o')) break;
				i++;
			}
			var seg = l.GetRange(s, i - s);
			// split the segment into additive terms
			var terms = new List<List<Node>> { new() }; var ops = new List<string>();
			for (int k = 0; k < seg.Count; k++)
			{
				var n = seg[k];
				if ((n.Op("+") || n.Op("-")) && terms[^1].Count > 0 && EndsOperand(terms[^1][^1]) && !(terms[^1][^1].Tk?.Is("OVER") ?? false))
				{ ops.Add(n.Tk.T); terms.Add(new()); }
				else terms[^1].Add(n);
			}
			if (!ops.Contains("+") || terms.Any(t => t.Count == 0)) { res.AddRange(seg); continue; }
			string acc = Emit(terms[0]);
			for (int k = 0; k < ops.Count; k++)
				acc = ops[k] == "+" ? $"tsql_add({acc}, {Emit(terms[k + 1])})" : $"({acc} - {Emit(terms[k + 1])})";
			res.Add(Node.Raw(acc));
		}
		return res;
	}

	public static string Literal(object v) => v switch
	{
		null or DBNull => "NULL",
		string s => "'" + s.Replace("'", "''") + "'",
		bool b => b ? "1" : "0",
		byte[] b => "X'" + Convert.ToHexString(b) + "'",
		DateTime d => "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff") + "'",
		double d => d.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
		IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
		_ => "'" + v.ToString().Replace("'", "''") + "'"
	};
}
