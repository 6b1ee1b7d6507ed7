// Test stand-in for SQL Server (not the real product): TDS packet framing, token writing and value codecs.
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub;

/// <summary>A result column as sent in COLMETADATA.</summary>
public class Col
{
	public string Name = "";
	public byte Type;          // TDS type byte: 0x26 INTN, 0x68 BITN, 0x6D FLTN, 0x6A DECIMALN, 0x6F DATETIMEN, 0x28 DATEN, 0xE7 NVARCHAR, 0xA5 VARBINARY
	public int Len;            // INTN/FLTN byte length; NVARCHAR/VARBINARY max bytes (-1 = MAX)
	public byte Prec = 18, Scale;
	public string BaseTable, BaseCol;
	public bool IsKey, Nullable = true;
	/// <summary>NOT NULL int/bit/float/datetime columns go out as the fixed-length TDS types, as SQL Server does.</summary>
	public byte Fixed => Nullable ? (byte)0 : Type switch
	{
		0x26 => Len switch { 1 => (byte)0x30, 2 => (byte)0x34, 4 => (byte)0x38, _ => (byte)0x7F },
		0x68 => (byte)0x32, 0x6D => (byte)0x3E, 0x6F => (byte)0x3D, _ => (byte)0
	};
	public static Col Of(string name, byte type, int len, byte prec = 18, byte scale = 0) => new Col { Name = name, Type = type, Len = len, Prec = prec, Scale = scale };
}

