// Test stand-in for SQL Server (not the real product): listens on 127.0.0.1 and speaks enough TDS 7.4 for SqlClient.
using System.Net;
using System.Net.Sockets;
using System.Text;
using SqlServerStub;

// Accepts TDS connections on the loopback address and serves each one on its own background
// thread. A Session reads each client message and hands it, by packet type, to pre-login, login,
// SQL batch, RPC, bulk load or transaction-manager handling against an Engine, then sends the
// buffered reply as one response.
int port = 14330; string data = null, seed = null;
for (int i = 0; i < args.Length - 1; i++)
	switch (args[i]) { case "--port": port = int.Parse(args[++i]); break; case "--data": data = args[++i]; break; case "--seed": seed = args[++i]; break; }
if (data == null) { Console.Error.WriteLine("usage: SqlServerStub --port 14330 --data <folder> [--seed <file.sql>]"); return 2; }
SQLitePCL.Batteries_V2.Init();
Directory.CreateDirectory(data);
Engine.DataDir = Path.GetFullPath(data); Engine.SeedFile = seed == null ? null : Path.GetFullPath(seed);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SqlServerStub (test stand-in for SQL Server) listening on 127.0.0.1:{port}, data {Engine.DataDir}");
while (true)
{
	var client = listener.AcceptTcpClient();
	new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
}

class Session
{
	readonly TcpClient client; readonly TdsConn io; Engine eng;
	TdsWriter w; bool inRpc, closeAfter; int newPacketSize; string loginDb; string bulkTable; static long tranIds;
	byte[] tranDesc = new byte[8];
	static readonly bool Trace = Environment.GetEnvironmentVariable("STUB_TRACE") == "1";
	public Session(TcpClient c) { client = c; c.NoDelay = true; io = new TdsConn(c.GetStream()); }

	public void Run()
	{
		try
		{
			while (true)
			{
				var (type, data) = io.ReadMessage();
				w = new TdsWriter();
				if (io.Reset && eng != null && type is 1 or 3 or 14)
				{
					string old = eng.Catalog; eng.Reset(loginDb);
					if (old != eng.Catalog) w.EnvChange(1, eng.Catalog, old);
				}
				switch (type)
				{
					case 18: PreLogin(); io.Send(4, w.Buf.ToArray()); continue;
					case 16: Login(data); break;
					case 1: Guard(() => Batch(data)); break;
					case 3: Rpc(data); break;
					case 7: Guard(() => BulkLoad(data)); break;
					case 14: Guard(() => Tm(data)); break;
					case 6: w.Done(0xFD, 0x20, 0); break;
					default: Error(new SqlErr($"Unsupported TDS packet type {type}.")); w.Done(0xFD, 0x02, 0); break;
				}
				if (Trace) Console.Error.WriteLine($"<- type {type}: {Convert.ToHexString(data.Length > 600 ? data[..600] : data)}\n-> {Convert.ToHexString(w.Buf.Length > 1200 ? w.Buf.ToArray()[..1200] : w.Buf.ToArray())}");
				io.Send(4, w.Buf.ToArray());
				if (closeAfter) return;
				if (newPacketSize > 0) { io.PacketSize = newPacketSize; newPacketSize = 0; }
			}
		}
		catch (Exception e) when (e is EndOfStreamException or IOException or SocketException) { }
		catch (Exception e) { Console.Error.WriteLine("session error: " + e); }
		finally { eng?.Dispose(); client.Close(); }
	}

	void Error(Exception e) =>
		w.Message(true, e is SqlErr s ? s.Number : 50000, 16, e is SqlErr ? e.Message : e.GetType().Name + ": " + e.Message);

	void Guard(Action a)
	{
		try { a(); w.Done(0xFD, 0, 0); }
		catch (Exception e) when (e is not IOException)
		{
			if (e is not SqlErr) Console.Error.WriteLine("stub internal error: " + e);
			Error(e); w.Done(0xFD, 0x02, 0);
		}
	}

	void PreLogin()
	{
		// VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS
		var opts = new (byte id, byte[] v)[] { (0, new byte[] { 11, 0, 0x08, 0x34, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 }) };
		int off = opts.Length * 5 + 1;
		foreach (var (id, v) in opts) { w.B(id); w.B((byte)(off >> 8)); w.B((byte)off); w.B((byte)(v.Length >> 8)); w.B((byte)v.Length); off += v.Length; }
		w.B(0xFF);
		foreach (var (_, v) in opts) w.Bytes(v);
	}

