// Stand-in for SQL Server Express (instance SQLEXPRESS), not SQL Server itself: it answers the SQL Server
// Browser on UDP 127.0.0.1:1434 and the few TDS 7.4 requests that SqlClient sends for DataAccess on
// TCP 127.0.0.1:1433 (login, transaction begin/commit/rollback, SQL batch, sp_executesql), and hands the SQL
// to SQLite. The Windows sign-in is taken unchecked. Usage: dotnet SqlServer.dll <schema.sql> <database file>
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer;

public static class Program
{
    const int Port = 1433, PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }, None = { 0 };
    static string database;
    static long lastTransaction;

    public static void Main(string[] args)
    {
        File.Delete(args[1]);
        database = "Data Source=" + args[1];
        using (var connection = new SqliteConnection(database))
        {
            connection.Open();
            // The database file is deleted and rebuilt from the schema at each start, so nothing
            // survives a restart, unlike SQL Server.
            new SqliteCommand(File.ReadAllText(args[0]), connection).ExecuteNonQuery();
        }
        new Thread(Browse) { IsBackground = true }.Start();
        var listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + Port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// The SQL Server Browser: tells every asking client the TCP port of the instance.
    /// </summary>
    static void Browse()
    {
        var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
        var text = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName +
            ";InstanceName;SQLEXPRESS;IsClustered;No;Version;16.0.1000.6;tcp;" + Port + ";;");
        var reply = new MemoryStream();
        reply.WriteByte(5);
        reply.Write(BitConverter.GetBytes((ushort)text.Length));
        reply.Write(text);
        while (true)
        {
            IPEndPoint from = null;
            udp.Receive(ref from);
            udp.Send(reply.ToArray(), (int)reply.Length, from);
        }
    }

    /// <summary>
    /// Answers one client's messages, on a SQLite connection of its own, until it goes.
    /// </summary>
    static void Serve(TcpClient client)
    {
        using var sqlite = new SqliteConnection(database);
        sqlite.Open();
        var stream = client.GetStream();
        long transaction = 0;
        try
        {
            while (true)
            {
                var reply = new MemoryStream();
                Answer(Read(stream, out byte type), type, sqlite, ref transaction, new BinaryWriter(reply, Encoding.Unicode));
                Send(stream, reply.ToArray());
            }
        }
        catch (IOException)
        {
            client.Close();
        }
    }

    static void Answer(byte[] m, byte type, SqliteConnection sqlite, ref long transaction, BinaryWriter w)
    {
        int start = m.Length > 4 ? BitConverter.ToInt32(m, 0) : 0; // past ALL_HEADERS
        if (type == 18) // PRELOGIN: VERSION, and ENCRYPTION = not supported
        {
            w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 3, 0xE8, 0, 0, 2 });
        }
        else if (type == 16) // LOGIN7: its database, then LOGINACK
        {
            // Any database name is accepted and echoed back, and all clients share the one SQLite
            // file, unlike SQL Server, which fails a login to an unknown database.
            EnvChange(w, 1, Name(Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), 2 * BitConverter.ToUInt16(m, 70))), Name("master"));
            EnvChange(w, 7, Bytes(Collation), None);
            EnvChange(w, 4, Name(PacketSize.ToString()), Name("4096"));
            byte[] program = Name("SQL Server stand-in");
            w.Write((byte)0xAD);
            w.Write((ushort)(program.Length + 9));
            w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
            w.Write(program);
            w.Write(new byte[] { 16, 0, 3, 0xE8 });
            Done(w, 0, 0);
        }
        else if (type == 14) // Transaction Manager request: 5 begin, 7 commit, 8 rollback
        {
            int request = BitConverter.ToUInt16(m, start);
            long old = transaction, current = request == 5 ? Interlocked.Increment(ref lastTransaction) : 0;
            transaction = current;
            Respond(w, () =>
            {
                new SqliteCommand(request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK", sqlite).ExecuteNonQuery();
                byte[] newValue = request == 5 ? Bytes(BitConverter.GetBytes(current)) : None;
                EnvChange(w, (byte)(request == 5 ? 8 : request == 7 ? 9 : 10), newValue, request == 5 ? None : Bytes(BitConverter.GetBytes(old)));
                return 0;
            });
        }
        else if (type == 1) // SQL batch
        {
            // The text goes to SQLite unchanged, so T-SQL that SQLite cannot parse fails here
            // though SQL Server would run it.
            var command = new SqliteCommand(Encoding.Unicode.GetString(m, start, m.Length - start), sqlite);
            Respond(w, () => Query(command, w));
        }
        else if (type == 3) // RPC sp_executesql: @stmt, @params, then the statement's own parameters, all nvarchar
        {
            var command = new SqliteCommand(null, sqlite);
            for (int i = start + 6, n = 0; i < m.Length; n++)
            {
                string name = Encoding.Unicode.GetString(m, i + 1, 2 * m[i]);
                i += 1 + 2 * m[i] + 1 + 1 + 2 + 5; // name, status, type, max length, collation
                int length = BitConverter.ToUInt16(m, i);
                string value = length == 0xFFFF ? null : Encoding.Unicode.GetString(m, i + 2, length);
                i += 2 + (length == 0xFFFF ? 0 : length);
                if (n == 0)
                {
                    command.CommandText = value;
                }
                else if (n > 1)
                {
                    command.Parameters.AddWithValue(name, (object)value ?? DBNull.Value);
                }
            }
            Respond(w, () => Query(command, w));
        }
    }

    /// <summary>
    /// Runs a command and writes its rows, every column as nvarchar; returns the count for DONE.
    /// </summary>
    static long Query(SqliteCommand command, BinaryWriter w)
    {
        using var reader = command.ExecuteReader();
        if (reader.FieldCount == 0)
        {
            return reader.RecordsAffected;
        }
        // Every column is described as nvarchar text whatever its type, unlike SQL Server, which
        // sends each column's own type.
        w.Write((byte)0x81);
        w.Write((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            w.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F });
            w.Write(Collation);
            w.Write(Name(reader.GetName(i)));
        }
        long rows = 0;
        for (; reader.Read(); rows++)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                byte[] value = reader.IsDBNull(i) ? null : Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                w.Write((ushort)(value?.Length ?? 0xFFFF));
                w.Write(value ?? new byte[0]);
            }
        }
        return rows;
    }

    /// <summary>
    /// Writes what the work writes and a DONE with its count, or SQLite's error and a DONE that says so.
    /// </summary>
    static void Respond(BinaryWriter w, Func<long> work)
    {
        try
        {
            Done(w, 0x10, work());
        }
        catch (SqliteException e)
        {
            byte[] server = Name(Environment.MachineName);
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + 2 * e.Message.Length + server.Length + 1 + 4));
            w.Write(50000 + e.SqliteErrorCode);
            w.Write(new byte[] { 1, 16 });
            w.Write((ushort)e.Message.Length);
            w.Write(Encoding.Unicode.GetBytes(e.Message));
            w.Write(server);
            w.Write((byte)0);
            w.Write(1);
            Done(w, 0x02, 0);
        }
    }

    static void Done(BinaryWriter w, ushort status, long count)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write(newValue);
        w.Write(oldValue);
    }

    /// <summary>
    /// A B_VARCHAR: its count of characters, then UTF-16.
    /// </summary>
    static byte[] Name(string text)
    {
        return Bytes(Encoding.Unicode.GetBytes(text), text.Length);
    }

    /// <summary>
    /// A B_VARBYTE: its count of bytes (or the count given), then the bytes.
    /// </summary>
    static byte[] Bytes(byte[] data, int count = -1)
    {
        var bytes = new byte[1 + data.Length];
        bytes[0] = (byte)(count < 0 ? data.Length : count);
        data.CopyTo(bytes, 1);
        return bytes;
    }

    /// <summary>
    /// Reads one message: the packets up to the one whose status says it is the last.
    /// </summary>
    static byte[] Read(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        }
        while ((header[1] & 1) == 0);
        type = header[0];
        return message.ToArray();
    }

    /// <summary>
    /// Sends one reply message in packets of at most PacketSize bytes.
    /// </summary>
    static void Send(Stream stream, byte[] message)
    {
        int offset = 0;
        do
        {
            int length = Math.Min(PacketSize - 8, message.Length - offset);
            bool last = offset + length == message.Length;
            stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
            stream.Write(message, offset, length);
            offset += length;
        }
        while (offset < message.Length);
    }
}
