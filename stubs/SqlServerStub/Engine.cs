// Test stand-in for SQL Server (not the real product): runs T-SQL batches on an SQLite catalog.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStub;

class ReturnSignal : Exception { public object Value; public ReturnSignal(object v) { Value = v; } }

public partial class Engine : IDisposable
{
	public static string DataDir, SeedFile;
	static readonly object FileLock = new();
	public string Catalog;
	SqliteConnection conn; sqlite3 db;
	public Dictionary<string, object> Vars = new(StringComparer.OrdinalIgnoreCase);
	Dictionary<string, string> varTypes = new(StringComparer.OrdinalIgnoreCase);
	Sql.Ctx cx = new();
	public bool NoCount, FmtOnly, Browse;
	public int TranCount, Depth;
	public long RowCount;
	string lastError = ""; int lastErrorNumber;
	readonly HashSet<string> attached = new(StringComparer.OrdinalIgnoreCase);
	// output callbacks (set by the TDS session)
	public Action<Col[], List<object[]>> OnResult = (c, r) => { };
	public Action<long?, byte> OnDone = (n, c) => { };
	public Action<string> OnInfo = m => { };
	public Action<string, string> OnDbChange = (n, o) => { };

	public static bool IsMaster(string c) => c.Equals("master", StringComparison.OrdinalIgnoreCase);
	public static string Canon(string c) => IsMaster(c) ? "master" : c.ToUpperInvariant();
	public static string PathOf(string c) => Path.Combine(DataDir, c.ToUpperInvariant() + ".db");

	// ---------------- catalogs ----------------
	public void Open(string cat)
	{
		cat = string.IsNullOrWhiteSpace(cat) ? "master" : cat.Trim();
		string path = PathOf(cat);
		lock (FileLock)
			if (!File.Exists(path))
			{
				// When SeedFile is set, a missing catalog is created here instead of failing, and
				// master is created whenever it is missing. SQL Server instead refuses the login
				// with error 4060 for any database that does not exist.
				if (SeedFile == null && !IsMaster(cat)) throw new SqlErr($"Cannot open database \"{cat}\" requested by the login. The login failed.", 4060);
				CreateCatalog(cat, null, !IsMaster(cat));
			}
		var old = conn; Catalog = Canon(cat); attached.Clear();
		conn = new SqliteConnection($"Data Source={path};Pooling=False"); conn.Open(); db = conn.Handle;
		old?.Dispose();
		Init();
	}

