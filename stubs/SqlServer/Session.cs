// Stand-in for Microsoft SQL Server: one client connection: pre-login, login, SQL batches, RPC calls and transactions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class Session
    {
        private static int nextSpid = 50;
        private readonly TcpClient client;
        private readonly Executor exec;
        private readonly int spid;
        private TdsPackets io;
        private long txnId;

        public TokenWriter W;
        public Database Db;
        public string LoginDb;
        public bool NoCount;
        public long RowCount;
        public int TranCount;
        /// <summary>How deep the running statement sits in procedure calls (0: the batch itself).</summary>
        public int Depth;

        public Session(TcpClient client)
        {
            this.client = client;
            exec = new Executor(this);
            spid = Interlocked.Increment(ref nextSpid);
        }

        public void Log(string text)
        {
            if (Program.Trace)
                Console.Error.WriteLine("[" + spid + "] " + text);
        }

        public void Run()
        {
            try
            {
                io = new TdsPackets(client.GetStream());
                while (true)
                {
                    var data = io.Read(out byte type, out byte status);
                    if (data == null)
                        break;
                    W = new TokenWriter();
                    // On a reset request only the transaction, NOCOUNT and the database are
                    // restored. SQL Server's reset also drops temporary tables and restores the
                    // other session settings.
                    if ((status & 0x08) != 0 && Db != null)
                        Reset();
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10:
                            if (!Login(data))
                            {
                                io.Write(0x04, W.ToArray());
                                return;
                            }
                            break;
                        case 0x01: Batch(data); break;
                        case 0x03: Rpc(data); break;
                        case 0x0E: Transaction(data); break;
                        // Requests are handled one at a time on this thread. An attention is
                        // therefore read only after the running request has finished, and it
                        // cancels nothing. SQL Server stops the running batch.
                        case 0x06: W.DoneToken(TokenWriter.Done, TokenWriter.DoneAttn, 0, 0); break;
                        default:
                            Log("unknown packet type " + type);
                            return;
                    }
                    io.Write(0x04, W.ToArray());
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[" + spid + "] " + e);
            }
            finally
            {
                Db?.Dispose();
                client.Close();
            }
        }

        private void PreLogin()
        {
            // VERSION, ENCRYPTION = 2 (not supported: the login follows in clear), INSTOPT, MARS
            byte[] tokens = { 0, 1, 2, 4 };
            byte[][] values = { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            int offset = tokens.Length * 5 + 1;
            for (int i = 0; i < tokens.Length; i++)
            {
                W.Byte(tokens[i]);
                W.Byte((byte)(offset >> 8));
                W.Byte((byte)offset);
                W.Byte(0);
                W.Byte((byte)values[i].Length);
                offset += values[i].Length;
            }
            W.Byte(0xFF);
            foreach (var v in values)
                W.Bytes(v);
        }

        private bool Login(byte[] d)
        {
            uint tds = BitConverter.ToUInt32(d, 4);
            int packetSize = BitConverter.ToInt32(d, 8);
            string Field(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
            // The password is never read, so any user name logs in. SQL Server checks the login's
            // credentials.
            string user = Field(40), name = Field(68);
            if (name.Length == 0)
                name = "master";
            Log("login " + user + " to " + name);
            Db = Database.Open(name);
            if (Db == null)
            {
                W.Message(true, 4060, 11, "Cannot open database \"" + name + "\" requested by the login. The login failed.");
                W.Message(true, 18456, 14, "Login failed for user '" + user + "'.");
                W.DoneToken(TokenWriter.Done, TokenWriter.DoneError, 0, 0);
                return false;
            }
            LoginDb = Db.Name;
            W.EnvChange(1, Db.Name, "master");
            W.Message(false, 5701, 0, "Changed database context to '" + Db.Name + "'.");
            W.EnvChangeBytes(7, TokenWriter.Collation, new byte[0]);
            W.EnvChange(2, "us_english", "");
            W.LoginAck(tds == 0x72090002 || tds == 0x730B0003 ? tds : 0x74000004);
            W.EnvChange(4, (packetSize > 0 ? packetSize : 4096).ToString(), "4096");
            W.DoneToken(TokenWriter.Done, 0, 0, 0);
            return true;
        }

        /// <summary>A pooled connection is reused: back to the login's database, no open transaction.</summary>
        private void Reset()
        {
            if (TranCount > 0)
                Db.Exec("ROLLBACK");
            TranCount = 0;
            NoCount = false;
            if (!Db.Name.Equals(LoginDb, StringComparison.OrdinalIgnoreCase))
            {
                Db.Dispose();
                Db = Database.Open(LoginDb) ?? Database.Open("master");
            }
        }

        private void Fail(SqlError e, byte doneToken)
        {
            Log("error " + e.Number + ": " + e.Message);
            W.Message(true, e.Number, e.Class, e.Message);
            W.DoneToken(doneToken, TokenWriter.DoneError, 0, 0);
        }

        private void Protect(Action action, byte doneToken)
        {
            try
            {
                action();
            }
            catch (SqlError e)
            {
                Fail(e, doneToken);
            }
            catch (SqliteException e)
            {
                Fail(Executor.Map(e), doneToken);
            }
            catch (Exception e) when (!(e is IOException))
            {
                Log(e.ToString());
                Fail(new SqlError(50000, e.GetType().Name + ": " + e.Message), doneToken);
            }
            finally
            {
                Depth = 0;
            }
        }

        private void Batch(byte[] d)
        {
            var r = new TdsReader(d);
            r.SkipAllHeaders();
            string text = Encoding.Unicode.GetString(d, r.Pos, d.Length - r.Pos);
            Log("batch: " + text);
            Protect(() =>
            {
                exec.RunBatch(text, new Scope());
                W.DoneToken(TokenWriter.Done, 0, 0, 0);
            }, TokenWriter.Done);
        }

        private void Rpc(byte[] d)
        {
            Protect(() =>
            {
                var r = new TdsReader(d);
                r.SkipAllHeaders();
                int nameLength = r.UShort();
                string name = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "sp_prepare") : r.UString(nameLength);
                r.UShort();
                var args = new List<CallArg>();
                var outputs = new List<(ushort Ordinal, RpcParam Param, object Value)>();
                while (r.More && d[r.Pos] != 0xFF && d[r.Pos] != 0x80)
                {
                    var p = TdsTypes.ReadParam(r);
                    var a = new CallArg { Name = p.Name.Length > 0 ? Translator.VarName(p.Name) : null, Value = TdsTypes.ToSqlite(p.Value), Spec = p.Spec, Output = (p.Status & 1) != 0, Default = (p.Status & 2) != 0 };
                    ushort ordinal = (ushort)args.Count;
                    a.SetOutput = v => outputs.Add((ordinal, p, v));
                    args.Add(a);
                }
                Log("rpc " + name + ": " + string.Join(", ", args.Select(a => a.Name + "=" + a.Value)));
                Depth = 1;
                bool noCount = NoCount;
                // Only the last part of a multi-part name is kept, so schema and database
                // qualifiers are ignored. SQL Server resolves them.
                int rc = exec.Call(name.Split('.').Last().Trim('[', ']'), args);
                NoCount = noCount;
                W.ReturnStatus(rc);
                foreach (var o in outputs)
                {
                    var col = new Column(o.Param.Name, o.Param.Spec) { Plp = o.Param.Spec.Max };
                    W.ReturnValue(o.Ordinal, o.Param.Name, col, TdsTypes.FromSqlite(TdsTypes.ToSqlite(o.Value), o.Param.Spec));
                }
                W.DoneToken(TokenWriter.DoneProc, 0, 0, 0);
            }, TokenWriter.DoneProc);
        }

        private void Transaction(byte[] d)
        {
            Protect(() =>
            {
                var r = new TdsReader(d);
                r.SkipAllHeaders();
                ushort request = r.UShort();
                Log("transaction request " + request);
                if (request == 5) BeginTran();
                else if (request == 7) CommitTran();
                else if (request == 8) RollbackTran();
                else if (request != 9) throw new SqlError(50000, "Transaction request " + request + " is not supported by the stand-in.");
                W.DoneToken(TokenWriter.Done, 0, 0, 0);
            }, TokenWriter.Done);
        }

        public void BeginTran()
        {
            if (TranCount++ > 0)
                return;
            Db.Exec("BEGIN IMMEDIATE");
            txnId++;
            W.EnvChangeBytes(8, BitConverter.GetBytes(txnId), new byte[0]);
        }

        public void CommitTran()
        {
            if (TranCount == 0)
                throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (--TranCount > 0)
                return;
            Db.Exec("COMMIT");
            W.EnvChangeBytes(9, new byte[0], BitConverter.GetBytes(txnId));
        }

        public void RollbackTran()
        {
            if (TranCount == 0)
                throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            TranCount = 0;
            Db.Exec("ROLLBACK");
            W.EnvChangeBytes(10, new byte[0], BitConverter.GetBytes(txnId));
        }
    }
}