	void Login(byte[] d)
	{
		int packet = BitConverter.ToInt32(d, 8); byte flags3 = d[27];
		string Field(int at) { int o = BitConverter.ToUInt16(d, at), n = BitConverter.ToUInt16(d, at + 2); return Encoding.Unicode.GetString(d, o, n * 2); }
		// Only the database name is read from the login record; unlike SQL Server, user name and
		// password are never checked.
		string database = Field(68);
		try
		{
			eng = new Engine(); eng.Open(database); loginDb = eng.Catalog;
			Hook();
		}
		catch (Exception e)
		{
			w.Message(true, e is SqlErr s ? s.Number : 4060, 14, e.Message); w.Done(0xFD, 0x02, 0);
			closeAfter = true; return;
		}
		if (packet < 512 || packet > 32767) packet = 4096;
		w.EnvChange(1, eng.Catalog, "master");
		w.Message(false, 5701, 0, $"Changed database context to '{eng.Catalog}'.");
		w.EnvChangeBin(7, TdsWriter.Collation, new byte[0]);
		w.EnvChange(2, "us_english", "");
		// LOGINACK
		var la = new TdsWriter(); la.B(1); la.B(0x74); la.B(0); la.B(0); la.B(4); la.BVar("Microsoft SQL Server"); la.B(11); la.B(0); la.B(0x08); la.B(0x34);
		w.B(0xAD); w.U16((int)la.Buf.Length); w.Bytes(la.Buf.ToArray());
		w.EnvChange(4, packet.ToString(), "4096");
		if ((flags3 & 0x10) != 0) { w.B(0xAE); w.B(0xFF); } // FEATUREEXTACK: no features acknowledged
		w.Done(0xFD, 0, 0);
		newPacketSize = packet;
	}

	void Hook()
	{
		eng.OnResult = (cols, rows) =>
		{
			w.ColMetadata(cols);
			if (eng.Browse) w.BrowseInfo(cols);
			foreach (var r in rows) w.Row(cols, r);
		};
		eng.OnDone = (n, cmd) =>
		{
			int st = 0x01 | (n != null && !eng.NoCount ? 0x10 : 0);
			w.Done(inRpc || eng.Depth > 0 ? (byte)0xFF : (byte)0xFD, st, n ?? 0, cmd);
		};
		eng.OnInfo = m => w.Message(false, 0, 0, m);
		eng.OnDbChange = (n, o) => w.EnvChange(1, n, o);
	}

	static int SkipHeaders(byte[] d) => d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0;

	void Batch(byte[] d)
	{
		int p = SkipHeaders(d);
		string text = Encoding.Unicode.GetString(d, p, d.Length - p);
		var t = Sql.Lex(text);
		if (t.Count >= 3 && t[0].Is("INSERT") && t[1].Is("BULK"))
		{
			int k = 2; string name = t[k].T; k++;
			while (k + 1 < t.Count && t[k].Op(".")) { name = t[k + 1].T; k += 2; }
			bulkTable = name; return;
		}
		eng.Run(text);
	}

	void Rpc(byte[] d)
	{
		var r = new TdsReader(d, SkipHeaders(d));
		while (!r.End)
		{
			int nl = r.U16(); string name;
			if (nl == 0xFFFF) { int id = r.U16(); name = id switch { 10 => "sp_executesql", 11 => "sp_prepare", 12 => "sp_execute", 13 => "sp_prepexec", 15 => "sp_unprepare", _ => "proc#" + id }; }
			else name = r.Str(nl);
			r.U16();
			var args = new List<Arg>(); var types = new List<TdsReader.TI>();
			Exception perr = null;
			try
			{
				while (!r.End && r.D[r.P] != 0xFF && r.D[r.P] != 0x80)
				{
					string pn = r.BVar(); byte status = r.B(); var ti = r.ReadTypeInfo(); var v = r.ReadValue(ti);
					args.Add(new Arg { Name = pn.Length > 0 ? pn.TrimStart('@') : null, Value = v, Output = (status & 1) != 0 }); types.Add(ti);
				}
			}
			catch (Exception e) { perr = e; r.P = r.D.Length; }
			if (!r.End) r.P++;
			bool more = !r.End; long status0 = 0; bool failed = false;
			inRpc = true;
			try
			{
				if (perr != null) throw perr;
				if (name.StartsWith("sp_prep") || name is "sp_execute" or "sp_unprepare") throw new SqlErr(name + " is not supported by this SQL Server stand-in; use unprepared commands.");
				status0 = eng.CallProc(name, args);
			}
			catch (Exception e) when (e is not IOException)
			{
				if (e is not SqlErr) Console.Error.WriteLine("stub internal error: " + e);
				Error(e); failed = true;
			}
			finally { inRpc = false; }
			if (!failed)
				for (int i = 0; i < args.Count; i++)
				{
					if (!args[i].Output) continue;
					var c = ColFor(types[i], args[i].Name);
					w.B(0xAC); w.U16(i); w.BVar("@" + args[i].Name); w.B(1); w.U32(0); w.U16(0x09); w.TypeInfo(c);
					object v = args[i].Result;
					if (v != null && c.Type is 0x6F or 0x28) v = Engine.ToDate(v);
					if (v is string s && c.Type is 0x26 or 0x6A or 0x6D or 0x68) v = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
					w.Value(c, v);
				}
			w.ReturnStatus((int)status0);
			w.Done(0xFE, (more ? 0x01 : 0) | (failed ? 0x02 : 0), 0, 0xE0);
		}
	}