public class TdsWriter
{
	public readonly MemoryStream Buf = new();
	/// <summary>
	/// Every NVARCHAR column is described with this one fixed collation, whatever collation the
	/// column or database would have in SQL Server.
	/// </summary>
	public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
	public void B(byte b) => Buf.WriteByte(b);
	public void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
	public void U32(long v) { for (int i = 0; i < 4; i++) B((byte)(v >> (8 * i))); }
	public void U64(long v) { for (int i = 0; i < 8; i++) B((byte)(v >> (8 * i))); }
	public void Bytes(byte[] b) => Buf.Write(b, 0, b.Length);
	public void BVar(string s) { s ??= ""; B((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
	public void USVar(string s) { s ??= ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

	public void EnvChange(byte type, string nv, string ov)
	{
		var b = new TdsWriter(); b.B(type); b.BVar(nv); b.BVar(ov);
		B(0xE3); U16((int)b.Buf.Length); Bytes(b.Buf.ToArray());
	}
	public void EnvChangeBin(byte type, byte[] nv, byte[] ov)
	{
		B(0xE3); U16(3 + nv.Length + ov.Length); B(type); B((byte)nv.Length); Bytes(nv); B((byte)ov.Length); Bytes(ov);
	}
	public void Message(bool error, int number, byte cls, string msg, int line = 1)
	{
		// The server name is fixed, the procedure name is always empty and the line defaults to 1.
		// SQL Server reports its own name, the procedure that raised the message and the line in
		// the batch.
		var b = new TdsWriter(); b.U32(number); b.B(1); b.B(cls); b.USVar(msg); b.BVar("SQLSTUB"); b.BVar(""); b.U32(line);
		B(error ? (byte)0xAA : (byte)0xAB); U16((int)b.Buf.Length); Bytes(b.Buf.ToArray());
	}
	public void Done(byte token, int status, long count, int curCmd = 0xC1) { B(token); U16(status); U16(curCmd); U64(count); }
	public void ReturnStatus(int v) { B(0x79); U32(v); }

	public void TypeInfo(Col c)
	{
		if (c.Fixed != 0) { B(c.Fixed); return; }
		B(c.Type);
		switch (c.Type)
		{
			case 0x26: case 0x68: case 0x6D: case 0x6F: B((byte)c.Len); break;
			case 0x6A: case 0x6C: B(17); B(c.Prec); B(c.Scale); break;
			case 0x28: break;
			case 0xE7: U16(c.Len < 0 || c.Len > 8000 ? 0xFFFF : c.Len); Bytes(Collation); break;
			case 0xA5: U16(c.Len < 0 || c.Len > 8000 ? 0xFFFF : c.Len); break;
		}
	}
	public void ColMetadata(Col[] cols)
	{
		B(0x81); U16(cols.Length);
		foreach (var c in cols)
		{
			U32(0);
			int flags = (c.Nullable ? 1 : 0) | 0x08 /*read/write*/ | (c.IsKey ? 0x4000 : 0);
			U16(flags); TypeInfo(c); BVar(c.Name);
		}
	}
	/// <summary>Browse-mode tokens (TABNAME + COLINFO) so SqlCommandBuilder learns base tables and keys.</summary>
	public void BrowseInfo(Col[] cols)
	{
		var tables = cols.Where(c => c.BaseTable != null).Select(c => c.BaseTable).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
		var t = new TdsWriter();
		foreach (var n in tables) { t.B(1); t.USVar(n); }
		B(0xA4); U16((int)t.Buf.Length); Bytes(t.Buf.ToArray());
		var ci = new TdsWriter();
		for (int i = 0; i < cols.Length; i++)
		{
			var c = cols[i]; int tn = c.BaseTable == null ? 0 : tables.FindIndex(x => x.Equals(c.BaseTable, StringComparison.OrdinalIgnoreCase)) + 1;
			bool diff = c.BaseCol != null && c.BaseCol != c.Name;
			ci.B((byte)(i + 1)); ci.B((byte)tn); ci.B((byte)((tn == 0 ? 0x04 : 0) | (c.IsKey ? 0x08 : 0) | (diff ? 0x20 : 0)));
			if (diff) ci.BVar(c.BaseCol);
		}
		B(0xA5); U16((int)ci.Buf.Length); Bytes(ci.Buf.ToArray());
	}
	public void Row(Col[] cols, object[] vals)
	{
		B(0xD1);
		for (int i = 0; i < cols.Length; i++) Value(cols[i], vals[i]);
	}
	static readonly DateTime Epoch1900 = new(1900, 1, 1);
	public void Value(Col c, object v)
	{
		bool nul = v == null || v is DBNull;
		if (c.Fixed != 0 && nul) throw new Exception("NULL in NOT NULL column " + c.Name);
		bool fx = c.Fixed != 0;
		switch (c.Type)
		{
			case 0x26:
				if (nul) { B(0); break; }
				if (!fx) B((byte)c.Len);
				long l = Convert.ToInt64(v);
				for (int i = 0; i < c.Len; i++) B((byte)(l >> (8 * i)));
				break;
			case 0x68: if (nul) B(0); else { if (!fx) B(1); B((byte)(Convert.ToBoolean(v) ? 1 : 0)); } break;
			case 0x6D: if (nul) B(0); else { if (!fx) B(8); U64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); } break;
			case 0x6A: case 0x6C:
				if (nul) { B(0); break; }
				{
					decimal d = Math.Round(Convert.ToDecimal(v), c.Scale, MidpointRounding.AwayFromZero);
					var bits = decimal.GetBits(d); int sc = (bits[3] >> 16) & 0xFF;
					var mag = new System.Numerics.BigInteger((uint)bits[0]) + (new System.Numerics.BigInteger((uint)bits[1]) << 32) + (new System.Numerics.BigInteger((uint)bits[2]) << 64);
					for (; sc < c.Scale; sc++) mag *= 10;
					for (; sc > c.Scale; sc--) mag /= 10;
					B(17); B((byte)(d < 0 ? 0 : 1));
					var mb = mag.ToByteArray(); for (int i = 0; i < 16; i++) B(i < mb.Length ? mb[i] : (byte)0);
				}
				break;
			case 0x6F:
				if (nul) { B(0); break; }
				{
					var dt = (DateTime)v; if (!fx) B(8);
					int days = (int)(dt.Date - Epoch1900).TotalDays;
					long ticks = (long)Math.Round((dt - dt.Date).Ticks / (TimeSpan.TicksPerSecond / 300.0));
					if (ticks >= 300L * 86400) { days++; ticks = 0; }
					U32(days); U32(ticks);
				}
				break;
			case 0x28:
				if (nul) { B(0); break; }
				{ int days = (int)(((DateTime)v).Date - DateTime.MinValue).TotalDays; B(3); B((byte)days); B((byte)(days >> 8)); B((byte)(days >> 16)); }
				break;
			case 0xE7: case 0xA5:
				byte[] data = nul ? null : v is byte[] bb ? bb : Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
				if (c.Len < 0 || c.Len > 8000)
				{
					if (data == null) { U64(-1); break; }
					U64(data.Length); if (data.Length > 0) { U32(data.Length); Bytes(data); } U32(0);
				}
				else if (data == null) U16(0xFFFF);
				else { U16(data.Length); Bytes(data); }
				break;
			default: throw new Exception("unsupported result type");
		}
	}
}

/// <summary>Reads TDS messages (one or more packets) and writes replies split into packets.</summary>
public class TdsConn
{
	readonly NetworkStream s;
	public int PacketSize = 4096;
	public TdsConn(NetworkStream s) { this.s = s; }
	void ReadExact(byte[] b, int n) { int o = 0; while (o < n) { int r = s.Read(b, o, n - o); if (r <= 0) throw new EndOfStreamException(); o += r; } }
	public bool Reset;   // RESETCONNECTION flag of the last message (pooled connection reuse)
	public (byte type, byte[] data) ReadMessage()
	{
		var ms = new MemoryStream(); byte type = 0; var h = new byte[8]; bool first = true;
		while (true)
		{
			ReadExact(h, 8); type = h[0];
			if (first) { Reset = (h[1] & 0x18) != 0; first = false; }
			int len = (h[2] << 8) | h[3];
			var body = new byte[len - 8]; ReadExact(body, body.Length); ms.Write(body);
			if ((h[1] & 1) != 0) break;
		}
		return (type, ms.ToArray());
	}
	public void Send(byte type, byte[] data)
	{
		int max = PacketSize - 8, off = 0; byte id = 1;
		do
		{
			int n = Math.Min(max, data.Length - off); bool last = off + n >= data.Length;
			var p = new byte[n + 8];
			// Bytes 4 and 5, the SPID field of the packet header, stay zero, whereas SQL Server
			// puts the session id there. Byte 7, the window, also stays zero.
			p[0] = type; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = id++;
			Buffer.BlockCopy(data, off, p, 8, n); s.Write(p, 0, p.Length); off += n;
		} while (off < data.Length);
		s.Flush();
	}
}

/// <summary>Reads values in TDS wire form (RPC parameters and BULK LOAD rows).</summary>
public class TdsReader
{
	public readonly byte[] D; public int P;
	public TdsReader(byte[] d, int p = 0) { D = d; P = p; }
	public bool End => P >= D.Length;
	public byte B() => D[P++];
	public int U16() { int v = D[P] | (D[P + 1] << 8); P += 2; return v; }
	public int I32() { int v = BitConverter.ToInt32(D, P); P += 4; return v; }
	public long I64() { long v = BitConverter.ToInt64(D, P); P += 8; return v; }
	public byte[] Take(int n) { var r = new byte[n]; Buffer.BlockCopy(D, P, r, 0, n); P += n; return r; }
	public string Str(int chars) { var s = Encoding.Unicode.GetString(D, P, chars * 2); P += chars * 2; return s; }
	public string BVar() => Str(B());
	public string USVar() => Str(U16());

	public class TI { public byte Type; public int Len; public byte Prec, Scale; public bool Plp; }
	public TI ReadTypeInfo(bool colMeta = false)
	{
		var t = new TI { Type = B() };
		switch (t.Type)
		{
			case 0x30: t.Len = 1; break; case 0x32: t.Len = 1; break; case 0x34: t.Len = 2; break; case 0x38: t.Len = 4; break;
			case 0x3A: t.Len = 4; break; case 0x3B: t.Len = 4; break; case 0x3C: t.Len = 8; break; case 0x3D: t.Len = 8; break;
			case 0x3E: t.Len = 8; break; case 0x7A: t.Len = 4; break; case 0x7F: t.Len = 8; break; case 0x1F: t.Len = 0; break;
			case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x25: case 0x2D: t.Len = B(); break;
			case 0x2F: case 0x27: t.Len = B(); P += 5; break;
			case 0x37: case 0x3F: case 0x6A: case 0x6C: t.Len = B(); t.Prec = B(); t.Scale = B(); break;
			case 0x28: break;
			case 0x29: case 0x2A: case 0x2B: t.Scale = B(); break;
			case 0xA5: case 0xAD: t.Len = U16(); t.Plp = t.Len == 0xFFFF; break;
			case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Len = U16(); t.Plp = t.Len == 0xFFFF; P += 5; break;
			case 0x22: case 0x23: case 0x63:
				t.Len = I32(); if (t.Type != 0x22) P += 5;
				if (colMeta) { int parts = B(); for (int i = 0; i < parts; i++) USVar(); }
				break;
			case 0xF1: t.Plp = true; if (B() != 0) { BVar(); BVar(); USVar(); } break;
			// Any type byte not listed above raises an error here, so such parameters or bulk rows
			// fail in this stub even where SQL Server accepts the type.
			default: throw new Exception($"unsupported TDS type 0x{t.Type:X2}");
		}
		return t;
	}
	static readonly DateTime Epoch1900 = new(1900, 1, 1);
	byte[] ReadPlp()
	{
		long total = I64(); if (total == -1) return null;
		var ms = new MemoryStream();
		while (true) { int n = I32(); if (n == 0) break; ms.Write(D, P, n); P += n; }
		return ms.ToArray();
	}
	/// <summary>Reads one value; text/image in rows carry a text pointer first (rowMode).</summary>
	public object ReadValue(TI t, bool rowMode = false)
	{
		byte[] raw; int len;
		switch (t.Type)
		{
			case 0x30: return (long)B();
			case 0x32: return (long)B();
			case 0x34: return (long)(short)U16();
			case 0x38: return (long)I32();
			case 0x7F: return I64();
			case 0x3B: { var f = BitConverter.ToSingle(D, P); P += 4; return (double)f; }
			case 0x3E: { var f = BitConverter.ToDouble(D, P); P += 8; return f; }
			case 0x3C: return Money(8); case 0x7A: return Money(4);
			case 0x3D: return DateTimeV(8); case 0x3A: return DateTimeV(4);
			case 0x1F: return null;
			case 0x22: case 0x23: case 0x63:
				if (rowMode) { int tp = B(); if (tp == 0) return null; P += tp + 8; }
				len = I32(); if (len == -1) return null;
				raw = Take(len); return t.Type == 0x22 ? raw : t.Type == 0x63 ? Encoding.Unicode.GetString(raw) : Encoding.Latin1.GetString(raw);
		}
		if (t.Plp) raw = ReadPlp();
		else
		{
			bool us = t.Type is 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF;
			len = us ? U16() : B();
			if (us ? len == 0xFFFF : len == 0) return null;
			raw = Take(len);
		}
		if (raw == null) return null;
		switch (t.Type)
		{
			case 0x26: return raw.Length switch { 1 => (long)raw[0], 2 => (long)BitConverter.ToInt16(raw), 4 => (long)BitConverter.ToInt32(raw), _ => BitConverter.ToInt64(raw) };
			case 0x68: return (long)(raw[0] != 0 ? 1 : 0);
			case 0x6D: return raw.Length == 4 ? (double)BitConverter.ToSingle(raw) : BitConverter.ToDouble(raw);
			case 0x6E: return MoneyB(raw);
			case 0x6F: return raw.Length == 8 ? Epoch1900.AddDays(BitConverter.ToInt32(raw, 0)).AddTicks((long)(BitConverter.ToUInt32(raw, 4) * (TimeSpan.TicksPerSecond / 300.0)))
											  : Epoch1900.AddDays(BitConverter.ToUInt16(raw, 0)).AddMinutes(BitConverter.ToUInt16(raw, 2));
			case 0x37: case 0x3F: case 0x6A: case 0x6C:
				{
					var mag = new System.Numerics.BigInteger(raw.AsSpan(1), isUnsigned: true);
					decimal d = (decimal)mag; for (int i = 0; i < t.Scale; i++) d /= 10;
					return raw[0] == 0 ? -d : d;
				}
			case 0x28: return DateTime.MinValue.AddDays(raw[0] | (raw[1] << 8) | (raw[2] << 16));
			case 0x29: case 0x2A: case 0x2B:
				{
					int tl = raw.Length - (t.Type == 0x29 ? 0 : 3) - (t.Type == 0x2B ? 2 : 0);
					long tv = 0; for (int i = 0; i < tl; i++) tv |= (long)raw[i] << (8 * i);
					for (int i = t.Scale; i < 7; i++) tv *= 10;
					if (t.Type == 0x29) return new DateTime(tv).ToString("HH:mm:ss.fffffff");
					var dt = DateTime.MinValue.AddDays(raw[tl] | (raw[tl + 1] << 8) | (raw[tl + 2] << 16)).AddTicks(tv);
					if (t.Type == 0x2B) dt = dt.AddMinutes(BitConverter.ToInt16(raw, tl + 3));
					return dt;
				}
			case 0x24: return new Guid(raw).ToString().ToUpperInvariant();
			case 0xE7: case 0xEF: case 0xF1: return Encoding.Unicode.GetString(raw);
			case 0xA7: case 0xAF: case 0x27: case 0x2F: return Encoding.Latin1.GetString(raw);
			default: return raw;
		}
	}
	decimal Money(int n) { var r = Take(n); return MoneyB(r); }
	static decimal MoneyB(byte[] r) => r.Length == 4 ? BitConverter.ToInt32(r) / 10000m : (((long)BitConverter.ToInt32(r, 0) << 32) | BitConverter.ToUInt32(r, 4)) / 10000m;
	DateTime DateTimeV(int n) { var r = Take(n); return n == 8 ? Epoch1900.AddDays(BitConverter.ToInt32(r, 0)).AddTicks((long)(BitConverter.ToUInt32(r, 4) * (TimeSpan.TicksPerSecond / 300.0))) : Epoch1900.AddDays(BitConverter.ToUInt16(r, 0)).AddMinutes(BitConverter.ToUInt16(r, 2)); }
}
