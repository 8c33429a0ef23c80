// Stand-in for SQL Server, part one: a TDS 7.4 listener on 127.0.0.1, written from the MS-TDS
// specification, speaking enough of the protocol for System.Data.SqlClient with Encrypt=False:
// PRELOGIN (no encryption), LOGIN7, SQL_BATCH, RPC (procedures by name and sp_executesql) and
// ATTENTION. The T-SQL itself runs in SqlEngine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading.Tasks;

namespace SqlServerStub
{
    public class TdsServer
    {
        private const byte Reply = 0x04, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private static readonly byte[] _collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly SqlEngine _engine;
        private readonly TcpListener _listener;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Loads the scripts; port 0 takes a free port.
        /// </summary>
        public TdsServer(int port, IEnumerable<string> scriptPaths)
        {
            // One engine, and so one in-memory database, serves every connection. Its lock makes
            // batches from different clients run one after another, never side by side as on SQL
            // Server.
            _engine = new SqlEngine(scriptPaths);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            _listener.Start();
            _ = AcceptAsync();
        }

        public void Stop()
        {
            // Only the listener stops. Connections already open go on being served until their
            // clients close them.
            _listener.Stop();
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            int packetSize = 4096;
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        var message = ReadMessage(stream, out byte type);
                        if (message == null)
                        {
                            return;
                        }
                        byte[] reply;
                        switch (type)
                        {
                            case 0x12:
                                reply = PreloginReply();
                                break;
                            case 0x10:
                                // Any login is accepted: the user name, password and requested
                                // database are never read, and the reply always names master. SQL
                                // Server checks the login and opens the requested database.
                                packetSize = BitConverter.ToInt32(message, 8);
                                reply = LoginReply(packetSize);
                                break;
                            case 0x01:
                                reply = Respond(Done, () => _engine.ExecuteBatch(Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message)), new Dictionary<string, object>()));
                                break;
                            case 0x03:
                                reply = Rpc(message);
                                break;
                            case 0x06:
                                // The attention is acknowledged without cancelling anything. Each
                                // connection handles one request at a time, so the batch it was
                                // aimed at has already finished and sent its results.
                                reply = Tokens(w => WriteDone(w, Done, DoneAttention, 0, 0));
                                break;
                            default:
                                reply = Tokens(w => WriteError(w, $"TDS packet type 0x{type:X2} is not supported by the SQL Server stand-in.", Done));
                                break;
                        }
                        Send(stream, reply, packetSize);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Reads packets up to the one marked end of message; null when the client has gone.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(stream, header, 8))
                {
                    return null;
                }
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(stream, body, body.Length))
                {
                    return null;
                }
                message.Write(body);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            try
            {
                stream.ReadExactly(buffer, 0, count);
                return true;
            }
            catch (EndOfStreamException)
            {
                return false;
            }
        }

        private static void Send(Stream stream, byte[] reply, int packetSize)
        {
            int chunk = packetSize - 8;
            byte packetId = 1;
            for (int offset = 0; offset < reply.Length || offset == 0; offset += chunk)
            {
                int length = Math.Min(chunk, reply.Length - offset);
                bool last = offset + length >= reply.Length;
                var header = new byte[] { Reply, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 };
                stream.Write(header);
                stream.Write(reply, offset, length);
                if (last)
                {
                    break;
                }
            }
            stream.Flush();
        }

        private static byte[] PreloginReply()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then the terminator.
            var data = new byte[][] { new byte[] { 16, 0, 0x10, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            var reply = new MemoryStream();
            int offset = data.Length * 5 + 1;
            for (int option = 0; option < data.Length; option++)
            {
                reply.Write(new byte[] { (byte)option, (byte)(offset >> 8), (byte)offset, 0, (byte)data[option].Length });
                offset += data[option].Length;
            }
            reply.WriteByte(0xFF);
            foreach (var item in data)
            {
                reply.Write(item);
            }
            return reply.ToArray();
        }

        private static byte[] LoginReply(int packetSize)
        {
            return Tokens(w =>
            {
                WriteToken(w, 0xAD, t =>
                {
                    t.Write((byte)1);
                    t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                    WriteBVarChar(t, "Microsoft SQL Server");
                    t.Write(new byte[] { 16, 0, 0x10, 0x00 });
                });
                WriteToken(w, 0xE3, t =>
                {
                    t.Write((byte)1);
                    WriteBVarChar(t, "NorlaRa");
                    WriteBVarChar(t, "master");
                });
                WriteToken(w, 0xE3, t =>
                {
                    t.Write((byte)7);
                    t.Write((byte)_collation.Length);
                    t.Write(_collation);
                    t.Write((byte)0);
                });
                WriteToken(w, 0xE3, t =>
                {
                    t.Write((byte)4);
                    WriteBVarChar(t, packetSize.ToString(CultureInfo.InvariantCulture));
                    WriteBVarChar(t, packetSize.ToString(CultureInfo.InvariantCulture));
                });
                WriteDone(w, Done, 0, 0, 0);
            });
        }

        private static int HeadersLength(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private byte[] Rpc(byte[] message)
        {
            int position = HeadersLength(message);
            string name;
            int nameLength = BitConverter.ToUInt16(message, position);
            position += 2;
            if (nameLength == 0xFFFF)
            {
                int procedureId = BitConverter.ToUInt16(message, position);
                position += 2;
                name = procedureId == 10 ? "sp_executesql" : $"procedure id {procedureId}";
            }
            else
            {
                name = Encoding.Unicode.GetString(message, position, nameLength * 2);
                position += nameLength * 2;
            }
            position += 2;
            var parameters = new List<KeyValuePair<string, object>>();
            try
            {
                while (position < message.Length)
                {
                    int length = message[position++];
                    var parameterName = Encoding.Unicode.GetString(message, position, length * 2);
                    // OUTPUT parameters are read as plain inputs, and nothing is ever sent back
                    // for them. SQL Server returns each one's final value after the procedure.
                    position += length * 2 + 1;
                    parameters.Add(new KeyValuePair<string, object>(parameterName, ReadValue(message, ref position)));
                }
            }
            catch (NotSupportedException ex)
            {
                return Tokens(w => WriteError(w, ex.Message, DoneProc));
            }
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var statement = (string)parameters[0].Value;
                var values = parameters.Skip(2).ToDictionary(p => p.Key, p => p.Value);
                return Respond(DoneInProc, () => _engine.ExecuteBatch(statement, values));
            }
            int returnStatus = 0;
            return Respond(DoneInProc, () => _engine.ExecuteProcedure(name, parameters.ToDictionary(p => p.Key, p => p.Value), out returnStatus), () => returnStatus);
        }

        private static object ReadValue(byte[] data, ref int position)
        {
            byte type = data[position++];
            int length;
            switch (type)
            {
                case 0x1F:
                    return null;
                case 0x30:
                case 0x32:
                case 0x34:
                case 0x38:
                case 0x7F:
                case 0x3B:
                case 0x3E:
                    length = type switch { 0x30 => 1, 0x32 => 1, 0x34 => 2, 0x38 => 4, 0x3B => 4, _ => 8 };
                    return Fixed(type == 0x3B || type == 0x3E, type == 0x32, data, ref position, length);
                case 0x26:
                case 0x68:
                case 0x6D:
                    position++;
                    length = data[position++];
                    return length == 0 ? null : Fixed(type == 0x6D, type == 0x68, data, ref position, length);
                case 0x6A:
                case 0x6C:
                    int scale = data[position + 2];
                    position += 3;
                    length = data[position++];
                    if (length == 0)
                    {
                        return null;
                    }
                    var magnitude = new BigInteger(data.AsSpan(position + 1, length - 1), isUnsigned: true);
                    var value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                    var positive = data[position] == 1;
                    position += length;
                    return positive ? value : -value;
                case 0xE7:
                case 0xEF:
                case 0xA7:
                case 0xAF:
                    int maxLength = BitConverter.ToUInt16(data, position);
                    position += 2 + _collation.Length;
                    var bytes = maxLength == 0xFFFF ? ReadPlp(data, ref position) : ReadShortLength(data, ref position);
                    if (bytes == null)
                    {
                        return null;
                    }
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                default:
                    throw new NotSupportedException($"Parameter type 0x{type:X2} is not supported by the SQL Server stand-in.");
            }
        }

        private static object Fixed(bool isFloat, bool isBit, byte[] data, ref int position, int length)
        {
            var span = data.AsSpan(position, length);
            position += length;
            if (isBit)
            {
                return span[0] != 0;
            }
            if (isFloat)
            {
                return length == 4 ? BitConverter.ToSingle(span) : BitConverter.ToDouble(span);
            }
            return length switch { 1 => (long)span[0], 2 => BitConverter.ToInt16(span), 4 => BitConverter.ToInt32(span), _ => BitConverter.ToInt64(span) };
        }

        private static byte[] ReadShortLength(byte[] data, ref int position)
        {
            int length = BitConverter.ToUInt16(data, position);
            position += 2;
            if (length == 0xFFFF)
            {
                return null;
            }
            position += length;
            return data.AsSpan(position - length, length).ToArray();
        }

        private static byte[] ReadPlp(byte[] data, ref int position)
        {
            ulong total = BitConverter.ToUInt64(data, position);
            position += 8;
            if (total == ulong.MaxValue)
            {
                return null;
            }
            var value = new MemoryStream();
            while (true)
            {
                int chunk = BitConverter.ToInt32(data, position);
                position += 4;
                if (chunk == 0)
                {
                    return value.ToArray();
                }
                value.Write(data, position, chunk);
                position += chunk;
            }
        }

        /// <summary>
        /// The reply to a batch or an RPC: its results, each closed by doneToken, then the final
        /// DONE (a batch) or RETURNSTATUS and DONEPROC (an RPC); an error ends it with an ERROR token.
        /// </summary>
        private static byte[] Respond(byte doneToken, Func<List<StatementResult>> execute, Func<int> returnStatus = null)
        {
            bool isRpc = doneToken == DoneInProc;
            return Tokens(w =>
            {
                try
                {
                    foreach (var result in execute())
                    {
                        if (result.Columns != null)
                        {
                            WriteResultSet(w, result);
                        }
                        WriteDone(w, doneToken, (ushort)(DoneMore | (result.Counted ? DoneCount : 0)), result.Command, result.Count);
                    }
                }
                catch (Exception ex)
                {
                    WriteError(w, ex.Message, isRpc ? DoneProc : Done);
                    return;
                }
                if (isRpc)
                {
                    w.Write((byte)0x79);
                    w.Write(returnStatus == null ? 0 : returnStatus());
                }
                WriteDone(w, isRpc ? DoneProc : Done, 0, 0, 0);
            });
        }

        /// <summary>
        /// COLMETADATA and ROW tokens: a column goes as bigint, float or nvarchar(max) according to
        /// the values SQLite gave for it.
        /// </summary>
        private static void WriteResultSet(BinaryWriter w, StatementResult result)
        {
            var types = Enumerable.Range(0, result.Columns.Length).Select(c =>
            {
                var values = result.Rows.Select(r => r[c]).Where(v => v != null).ToList();
                // Columns are typed from their values, not from any schema. Int and bit columns
                // reach the client as bigint, so SqlDataReader.GetInt32 or GetBoolean throws
                // InvalidCastException, and dates arrive as text. A column holding only nulls
                // comes as nvarchar(max). SQL Server sends each column's declared type.
                return values.Count == 0 || values.Any(v => !(v is long || v is double)) ? 's' : values.Any(v => v is double) ? 'f' : 'i';
            }).ToArray();
            w.Write((byte)0x81);
            w.Write((ushort)result.Columns.Length);
            for (int c = 0; c < result.Columns.Length; c++)
            {
                w.Write(0);
                w.Write((ushort)0x0001);
                switch (types[c])
                {
                    case 'i':
                        w.Write(new byte[] { 0x26, 8 });
                        break;
                    case 'f':
                        w.Write(new byte[] { 0x6D, 8 });
                        break;
                    default:
                        w.Write((byte)0xE7);
                        w.Write((ushort)0xFFFF);
                        w.Write(_collation);
                        break;
                }
                WriteBVarChar(w, result.Columns[c]);
            }
            foreach (var row in result.Rows)
            {
                w.Write((byte)0xD1);
                for (int c = 0; c < row.Length; c++)
                {
                    var value = row[c];
                    if (types[c] == 's')
                    {
                        if (value == null)
                        {
                            w.Write(ulong.MaxValue);
                            continue;
                        }
                        var bytes = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                        w.Write((ulong)bytes.Length);
                        if (bytes.Length > 0)
                        {
                            w.Write(bytes.Length);
                            w.Write(bytes);
                        }
                        w.Write(0);
                    }
                    else if (value == null)
                    {
                        w.Write((byte)0);
                    }
                    else
                    {
                        w.Write((byte)8);
                        if (types[c] == 'i')
                        {
                            w.Write((long)value);
                        }
                        else
                        {
                            w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
        }

        private static void WriteError(BinaryWriter w, string message, byte doneToken)
        {
            WriteToken(w, 0xAA, t =>
            {
                // Every error carries the same fixed number, state and severity, whatever went
                // wrong. Client code cannot tell errors apart by SqlException.Number, as it can
                // with SQL Server's own errors.
                t.Write(50000);
                t.Write((byte)1);
                t.Write((byte)16);
                t.Write((ushort)message.Length);
                t.Write(Encoding.Unicode.GetBytes(message));
                WriteBVarChar(t, "NorlaRa");
                WriteBVarChar(t, "");
                t.Write(1);
            });
            WriteDone(w, doneToken, DoneError, 0, 0);
        }

        private static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        private static void WriteToken(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            var data = Tokens(body);
            w.Write(token);
            w.Write((ushort)data.Length);
            w.Write(data);
        }

        private static void WriteBVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        private static byte[] Tokens(Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                write(writer);
            }
            return stream.ToArray();
        }
    }
}
