// Test stand-in for SQL Server (not the real product): DDL, procedures, sequences, catalog views and SQLite access.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using SQLitePCL;

namespace SqlServerStub;

public class Arg { public string Name; public object Value; public bool Output, IsDefault; public object Result; public string Var; }

public partial class Engine
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	// ---------------- CREATE / ALTER ----------------
	void CreateAlter(Simple x)
	{
		var t = x.T; bool alter = t[0].Is("ALTER"), orAlter = false; int k = 1;
		if (t.Count > 3 && t[1].Is("OR") && t[2].Is("ALTER")) { orAlter = true; k = 3; }
		if (k >= t.Count) throw new SqlErr("Incorrect syntax near '" + t[0].T + "'.", 102);
		switch (t[k].U)
		{
			case "PROC": case "PROCEDURE": case "FUNCTION": case "TRIGGER": DefineModule(x, alter, orAlter, k); return;
			case "VIEW":
				{
					string nm = NameAt(t, k + 1, out _);
					if (alter || orAlter) TryExec($"DROP VIEW IF EXISTS \"{nm}\"");
					var l = new List<Tok>(t); l.RemoveRange(0, k); l.Insert(0, new Tok('w', "CREATE"));
					Generic(l, false); Done(null); return;
				}
			case "SEQUENCE": Sequence(t, alter, k + 1); return;
			case "DATABASE": if (alter) break; CreateDatabase(t); return;
			case "TABLE": if (alter) AlterTable(t); else CreateTable(t); return;
			case "INDEX": case "UNIQUE": case "CLUSTERED": case "NONCLUSTERED":
				if (alter) break;
				{
					var l = Sql.Tree(t); l.RemoveAll(n => n.Is("CLUSTERED", "NONCLUSTERED"));
					int on = l.FindIndex(n => n.Is("ON"));
					int cut = on < 0 ? -1 : l.FindIndex(on, n => n.Paren);
					// Everything after the column list that follows ON is cut, so INCLUDE columns,
					// a filtered-index WHERE clause and WITH or ON filegroup options are dropped.
					// A UNIQUE index with a WHERE filter therefore applies to every row, unlike
					// SQL Server, which enforces uniqueness only on the rows that match the
					// filter.
					if (cut > 0 && cut + 1 < l.Count) l.RemoveRange(cut + 1, l.Count - cut - 1);
					RunSql(Sql.Emit(Sql.RewriteNodes(l, Cx(), true)), false, "CREATE"); Done(null); return;
				}
		}
		throw new SqlErr($"{t[0].U} {t[k].U} is not supported by this SQL Server stand-in.", 50000);
	}

	static string NameAt(List<Tok> t, int k, out int next)
	{
		if (k >= t.Count) throw new SqlErr("Incorrect syntax: object name expected.", 102);
		string name = t[k].T; k++;
		while (k + 1 < t.Count && t[k].Op(".") && (t[k + 1].Name || t[k + 1].K == 't')) { name = t[k + 1].T; k += 2; }
		next = k; return name;
	}

	class Module { public string Name, Kind, Body, Parent; public List<(string Name, string Type, List<Tok> Default, bool Output)> Params = new(); }

	static Module ParseModule(string def)
	{
		var t = Sql.Lex(def); int k = 1;
		if (t[1].Is("OR")) k = 3;
		var m = new Module { Kind = t[k].U };
		m.Name = NameAt(t, k + 1, out k);
		if (m.Kind == "TRIGGER")
		{
			if (k < t.Count && t[k].Is("ON")) m.Parent = NameAt(t, k + 1, out k);
			int a = t.FindIndex(k, x => x.Is("AS"));
			if (a < 0) throw new SqlErr("Incorrect syntax near the keyword 'TRIGGER'.", 156);
			m.Body = a + 1 < t.Count ? def.Substring(t[a + 1].S) : ""; return m;
		}
		List<Tok> ps = new();
		if (k < t.Count && t[k].Op("("))
		{
			int d = 0, s = k;
			for (; k < t.Count; k++) { if (t[k].Op("(")) d++; else if (t[k].Op(")") && --d == 0) break; }
			ps = t.GetRange(s + 1, k - s - 1); k++;
		}
		else
		{
			int s = k, d = 0;
			for (; k < t.Count; k++)
			{
				if (t[k].Op("(")) d++; else if (t[k].Op(")")) d--;
				if (d == 0 && (t[k].Is("AS") && t[k - 1].K != 'v' || t[k].Is("WITH", "RETURNS"))) break;
			}
			ps = t.GetRange(s, k - s);
		}
		if (ps.Count > 0)
			foreach (var p in Sql.SplitComma(Sql.Tree(ps)))
			{
				if (p.Count == 0 || p[0].Tk?.K != 'v') throw new SqlErr("Incorrect syntax in parameter list of '" + m.Name + "'.", 102);
				int i = 1; if (i < p.Count && p[i].Is("AS")) i++;
				int eq = p.FindIndex(n => n.Op("="));
				bool output = p.Any(n => n.Is("OUTPUT", "OUT"));
				var tail = p.Where(n => !n.Is("OUTPUT", "OUT", "READONLY")).ToList();
				var defTokens = eq < 0 ? null : Sql.Lex(Sql.Emit(tail.GetRange(eq + 1, tail.Count - eq - 1)));
				m.Params.Add((p[0].Tk.T, Sql.Emit(tail.GetRange(i, (eq < 0 ? tail.Count : eq) - i)), defTokens, output));
			}
		if (k < t.Count && t[k].Is("RETURNS"))
		{
			if (k + 1 < t.Count && (t[k + 1].Is("TABLE") || t[k + 2 < t.Count ? k + 2 : k].Is("TABLE"))) m.Kind = "TVF";
			while (k < t.Count && !t[k].Is("AS")) { if (t[k].Op("(")) { int d = 0; for (; k < t.Count; k++) { if (t[k].Op("(")) d++; else if (t[k].Op(")") && --d == 0) break; } } k++; }
		}
		if (k < t.Count && t[k].Is("WITH")) while (k < t.Count && !t[k].Is("AS")) k++;
		if (k >= t.Count || !t[k].Is("AS")) throw new SqlErr($"Incorrect syntax near '{m.Name}': AS expected.", 102);
		m.Body = k + 1 < t.Count ? def.Substring(t[k + 1].S) : "";
		return m;
	}

	void DefineModule(Simple x, bool alter, bool orAlter, int k)
	{
		string def = x.Src.Trim();
		int kw = x.T[k].S - x.T[0].S;
		def = "CREATE " + def.Substring(kw);   // stored text always starts with CREATE, as SQL Server keeps it
		var m = ParseModule(def);
		if (m.Kind != "TRIGGER" && m.Kind != "TVF") { var ch = Sql.Split(Sql.Lex(m.Body)); int i = 0; while (i < ch.Count) Parse(ch, ref i, m.Body); }
		string type = m.Kind switch { "TRIGGER" => "TR", "FUNCTION" => "FN", "TVF" => "TF", _ => "P" };
		if (type == "TR" && (m.Parent == null || Scalar($"SELECT 1 FROM sqlite_master WHERE name={Sql.Literal(m.Parent)} COLLATE NOCASE") == null))
			throw new SqlErr($"Invalid object name '{m.Parent}'.", 208);
		bool exists = Scalar($"SELECT 1 FROM __objects WHERE name={Sql.Literal(m.Name)}") != null;
		if (exists && !alter && !orAlter) throw new SqlErr($"There is already an object named '{m.Name}' in the database.", 2714);
		if (!exists && alter && !orAlter) throw new SqlErr($"Cannot alter '{m.Name}' because it does not exist.", 208);
		string now = Sql.Literal(DateTime.Now);
		if (exists) Exec($"UPDATE __objects SET definition={Sql.Literal(def)}, type='{type}', parent={Sql.Literal(m.Parent)}, modify_date={now} WHERE name={Sql.Literal(m.Name)}");
		else Exec($"INSERT INTO __objects(name,type,definition,parent,is_disabled,create_date,modify_date) VALUES({Sql.Literal(m.Name)},'{type}',{Sql.Literal(def)},{Sql.Literal(m.Parent)},0,{now},{now})");
		if (type == "FN") RegisterUserFunction(m.Name, def);
		Done(null);
	}

	void CreateTable(List<Tok> t)
	{
		string nm = NameAt(t, 2, out int k);
		bool temp = t[2].K == 't';
		var l = Sql.Tree(t.GetRange(k, t.Count - k));
		int g = l.FindIndex(n => n.Paren);
		if (g < 0) throw new SqlErr("Incorrect syntax near '" + nm + "'.", 102);
		var cols = Sql.SplitComma(l[g].Kids); l[g].Kids = new();
		foreach (var col in cols)
		{   // "ID BIGINT IDENTITY(1,1) PRIMARY KEY" -> "ID INTEGER PRIMARY KEY" (SQLite row id)
			if (col.Count > 2 && col.Any(n => n.Is("IDENTITY")) && col.Any(n => n.Is("PRIMARY")) && col[1].Is("INT", "BIGINT", "INTEGER", "SMALLINT")) col[1].Tk = new Tok('w', "INTEGER");
			if (l[g].Kids.Count > 0) l[g].Kids.Add(Node.L(new Tok('o', ",")));
			l[g].Kids.AddRange(LenCheck(col));
		}
		string sql = $"CREATE {(temp ? "TEMP " : "")}TABLE {(temp ? t[2].ToString() : Sql.Emit(Sql.RewriteNodes(Sql.Tree(t.GetRange(2, k - 2)), Cx())))} {Sql.Emit(TableDefs(new List<Node> { l[g] }))}";
		RunSql(sql, false, "CREATE"); Normalize(nm, temp); Done(null);
	}

	/// <summary>Removes SQL Server-only column/constraint options so SQLite accepts the definition.</summary>
	List<Node> TableDefs(List<Node> l)
	{
		l = new List<Node>(l);
		for (int i = 0; i < l.Count; i++)
		{
			var n = l[i];
			if (n.IsGroup) { n.Kids = TableDefs(n.Kids); continue; }
			// IDENTITY and its (seed, increment) are discarded, so both numbers are ignored. An
			// INTEGER PRIMARY KEY is then numbered by SQLite itself, unlike SQL Server, which
			// starts at the seed and steps by the increment. IDENTITY on a column that is not the
			// primary key gets no automatic values at all.
			if (n.Is("IDENTITY")) { l.RemoveAt(i); if (i < l.Count && l[i].Paren) l.RemoveAt(i); i--; }
			else if (n.Is("CLUSTERED", "NONCLUSTERED", "ROWGUIDCOL", "SPARSE")) { l.RemoveAt(i); i--; }
			else if (n.Is("WITH") && i + 1 < l.Count && l[i + 1].Paren) { l.RemoveRange(i, 2); i--; }
			else if ((n.Is("ON") || n.Is("TEXTIMAGE_ON")) && i + 1 < l.Count && l[i + 1].Name() && !l[i + 1].Is("DELETE", "UPDATE", "CONFLICT")) { l.RemoveRange(i, 2); i--; }
			else if (n.Is("GETDATE") && i + 1 < l.Count && l[i + 1].Paren) { l[i] = Node.Raw("datetime('now','localtime')"); l.RemoveAt(i + 1); }
			else if (n.Is("DECIMAL", "NUMERIC", "MONEY", "SMALLMONEY") && i > 0 && l[i - 1].Name() && (i == 1 || l[i - 2].Op(","))) l[i] = Node.Raw(n.Tk.T + " REAL");   // REAL affinity: 10 stays 10.0, so (x+100)/100 is 1.1
		}
		return Sql.RewriteNodes(l, Cx());
	}

	/// <summary>
	/// Keeps stored values in one form, as SQL Server's typed columns do: datetime as 'yyyy-MM-dd HH:mm:ss.fff',
	/// decimal rounded to its scale (so SqlCommandBuilder's WHERE col = @original matches), bit 'True'/'False' as 1/0. Done by two SQLite triggers.
	/// </summary>
	void Normalize(string table, bool temp, bool dropOnly = false)
	{
		string q = "`" + table.Replace("`", "``") + "`", schema = temp ? "temp." : "";
		TryExec($"DROP TRIGGER IF EXISTS {schema}`__norm_i_{table}`"); TryExec($"DROP TRIGGER IF EXISTS {schema}`__norm_u_{table}`");
		if (dropOnly) return;
		var sets = new List<string>();
		foreach (var r in Query("SELECT name, type FROM pragma_table_info(@t)", ("t", table)).Rows)
		{
			string c = "`" + ((string)r[0]).Replace("`", "``") + "`"; var (b, _, sc) = ParseDecl((string)r[1]);
			string f = b is "datetime" or "datetime2" or "smalldatetime" ? "'%Y-%m-%d %H:%M:%f'" : b == "date" ? "'%Y-%m-%d'" : null;
			// strftime with %f keeps whole milliseconds. SQL Server's datetime instead rounds to
			// .000, .003 or .007, so stored times can differ in the last digit.
			if (f != null) sets.Add($"{c} = CASE WHEN typeof({c}) = 'text' AND strftime({f}, {c}) IS NOT NULL THEN strftime({f}, {c}) ELSE {c} END");
			else if (b is "decimal" or "numeric" or "money") sets.Add($"{c} = CASE WHEN typeof({c}) = 'real' THEN round({c}, {(b == "money" ? 4 : sc)}) ELSE {c} END");
			else if (b == "bit") sets.Add($"{c} = CASE WHEN typeof({c}) = 'text' AND lower(trim({c})) IN ('true', 'false') THEN lower(trim({c})) = 'true' ELSE {c} END");
		}
		if (sets.Count == 0) return;
		// Values that do not match, such as 'abc' in a datetime or bit column, fall through the
		// ELSE branches and stay as written. SQL Server would reject them with a conversion error.
		string upd = $"UPDATE {q} SET {string.Join(", ", sets)} WHERE rowid = new.rowid;";
		foreach (var (n, ev) in new[] { ("i", "INSERT"), ("u", "UPDATE") })
			Exec($"CREATE {(temp ? "TEMP " : "")}TRIGGER `__norm_{n}_{table}` AFTER {ev} ON {q} BEGIN {upd} END");
	}

	/// <summary>Text columns compare case-insensitively (as with SQL Server's CI collations); (N)(VAR)CHAR(n) gets a length CHECK.</summary>
	static List<Node> LenCheck(List<Node> col)
	{
		if (col.Count < 2 || !col[0].Name() || !col[1].Is("NVARCHAR", "VARCHAR", "NCHAR", "CHAR", "VARBINARY", "BINARY", "NTEXT", "TEXT", "SYSNAME")) return col;
		bool bin = col[1].Tk.U.Contains("BINARY");
		// SQLite's NOCASE folds only ASCII letters, so 'É' and 'é' still compare unequal, unlike
		// SQL Server's case-insensitive collations.
		if (!bin && !col.Any(n => n.Is("COLLATE"))) col.Insert(col.Count > 2 && col[2].Paren ? 3 : 2, Node.Raw("COLLATE NOCASE"));
		// Only a numeric length gets a CHECK, so (MAX) columns are unbounded. An over-long value
		// fails with a SQLite constraint error rather than SQL Server's truncation error. CHAR(n)
		// and NCHAR(n) values are not padded with spaces to n as SQL Server pads them.
		if (col.Count >= 3 && col[2].Paren && col[2].Kids.Count == 1 && col[2].Kids[0].Tk?.K == 'n')
			col.Add(Node.Raw($"CHECK ({(bin ? "length(CAST(" + col[0] + " AS BLOB))" : "length(" + col[0] + ")")} <= {col[2].Kids[0].Tk.T})"));
		return col;
	}

	void AlterTable(List<Tok> t)
	{
		string nm = NameAt(t, 2, out int k);
		string tbl = "\"" + nm.Replace("\"", "\"\"") + "\"";
		if (k >= t.Count) throw new SqlErr("Incorrect syntax near '" + nm + "'.", 102);
		var rest = Sql.Tree(t.GetRange(k + 1, t.Count - k - 1));
		if (t[k].Is("ADD"))
		{
			if (rest.Count > 0 && rest[0].Is("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "DEFAULT"))
				throw new SqlErr("ALTER TABLE ADD CONSTRAINT is not supported by this SQL Server stand-in (SQLite cannot add constraints).");
			foreach (var col in Sql.SplitComma(rest)) RunSql($"ALTER TABLE {tbl} ADD COLUMN {Sql.Emit(TableDefs(LenCheck(col)))}", false, "ALTER");
			Normalize(nm, false);
			Done(null); return;
		}
		if (t[k].Is("DROP") && rest.Count > 1 && rest[0].Is("COLUMN"))
		{
			foreach (var col in Sql.SplitComma(rest.GetRange(1, rest.Count - 1)))
			{
				string c = col[^1].Tk.T;
				Normalize(nm, false, true);
				try { RunSql($"ALTER TABLE {tbl} DROP COLUMN \"{c.Replace("\"", "\"\"")}\"", false, "ALTER"); } finally { Normalize(nm, false); }
				Query("DELETE FROM __extprops WHERE obj=@o AND col=@c", ("o", nm), ("c", c));
			}
			Done(null); return;
		}
		throw new SqlErr($"ALTER TABLE ... {t[k].U} {(rest.Count > 0 ? rest[0].Tk?.U : "")} is not supported by this SQL Server stand-in.");
	}

	void CreateDatabase(List<Tok> t)
	{
		string name = t[2].T;
		if (File.Exists(PathOf(name))) throw new SqlErr($"Database '{name}' already exists. Choose a different database name.", 1801);
		int f = t.FindIndex(x => x.Is("FILENAME"));
		string mdf = f >= 0 && f + 2 < t.Count && t[f + 2].K == 's' ? t[f + 2].T : null;
		bool attach = t.Any(x => x.Is("ATTACH"));
		string model = null;
		if (attach && mdf != null)
			foreach (var p in new[] { mdf, mdf.Replace('\\', '/') })
				if (File.Exists(p))
				{
					var head = new byte[16]; using (var fs = File.OpenRead(p)) fs.ReadExactly(head, 0, Math.Min(16, (int)fs.Length));
					if (Encoding.ASCII.GetString(head).StartsWith("SQLite format 3")) { model = p; break; }
				}
		lock (FileLock) CreateCatalog(name, model, attach && model == null);
		Done(null);
	}

	void DropStmt(List<Tok> t)
	{
		if (t.Count < 3) throw new SqlErr("Incorrect syntax near 'DROP'.", 102);
		string kind = t[1].U; int k = 2; bool ifExists = false;
		if (t.Count > 4 && t[2].Is("IF") && t[3].Is("EXISTS")) { ifExists = true; k = 4; }
		var names = new List<(string name, bool temp)>();
		while (k < t.Count)
		{
			bool temp = t[k].K == 't'; string n = NameAt(t, k, out k);
			names.Add((n, temp));
			if (k < t.Count && t[k].Op(",")) k++; else break;
		}
		foreach (var (n, temp) in names)
		{
			string lit = Sql.Literal(n), q = "\"" + n.Replace("\"", "\"\"") + "\"";
			bool exists; string word = kind.ToLowerInvariant();
			switch (kind)
			{
				case "TABLE": case "VIEW":
					exists = Scalar($"SELECT 1 FROM {(temp ? "sqlite_temp_master" : "sqlite_master")} WHERE type='{word}' AND name={lit} COLLATE NOCASE") != null;
					if (exists)
					{
						Exec($"DROP {kind} {(temp ? "temp." : "")}{q}");
						if (!temp) { Query("DELETE FROM __extprops WHERE obj=@o", ("o", n)); Query("DELETE FROM __objects WHERE type='TR' AND parent=@o", ("o", n)); }
					}
					break;
				case "PROC": case "PROCEDURE": case "FUNCTION": case "TRIGGER":
					word = kind == "PROC" ? "procedure" : word;
					exists = Query($"DELETE FROM __objects WHERE name=@n AND type {(kind == "FUNCTION" ? "IN ('FN','TF')" : kind == "TRIGGER" ? "='TR'" : "='P'")}", ("n", n)).Changes > 0;
					if (exists) Query("DELETE FROM __extprops WHERE obj=@o", ("o", n));
					break;
				case "SEQUENCE": exists = Query("DELETE FROM __sequences WHERE name=@n", ("n", n)).Changes > 0; break;
				default: throw new SqlErr($"DROP {kind} is not supported by this SQL Server stand-in.");
			}
			if (!exists && !ifExists) throw new SqlErr($"Cannot drop the {word} '{n}', because it does not exist or you do not have permission.", 3701);
		}
		Done(null);
	}

	// ---------------- sequences ----------------
	static (long min, long max) TypeRange(string ty) => ty switch
	{
		"int" => (int.MinValue, int.MaxValue), "smallint" => (short.MinValue, short.MaxValue), "tinyint" => (0, 255), _ => (long.MinValue, long.MaxValue)
	};
	void Sequence(List<Tok> t, bool alter, int k)
	{
		string name = NameAt(t, k, out k);
		var cur = Query("SELECT type,start_value,increment,minimum_value,maximum_value,is_cycling,current_value FROM __sequences WHERE name=@n", ("n", name)).Rows.FirstOrDefault();
		if (alter && cur == null) throw new SqlErr($"Cannot find the object \"{name}\" because it does not exist or you do not have permissions.", 15151);
		if (!alter && (cur != null || Scalar($"SELECT 1 FROM sys_all_objects WHERE name={Sql.Literal(name)} COLLATE NOCASE") != null))
			throw new SqlErr($"There is already an object named '{name}' in the database.", 2714);
		string ty = (string)cur?[0] ?? "bigint";
		long? start = (long?)cur?[1], inc = (long?)cur?[2] ?? 1, min = (long?)cur?[3], max = (long?)cur?[4], restart = null;
		bool cycle = cur != null && (long)cur[5] != 0, doRestart = false;
		long Num(ref int i) { bool neg = false; if (t[i].Op("-")) { neg = true; i++; } long v = long.Parse(t[i].T, Inv); i++; return neg ? -v : v; }
		while (k < t.Count)
		{
			var w = t[k];
			if (w.Is("AS")) { ty = t[k + 1].T.ToLowerInvariant(); k += 2; }
			else if (w.Is("START") && t[k + 1].Is("WITH")) { k += 2; start = Num(ref k); }
			else if (w.Is("RESTART")) { k++; doRestart = true; if (k < t.Count && t[k].Is("WITH")) { k++; restart = Num(ref k); } }
			else if (w.Is("INCREMENT") && t[k + 1].Is("BY")) { k += 2; inc = Num(ref k); }
			else if (w.Is("MINVALUE")) { k++; min = Num(ref k); }
			else if (w.Is("MAXVALUE")) { k++; max = Num(ref k); }
			else if (w.Is("NO")) { if (t[k + 1].Is("MINVALUE")) min = null; else if (t[k + 1].Is("MAXVALUE")) max = null; else if (t[k + 1].Is("CYCLE")) cycle = false; k += 2; }
			else if (w.Is("CYCLE")) { cycle = true; k++; }
			else if (w.Is("CACHE")) { k++; if (k < t.Count && t[k].K == 'n') k++; }
			else throw new SqlErr($"Incorrect syntax near '{w.T}'.", 102);
		}
		if (inc == 0) throw new SqlErr($"The increment for sequence object '{name}' cannot be zero.", 11700);
		var (tmin, tmax) = TypeRange(ty);
		long mn = min ?? tmin, mx = max ?? tmax;
		long st = start ?? (inc > 0 ? mn : mx);
		long value = alter ? (doRestart ? restart ?? st : (long)cur[6]) : st;
		if (value < mn || value > mx) throw new SqlErr($"The current value '{value}' for sequence object '{name}' must be between the minimum and maximum value of the sequence object.", 11703);
		string last = alter && !doRestart ? "last_used_value" : "NULL";
		Query($"INSERT OR REPLACE INTO __sequences(name,type,start_value,increment,minimum_value,maximum_value,is_cycling,current_value,last_used_value,create_date) VALUES(@n,@t,@s,@i,@mn,@mx,@c,@v,(SELECT {last} FROM __sequences WHERE name=@n),@d)",
			("n", name), ("t", ty), ("s", st), ("i", inc), ("mn", mn), ("mx", mx), ("c", cycle ? 1L : 0L), ("v", value), ("d", DateTime.Now));
		Done(null);
	}

	object NextVal(string name)
	{
		var r = Query("SELECT current_value,increment,minimum_value,maximum_value,is_cycling,last_used_value FROM __sequences WHERE name=@n", ("n", name)).Rows.FirstOrDefault()
			?? throw new SqlErr($"Invalid object name '{name}'.", 208);
		long cur = (long)r[0], inc = (long)r[1], mn = (long)r[2], mx = (long)r[3]; long v = cur;
		if (r[5] != null)
		{
			try { v = checked(cur + inc); } catch (OverflowException) { v = inc > 0 ? long.MaxValue : long.MinValue; if (v == cur) v = inc > 0 ? mx + 1 : mn - 1; }
			if (v > mx || v < mn)
			{
				if ((long)r[4] == 0) throw new SqlErr($"The sequence object '{name}' has reached its minimum or maximum value. Restart the sequence object to allow new values to be generated.", 11728);
				v = inc > 0 ? mn : mx;
			}
		}
		Query("UPDATE __sequences SET current_value=@v, last_used_value=@v WHERE name=@n", ("v", v), ("n", name));
		return v;
	}

	// ---------------- EXEC ----------------
	void ExecCall(List<Tok> t)
	{
		int k = 1;
		if (k < t.Count && t[k].Op("("))
		{
			var l = Sql.Tree(t.GetRange(1, t.Count - 1));
			string sql = Convert.ToString(EvalNodes(l[0].Kids), Inv) ?? "";
			Scoped(new(), new(), () => { Run(sql); return 0L; });
			return;
		}
		string retVar = null;
		if (k + 1 < t.Count && t[k].K == 'v' && t[k + 1].Op("=")) { retVar = t[k].T; k += 2; }
		while (k < t.Count && t[k].Op(".")) k++;
		if (k >= t.Count) throw new SqlErr("Incorrect syntax near 'EXEC'.", 102);
		string name = t[k].T; k++;
		while (k < t.Count && t[k].Op(".")) { k++; if (k < t.Count && t[k].Op(".")) continue; if (k < t.Count) name = t[k++].T; }
		var args = new List<Arg>();
		if (k < t.Count)
			foreach (var it in Sql.SplitComma(Sql.Tree(t.GetRange(k, t.Count - k))))
			{
				var a = new Arg(); var v = new List<Node>(it);
				if (v.Count > 2 && v[0].Tk?.K == 'v' && v[1].Op("=")) { a.Name = v[0].Tk.T; v.RemoveRange(0, 2); }
				if (v.Count > 1 && v[^1].Is("OUTPUT", "OUT")) { a.Output = true; v.RemoveAt(v.Count - 1); }
				if (v.Count == 0) throw new SqlErr("Incorrect syntax near ','.", 102);
				if (v.Count == 1 && v[0].Is("DEFAULT")) a.IsDefault = true;
				else a.Value = EvalNodes(v);
				if (a.Output && v.Count == 1 && v[0].Tk?.K == 'v') a.Var = v[0].Tk.T;
				args.Add(a);
			}
		long status = CallProc(name, args);
		foreach (var a in args) if (a.Var != null) SetVar(a.Var, a.Result);
		if (retVar != null) SetVar(retVar, status);
	}

	T Scoped<T>(Dictionary<string, object> vars, Dictionary<string, string> types, Func<T> f)
	{
		var (sv, st, stv) = (Vars, varTypes, cx.TableVars);
		Vars = new(vars, StringComparer.OrdinalIgnoreCase); varTypes = new(types, StringComparer.OrdinalIgnoreCase); cx.TableVars = new(StringComparer.OrdinalIgnoreCase);
		Depth++;
		try { return f(); }
		finally { vars.Clear(); foreach (var kv in Vars) vars[kv.Key] = kv.Value; (Vars, varTypes, cx.TableVars) = (sv, st, stv); Depth--; }
	}

	static object ArgOf(List<Arg> a, string name, int pos) =>
		(a.FirstOrDefault(x => x.Name != null && x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? (pos < a.Count && a[pos].Name == null ? a[pos] : null))?.Value;

	/// <summary>Runs a stored procedure or a built-in system procedure; returns the RETURN status.</summary>
	public long CallProc(string name, List<Arg> args)
	{
		switch (name.ToLowerInvariant())
		{
			case "sp_executesql":
				{
					string stmt = Convert.ToString(ArgOf(args, "stmt", 0), Inv) ?? "";
					string decl = Convert.ToString(ArgOf(args, "params", 1), Inv);
					var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase); var types = new Dictionary<string, string>();
					var outs = new List<(string p, Arg a)>();
					var rest = args.Where((a, i) => i >= 2 || a.Name != null && !a.Name.Equals("stmt", StringComparison.OrdinalIgnoreCase) && !a.Name.Equals("params", StringComparison.OrdinalIgnoreCase)).ToList();
					int pos = 0;
					if (!string.IsNullOrWhiteSpace(decl))
						foreach (var p in Sql.SplitComma(Sql.Tree(Sql.Lex(decl))))
						{
							if (p.Count == 0 || p[0].Tk?.K != 'v') continue;
							string pn = p[0].Tk.T; types[pn] = Sql.Emit(p.Skip(1).Where(n => !n.Is("OUTPUT", "OUT")).ToList());
							var a = rest.FirstOrDefault(x => x.Name != null && x.Name.Equals(pn, StringComparison.OrdinalIgnoreCase)) ?? (pos < rest.Count && rest[pos].Name == null ? rest[pos] : null);
							pos++;
							vars[pn] = a?.Value;
							if (a != null && (a.Output || p.Any(n => n.Is("OUTPUT", "OUT")))) outs.Add((pn, a));
						}
					Scoped(vars, types, () => { Run(stmt); return 0L; });
					foreach (var (p, a) in outs) a.Result = vars.GetValueOrDefault(p);
					return 0;
				}
			case "sp_tablecollations_100": case "sp_tablecollations_90": case "sp_tablecollations":
				{
					var nt = Sql.Lex(Convert.ToString(ArgOf(args, "object", 0), Inv) ?? "");
					string tn = nt.LastOrDefault(x => x.Name || x.K == 't')?.T ?? "";
					var q = Query("SELECT cid+1, name, type FROM pragma_table_info(@t)", ("t", tn));
					if (q.Rows.Count == 0) throw new SqlErr($"Invalid object name '{tn}'.", 208);
					// Every char or text column is reported with the same fixed collation,
					// whatever COLLATE it was declared with. SQL Server reports each column's
					// actual collation.
					var cols = new[] { Col.Of("colid", 0x26, 4), Col.Of("name", 0xE7, 256), Col.Of("tds_collation", 0xA5, 5), Col.Of("collation_name", 0xE7, 256) };
					var rows = q.Rows.Select(r =>
					{
						bool ch = Regex.IsMatch(Convert.ToString(r[2]) ?? "", "char|text", RegexOptions.IgnoreCase);
						return new object[] { r[0], r[1], ch ? TdsWriter.Collation : null, ch ? "SQL_Latin1_General_CP1_CI_AS" : null };
					}).ToList();
					OnResult(cols, rows); Done(rows.Count, 0xC1); return 0;
				}
			case "sp_addextendedproperty": case "sp_updateextendedproperty": case "sp_dropextendedproperty":
				ExtProp(name.ToLowerInvariant(), args); return 0;
		}
		var def = (string)Scalar($"SELECT definition FROM __objects WHERE name={Sql.Literal(name)} AND type='P'")
			?? throw new SqlErr($"Could not find stored procedure '{name}'.", 2812);
		var m = ParseModule(def);
		var pv = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase); var ptypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		bool named = false;
		for (int i = 0; i < args.Count; i++)
		{
			var a = args[i];
			if (a.Name == null && named) throw new SqlErr("Must pass parameter number " + (i + 1) + " and subsequent parameters as '@name = value'.", 119);
			named |= a.Name != null;
			int pi = a.Name == null ? i : m.Params.FindIndex(p => p.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase));
			if (pi < 0 || pi >= m.Params.Count) throw new SqlErr(a.Name == null ? $"Procedure or function {m.Name} has too many arguments specified." : $"@{a.Name} is not a parameter for procedure {m.Name}.", a.Name == null ? 8144 : 8145);
			if (!a.IsDefault) pv[m.Params[pi].Name] = a.Value;
		}
		foreach (var p in m.Params)
		{
			ptypes[p.Name] = p.Type;
			if (!pv.ContainsKey(p.Name))
			{
				if (p.Default == null) throw new SqlErr($"Procedure or function '{m.Name}' expects parameter '@{p.Name}', which was not supplied.", 201);
				pv[p.Name] = Eval(p.Default);
			}
		}
		long status = Scoped(pv, ptypes, () =>
		{
			foreach (var p in m.Params) SetVar(p.Name, Vars[p.Name]);
			try { RunBatch(m.Body); return 0L; } catch (ReturnSignal r) { return Convert.ToInt64(r.Value ?? 0L, Inv); }
		});
		foreach (var a in args.Where(a => a.Output))
		{
			int pi = a.Name == null ? args.IndexOf(a) : m.Params.FindIndex(p => p.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase));
			if (pi >= 0 && pi < m.Params.Count) a.Result = pv.GetValueOrDefault(m.Params[pi].Name);
		}
		return status;
	}

	/// <summary>Makes a stored T-SQL scalar function callable from SQL (the body runs as a small batch).</summary>
	void RegisterUserFunction(string name, string def) =>
		conn.CreateFunction<object>(name, a =>
		{
			var m = ParseModule(def);
			if (a.Length != m.Params.Count) throw new SqlErr($"An insufficient number of arguments were supplied for the procedure or function {m.Name}.", 313);
			var pv = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase); var pt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < a.Length; i++) { pv[m.Params[i].Name] = a[i] is DBNull ? null : a[i]; pt[m.Params[i].Name] = m.Params[i].Type; }
			quiet++;
			try { return Scoped(pv, pt, () => { foreach (var p in m.Params) SetVar(p.Name, Vars[p.Name]); try { RunBatch(m.Body); return null; } catch (ReturnSignal r) { return r.Value; } }) ?? DBNull.Value; }
			finally { quiet--; }
		}, false);

	void ExtProp(string op, List<Arg> a)
	{
		string S(string n, int p) => Convert.ToString(ArgOf(a, n, p), Inv);
		string pname = S("name", 0); object value = ArgOf(a, "value", 1);
		// The level0 type and name arguments, the schema, are never read. Every property is
		// therefore recorded and reported under dbo, whereas SQL Server checks the schema that is
		// given.
		string l1t = S("level1type", 4), l1 = S("level1name", 5), l2t = S("level2type", 6), l2 = S("level2name", 7);
		if (op == "sp_dropextendedproperty") { l1t = S("level1type", 3); l1 = S("level1name", 4); l2t = S("level2type", 5); l2 = S("level2name", 6); }
		if (pname == null) throw new SqlErr("Procedure expects parameter '@name', which was not supplied.", 201);
		string obj = l1t != null ? l1 : null, col = obj != null && string.Equals(l2t, "COLUMN", StringComparison.OrdinalIgnoreCase) ? l2 : null;
		string where = "name=@n AND " + (obj == null ? "obj IS NULL" : "obj=@o") + " AND " + (col == null ? "col IS NULL" : "col=@c");
		string desc = "dbo" + (obj != null ? "." + obj : "") + (col != null ? "." + col : "");
		if (obj != null && Scalar($"SELECT 1 FROM sys_all_objects WHERE name={Sql.Literal(obj)} COLLATE NOCASE") == null
			|| col != null && Scalar($"SELECT 1 FROM pragma_table_info({Sql.Literal(obj)}) WHERE name={Sql.Literal(col)} COLLATE NOCASE") == null)
			throw new SqlErr($"Object is invalid. Extended properties are not permitted on '{desc}', or the object does not exist.", 15135);
		var ps = new[] { ("n", (object)pname), ("o", obj), ("c", col), ("v", value) };
		bool exists = Query("SELECT 1 FROM __extprops WHERE " + where, ps).Rows.Count > 0;
		if (op == "sp_addextendedproperty")
		{
			if (exists) throw new SqlErr($"Property cannot be added. Property '{pname}' already exists for '{desc}'.", 15233);
			Query("INSERT INTO __extprops(class,obj,col,name,value) VALUES(@k,@o,@c,@n,@v)", ps.Append(("k", obj == null ? 0L : 1L)).ToArray());
			return;
		}
		if (!exists) throw new SqlErr($"Property cannot be updated or deleted. Property '{pname}' does not exist for '{desc}'.", 15217);
		Query(op == "sp_updateextendedproperty" ? "UPDATE __extprops SET value=@v WHERE " + where : "DELETE FROM __extprops WHERE " + where, ps);
	}
}