	/// <summary>Creates catalog file: a copy of an SQLite model file, or a new file (seeded if asked).</summary>
	public static void CreateCatalog(string cat, string copyFrom, bool seed)
	{
		string path = PathOf(cat);
		if (copyFrom != null) { File.Copy(copyFrom, path); return; }
		using var e = new Engine();
		e.conn = new SqliteConnection($"Data Source={path};Pooling=False"); e.conn.Open(); e.db = e.conn.Handle; e.Catalog = Canon(cat);
		e.Init();
		if (!seed || SeedFile == null) return;
		foreach (var batch in Regex.Split(File.ReadAllText(SeedFile), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
		{
			if (batch.Trim().Length == 0) continue;
			try { e.Run(batch); }
			catch (Exception ex) { Console.Error.WriteLine($"seed error in {cat}: {ex.Message}\n  batch: {batch.Trim().Split('\n')[0]}"); }
		}
	}

	void Init()
	{
		Exec("PRAGMA busy_timeout=15000");
		Exec(@"CREATE TABLE IF NOT EXISTS __objects(name TEXT PRIMARY KEY COLLATE NOCASE, type TEXT, definition TEXT, parent TEXT, is_disabled INT DEFAULT 0, create_date TEXT, modify_date TEXT);
CREATE TABLE IF NOT EXISTS __extprops(class INT, obj TEXT COLLATE NOCASE, col TEXT COLLATE NOCASE, name TEXT COLLATE NOCASE, value);
CREATE TABLE IF NOT EXISTS __sequences(name TEXT PRIMARY KEY COLLATE NOCASE, type TEXT, start_value INT, increment INT, minimum_value INT, maximum_value INT, is_cycling INT, current_value INT, last_used_value INT, create_date TEXT);");
		RegisterFunctions();
		foreach (var r in Query("SELECT name, definition FROM __objects WHERE type='FN'").Rows) RegisterUserFunction((string)r[0], (string)r[1]);
		string NotInternal(string p) => $"{p}name NOT LIKE 'sqlite^_%' ESCAPE '^' AND {p}name NOT LIKE '^_^_%' ESCAPE '^'";
		string notInternal = NotInternal("");
		// In these catalog views every object has schema_id 1, and tables and views have null
		// dates. is_identity and is_computed are always 0. SQL Server's catalog views report the
		// real values.
		Exec($@"CREATE TEMP VIEW IF NOT EXISTS sys_tables AS SELECT name COLLATE NOCASE AS name, objid(name) AS object_id, 1 AS schema_id, 0 AS principal_id, 0 AS parent_object_id, 'U' AS type, 'USER_TABLE' AS type_desc, NULL AS create_date, NULL AS modify_date, 0 AS is_ms_shipped FROM main.sqlite_master WHERE type='table' AND {notInternal};
CREATE TEMP VIEW IF NOT EXISTS sys_views AS SELECT name COLLATE NOCASE AS name, objid(name) AS object_id, 1 AS schema_id, 0 AS parent_object_id, 'V' AS type, 'VIEW' AS type_desc FROM main.sqlite_master WHERE type='view';
CREATE TEMP VIEW IF NOT EXISTS sys_all_columns AS SELECT objid(m.name) AS object_id, p.name COLLATE NOCASE AS name, p.cid+1 AS column_id, typeid(p.type) AS system_type_id, typeid(p.type) AS user_type_id, typelen(p.type) AS max_length, typeprec(p.type) AS precision, typescale(p.type) AS scale, CASE WHEN p.""notnull"" THEN 0 ELSE 1 END AS is_nullable, 0 AS is_identity, 0 AS is_computed, NULL AS collation_name FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table','view') AND {NotInternal("m.")};
CREATE TEMP VIEW IF NOT EXISTS sys_columns AS SELECT * FROM sys_all_columns;
CREATE TEMP VIEW IF NOT EXISTS sys_sequences AS SELECT name, objid(name) AS object_id, 1 AS schema_id, 0 AS parent_object_id, 'SO' AS type, 'SEQUENCE_OBJECT' AS type_desc, start_value, increment, minimum_value, maximum_value, is_cycling, 0 AS is_cached, current_value, last_used_value, 0 AS is_exhausted, typeid(type) AS system_type_id, typeid(type) AS user_type_id, create_date FROM main.__sequences;
CREATE TEMP VIEW IF NOT EXISTS sys_all_objects AS
  SELECT name, object_id, 1 AS schema_id, 0 AS parent_object_id, type, type_desc, NULL AS create_date, NULL AS modify_date, 0 AS is_ms_shipped FROM sys_tables
  UNION ALL SELECT name, object_id, 1, 0, type, type_desc, NULL, NULL, 0 FROM sys_views
  UNION ALL SELECT name, objid(name), 1, CASE WHEN parent IS NULL THEN 0 ELSE objid(parent) END, type, CASE type WHEN 'P' THEN 'SQL_STORED_PROCEDURE' WHEN 'TR' THEN 'SQL_TRIGGER' WHEN 'FN' THEN 'SQL_SCALAR_FUNCTION' ELSE 'SQL_TABLE_VALUED_FUNCTION' END, create_date, modify_date, 0 FROM main.__objects
  UNION ALL SELECT name, object_id, 1, 0, type, type_desc, create_date, create_date, 0 FROM sys_sequences;
CREATE TEMP VIEW IF NOT EXISTS sys_objects AS SELECT * FROM sys_all_objects;
CREATE TEMP VIEW IF NOT EXISTS sys_procedures AS SELECT name, objid(name) AS object_id, 1 AS schema_id, 0 AS parent_object_id, 'P' AS type, 'SQL_STORED_PROCEDURE' AS type_desc, create_date, modify_date, 0 AS is_ms_shipped FROM main.__objects WHERE type='P';
CREATE TEMP VIEW IF NOT EXISTS sys_triggers AS SELECT name, objid(name) AS object_id, 1 AS parent_class, objid(parent) AS parent_id, 'TR' AS type, 'SQL_TRIGGER' AS type_desc, create_date, modify_date, 0 AS is_ms_shipped, is_disabled, 0 AS is_not_for_replication, 0 AS is_instead_of_trigger FROM main.__objects WHERE type='TR';
CREATE TEMP VIEW IF NOT EXISTS sys_all_sql_modules AS SELECT objid(name) AS object_id, definition, 1 AS uses_ansi_nulls, 1 AS uses_quoted_identifier FROM main.__objects;
CREATE TEMP VIEW IF NOT EXISTS sys_sql_modules AS SELECT * FROM sys_all_sql_modules;
CREATE TEMP VIEW IF NOT EXISTS sys_extended_properties AS SELECT class, CASE class WHEN 0 THEN 'DATABASE' ELSE 'OBJECT_OR_COLUMN' END AS class_desc, CASE WHEN obj IS NULL THEN 0 ELSE objid(obj) END AS major_id, CASE WHEN col IS NULL THEN 0 ELSE (SELECT p.cid+1 FROM pragma_table_info(e.obj) p WHERE p.name = e.col COLLATE NOCASE) END AS minor_id, name, value FROM main.__extprops e;
CREATE TEMP VIEW IF NOT EXISTS sys_schemas AS SELECT 'dbo' AS name, 1 AS schema_id, 1 AS principal_id;
CREATE TEMP TABLE IF NOT EXISTS sys_types(name TEXT, system_type_id INT, user_type_id INT, schema_id INT DEFAULT 4, max_length INT, precision INT, scale INT, is_nullable INT DEFAULT 1, is_user_defined INT DEFAULT 0);");
		if (Query("SELECT COUNT(*) FROM sys_types").Rows[0][0] is 0L)
			foreach (var (n, t) in Types.Where(k => k.Key != "integer"))
				Exec($"INSERT INTO sys_types(name,system_type_id,user_type_id,max_length,precision,scale) VALUES('{n}',{t.id},{(n == "sysname" ? 256 : t.id)},{(n.EndsWith("char") || n.EndsWith("binary") ? 8000 : t.len)},{t.prec},{t.scale})");
	}

	public void Dispose() { conn?.Dispose(); conn = null; }

	/// <summary>sp_reset_connection semantics for a pooled connection that is handed out again.</summary>
	public void Reset(string loginDb)
	{
		if (TranCount > 0) { TranCount = 0; TryExec("ROLLBACK"); }
		NoCount = FmtOnly = Browse = false; Vars.Clear(); varTypes.Clear(); cx.TableVars.Clear();
		foreach (var r in Query("SELECT name FROM sqlite_temp_master WHERE type='table' AND name LIKE '#%'").Rows) TryExec($"DROP TABLE temp.\"{r[0]}\"");
		if (Catalog != loginDb) Open(loginDb);
	}

	// ---------------- batches ----------------
	abstract class St { }
	class Simple : St { public List<Tok> T; public string Src; }
	class IfSt : St { public List<Tok> Cond; public St Then, Else; public bool Loop; }
	class Block : St { public List<St> Body = new(); }
	class TrySt : St { public Block Try, Catch; }

	/// <summary>Runs a batch; a RETURN at its top level just ends it.</summary>
	public void Run(string sql) { try { RunBatch(sql); } catch (ReturnSignal) { } }

	public void RunBatch(string sql)
	{
		var chunks = Sql.Split(Sql.Lex(sql));
		var list = new List<St>(); int i = 0;
		while (i < chunks.Count) list.Add(Parse(chunks, ref i, sql));
		try { foreach (var s in list) Exec(s); }
		finally { foreach (var tv in cx.TableVars.ToList()) { TryExec($"DROP TABLE IF EXISTS temp.\"@{tv.ToLowerInvariant()}\""); } }
	}

	St Parse(List<List<Tok>> ch, ref int i, string src)
	{
		var c = ch[i];
		if (c[0].Is("IF", "WHILE"))
		{
			if (c.Count < 2 || i + 1 >= ch.Count) throw new SqlErr($"Incorrect syntax near '{c[0].T}'.", 102);
			i++; var s = new IfSt { Cond = c.GetRange(1, c.Count - 1), Loop = c[0].Is("WHILE") };
			s.Then = Parse(ch, ref i, src);
			if (!s.Loop && i < ch.Count && ch[i][0].Is("ELSE"))
			{
				if (ch[i].Count > 1 || i + 1 >= ch.Count) throw new SqlErr("Incorrect syntax near the keyword 'ELSE'.", 156);
				i++; s.Else = Parse(ch, ref i, src);
			}
			return s;
		}
		if (c[0].Is("BEGIN") && (c.Count == 1 || c[1].Is("TRY")))
		{
			bool isTry = c.Count > 1; i++;
			var b = ParseBlock(ch, ref i, src);
			if (!isTry) return b;
			if (i >= ch.Count || !(ch[i].Count == 2 && ch[i][0].Is("BEGIN") && ch[i][1].Is("CATCH"))) throw new SqlErr("Incorrect syntax: END TRY must be followed by BEGIN CATCH.", 102);
			i++; return new TrySt { Try = b, Catch = ParseBlock(ch, ref i, src) };
		}
		if (c[0].Is("ELSE", "END")) throw new SqlErr($"Incorrect syntax near the keyword '{c[0].T}'.", 156);
		i++;
		return new Simple { T = c, Src = src.Substring(c[0].S, c[^1].E - c[0].S) };
	}
	Block ParseBlock(List<List<Tok>> ch, ref int i, string src)
	{
		var b = new Block();
		while (true)
		{
			if (i >= ch.Count) throw new SqlErr("Incorrect syntax: missing END.", 102);
			if (ch[i][0].Is("END")) { i++; return b; }
			b.Body.Add(Parse(ch, ref i, src));
		}
	}

	void Exec(St s)
	{
		switch (s)
		{
			case Simple x: ExecStmt(x); break;
			case Block b: foreach (var y in b.Body) Exec(y); break;
			case TrySt t:
				try { Exec(t.Try); }
				catch (SqlErr e) { lastError = e.Message; lastErrorNumber = e.Number; Exec(t.Catch); }
				break;
			case IfSt f:
				if (!f.Loop) { if (Truth(f.Cond)) Exec(f.Then); else if (f.Else != null) Exec(f.Else); break; }
				for (int n = 0; Truth(f.Cond); n++)
				{
					// In this stub, WHILE stops with an error after about a million passes. SQL
					// Server puts no cap on the number of loop passes.
					if (n > 1_000_000) throw new SqlErr("WHILE loop ran too long in the stand-in.");
					try { Exec(f.Then); } catch (LoopSignal l) { if (l.Break) break; }
				}
				break;
		}
	}
	class LoopSignal : Exception { public bool Break; }

	bool Truth(List<Tok> cond) => Convert.ToInt64(Scalar("SELECT CASE WHEN " + Sql.Rewrite(cond, Cx()) + " THEN 1 ELSE 0 END")) == 1;

	Sql.Ctx Cx()
	{
		cx.SysVar = SysVar; cx.Catalog = CatalogSchema; cx.TableFunc = TableFunc; return cx;
	}
	/// <summary>An inline table-valued function (RETURNS TABLE AS RETURN SELECT ...) is inlined as a subquery, its parameters replaced by the call's arguments.</summary>
	Node TableFunc(string name, List<List<Node>> args)
	{
		if (Scalar($"SELECT definition FROM __objects WHERE type='TF' AND name={Sql.Literal(name)}") is not string def) return null;
		var m = ParseModule(def); var body = Sql.Tree(Sql.Lex(m.Body));
		if (body.Count > 0 && body[0].Is("RETURN")) body.RemoveAt(0);
		if (body.Count == 1 && body[0].Paren) body = body[0].Kids;
		List<Node> Subst(List<Node> l) => l.Select(n => n.IsGroup ? new Node { Open = n.Open, Close = n.Close, Kids = Subst(n.Kids) }
			: n.Tk.K == 'v' && m.Params.FindIndex(p => p.Name.Equals(n.Tk.T, StringComparison.OrdinalIgnoreCase)) is int i && i >= 0 && i < args.Count ? Node.Group(args[i]) : n).ToList();
		return Node.Group(Sql.RewriteNodes(Subst(body), Cx()));
	}
	/// <summary>
	/// Several values are fixed here, unlike in SQL Server. ERROR is always 0 rather than the
	/// number of the last statement's error, SPID is always 51, FETCH_STATUS is always -1 and
	/// PROCID is always 0. Names not listed give null.
	/// </summary>
	object SysVar(string n) => n switch
	{
		"ROWCOUNT" => RowCount, "ERROR" => 0L, "TRANCOUNT" => (long)TranCount, "IDENTITY" => raw.sqlite3_last_insert_rowid(db),
		"VERSION" => "Microsoft SQL Server 2012 - 11.0.2100.60 (X64) SQLite stand-in (test stand-in, not the real product)",
		"SPID" => 51L, "SERVERNAME" => "SQLSTUB", "SERVICENAME" => "MSSQLSERVER", "LANGUAGE" => "us_english", "FETCH_STATUS" => -1L,
		"DATEFIRST" => 7L, "MAX_PRECISION" => 38L, "OPTIONS" => 0L, "TEXTSIZE" => 2147483647L, "PROCID" => 0L, _ => null
	};
	string CatalogSchema(string cat)
	{
		if (Canon(cat) == Catalog) return null;
		lock (FileLock)
			if (!File.Exists(PathOf(cat)))
			{
				// When SeedFile is set, naming an unknown database in a query creates that
				// database. SQL Server instead fails with error 911.
				if (SeedFile == null) throw new SqlErr($"Database '{cat}' does not exist. Make sure that the name is entered correctly.", 911);
				CreateCatalog(cat, null, !IsMaster(cat));
			}
		if (attached.Add(cat)) Exec($"ATTACH DATABASE {Sql.Literal(PathOf(cat))} AS \"{Canon(cat)}\"");
		return Canon(cat);
	}

	// ---------------- statements ----------------
	int quiet;   // > 0 while a T-SQL scalar function runs: its statements send nothing to the client
	void Done(long? n, byte cmd = 0xC3) { if (n != null) RowCount = n.Value; if (quiet == 0) OnDone(n, cmd); }

	void ExecStmt(Simple x)
	{
		var t = x.T; string w = t[0].U;
		switch (w)
		{
			case "SELECT": Select(t); return;
			case "INSERT": Insert(t); return;
			case "UPDATE": Update(t); return;
			case "DELETE": Delete(t); return;
			case "DECLARE": Declare(t); return;
			case "SET": SetStmt(t); return;
			case "EXEC": case "EXECUTE": ExecCall(t); return;
			case "CREATE": case "ALTER": CreateAlter(x); return;
			case "DROP": DropStmt(t); return;
			case "TRUNCATE":
				if (t.Count < 3 || !t[1].Is("TABLE")) throw new SqlErr("Incorrect syntax near 'TRUNCATE'.", 102);
				Generic(Sql.Lex("DELETE FROM " + Sql.Emit(Sql.Tree(t.GetRange(2, t.Count - 2)))), false); Done(null); return;
			case "PRINT": OnInfo(Convert.ToString(Eval(t.GetRange(1, t.Count - 1)), CultureInfo.InvariantCulture)); return;
			case "USE":
				{ var old = Catalog; Open(t[1].T); OnDbChange(Catalog, old); return; }
			case "BEGIN":
				if (t.Count >= 2 && t[1].Is("TRAN", "TRANSACTION", "DISTRIBUTED")) { BeginTran(); return; }
				break;
			case "COMMIT": CommitTran(); return;
			case "ROLLBACK": RollbackTran(); return;
			case "RETURN": throw new ReturnSignal(t.Count > 1 ? Eval(t.GetRange(1, t.Count - 1)) : 0L);
			case "BREAK": throw new LoopSignal { Break = true };
			case "CONTINUE": throw new LoopSignal();
			case "RAISERROR":
				{
					var args = Sql.SplitComma(t[1].Op("(") ? Sql.Tree(t.GetRange(1, t.Count - 1))[0].Kids : Sql.Tree(t.GetRange(1, t.Count - 1)));
					var msg = Convert.ToString(EvalNodes(args[0]), CultureInfo.InvariantCulture);
					// Only the d, i, s, u, x and X placeholders are filled, each with the plain
					// string of its argument. Width and flags are dropped, and %o is left as is,
					// whereas SQL Server applies all of them. A numeric first argument is printed
					// as the message text with error number 50000, while SQL Server looks it up as
					// a message number.
					int ai = 3; msg = Regex.Replace(msg, "%[-+ 0#]*[0-9]*[disuxX]", m => ai < args.Count ? Convert.ToString(EvalNodes(args[ai++]), CultureInfo.InvariantCulture) : m.Value);
					long sev = args.Count > 1 ? Convert.ToInt64(EvalNodes(args[1])) : 16;
					if (sev <= 10) { OnInfo(msg); return; }
					throw new SqlErr(msg, 50000);
				}
			case "ENABLE": case "DISABLE":
				if (t.Count >= 3 && t[1].Is("TRIGGER"))
				{
					string nm = t[2].T;
					// The ON part of ENABLE/DISABLE TRIGGER is ignored, so ALL switches every
					// trigger in the catalog. SQL Server limits ALL to the named table or
					// database.
					int n = Query("UPDATE __objects SET is_disabled=@d WHERE type='TR' AND (name=@n OR @n='ALL')", ("d", w == "DISABLE" ? 1L : 0L), ("n", t[2].Is("ALL") ? "ALL" : nm)).Changes > 0 ? 1 : 0;
					if (n == 0) throw new SqlErr($"Cannot find the object \"{nm}\" because it does not exist or you do not have permissions.", 1088);
					Done(null); return;
				}
				break;
		}
		Generic(t, true);
	}

	/// <summary>Runs a statement after rewriting; results go to the client.</summary>
	void Generic(List<Tok> t, bool report = true) => RunSql(Sql.Rewrite(t, Cx()), report, t[0].U);

	void RunSql(string sql, bool report, string verb)
	{
		bool isQuery = verb is "SELECT" or "WITH" or "VALUES";
		if (FmtOnly && !isQuery && verb is "INSERT" or "UPDATE" or "DELETE") { Done(null); return; }
		var q = Query(sql, FmtOnly);
		if (q.Cols != null) { Result(q); return; }
		if (report) Done(verb is "INSERT" or "UPDATE" or "DELETE" or "MERGE" ? q.Changes : null, verb == "DELETE" ? (byte)0xC4 : verb == "UPDATE" ? (byte)0xC5 : (byte)0xC3);
	}

	void Result(QR q)
	{
		var cols = TypeCols(q);
		if (quiet == 0) OnResult(cols, q.Rows);
		Done(q.Rows.Count, 0xC1);
	}

	// SELECT: assignment form (SELECT @v = ...), SELECT ... INTO, or a plain query
	void Select(List<Tok> t)
	{
		var l = Sql.Tree(t);
		int k = 1;
		if (k < l.Count && l[k].Is("DISTINCT", "ALL")) k++;
		if (k + 1 < l.Count && l[k].Is("TOP")) k += 2;
		int from = l.FindIndex(n => n.Is("FROM"));
		int end = from < 0 ? l.FindIndex(n => n.Is("WHERE", "GROUP", "ORDER", "HAVING", "UNION", "OPTION")) : from;
		if (end < 0) end = l.Count;
		if (k < l.Count && l[k].Tk?.K == 'v' && k + 1 < l.Count && l[k + 1].Op("="))
		{
			var items = Sql.SplitComma(l.GetRange(k, end - k)); var names = new List<string>(); var sel = new List<Node>(l.GetRange(0, k));
			foreach (var it in items)
			{
				if (it.Count < 3 || it[0].Tk?.K != 'v' || !it[1].Op("=")) throw new SqlErr("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.", 141);
				names.Add(it[0].Tk.T); if (sel.Count > k) sel.Add(Node.L(new Tok('o', ","))); sel.AddRange(it.GetRange(2, it.Count - 2));
			}
			sel.AddRange(l.GetRange(end, l.Count - end));
			var q = Query(Sql.Emit(Sql.RewriteNodes(sel, Cx(), true)));
			if (q.Rows.Count > 0) for (int i = 0; i < names.Count; i++) SetVar(names[i], q.Rows[^1][i]);
			Done(q.Rows.Count); return;
		}
		int into = l.FindIndex(n => n.Is("INTO"));
		if (into > 0 && (from < 0 || into < from) && into + 1 < l.Count)
		{
			int ne = into + 2; while (ne + 1 < l.Count && l[ne].Op(".")) ne += 2;
			var target = l.GetRange(into + 1, ne - into - 1); var nameTok = target[^1].Tk;
			var rest = new List<Node>(l); rest.RemoveRange(into, ne - into);
			string sel = Sql.Emit(Sql.RewriteNodes(rest, Cx(), true));
			bool temp = nameTok.K == 't';
			string tname = temp ? nameTok.ToString() : Sql.Emit(Sql.RewriteNodes(target, Cx()));
			var meta = Query(sel, true);
			var defs = meta.Cols.Select(c => $"\"{c.Name.Replace("\"", "\"\"")}\" {(string.IsNullOrEmpty(c.Decl) ? "" : c.Decl)}");
			Exec($"CREATE {(temp ? "TEMP " : "")}TABLE {tname} ({string.Join(", ", defs)})");
			Normalize(nameTok.T, temp);
			Done(Query($"INSERT INTO {tname} {sel}").Changes);
			return;
		}
		// A top-level CAST(x AS type) item keeps its type, as SQLite only types plain columns: CAST(NULL AS DATE) is a date column.
		var its = Sql.SplitComma(l.GetRange(k, end - k));
		castHints = its.Any(it => it.Any(n => n.Op("*"))) ? null : its.Select(it => it.Count > 1 && it[0].Is("CAST") && it[1].Paren && it[1].Kids.FindLastIndex(x => x.Is("AS")) is int a && a > 0
			? Sql.Emit(it[1].Kids.GetRange(a + 1, it[1].Kids.Count - a - 1)) : null).ToArray();
		try { RunSql(Sql.Emit(Sql.RewriteNodes(l, Cx(), true)), true, "SELECT"); }
		finally { castHints = null; }
	}
	string[] castHints;

	void Insert(List<Tok> t)
	{
		var l = new List<Tok>(t);
		if (!l[1].Is("INTO")) l.Insert(1, new Tok('w', "INTO"));
		Generic(l);
	}

	static bool IsJoinKw(Node n) => n.Is("JOIN", "INNER", "LEFT", "RIGHT", "CROSS", "FULL", "OUTER") || n.Op(",");
	void Update(List<Tok> t)
	{
		var l = Sql.RewriteNodes(Sql.Tree(t), Cx(), true);
		int set = l.FindIndex(n => n.Is("SET"));
		if (set < 0) throw new SqlErr("Incorrect syntax near 'UPDATE'.", 102);
		int from = l.FindIndex(set, n => n.Is("FROM")), where = l.FindIndex(set, n => n.Is("WHERE"));
		int setEnd = from >= 0 ? from : where >= 0 ? where : l.Count;
		var items = Sql.SplitComma(l.GetRange(set + 1, setEnd - set - 1));
		foreach (var it in items) if (it.Count > 3 && it[1].Op(".") && it[3].Op("=")) it.RemoveRange(0, 2);
		string setSql = string.Join(", ", items.Select(Sql.Emit));
		string target = Sql.Emit(l.GetRange(1, set - 1));
		string whereSql = where >= 0 ? Sql.Emit(l.GetRange(where + 1, l.Count - where - 1)) : null;
		if (from < 0) { RunSql($"UPDATE {target} SET {setSql}" + (whereSql != null ? " WHERE " + whereSql : ""), true, "UPDATE"); return; }
		var f = l.GetRange(from + 1, (where >= 0 ? where : l.Count) - from - 1);
		int p = 1; if (p < f.Count && f[p].Is("AS")) p++;
		string tbl = Sql.Emit(f.GetRange(0, 1)); string alias = null;
		if (p < f.Count && !IsJoinKw(f[p]) && !f[p].Is("ON")) { alias = Sql.Emit(f.GetRange(p, 1)); p++; }
		bool isTarget = string.Equals(target, alias ?? tbl, StringComparison.OrdinalIgnoreCase) || string.Equals(target, tbl, StringComparison.OrdinalIgnoreCase);
		// target INNER JOINed later (FROM x INNER JOIN target t ON c): put it first and give c to x's join
		for (int i = p; !isTarget && i < f.Count; i++)
		{
			if (!f[i - 1].Is("JOIN")) continue;
			int js = i; while (js > p && IsJoinKw(f[js - 1])) js--;
			int on = f.FindIndex(i, n => n.Is("ON")), e = f.FindIndex(i, n => IsJoinKw(n)); if (e < 0) e = f.Count;
			if (on < 0 || on > e || f.Skip(js).Take(i - js).Any(n => n.Is("LEFT", "RIGHT", "FULL", "CROSS"))) continue;
			var names = f.GetRange(i, on - i).Where(n => !n.Is("AS")).Select(n => Sql.Emit(new List<Node> { n }));
			if (!names.Any(x => string.Equals(x, target, StringComparison.OrdinalIgnoreCase))) continue;
			var nf = f.GetRange(i, on - i); nf.Add(Node.L(new Tok('w', "JOIN"))); nf.AddRange(f.GetRange(0, p)); nf.AddRange(f.GetRange(on, e - on));
			nf.AddRange(f.GetRange(p, js - p)); nf.AddRange(f.GetRange(e, f.Count - e));
			f = nf; p = 1; if (p < f.Count && f[p].Is("AS")) p++;
			tbl = Sql.Emit(f.GetRange(0, 1)); alias = null;
			if (p < f.Count && !IsJoinKw(f[p]) && !f[p].Is("ON")) { alias = Sql.Emit(f.GetRange(p, 1)); p++; }
			isTarget = true;
		}
		// Here the updated table must be the first table in FROM or be reached by an inner join.
		// SQL Server accepts the target anywhere in FROM.
		if (!isTarget) throw new SqlErr("UPDATE ... FROM: the stand-in needs the updated table to be the first table in FROM.");
		string head = $"UPDATE {tbl}" + (alias != null ? $" AS {alias}" : "") + $" SET {setSql}";
		var rest = f.GetRange(p, f.Count - p);
		if (rest.Count == 0) { RunSql(head + (whereSql != null ? " WHERE " + whereSql : ""), true, "UPDATE"); return; }
		// other tables: INNER joins become comma joins with their ON in WHERE (SQLite's FROM may not refer to the target)
		var fr = new List<string>(); var conds = new List<string>(); int q = 0;
		while (q < rest.Count)
		{
			int js = q; while (q < rest.Count && IsJoinKw(rest[q])) q++;
			bool left = rest.Skip(js).Take(q - js).Any(n => n.Is("LEFT", "RIGHT", "FULL"));
			int e = rest.FindIndex(q, n => IsJoinKw(n)); if (e < 0) e = rest.Count;
			var seg = rest.GetRange(q, e - q); int on = seg.FindIndex(n => n.Is("ON"));
			if (left) fr.Add(" " + Sql.Emit(rest.GetRange(js, e - js)));
			else { fr.Add((fr.Count > 0 ? ", " : " ") + Sql.Emit(on < 0 ? seg : seg.GetRange(0, on))); if (on >= 0) conds.Add("(" + Sql.Emit(seg.GetRange(on + 1, seg.Count - on - 1)) + ")"); }
			q = e;
		}
		if (whereSql != null) conds.Add("(" + whereSql + ")");
		RunSql(head + " FROM" + string.Concat(fr) + (conds.Count > 0 ? " WHERE " + string.Join(" AND ", conds) : ""), true, "UPDATE");
	}

	void Delete(List<Tok> t)
	{
		var l = Sql.RewriteNodes(Sql.Tree(t), Cx(), true);
		if (l.Count > 1 && !l[1].Is("FROM"))
		{
			int from = l.FindIndex(n => n.Is("FROM"));
			if (from < 0) { l.Insert(1, Node.L(new Tok('w', "FROM"))); }
			else
			{
				string alias = Sql.Emit(l.GetRange(1, from - 1));
				var f = l.GetRange(from + 1, l.Count - from - 1);
				string tbl = Sql.Emit(f.GetRange(0, 1));
				RunSql($"DELETE FROM {tbl} WHERE rowid IN (SELECT {alias}.rowid FROM {Sql.Emit(f)})", true, "DELETE");
				return;
			}
		}
		RunSql(Sql.Emit(l), true, "DELETE");
	}

	// DECLARE @a type [= expr], @t TABLE (...)
	void Declare(List<Tok> t)
	{
		foreach (var it in Sql.SplitComma(Sql.Tree(t.GetRange(1, t.Count - 1))))
		{
			if (it.Count < 2 || it[0].Tk?.K != 'v') throw new SqlErr("Incorrect syntax near 'DECLARE'.", 102);
			string name = it[0].Tk.T; int k = 1; if (it[k].Is("AS")) k++;
			if (it[k].Is("TABLE"))
			{
				if (k + 1 >= it.Count || !it[k + 1].Paren) throw new SqlErr("Incorrect syntax near 'TABLE'.", 102);
				cx.TableVars.Add(name);
				Exec($"DROP TABLE IF EXISTS temp.\"@{name.ToLowerInvariant()}\"");
				Exec($"CREATE TEMP TABLE \"@{name.ToLowerInvariant()}\" {Sql.Emit(TableDefs(new List<Node> { it[k + 1] }))}");
				continue;
			}
			// DECLARE CURSOR fails in this stub, while SQL Server supports cursors.
			if (it[k].Is("CURSOR")) throw new SqlErr("Cursors are not supported by this stand-in.");
			int eq = it.FindIndex(n => n.Op("="));
			varTypes[name] = Sql.Emit(it.GetRange(k, (eq < 0 ? it.Count : eq) - k));
			Vars[name] = null;
			if (eq >= 0) SetVar(name, EvalNodes(it.GetRange(eq + 1, it.Count - eq - 1)));
		}
	}

	void SetVar(string name, object v)
	{
		if (!Vars.ContainsKey(name)) throw new SqlErr($"Must declare the scalar variable \"@{name}\".", 137);
		varTypes.TryGetValue(name, out var ty); ty = (ty ?? "").ToLowerInvariant();
		if (v != null && v is not DBNull)
		{
			if (Regex.IsMatch(ty, @"^(big|small|tiny)?int|^bit") && v is string s1) v = long.Parse(s1.Trim(), CultureInfo.InvariantCulture);
			else if (Regex.IsMatch(ty, @"^(decimal|numeric|float|real|money)") && v is string s2) v = double.Parse(s2.Trim(), CultureInfo.InvariantCulture);
			else if (Regex.IsMatch(ty, @"^(big|small|tiny)?int") && v is double d) v = (long)Math.Truncate(d);
			else if (Regex.IsMatch(ty, @"char|text|sysname") && v is not string && v is not byte[]) v = Convert.ToString(v, CultureInfo.InvariantCulture);
			var m = Regex.Match(ty, @"char\s*\(\s*(\d+)\s*\)");
			if (m.Success && v is string s3 && s3.Length > int.Parse(m.Groups[1].Value)) v = s3.Substring(0, int.Parse(m.Groups[1].Value));
		}
		Vars[name] = v is DBNull ? null : v;
	}

	void SetStmt(List<Tok> t)
	{
		if (t.Count >= 3 && t[1].K == 'v')
		{
			string name = t[1].T; var op = t[2];
			var expr = t.GetRange(3, t.Count - 3);
			if (op.T is "+=" or "-=" or "*=" or "/=")
			{
				var e = new List<Tok> { new Tok('v', name), new Tok('o', op.T.Substring(0, 1)), new Tok('o', "(") }; e.AddRange(expr); e.Add(new Tok('o', ")"));
				expr = e;
			}
			else if (!op.Op("=")) throw new SqlErr("Incorrect syntax near '" + op.T + "'.", 102);
			SetVar(name, Eval(expr)); return;
		}
		string opt = t.Count > 1 ? t[1].U : "";
		bool on = t.Count > 2 && t[^1].Is("ON");
		switch (opt)
		{
			// SET options other than NOCOUNT, FMTONLY and NO_BROWSETABLE are accepted and silently
			// ignored. Only the first option named is looked at. In SQL Server these options take
			// effect.
			case "NOCOUNT": NoCount = on; break;
			case "FMTONLY": FmtOnly = on; break;
			case "NO_BROWSETABLE": Browse = on; break;
		}
	}

	object Eval(List<Tok> t) => EvalNodes(Sql.Tree(t));
	object EvalNodes(List<Node> n)
	{
		if (n.Count == 1 && !n[0].IsGroup && n[0].Tk.K == 's') return n[0].Tk.T;
		if (n.Count == 1 && !n[0].IsGroup && n[0].Tk.K == 'v' && Vars.TryGetValue(n[0].Tk.T, out var vv)) return vv;
		return Scalar("SELECT " + Sql.Emit(Sql.RewriteNodes(n, Cx(), true)));
	}
	object Scalar(string sql) { var q = Query(sql); return q.Rows.Count > 0 && q.Rows[0].Length > 0 ? q.Rows[0][0] : null; }

	// ---------------- transactions ----------------
	public void BeginTran() { if (TranCount == 0) Exec("BEGIN"); TranCount++; }
	public void CommitTran()
	{
		if (TranCount == 0) throw new SqlErr("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
		if (--TranCount == 0) Exec("COMMIT");
	}
	public void RollbackTran()
	{
		if (TranCount == 0) throw new SqlErr("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
		TranCount = 0; Exec("ROLLBACK");
	}
}

static class NodeExt { public static bool Name(this Node n) => n.Tk != null && n.Tk.Name; }
