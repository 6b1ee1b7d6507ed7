// Test stand-in for SQL Server (not the real product): SQLite statement execution, result typing and T-SQL functions.
using System.Globalization;
using System.Text.RegularExpressions;
using SQLitePCL;

namespace SqlServerStub;

/// <summary>
/// Runs SQL text on SQLite one statement at a time, binding named parameters from arguments or
/// session variables. It maps SQLite errors to SQL Server error numbers and fits each result column
/// to a declared or inferred SQL Server type. It also registers T-SQL functions as SQLite
/// functions, so SQLite's own rules, not SQL Server's, decide how statements behave.
/// </summary>
public class RawCol { public string Name, Decl, Table, Origin, Db; }
public class QR { public RawCol[] Cols; public List<object[]> Rows = new(); public long Changes; }

public partial class Engine
{
	// ---------------- SQLite access ----------------
	void Exec(string sql) => Query(sql);
	void TryExec(string sql) { try { Query(sql); } catch (SqlErr) { } }
	QR Query(string sql, params (string, object)[] ps) => Query(sql, false, ps);

	QR Query(string sql, bool fmtOnly, params (string, object)[] ps)
	{
		QR last = new();
		while (!string.IsNullOrWhiteSpace(sql))
		{
			int rc = raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt st, out string tail);
			if (rc != raw.SQLITE_OK) throw Err();
			sql = tail;
			if (st == null || st.IsInvalid) continue;
			using (st)
			{
				var q = new QR();
				for (int i = 1, n = raw.sqlite3_bind_parameter_count(st); i <= n; i++)
				{
					string pn = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string() ?? "";
					string key = pn.TrimStart('@', '$', ':');
					var hit = ps.FirstOrDefault(p => p.Item1 == key);
					object v;
					if (hit.Item1 != null) v = hit.Item2;
					else if (!Vars.TryGetValue(key, out v)) throw new SqlErr($"Must declare the scalar variable \"{pn}\".", 137);
					Bind(st, i, v);
				}
				int nc = raw.sqlite3_column_count(st);
				if (nc > 0)
				{
					q.Cols = new RawCol[nc];
					for (int i = 0; i < nc; i++)
						q.Cols[i] = new RawCol
						{
							Name = raw.sqlite3_column_name(st, i).utf8_to_string() ?? "", Decl = raw.sqlite3_column_decltype(st, i).utf8_to_string(),
							Table = raw.sqlite3_column_table_name(st, i).utf8_to_string(), Origin = raw.sqlite3_column_origin_name(st, i).utf8_to_string(),
							Db = raw.sqlite3_column_database_name(st, i).utf8_to_string()
						};
					if (fmtOnly) { last = q; continue; }
				}
				while (true)
				{
					rc = raw.sqlite3_step(st);
					if (rc == raw.SQLITE_ROW)
					{
						var row = new object[nc];
						for (int i = 0; i < nc; i++)
							row[i] = raw.sqlite3_column_type(st, i) switch
							{
								raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
								raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
								raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
								raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
								_ => null
							};
						q.Rows.Add(row);
					}
					else if (rc == raw.SQLITE_DONE) break;
					else throw Err();
				}
				q.Changes = nc > 0 ? -1 : raw.sqlite3_changes(db);
				last = q;
			}
		}
		return last;
	}

	SqlErr Err()
	{
		string m = raw.sqlite3_errmsg(db).utf8_to_string() ?? "SQLite error";
		if (m.StartsWith("CHECK constraint failed: length(")) return new SqlErr("String or binary data would be truncated.", 8152);
		int n = m.StartsWith("no such table") ? 208 : m.StartsWith("no such column") ? 207 : m.Contains("UNIQUE constraint") ? 2627
			  : m.Contains("NOT NULL constraint") ? 515 : m.Contains("syntax error") ? 102 : m.StartsWith("no such function") ? 195 : 50000;
		return new SqlErr(m, n);
	}

	static void Bind(sqlite3_stmt st, int i, object v)
	{
		switch (v)
		{
			case null: case DBNull: raw.sqlite3_bind_null(st, i); break;
			case long l: raw.sqlite3_bind_int64(st, i, l); break;
			case int n: raw.sqlite3_bind_int64(st, i, n); break;
			case short n: raw.sqlite3_bind_int64(st, i, n); break;
			case byte n: raw.sqlite3_bind_int64(st, i, n); break;
			case bool b: raw.sqlite3_bind_int64(st, i, b ? 1 : 0); break;
			case double d: raw.sqlite3_bind_double(st, i, d); break;
			case float f: raw.sqlite3_bind_double(st, i, f); break;
			case decimal m: if (m == decimal.Truncate(m) && m <= long.MaxValue && m >= long.MinValue) raw.sqlite3_bind_int64(st, i, (long)m); else raw.sqlite3_bind_double(st, i, (double)m); break;
			case byte[] b: raw.sqlite3_bind_blob(st, i, b); break;
			case DateTime dt: raw.sqlite3_bind_text(st, i, dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)); break;
			default: raw.sqlite3_bind_text(st, i, Convert.ToString(v, CultureInfo.InvariantCulture)); break;
		}
	}

	// ---------------- result typing ----------------
	static readonly Dictionary<string, (int id, int len, int prec, int scale)> Types = new()
	{
		["bigint"] = (127, 8, 19, 0), ["integer"] = (127, 8, 19, 0), ["int"] = (56, 4, 10, 0), ["smallint"] = (52, 2, 5, 0), ["tinyint"] = (48, 1, 3, 0),
		["bit"] = (104, 1, 1, 0), ["decimal"] = (106, 9, 18, 0), ["numeric"] = (108, 9, 18, 0), ["money"] = (60, 8, 19, 4), ["float"] = (62, 8, 53, 0),
		["real"] = (59, 4, 24, 0), ["datetime"] = (61, 8, 23, 3), ["smalldatetime"] = (58, 4, 16, 0), ["date"] = (40, 3, 10, 0), ["time"] = (41, 5, 16, 7),
		["datetime2"] = (42, 8, 27, 7), ["nvarchar"] = (231, 2, 0, 0), ["varchar"] = (167, 1, 0, 0), ["nchar"] = (239, 2, 0, 0), ["char"] = (175, 1, 0, 0),
		["ntext"] = (99, 16, 0, 0), ["text"] = (35, 16, 0, 0), ["varbinary"] = (165, 1, 0, 0), ["binary"] = (173, 1, 0, 0), ["image"] = (34, 16, 0, 0),
		["uniqueidentifier"] = (36, 16, 0, 0), ["xml"] = (241, -1, 0, 0), ["sysname"] = (231, 256, 0, 0)
	};
	static (string b, int n, int s) ParseDecl(string decl)
	{
		var m = Regex.Match(decl ?? "", @"^\s*([A-Za-z_][A-Za-z_0-9 ]*?)(?:\s+REAL)?\s*(?:\(\s*([A-Za-z0-9]+)\s*(?:,\s*(\d+)\s*)?\))?\s*$");
		string a = m.Groups[2].Value;
		return (m.Groups[1].Value.Trim().ToLowerInvariant(), a.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.TryParse(a, out var n) ? n : 0, int.TryParse(m.Groups[3].Value, out var s) ? s : 0);
	}
	/// <summary>sys.types-style id, max_length, precision and scale of a declared column type.</summary>
	static (int id, int len, int prec, int scale) TypeOf(string decl)
	{
		var (b, n, s) = ParseDecl(decl);
		if (!Types.TryGetValue(b, out var t)) return (231, -1, 0, 0);
		if (b is "decimal" or "numeric") { int p = n > 0 ? n : 18; return (t.id, p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17, p, s); }
		if (b.EndsWith("char") || b.EndsWith("binary")) return (t.id, n < 0 || n == 0 && b.StartsWith("var") || n == 0 && b == "nvarchar" ? -1 : t.len * Math.Max(n, 1), 0, 0);
		return t;
	}

	static Col FromDecl(string name, string decl)
	{
		var (b, n, s) = ParseDecl(decl);
		switch (b)
		{
			case "bigint": case "integer": case "int": case "smallint": case "tinyint": return Col.Of(name, 0x26, Types[b].len);
			case "bit": return Col.Of(name, 0x68, 1);
			case "decimal": case "numeric": return Col.Of(name, 0x6A, 17, (byte)(n <= 0 ? 18 : Math.Min(n, 38)), (byte)s);
			case "money": case "smallmoney": return Col.Of(name, 0x6A, 17, 19, 4);
			case "float": case "real": case "double": return Col.Of(name, 0x6D, 8);
			case "datetime": case "smalldatetime": case "datetime2": case "datetimeoffset": return Col.Of(name, 0x6F, 8);
			case "date": return Col.Of(name, 0x28, 3);
			case "nvarchar": case "varchar": case "nchar": case "char": case "sysname": return Col.Of(name, 0xE7, b == "sysname" ? 256 : n <= 0 || n > 4000 ? -1 : n * 2);
			case "text": case "ntext": case "xml": case "time": return Col.Of(name, 0xE7, -1);
			case "uniqueidentifier": return Col.Of(name, 0xE7, 72);
			case "varbinary": case "binary": case "image": case "blob": return Col.Of(name, 0xA5, n <= 0 || n > 8000 ? -1 : n);
		}
		return null;
	}

	static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss" };
	public static DateTime? ToDate(object v) => v switch
	{
		DateTime d => d,
		string s when DateTime.TryParseExact(s.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) => d,
		_ => null
	};

	/// <summary>Converts one SQLite value for a declared column type; may widen the column. False = does not fit.</summary>
	static bool Conv(Col c, object v, out object r)
	{
		r = v; if (v == null) return true;
		switch (c.Type)
		{
			case 0x26:
				{
					long l;
					if (v is long x) l = x;
					else if (v is double d && d == Math.Floor(d) && Math.Abs(d) < 9e18) l = (long)d;
					else if (v is string s && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var y)) l = y;
					else return false;
					if (c.Len == 4 && (l > int.MaxValue || l < int.MinValue) || c.Len == 2 && (l > short.MaxValue || l < short.MinValue) || c.Len == 1 && (l < 0 || l > 255)) c.Len = 8;
					r = l; return true;
				}
			case 0x68:
				if (v is long b) { r = b != 0; return true; }
				if (v is double bd) { r = bd != 0; return true; }
				if (v is string bs) { bs = bs.Trim(); if (bs is "1" or "0") { r = bs == "1"; return true; } if (bool.TryParse(bs, out var bb)) { r = bb; return true; } }
				return false;
			case 0x6D:
				if (v is long or double) { r = Convert.ToDouble(v); return true; }
				if (v is string fs && double.TryParse(fs, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) { r = f; return true; }
				return false;
			case 0x6A:
				{
					decimal m;
					if (v is long ml) m = ml;
					else if (v is double md && !double.IsNaN(md) && Math.Abs(md) < 7.9e28) m = (decimal)md;
					else if (v is string ms && decimal.TryParse(ms, NumberStyles.Float, CultureInfo.InvariantCulture, out var mm)) m = mm;
					else return false;
					m = Math.Round(m, c.Scale, MidpointRounding.AwayFromZero);
					var ip = decimal.Truncate(Math.Abs(m)).ToString(CultureInfo.InvariantCulture).TrimStart('0').Length;
					if (ip > c.Prec - c.Scale) c.Prec = (byte)Math.Min(38, ip + c.Scale);
					r = m; return true;
				}
			case 0x6F: case 0x28:
				{ var d = ToDate(v); if (d == null) return false; r = d.Value; return true; }
			case 0xE7:
				if (v is byte[]) return false;
				r = v is double dd ? dd.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				if (c.Len > 0 && ((string)r).Length * 2 > c.Len) c.Len = ((string)r).Length * 2 > 8000 ? -1 : 8000;
				return true;
			case 0xA5:
				if (v is byte[] bl) { if (c.Len > 0 && bl.Length > c.Len) c.Len = -1; return true; }
				return false;
		}
		return false;
	}

	static Col Infer(string name, List<object[]> rows, int i)
	{
		bool any = false, allLong = true, allNum = true, allBlob = true, ints = true; int maxLen = 0;
		foreach (var row in rows)
		{
			var v = row[i]; if (v == null) continue; any = true;
			if (v is long l) { allBlob = false; if (l > int.MaxValue || l < int.MinValue) ints = false; }
			else if (v is double) { allBlob = false; allLong = false; }
			else if (v is string s) { allNum = false; allBlob = false; maxLen = Math.Max(maxLen, s.Length); }
			else if (v is byte[]) allNum = false;
		}
		if (!any) return rows.Count == 0 ? Col.Of(name, 0xE7, 8000) : Col.Of(name, 0x26, 4);
		if (allNum) return allLong ? Col.Of(name, 0x26, ints ? 4 : 8) : Col.Of(name, 0x6D, 8);
		if (allBlob) return Col.Of(name, 0xA5, -1);
		return Col.Of(name, 0xE7, maxLen > 4000 ? -1 : 8000);
	}

	static readonly Regex Ident = new(@"^[\p{L}_][\p{L}\p{N}_$#@]*$");
	Col[] TypeCols(QR q)
	{
		var cols = new Col[q.Cols.Length];
		for (int i = 0; i < cols.Length; i++)
		{
			var rc = q.Cols[i];
			string name = rc.Table == null && !Ident.IsMatch(rc.Name) ? "" : rc.Name;
			var c = FromDecl(name, string.IsNullOrEmpty(rc.Decl) && i < (castHints?.Length ?? 0) ? castHints[i] : rc.Decl);
			if (c == null || q.Rows.Any(r => !Conv(c, r[i], out _))) c = Infer(name, q.Rows, i);
			foreach (var r in q.Rows)
				if (Conv(c, r[i], out var v)) r[i] = v;
				else r[i] = r[i] is byte[] b ? "0x" + Convert.ToHexString(b) : Convert.ToString(r[i], CultureInfo.InvariantCulture);
			if (rc.Table != null && rc.Origin != null)
			{
				c.BaseTable = rc.Table; c.BaseCol = rc.Origin;
				if (raw.sqlite3_table_column_metadata(db, rc.Db, rc.Table, rc.Origin, out _, out _, out int notNull, out int pk, out _) == 0)
				{ c.IsKey = Browse && pk != 0; c.Nullable = notNull == 0 || q.Rows.Any(r => r[i] == null); }
			}
			cols[i] = c;
		}
		return cols;
	}

	// ---------------- T-SQL functions registered in SQLite ----------------
	static string Str(object o) => o == null || o is DBNull ? null : o is double d ? d.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(o, CultureInfo.InvariantCulture);
	static object N(object o) => o ?? DBNull.Value;
	static string Fmt(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
	static DateTime DateArg(object o) => ToDate(o is DBNull ? null : o) ?? throw new SqlErr("Conversion failed when converting date and/or time from character string.", 241);

	void F(string name, Func<object[], object> f, bool det = true, bool nullIn = true) =>
		conn.CreateFunction<object>(name, a =>
		{
			var args = a.Select(x => x is DBNull ? null : x).ToArray();
			return nullIn && args.Any(x => x == null) ? DBNull.Value : N(f(args));
		}, det);
	void RegisterFunctions()
	{
		// These return a formatted string with milliseconds, whereas SQL Server's GETDATE returns
		// a datetime value and SYSDATETIME a datetime2 value.
		F("getdate", a => Fmt(DateTime.Now), false); F("sysdatetime", a => Fmt(DateTime.Now), false); F("getutcdate", a => Fmt(DateTime.UtcNow), false);
		// NEWID here gives an uppercase string rather than a uniqueidentifier value as in SQL
		// Server.
		F("newid", a => Guid.NewGuid().ToString().ToUpperInvariant(), false);
		F("len", a => (long)Str(a[0]).TrimEnd(' ').Length);
		// Any value that is neither a string nor binary reports 8 bytes here; SQL Server reports
		// the size of the actual type, such as 4 for int.
		F("datalength", a => a[0] switch { byte[] b => (long)b.Length, string s => (long)s.Length * 2, _ => 8L });
		F("charindex", a =>
		{
			int start = a.Length > 2 ? Math.Max(1, (int)Convert.ToInt64(a[2])) : 1; string s = Str(a[1]);
			return start > s.Length ? 0L : (long)(s.IndexOf(Str(a[0]), start - 1, StringComparison.OrdinalIgnoreCase) + 1);
		});
		F("isnumeric", a => a[0] is long or double || a[0] is string s && s.Trim().Length > 0 && double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, Inv, out _) ? 1L : 0L, true, false);
		F("quotename", a => Str(a.Length > 1 ? a[1] : "[") == "'" ? "'" + Str(a[0]).Replace("'", "''") + "'" : "[" + Str(a[0]).Replace("]", "]]") + "]");
		F("replicate", a => string.Concat(Enumerable.Repeat(Str(a[0]), (int)Math.Max(0, Convert.ToInt64(a[1])))));
		F("space", a => new string(' ', (int)Math.Max(0, Convert.ToInt64(a[0]))));
		F("tsql_left", a => { string s = Str(a[0]); return s.Substring(0, (int)Math.Clamp(Convert.ToInt64(a[1]), 0, s.Length)); });
		F("tsql_right", a => { string s = Str(a[0]); return s.Substring(s.Length - (int)Math.Clamp(Convert.ToInt64(a[1]), 0, s.Length)); });
		F("upper", a => Str(a[0]).ToUpperInvariant()); F("lower", a => Str(a[0]).ToLowerInvariant());
		F("tsql_add", a => Add(a[0], a[1]), true, false);
		F("tsql_str", a =>
		{
			string v = Str(a[0]); int n = (int)Convert.ToInt64(a[1]);
			if (v.Length > n) v = v.Substring(0, n);
			return Convert.ToInt64(a[2]) == 1 ? v.PadRight(n) : v;
		});
		F("tsql_todate", a => DateArg(a[0]).ToString("yyyy-MM-dd", Inv));
		F("tsql_style", a => ToDate(a[0]) is not DateTime d || a[0] is not string ? a[0] : d.ToString(Convert.ToInt64(a[1]) switch
		{
			120 or 20 => "yyyy-MM-dd HH:mm:ss", 23 => "yyyy-MM-dd", 112 => "yyyyMMdd", 104 => "dd.MM.yyyy", 103 => "dd/MM/yyyy",
			101 => "MM/dd/yyyy", 108 => "HH:mm:ss", 126 => "yyyy-MM-ddTHH:mm:ss.fff", _ => "yyyy-MM-dd HH:mm:ss.fff"
		}, Inv));
		F("nextval", a => NextVal(Str(a[0])), false);
		F("objid", a => ObjId(Str(a[0])));
		F("typeid", a => (long)TypeOf(Str(a[0])).id); F("typelen", a => (long)TypeOf(Str(a[0])).len); F("typeprec", a => (long)TypeOf(Str(a[0])).prec); F("typescale", a => (long)TypeOf(Str(a[0])).scale);
		// Fixed names here: SQL Server reports the caller's actual schema, user and login instead
		// of always dbo and sa.
		F("db_name", a => Catalog, false); F("schema_name", a => "dbo"); F("user_name", a => "dbo", false); F("suser_sname", a => "sa", false);
		F("object_id", a =>
		{
			var p = Sql.Lex(Str(a[0])).LastOrDefault(x => x.Name || x.K == 't'); if (p == null) return null;
			string n = Sql.Literal(p.T);
			return Scalar($"SELECT 1 FROM {(p.K == 't' ? "sqlite_temp_master" : "sqlite_master")} WHERE name={n} COLLATE NOCASE UNION ALL SELECT 1 FROM __objects WHERE name={n} UNION ALL SELECT 1 FROM __sequences WHERE name={n}") != null ? ObjId(p.T) : null;
		}, false);
		F("error_message", a => lastError, false); F("error_number", a => (long)lastErrorNumber, false);
		// Uses SQLite's last inserted rowid for the whole connection, so unlike SQL Server's
		// SCOPE_IDENTITY it is not limited to the current scope.
		F("scope_identity", a => raw.sqlite3_last_insert_rowid(db), false);
		F("year", a => (long)DateArg(a[0]).Year); F("month", a => (long)DateArg(a[0]).Month); F("day", a => (long)DateArg(a[0]).Day);
		F("dateadd", a =>
		{
			var d = DateArg(a[2]); int i = (int)Convert.ToDouble(a[1], Inv);
			return Fmt(Part(a[0]) switch
			{
				"y" => d.AddYears(i), "q" => d.AddMonths(3 * i), "m" => d.AddMonths(i), "w" => d.AddDays(7 * i),
				"h" => d.AddHours(i), "n" => d.AddMinutes(i), "s" => d.AddSeconds(i), _ => d.AddDays(i)
			});
		});
		F("datediff", a =>
		{
			// Weeks are whole 7-day spans here, whereas SQL Server counts week boundaries crossed;
			// for example, Saturday to the next Sunday gives 0 here and 1 in SQL Server.
			var x = DateArg(a[1]); var y = DateArg(a[2]); long T(DateTime d, long u) => d.Ticks / u;
			return Part(a[0]) switch
			{
				"y" => y.Year - x.Year, "q" => (y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3, "m" => (y.Year - x.Year) * 12 + y.Month - x.Month,
				"w" => (long)Math.Floor((y.Date - x.Date).TotalDays / 7), "h" => T(y, TimeSpan.TicksPerHour) - T(x, TimeSpan.TicksPerHour),
				"n" => T(y, TimeSpan.TicksPerMinute) - T(x, TimeSpan.TicksPerMinute), "s" => T(y, TimeSpan.TicksPerSecond) - T(x, TimeSpan.TicksPerSecond),
				_ => (long)(y.Date - x.Date).TotalDays
			};
		});
	}
	/// <summary>
	/// Unknown datepart names fall back to day here, whereas SQL Server rejects them.
	/// </summary>
	static string Part(object p) => Str(p).ToLowerInvariant() switch
	{
		"yy" or "yyyy" or "year" => "y", "qq" or "q" or "quarter" => "q", "mm" or "m" or "month" => "m", "wk" or "ww" or "week" => "w",
		"hh" or "hour" => "h", "mi" or "n" or "minute" => "n", "ss" or "s" or "second" => "s", _ => "d"
	};

	/// <summary>
	/// Object ids come from a hash of the upper-cased name, so a name gets the same id in every
	/// session; SQL Server assigns ids itself.
	/// </summary>
	public static long ObjId(string n)
	{
		uint h = 2166136261; foreach (char c in n.ToUpperInvariant()) { h ^= c; h *= 16777619; }
		return (h & 0x3FFFFFFF) + 1000;
	}

	/// <summary>T-SQL '+': string concatenation, number addition, or datetime + days.</summary>
	static object Add(object a, object b)
	{
		if (a == null || b == null) return null;
		if (a is string sa && b is string sb) return sa + sb;
		if (a is byte[] ba && b is byte[] bb) return ba.Concat(bb).ToArray();
		object Num(object o)
		{
			if (o is not string s) return o;
			s = s.Trim();
			if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return l;
			if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
			throw new SqlErr($"Conversion failed when converting the nvarchar value '{s}' to data type int.", 245);
		}
		if (a is string ds && Regex.IsMatch(ds, @"^\d{4}-\d\d-\d\d") && b is long or double && ToDate(ds) is DateTime dt) return Fmt(dt.AddDays(Convert.ToDouble(b)));
		a = Num(a); b = Num(b);
		if (a is long x && b is long y) { try { return checked(x + y); } catch (OverflowException) { return (double)x + y; } }
		return Convert.ToDouble(a, CultureInfo.InvariantCulture) + Convert.ToDouble(b, CultureInfo.InvariantCulture);
	}
}

public partial class Engine
{
	/// <summary>Inserts rows sent by BULK LOAD (SqlBulkCopy) in one transaction.</summary>
	public long InsertRows(string table, string[] cols, List<object[]> rows)
	{
		string sql = $"INSERT INTO \"{table.Replace("\"", "\"\"")}\" ({string.Join(",", cols.Select(c => "\"" + c.Replace("\"", "\"\"") + "\""))}) VALUES ({string.Join(",", cols.Select((c, i) => "@__b" + i))})";
		bool own = TranCount == 0; if (own) Exec("BEGIN");
		try
		{
			foreach (var r in rows) Query(sql, r.Select((v, i) => ("__b" + i, v)).ToArray());
			if (own) Exec("COMMIT");
		}
		catch { if (own) TryExec("ROLLBACK"); throw; }
		return rows.Count;
	}
}
