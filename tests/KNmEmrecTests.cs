/*
 * Runs the KNmEmrec client against a real application-server process and checks what each call
 * returns. One AppServer process, started with mono on a port that was free a moment earlier, is
 * shared by every test in the "AppServer" collection. Every test therefore works on the same
 * database. Each test logs in through Login, then builds its own uniquely named table with Table
 * or uses its own codes. The last test restarts the process under a live client and expects the
 * client to recover its session.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmEmrecBD.Tests
{
    // The stand-in application server (stubs/KactusAppServer), run with mono on a free port.
    public sealed class AppServer : IDisposable
    {
        /// <summary>
        /// These are passed on the server's command line, and they are the only credentials its
        /// ProgramLogin accepts.
        /// </summary>
        public const string User = "admin", Password = "secret";
        public readonly string Port;
        Process process;

        public AppServer()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped again so
            // that the server process can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        void Start()
        {
            // The server executable's path is read from the assembly's AssemblyMetadata entry with
            // key "AppServer". Single throws if there is no such entry or more than one.
            string exe = typeof(AppServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "AppServer").Value;
            process = Process.Start(new ProcessStartInfo("mono", $"{exe} {Port} {User} {Password}") { RedirectStandardOutput = true });
            // ReadLine blocks until the server prints its first line, which it does after
            // host.Open. This keeps tests from connecting before the server listens.
            Assert.StartsWith("KactusAppServer listening", process.StandardOutput.ReadLine());
        }

        /// <summary>
        /// The server starts again on the same Port. Its default :memory: database is lost, so only
        /// the tables created at startup remain, and existing sessions are gone.
        /// </summary>
        public void Restart()
        {
            Dispose();
            Start();
        }

        public void Dispose()
        {
            // WaitForExit makes sure the old process has released the port before Restart starts a
            // new one.
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// xUnit creates one AppServer for the collection and injects it into each test class. Tests
    /// within one collection run one after another.
    /// </summary>
    [CollectionDefinition("AppServer")]
    public class AppServerCollection : ICollectionFixture<AppServer> { }

    [Collection("AppServer")]
    public class KNmEmrecTests
    {
        readonly AppServer server;
        /// <summary>
        /// Receives the OwnerData results of AS_ calls. xUnit makes a new instance for each test,
        /// so it starts out null.
        /// </summary>
        object owner;

        public KNmEmrecTests(AppServer server)
        {
            this.server = server;
        }

        KNmEmrec Login()
        {
            KNmEmrec kactus = new KNmEmrec();
            kactus.Set_Appserver("localhost", server.Port);
            Assert.Equal(0, kactus.ProgramLogin(new object[] { AppServer.User, AppServer.Password }, out object user, out string error));
            Assert.Equal(new object[] { AppServer.User }, user);
            Assert.Equal("", error);
            return kactus;
        }

        /// <summary>
        /// Fails the test unless EjecutarSQL returns 0 with an empty error, then hands back the
        /// rows.
        /// </summary>
        static object[] Sql(KNmEmrec kactus, string sql, params object[] values)
        {
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { sql }.Concat(values).ToArray(), out object rows, out string error));
            Assert.Equal("", error);
            return (object[])rows;
        }

        // A table of the test's own, with rows (1, 'uno') and (2, 'dos').
        static void Table(KNmEmrec kactus, string name)
        {
            // There is no "if not exists", so a name already used by another test in the same
            // server run would make this fail; every test passes its own name.
            Sql(kactus, $"create table {name} (ID integer primary key, NOMBRE)");
            Sql(kactus, $"insert into {name} values (?, ?), (?, ?)", 1, "uno", 2, "dos");
        }

        [Fact]
        public void ProgramLogin_refuses_a_wrong_password_or_an_unreachable_server_and_calls_before_login_fail()
        {
            KNmEmrec kactus = new KNmEmrec();
            kactus.Set_Appserver("localhost", server.Port);
            // With no login yet, the server raises "Sesión no iniciada", and the test expects that
            // message to arrive inside a COMException.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => kactus.BuscarFechaServidor()).Message);
            Assert.Equal(1, kactus.ProgramLogin(new object[] { AppServer.User, "wrong" }, out object user, out string error));
            Assert.Empty((object[])user);
            Assert.Equal("Usuario o clave no válidos", error);
            // A DBNull in place of the credential array is expected to throw, not to return 1.
            Assert.Throws<COMException>(() => kactus.ProgramLogin(DBNull.Value, out user, out error));
            // Nothing is expected to listen on port 1. The login must then report 1 with a message
            // instead of throwing.
            kactus.Set_Appserver("localhost", "1");
            Assert.Equal(1, kactus.ProgramLogin(new object[] { AppServer.User, AppServer.Password }, out user, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void EjecutarSQL_returns_rows_or_the_database_error()
        {
            using KNmEmrec kactus = Login();
            Table(kactus, "SQL1");
            // SQLite integers come back as Int64, hence 2L. Only row 2 has ID > 1.
            Assert.Equal(new object[] { new object[] { 2L, "dos" } }, Sql(kactus, "select * from SQL1 where ID > ?", 1));
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "select * from NOWHERE" }, out object rows, out string error));
            Assert.Empty((object[])rows);
            Assert.Contains("no such table", error);
        }

        [Fact]
        public void Generic_returns_the_rows_and_their_number()
        {
            using KNmEmrec kactus = Login();
            Table(kactus, "GEN1");
            Assert.Equal(2, kactus.Generic(new object[] { "select NOMBRE from GEN1 order by ID" }, out object rows));
            Assert.Equal(new object[] { new object[] { "uno" }, new object[] { "dos" } }, rows);
            // DBNull in place of the statement array is expected to yield zero rows without
            // throwing.
            Assert.Equal(0, kactus.Generic(DBNull.Value, out rows));
        }

        [Fact]
        public void BuscarFechaServidor_gives_the_servers_clock()
        {
            using KNmEmrec kactus = Login();
            // A minute of slack either way, since client and server run on the same machine.
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void GenerarRMT_and_ActualizarSalidas_record_the_sessions_user_and_company()
        {
            using KNmEmrec kactus = Login();
            kactus.AsignaEmpresa(new object[] { "E7" });
            // The returned number is the new RMT row's ID. The inputs are stored joined with "|",
            // giving "a|b".
            int id = kactus.GenerarRMT(new object[] { "a", "b" });
            Assert.Equal(new object[] { new object[] { "admin", "E7", "a|b" } }, Sql(kactus, "select USUARIO, EMPRESA, DATOS from RMT where ID = ?", id));
            kactus.ActualizarSalidas("SAL7");
            // SALIDAS has no key, so the program code SAL7, used by no other test, is what
            // isolates this test's row.
            Assert.Equal(new object[] { new object[] { "admin", "E7" } }, Sql(kactus, "select USUARIO, EMPRESA from SALIDAS where PROGRAMA = 'SAL7'"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_gives_each_programs_path_with_the_parameters()
        {
            using KNmEmrec kactus = Login();
            Sql(kactus, "insert into PROGRAMAS values ('P1', '/bin/p1')");
            // P0 has no PROGRAMAS row and gives "". P1 gives its path, a space, then the parameter
            // string.
            kactus.BuscarPathProgramaArreglo(new object[] { "P1", "P0" }, "-x", "A", "admin", out object paths);
            Assert.Equal(new object[] { "/bin/p1 -x", "" }, paths);
        }

        [Fact]
        public void AS_GetProviderNames_and_AS_GetParams_describe_the_tables()
        {
            using KNmEmrec kactus = Login();
            Table(kactus, "PRM1");
            // The names come back as one comma-separated string.
            Assert.Contains("PRM1", ((string)kactus.AS_GetProviderNames()).Split(','));
            // Column names come back in their declared order.
            Assert.Equal(new object[] { "ID", "NOMBRE" }, kactus.AS_GetParams("PRM1", ref owner));
        }

        [Fact]
        public void AS_GetRecords_runs_the_command_or_reads_the_table_and_faults_reach_the_caller()
        {
            using KNmEmrec kactus = Login();
            Table(kactus, "REC1");
            object parameters = new object[] { 0 };
            // Parameter 0 makes both rows match; Count 1 keeps only the first, (1, "uno").
            Assert.Equal(new object[] { new object[] { 1L, "uno" } }, kactus.AS_GetRecords("REC1", 1, out int count, 0, "select * from REC1 where ID > ?", ref parameters, ref owner));
            Assert.Equal(1, count);
            parameters = DBNull.Value;
            // A null command text is expected to read the whole table, as an empty one does on the
            // server.
            Assert.Equal(2, ((object[])kactus.AS_GetRecords("REC1", -1, out count, 0, null, ref parameters, ref owner)).Length);
            Assert.Equal(2, count);
            // The SQLite error for a missing table is expected to reach the caller as a
            // COMException's message.
            Assert.Contains("no such table", Assert.Throws<COMException>(() => kactus.AS_GetRecords("NOWHERE", -1, out count, 0, "", ref parameters, ref owner)).Message);
        }

        [Fact]
        public void AS_RowRequest_and_AS_DataRequest_find_a_row_and_a_value()
        {
            using KNmEmrec kactus = Login();
            Table(kactus, "ROW1");
            // The row is looked up by the table's first column, ID. ID 9 has no row, so the second
            // call gives null.
            Assert.Equal(new object[] { 2L, "dos" }, kactus.AS_RowRequest("ROW1", 2, 0, ref owner));
            Assert.Null(kactus.AS_RowRequest("ROW1", 9, 0, ref owner));
            Assert.Equal("uno", kactus.AS_DataRequest("ROW1", new object[] { "select NOMBRE from ROW1 where ID = ?", 1 }));
            // DBNull in place of the query array is expected to give null.
            Assert.Null(kactus.AS_DataRequest("ROW1", DBNull.Value));
        }

        [Fact]
        public void AS_Execute_gives_the_number_of_rows_changed()
        {
            using KNmEmrec kactus = Login();
            Table(kactus, "EXE1");
            object parameters = new object[] { "x", 0 };
            kactus.AS_Execute("EXE1", "update EXE1 set NOMBRE = ? where ID > ?", ref parameters, ref owner);
            // Both rows have ID > 0, so the changed-row count put into owner is 2.
            Assert.Equal(2, owner);
        }

        [Fact]
        public void AS_ApplyUpdates_inserts_the_rows_and_counts_the_failures()
        {
            using KNmEmrec kactus = Login();
            Table(kactus, "UPD1");
            // With no failures the server returns null, which the test expects to arrive as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("UPD1", new object[] { new object[] { 3, "tres" } }, -1, out int errors, ref owner));
            Assert.Equal(0, errors);
            object[] delta = { new object[] { 1, "dup" }, new object[] { 2, "dup" }, new object[] { 4, "cuatro" } };
            // MaxErrors 0: row 1 fails as a duplicate, and the next iteration sees 1 > 0 and
            // stops. Rows 2 and 4 are never tried.
            Assert.Single((object[])kactus.AS_ApplyUpdates("UPD1", delta, 0, out errors, ref owner));
            Assert.Equal(1, errors);
            // With no limit, rows 1 and 2 fail and row 4 is inserted, so two errors come back.
            Assert.Equal(2, ((object[])kactus.AS_ApplyUpdates("UPD1", delta, -1, out errors, ref owner)).Length);
            // Row 3 comes from the first call and row 4 from the third; the stopped second call
            // added nothing.
            Assert.Equal(new object[] { new object[] { 3L }, new object[] { 4L } }, Sql(kactus, "select ID from UPD1 where ID > 2"));
        }

        [Fact]
        public void A_lost_session_logs_in_again_and_the_call_succeeds()
        {
            using KNmEmrec kactus = Login();
            // The restart drops the client's server session and empties the :memory: database. The
            // call below must still succeed after a fresh login.
            server.Restart();
            object parameters = DBNull.Value;
            // PROGRAMAS exists on a freshly started server but has no rows yet.
            Assert.Empty((object[])kactus.AS_GetRecords("PROGRAMAS", -1, out int count, 0, "", ref parameters, ref owner));
            server.Restart();
            Assert.Equal(new object[] { new object[] { 1L } }, Sql(kactus, "select 1"));
        }
    }
}