	static Col ColFor(TdsReader.TI t, string name) => t.Type switch
	{
		0x26 or 0x38 or 0x7F or 0x34 or 0x30 => Col.Of(name, 0x26, t.Type switch { 0x38 => 4, 0x7F => 8, 0x34 => 2, 0x30 => 1, _ => t.Len }),
		0x68 or 0x32 => Col.Of(name, 0x68, 1),
		0x6D or 0x3E or 0x3B => Col.Of(name, 0x6D, 8),
		0x6A or 0x6C or 0x37 or 0x3F => Col.Of(name, 0x6A, 17, t.Prec, t.Scale),
		0x6E or 0x3C or 0x7A => Col.Of(name, 0x6A, 17, 19, 4),
		0x6F or 0x3D or 0x3A or 0x2A or 0x2B => Col.Of(name, 0x6F, 8),
		0x28 => Col.Of(name, 0x28, 3),
		0xA5 or 0xAD or 0x22 => Col.Of(name, 0xA5, t.Plp || t.Len > 8000 ? -1 : t.Len),
		_ => Col.Of(name, 0xE7, t.Plp || t.Len > 8000 || t.Len <= 0 ? -1 : t.Type is 0xE7 or 0xEF ? t.Len : t.Len * 2)
	};

	void BulkLoad(byte[] d)
	{
		if (bulkTable == null) throw new SqlErr("BULK LOAD without a preceding INSERT BULK statement.");
		var r = new TdsReader(d);
		if (r.B() != 0x81) throw new SqlErr("BULK LOAD: COLMETADATA expected.");
		int n = r.U16(); var names = new string[n]; var tis = new TdsReader.TI[n];
		for (int i = 0; i < n; i++) { r.I32(); r.U16(); tis[i] = r.ReadTypeInfo(true); names[i] = r.BVar(); }
		var rows = new List<object[]>();
		while (!r.End)
		{
			byte tok = r.B();
			if (tok == 0xD1) { var row = new object[n]; for (int i = 0; i < n; i++) row[i] = r.ReadValue(tis[i], true); rows.Add(row); }
			else if (tok == 0xFD) break;
			else throw new SqlErr($"BULK LOAD: unexpected token 0x{tok:X2}.");
		}
		string table = bulkTable; bulkTable = null;
		long count = eng.InsertRows(table, names, rows);
		w.Done(0xFD, 0x11, count, 0xC3);
	}

	void Tm(byte[] d)
	{
		var r = new TdsReader(d, SkipHeaders(d));
		int req = r.U16();
		switch (req)
		{
			case 5:
				eng.BeginTran(); tranDesc = BitConverter.GetBytes(Interlocked.Increment(ref tranIds));
				w.EnvChangeBin(8, tranDesc, new byte[0]); break;
			case 7: eng.CommitTran(); w.EnvChangeBin(9, new byte[0], tranDesc); break;
			case 8: eng.RollbackTran(); w.EnvChangeBin(10, new byte[0], tranDesc); break;
			case 9: break; // save point: accepted, nothing to keep
			default: throw new SqlErr($"Transaction manager request {req} is not supported by this SQL Server stand-in.");
		}
	}
}
