/*
 * SQL Server 的替身(stand-in),不是 SQL Server。
 * 在 127.0.0.1 上监听(端口取 SQLSERVER_PORT,默认 14330),讲 SqlClient 用到的那部分 TDS:
 * PRELOGIN(不加密)、LOGIN7(回 TDS 7.2、版本 9.0)、SQL 批处理和 RPC sp_executesql。
 * SQL 译成 PostgreSQL 的写法后交给 PostgreSQL(SQLSERVER_PG 的连接字符串,数据库取登录时的数据库名)执行:
 * [名称] 不分大小写,SysObjects 和 INFORMATION_SCHEMA 只给网站自己的表,类型名按 SQL Server 的说法;
 * 一个批处理里不用分隔符连写的多条语句逐条执行,一条出错不影响下一条,错误以 TDS 错误返回。
 * set identity_insert 表 off 之后,标识从表里最大的 id 之后继续。
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

int port = int.Parse(Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "14330");
string pg = Environment.GetEnvironmentVariable("SQLSERVER_PG") ?? "Host=/var/run/postgresql;Username=root";
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("sqlserver stand-in on 127.0.0.1:" + port);
while (true)
{
    var client = listener.AcceptTcpClient();
    _ = Task.Run(() => new Session(client, pg).Run());
}

/// <summary>
/// 替身建在 PostgreSQL 里的视图:SysObjects 和 INFORMATION_SCHEMA 的 TABLES、COLUMNS,只含 public 下的表
/// </summary>
static class Schema
{
    /// <summary>
    /// 登录时视图还没有就建
    /// </summary>
    public static void Prepare(NpgsqlConnection conn)
    {
        lock (Views)
            if ((bool)new NpgsqlCommand("select to_regclass('tds_schema.columns') is null", conn).ExecuteScalar())
                new NpgsqlCommand(Views, conn).ExecuteNonQuery();
    }
    /// <summary>
    /// A column type not named in the data_type case is reported as datetime, and only tables under
    /// public appear. SQL Server reports each column's own type.
    /// </summary>
    public const string Views = @"
create schema if not exists tds_schema;
create or replace view tds_schema.sysobjects as
  select table_name::text as name, 'U'::text as xtype from information_schema.tables
  where table_schema = 'public' and table_type = 'BASE TABLE';
create or replace view tds_schema.tables as
  select current_database()::text as table_catalog, 'dbo'::text as table_schema, table_name::text as table_name, 'BASE TABLE'::text as table_type
  from information_schema.tables where table_schema = 'public' and table_type = 'BASE TABLE';
create or replace view tds_schema.columns as
  select current_database()::text as table_catalog, 'dbo'::text as table_schema, c.table_name::text as table_name, c.column_name::text as column_name,
    c.ordinal_position::int as ordinal_position,
    case when c.column_default is null or c.column_default like 'nextval%' then null
         when c.column_default ~ '^-?[0-9.]+$' then '((' || c.column_default || '))'
         when c.column_default ~* '(now|timestamp)' then '(getdate())'
         else '(' || regexp_replace(c.column_default, '::[a-z ]+$', '') || ')' end as column_default,
    c.is_nullable::text as is_nullable,
    case c.data_type when 'integer' then 'int' when 'bigint' then 'bigint' when 'smallint' then 'smallint' when 'character varying' then 'nvarchar'
         when 'character' then 'nchar' when 'text' then 'ntext' when 'boolean' then 'bit' when 'numeric' then 'decimal'
         when 'double precision' then 'float' when 'real' then 'real' else 'datetime' end as data_type,
    case when c.data_type = 'text' then 1073741823 else c.character_maximum_length::int end as character_maximum_length,
    case when c.data_type = 'text' then 2147483646 else (c.character_maximum_length * 2)::int end as character_octet_length,
    case when c.data_type in ('integer', 'bigint', 'smallint', 'numeric', 'real', 'double precision') then c.numeric_precision::int end as numeric_precision,
    c.numeric_precision_radix::int as numeric_precision_radix, c.numeric_scale::int as numeric_scale, c.datetime_precision::int as datetime_precision,
    null::text as character_set_catalog, null::text as character_set_schema,
    case when c.data_type in ('text', 'character varying', 'character') then 'UNICODE' end as character_set_name,
    null::text as collation_catalog
  from information_schema.columns c join information_schema.tables t on t.table_schema = c.table_schema and t.table_name = c.table_name
  where c.table_schema = 'public' and t.table_type = 'BASE TABLE';";
}

/// <summary>
/// 一个客户端连接:读 TDS 消息,执行,写回结果
/// </summary>
class Session
{
    const int PacketSize = 4096;
    readonly NetworkStream net;
    readonly string pgconn;
    NpgsqlConnection db;
    readonly MemoryStream outbuf = new MemoryStream();
    string database = "master";

    public Session(TcpClient client, string pgconn)
    {
        net = client.GetStream();
        this.pgconn = pgconn;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, msg) = ReadMessage();
                if (msg == null) break;
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(msg); break;
                    case 0x01: Batch(Encoding.Unicode.GetString(msg, HeadersLength(msg), msg.Length - HeadersLength(msg)), null, false); break;
                    case 0x03: Rpc(msg); break;
                    // Attention gets a DONE with the attention bit 0x0020 set. Statements here
                    // always run to the end before the next message is read, so unlike SQL Server
                    // nothing is cancelled.
                    case 0x06: Done(0xFD, 0x0020, 0, false); Send(0x04); break;
                    default: Done(0xFD, 0, 0, false); Send(0x04); break;
                }
            }
        }
        catch (IOException) { }
        catch (Exception ex) { Console.Error.WriteLine(ex); }
        finally
        {
            db?.Dispose();
            net.Dispose();
        }
    }

    (int, byte[]) ReadMessage()
    {
        var msg = new MemoryStream();
        int type = 0;
        while (true)
        {
            byte[] head = ReadExact(8);
            if (head == null) return (0, null);
            type = head[0];
            int length = head[2] << 8 | head[3];
            byte[] body = ReadExact(length - 8);
            if (body == null) return (0, null);
            msg.Write(body);
            if ((head[1] & 0x01) != 0) return (type, msg.ToArray());
        }
    }

    byte[] ReadExact(int n)
    {
        byte[] b = new byte[n];
        int got = 0;
        while (got < n)
        {
            int r = net.Read(b, got, n - got);
            if (r == 0) return null;
            got += r;
        }
        return b;
    }

    static int HeadersLength(byte[] msg) => msg.Length >= 4 && BitConverter.ToInt32(msg, 0) is int n && n >= 4 && n <= msg.Length ? n : 0;

    void Send(byte type)
    {
        byte[] all = outbuf.ToArray();
        outbuf.SetLength(0);
        int id = 1;
        for (int pos = 0; pos < all.Length || pos == 0; id++)
        {
            int len = Math.Min(PacketSize - 8, all.Length - pos);
            bool last = pos + len >= all.Length;
            net.Write(new byte[] { type, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, (byte)id, 0 });
            net.Write(all, pos, len);
            pos += len;
            if (last) break;
        }
    }

    void U8(int v) => outbuf.WriteByte((byte)v);
    void U16(int v) => outbuf.Write(BitConverter.GetBytes((ushort)v));
    void U32(long v) => outbuf.Write(BitConverter.GetBytes((uint)v));
    void U64(long v) => outbuf.Write(BitConverter.GetBytes(v));
    void BVarChar(string s) { U8(s.Length); outbuf.Write(Encoding.Unicode.GetBytes(s)); }
    void UsVarChar(string s) { U16(s.Length); outbuf.Write(Encoding.Unicode.GetBytes(s)); }
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    void PreLogin()
    {
        // VERSION, ENCRYPTION(不支持), INSTOPT, THREADID, MARS
        byte[][] data = { new byte[] { 9, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0 } };
        // ENCRYPTION is answered with 2 (not supported), so the client stays unencrypted, whereas
        // SQL Server can offer encryption.
        int offset = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            U8(i);
            outbuf.Write(new byte[] { (byte)(offset >> 8), (byte)offset, 0, (byte)data[i].Length });
            offset += data[i].Length;
        }
        U8(0xFF);
        foreach (var d in data) outbuf.Write(d);
        Send(0x04);
    }

    void Login(byte[] msg)
    {
        // Only the database name is read from LOGIN7, from the offset and length at bytes 68 and
        // 70. User name and password are ignored, so every login succeeds once PostgreSQL opens,
        // unlike SQL Server, which checks the credentials.
        int ib = BitConverter.ToUInt16(msg, 68), cch = BitConverter.ToUInt16(msg, 70);
        if (cch > 0) database = Encoding.Unicode.GetString(msg, ib, cch * 2);
        try
        {
            db = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(pgconn) { Database = database.ToLowerInvariant(), Pooling = false }.ConnectionString);
            db.Open();
            Schema.Prepare(db);
        }
        catch (Exception ex) when (ex is NpgsqlException || ex is ArgumentException)
        {
            Error("Cannot open database \"" + database + "\" requested by the login. " + ex.Message);
            Done(0xFD, 0x02, 0, false);
            Send(0x04);
            return;
        }
        new NpgsqlCommand("set search_path = public, tds_schema", db).ExecuteNonQuery();
        EnvChange(1, database, "master");
        // The packet size is always reported as 4096, whatever size the client asked for in
        // LOGIN7.
        EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
        U8(0xE3); U16(1 + 1 + Collation.Length + 1); U8(7); U8(Collation.Length); outbuf.Write(Collation); U8(0);
        // LOGINACK: 接口 1、TDS 7.2、程序名、版本 9.0
        byte[] name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
        U8(0xAD); U16(1 + 4 + 1 + name.Length + 4); U8(1);
        // LOGINACK always claims TDS 7.2 and version 9.0, unlike SQL Server, which reports its own
        // version.
        outbuf.Write(new byte[] { 0x72, 0x09, 0x00, 0x02 });
        U8(name.Length / 2); outbuf.Write(name);
        outbuf.Write(new byte[] { 9, 0, 0x05, 0x77 });
        Done(0xFD, 0, 0, false);
        Send(0x04);
    }

    void EnvChange(int type, string now, string old)
    {
        U8(0xE3); U16(1 + 1 + now.Length * 2 + 1 + old.Length * 2); U8(type); BVarChar(now); BVarChar(old);
    }

    void Done(int token, int status, long count, bool more)
    {
        U8(token); U16(status | (more ? 0x01 : 0)); U16(0xC1); U64(count);
    }

    void Error(string message)
    {
        byte[] text = Encoding.Unicode.GetBytes(message);
        U8(0xAA); U16(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4);
        U32(50000); U8(1); U8(16); UsVarChar(message); U8(0); U8(0); U32(1);
    }

    /// <summary>
    /// RPC:只接 sp_executesql(过程号 10 或名称),第一个参数是语句,第二个是参数定义,其余是参数值
    /// </summary>
    void Rpc(byte[] msg)
    {
        int p = HeadersLength(msg);
        int nameLen = BitConverter.ToUInt16(msg, p); p += 2;
        string proc;
        if (nameLen == 0xFFFF) { proc = BitConverter.ToUInt16(msg, p) == 10 ? "sp_executesql" : "?"; p += 2; }
        else { proc = Encoding.Unicode.GetString(msg, p, nameLen * 2); p += nameLen * 2; }
        p += 2;
        var values = new List<(string, object)>();
        while (p < msg.Length && msg[p] != 0x80 && msg[p] != 0xFF)
        {
            int n = msg[p++];
            string pname = Encoding.Unicode.GetString(msg, p, n * 2); p += n * 2 + 1;
            values.Add((pname, ReadValue(msg, ref p)));
        }
        // Only sp_executesql is accepted; any other procedure gets the not-found error, even
        // procedures SQL Server has.
        if (!proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
        {
            Error("Could not find stored procedure '" + proc + "'.");
            Done(0xFE, 0x02, 0, false);
            Send(0x04);
            return;
        }
        Batch((string)values[0].Item2, values.Skip(2).ToList(), true);
    }

    static object ReadValue(byte[] m, ref int p)
    {
        int type = m[p++];
        switch (type)
        {
            case 0x26: // INTN
            {
                p++;
                int len = m[p++];
                object v = len == 0 ? DBNull.Value : len == 1 ? m[p] : len == 2 ? BitConverter.ToInt16(m, p) : len == 4 ? BitConverter.ToInt32(m, p) : (object)BitConverter.ToInt64(m, p);
                p += len;
                return v ?? DBNull.Value;
            }
            case 0x68: // BITN
            {
                p++;
                int len = m[p++];
                object v = len == 0 ? DBNull.Value : m[p] != 0;
                p += len;
                return v;
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR NCHAR BIGVARCHAR BIGCHAR
            {
                int max = BitConverter.ToUInt16(m, p); p += 2 + 5;
                bool unicode = type == 0xE7 || type == 0xEF;
                byte[] bytes;
                if (max == 0xFFFF)
                {
                    long total = BitConverter.ToInt64(m, p); p += 8;
                    if (total == -1) return new NullText();
                    var ms = new MemoryStream();
                    for (int chunk; (chunk = BitConverter.ToInt32(m, p)) != 0; p += 4 + chunk) ms.Write(m, p + 4, chunk);
                    p += 4;
                    bytes = ms.ToArray();
                }
                else
                {
                    int len = BitConverter.ToUInt16(m, p); p += 2;
                    if (len == 0xFFFF) return new NullText();
                    bytes = m[p..(p + len)]; p += len;
                }
                return unicode ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
            }
            default:
                // Parameter types other than INTN, BITN and the four character types throw, which
                // ends the session in Run; SQL Server accepts all TDS types.
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }
    }

    /// <summary>
    /// 文本类型的 NULL 参数
    /// </summary>
    class NullText { }

    void Batch(string sql, List<(string, object)> parms, bool rpc)
    {
        var statements = Sql.Split(sql);
        parms ??= new List<(string, object)>();
        int done = rpc ? 0xFF : 0xFD;//过程里的语句以 DONEINPROC 结束
        for (int i = 0; i < statements.Count; i++)
        {
            bool more = i < statements.Count - 1;
            string text = Sql.Translate(statements[i]);
            //set identity_insert 表 off:PostgreSQL 的标识列本就收下给定的id,关上时让标识从表里最大的id之后继续
            Match identity = Regex.Match(text, @"^set\s+identity_insert\s+(\S+)\s+off$", RegexOptions.IgnoreCase);
            if (identity.Success) text = "select setval(pg_get_serial_sequence('" + identity.Groups[1].Value.Replace("'", "''") + "', 'id'), coalesce(max(id), 0) + 1, false) from " + identity.Groups[1].Value;
            if (Environment.GetEnvironmentVariable("SQLSERVER_LOG") == "1") Console.WriteLine(text + " -- " + string.Join(", ", parms.Select(p => p.Item1 + "=" + p.Item2)));
        retry:
            try
            {
                // SET options other than search_path are acknowledged with an empty DONE and have
                // no effect, while SQL Server applies them.
                if (Regex.IsMatch(text, @"^\s*set\s+(?!search_path)\w+\s+(""[^""]*""\s+)?(on|off|\d+)\s*$", RegexOptions.IgnoreCase))
                {
                    Done(done, 0, 0, more || rpc);
                    continue;
                }
                using var cmd = new NpgsqlCommand(text, db);
                foreach (var (name, value) in parms)
                {
                    var prm = new NpgsqlParameter(name.TrimStart('@'), value is NullText ? DBNull.Value : value);
                    if (value is NullText || value is string) prm.NpgsqlDbType = NpgsqlDbType.Text;
                    if (text.Contains(name, StringComparison.OrdinalIgnoreCase)) cmd.Parameters.Add(prm);
                }
                using var reader = cmd.ExecuteReader();
                long count = 0;
                if (reader.FieldCount > 0)
                {
                    Columns(reader, statements[i]);
                    while (reader.Read()) { Row(reader); count++; }
                }
                else count = Math.Max(0, reader.RecordsAffected);
                Done(done, 0x10, count, more || rpc);
            }
            catch (PostgresException ex)
            {
                //与整数列比较或存入整数列的空字符串 '' 按 SQL Server 的做法当作 0,PostgreSQL 报出它的位置
                int at = ex.Position - 1;
                if (ex.SqlState == "22P02" && Regex.IsMatch(ex.MessageText, @"type (smallint|integer|bigint): """"$") && at >= 0 && Regex.IsMatch(text[at..], @"^''(?!')"))
                {
                    text = text[..at] + "0" + text[(at + 2)..];
                    goto retry;
                }
                Error(ex.MessageText);
                Done(done, 0x02, 0, more || rpc);
            }
        }
        if (statements.Count == 0) Done(done, 0, 0, rpc);
        if (rpc)
        {
            U8(0x79); U32(0);
            Done(0xFE, 0, 0, false);
        }
        Send(0x04);
    }

    static bool IsInt(Type t) => t == typeof(int) || t == typeof(short) || t == typeof(byte);

    /// <summary>
    /// 列名按语句里的写法(PostgreSQL 把未加引号的名称变成小写)
    /// </summary>
    void Columns(NpgsqlDataReader r, string statement)
    {
        U8(0x81); U16(r.FieldCount);
        for (int i = 0; i < r.FieldCount; i++)
        {
            U32(0); U16(0x0001);
            Type t = r.GetFieldType(i);
            if (IsInt(t)) { U8(0x26); U8(4); }
            else if (t == typeof(long)) { U8(0x26); U8(8); }
            else { U8(0xE7); U16(0xFFFF); outbuf.Write(Collation); }
            Match written = Regex.Match(statement, @"(?<![\w@])" + Regex.Escape(r.GetName(i)) + @"(?!\w)", RegexOptions.IgnoreCase);
            BVarChar(written.Success ? written.Value : r.GetName(i));
        }
    }

    void Row(NpgsqlDataReader r)
    {
        U8(0xD1);
        for (int i = 0; i < r.FieldCount; i++)
        {
            Type t = r.GetFieldType(i);
            bool isNull = r.IsDBNull(i);
            if (IsInt(t)) { if (isNull) U8(0); else { U8(4); U32(Convert.ToInt32(r.GetValue(i))); } }
            else if (t == typeof(long)) { if (isNull) U8(0); else { U8(8); U64(r.GetInt64(i)); } }
            else if (isNull) U64(-1);
            else
            {
                object v = r.GetValue(i);
                string s = v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff") : v is bool b ? (b ? "1" : "0") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                byte[] bytes = Encoding.Unicode.GetBytes(s);
                U64(bytes.Length);
                if (bytes.Length > 0) { U32(bytes.Length); outbuf.Write(bytes); }
                U32(0);
            }
        }
    }
}

/// <summary>
/// T-SQL 到 PostgreSQL:拆分批处理、改写标识符、类型和函数
/// </summary>
static class Sql
{
    static readonly Regex StatementStart = new Regex(@"\G(drop\s+table|create\s+table|insert\s+into|set\s+identity_insert)\b", RegexOptions.IgnoreCase);

    /// <summary>
    /// 按分号和顶层的 drop table、create table、insert into、set identity_insert 拆成多条语句
    /// </summary>
    public static List<string> Split(string sql)
    {
        var list = new List<string>();
        int start = 0, depth = 0;
        for (int i = 0; i < sql.Length; i++)
        {
            char c = sql[i];
            if (c == '\'' || c == '"' || c == '[') { i = SkipQuoted(sql, i); continue; }
            if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-') { while (i < sql.Length && sql[i] != '\n') i++; continue; }
            if (c == '(') depth++;
            else if (c == ')') depth--;
            else if (depth == 0 && c == ';') { Add(list, sql[start..i]); start = i + 1; }
            else if (depth == 0 && i > start && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]) && sql[i - 1] != '_') && StatementStart.IsMatch(sql, i))
            {
                Add(list, sql[start..i]); start = i;
            }
        }
        Add(list, sql[start..]);
        return list;
    }

    static void Add(List<string> list, string s)
    {
        if (!string.IsNullOrWhiteSpace(s) && !Regex.IsMatch(s, @"^\s*(--[^\n]*\s*)+$")) list.Add(s.Trim());
    }

    static int SkipQuoted(string sql, int i)
    {
        char close = sql[i] == '[' ? ']' : sql[i];
        for (i++; i < sql.Length; i++)
        {
            if (sql[i] == close)
            {
                if (i + 1 < sql.Length && sql[i + 1] == close) { i++; continue; }
                return i;
            }
        }
        return i;
    }

    static readonly (Regex, string)[] Rules =
    {
        (new Regex(@"\bnvarchar\s*\(\s*max\s*\)", RegexOptions.IgnoreCase), "text"),
        (new Regex(@"\bn?varchar\b", RegexOptions.IgnoreCase), "varchar"),
        (new Regex(@"\bnchar\b", RegexOptions.IgnoreCase), "char"),
        (new Regex(@"\bntext\b", RegexOptions.IgnoreCase), "text"),
        (new Regex(@"\bdatetime\b", RegexOptions.IgnoreCase), "timestamp(3)"),
        (new Regex(@"\bidentity\b(\s*\(\s*\d+\s*,\s*\d+\s*\))?", RegexOptions.IgnoreCase), "generated by default as identity"),
        (new Regex(@"\bgetdate\s*\(\s*\)", RegexOptions.IgnoreCase), "localtimestamp(3)"),
        (new Regex(@"\bisnull\s*\(", RegexOptions.IgnoreCase), "coalesce("),
        (new Regex(@"\binformation_schema\s*\.", RegexOptions.IgnoreCase), "tds_schema."),
    };

    /// <summary>
    /// [名称] 改为小写的 "名称",N'..' 改为 '..',其余部分按 Rules 改写
    /// </summary>
    public static string Translate(string sql)
    {
        var sb = new StringBuilder();
        int plain = 0;
        for (int i = 0; i < sql.Length; i++)
        {
            char c = sql[i];
            if (c != '\'' && c != '[' && c != '"') continue;
            int from = i;
            if (c == '\'' && i > 0 && (sql[i - 1] == 'N' || sql[i - 1] == 'n') && (i == 1 || !char.IsLetterOrDigit(sql[i - 2]))) from = i - 1;
            sb.Append(Rewrite(sql[plain..from]));
            int end = SkipQuoted(sql, i);
            string quoted = sql[i..Math.Min(end + 1, sql.Length)];
            if (c == '[') quoted = "\"" + quoted[1..^1].Replace("]]", "]").Replace("\"", "\"\"").ToLowerInvariant() + "\"";
            else if (c == '"') quoted = quoted.ToLowerInvariant();
            sb.Append(quoted);
            i = end;
            plain = end + 1;
        }
        if (plain < sql.Length) sb.Append(Rewrite(sql[plain..]));
        return sb.ToString();
    }

    static string Rewrite(string s)
    {
        foreach (var (re, to) in Rules) s = re.Replace(s, to);
        return s;
    }
}
