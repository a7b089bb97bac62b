namespace KNmPcovnBD.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading.Tasks;
    using Xunit;

    /// <summary>
    /// xUnit creates the fixture once for all facts in this class and disposes it after them, which
    /// stops the server process.
    /// </summary>
    public class KNmPcovnTests : IClassFixture<StandInServer>
    {
        readonly StandInServer server;

        public KNmPcovnTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Builds a bridge and logs in as ana; the assertion makes a failed login fail the calling
        /// test at once rather than at a later call.
        /// </summary>
        internal static KNmPcovn Connect(StandInServer server)
        {
            return Connect(server.Address);
        }

        /// <summary>
        /// Taking a plain address lets a test connect through the relay instead of straight to the
        /// server.
        /// </summary>
        internal static KNmPcovn Connect(string address)
        {
            var bridge = new KNmPcovn();
            bridge.Set_Appserver(address, StandInServer.Region);
            object salida;
            string error;
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out salida, out error));
            return bridge;
        }

        /// <summary>
        /// Provider calls return the server's packet as a UTF-8 byte array; the cast throws if a
        /// call returns anything else.
        /// </summary>
        internal static string Text(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        /// <summary>
        /// Set_Appserver is never called, so the bridge has no channel; the resulting
        /// NullReferenceException must surface as a COMException whose message names it.
        /// </summary>
        [Fact]
        public void CallBeforeSetAppserverRaisesComExceptionNamingNullReference()
        {
            var bridge = new KNmPcovn();
            object salida;
            var error = Assert.Throws<COMException>(() => bridge.Generic(DBNull.Value, out salida));
            Assert.Contains("System.NullReferenceException", error.Message);
        }

        [Fact]
        public void SetAppserverReachesTheRegionEndpoint()
        {
            var bridge = new KNmPcovn();
            bridge.Set_Appserver(server.Address, StandInServer.Region);
            var error = Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            Assert.Contains("the session has not logged in", error.Message);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            var bridge = new KNmPcovn();
            bridge.Set_Appserver(server.Address, StandInServer.Region);
            object salida;
            string error;
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, (object[])salida);
            // A second login on the same bridge with an empty password is refused with 1 and the
            // server's error text.
            Assert.Equal(1, bridge.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
            Assert.Equal("user and password are required", error);
        }

        [Fact]
        public void GenericSendsItsInputAndDBNullAsOneEmptyItem()
        {
            var bridge = Connect(server);
            object salida;
            Assert.Equal(2, bridge.Generic(new object[] { "consulta", 42 }, out salida));
            Assert.Equal(new object[] { "ana", "", "", "consulta", 42 }, (object[])salida);
            Assert.Equal(1, bridge.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "ana", "", "", "" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerClock()
        {
            var bridge = Connect(server);
            // Server and test read the same machine clock, so a minute on either side leaves room
            // for transport and scheduling.
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaReachTheSession()
        {
            var bridge = Connect(server);
            bridge.AsignaEmpresa(new object[] { "EMP01" });
            bridge.ActualizarSalidas("NOM001");
            object salida;
            // With no input, Generic returns only the three session fields, which shows that
            // AsignaEmpresa and ActualizarSalidas changed this session's state.
            bridge.Generic(new object[0], out salida);
            Assert.Equal(new object[] { "ana", "EMP01", "NOM001" }, (object[])salida);
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathAProgram()
        {
            var bridge = Connect(server);
            object salida;
            // Each program becomes type/user/program?params, so NOM001 with A, ana and x=1 gives
            // A/ana/NOM001?x=1.
            bridge.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "x=1", "A", "ana", out salida);
            Assert.Equal(new object[] { "A/ana/NOM001?x=1", "A/ana/NOM002?x=1" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCount()
        {
            // The server returns the length of the input, 3 here.
            Assert.Equal(3, Connect(server).GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersRows()
        {
            object salida;
            string error;
            // The server echoes the input rows and returns their count, with an empty error.
            Assert.Equal(1, Connect(server).EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProviderReadsReturnTheServersPackets()
        {
            var bridge = Connect(server);
            object owner = "dueno";
            // Provider names come back as one comma-joined string. Each packet is the operation,
            // the provider and the arguments joined by |, with object arrays flattened: { a, b }
            // gives a|b, and DBNull gives one empty item, so that packet ends in a bare |.
            Assert.Equal("dspEmpleados,dspNomina", bridge.AS_GetProviderNames());
            Assert.Equal("AS_GetParams|dspNomina|dueno", Text(bridge.AS_GetParams("dspNomina", ref owner)));
            Assert.Equal("AS_RowRequest|dspNomina|7|2|dueno", Text(bridge.AS_RowRequest("dspNomina", 7, 2, ref owner)));
            Assert.Equal("AS_DataRequest|dspNomina|a|b", Text(bridge.AS_DataRequest("dspNomina", new object[] { "a", "b" })));
            Assert.Equal("AS_DataRequest|dspNomina|", Text(bridge.AS_DataRequest("dspNomina", DBNull.Value)));
        }

        [Fact]
        public void GetRecordsWrapsParamsAndResetsThem()
        {
            var bridge = Connect(server);
            object owner = "";
            int registros;
            object parametros = 5;
            // Count -1, Options 0, a null CommandText (an empty field), 5 wrapped as a one-item
            // array and an empty owner give ...|-1|0||5|. RecsOut is the array's length, 1, and
            // the bridge then sets parametros to an empty string.
            Assert.Equal("AS_GetRecords|dspEmpleados|-1|0||5|", Text(bridge.AS_GetRecords("dspEmpleados", -1, out registros, 0, null, ref parametros, ref owner)));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);
            parametros = new object[] { "a", 2 };
            // An array passes as it is: { a, 2 } gives a|2 and 2 records.
            Assert.Equal("AS_GetRecords|dspEmpleados|10|1|SELECT|a|2|", Text(bridge.AS_GetRecords("dspEmpleados", 10, out registros, 1, "SELECT", ref parametros, ref owner)));
            Assert.Equal(2, registros);
            parametros = DBNull.Value;
            // DBNull becomes one empty item, which leaves an empty field between SELECT and the
            // empty owner.
            Assert.Equal("AS_GetRecords|dspEmpleados|10|1|SELECT||", Text(bridge.AS_GetRecords("dspEmpleados", 10, out registros, 1, "SELECT", ref parametros, ref owner)));
            Assert.Equal("", parametros);
        }

        [Fact]
        public void ProviderWritesReturnTheServersAnswerAndNullAsDBNull()
        {
            var bridge = Connect(server);
            object owner = "dueno";
            int errores;
            Assert.Equal("AS_ApplyUpdates|dspNomina|delta|3|dueno", Text(bridge.AS_ApplyUpdates("dspNomina", "delta", 3, out errores, ref owner)));
            Assert.Equal(0, errores);
            // A null delta makes the server return null, which the bridge hands back as the
            // DBNull.Value instance itself.
            Assert.Same(DBNull.Value, bridge.AS_ApplyUpdates("dspNomina", null, 3, out errores, ref owner));
            object parametros = "p";
            // AS_Execute returns nothing: the server writes its packet into Params, and the bridge
            // passes it back through parametros.
            bridge.AS_Execute("dspNomina", "DELETE", ref parametros, ref owner);
            Assert.Equal("AS_Execute|dspNomina|DELETE|p|dueno", Text(parametros));
        }

        [Fact]
        public void FaultReachesTheCallerAsComExceptionWithItsText()
        {
            object owner = "";
            // dspOtro is not among the server's providers, so AS_GetParams faults, and that text
            // must survive into the COMException message.
            var error = Assert.Throws<COMException>(() => Connect(server).AS_GetParams("dspOtro", ref owner));
            Assert.Contains("unknown provider dspOtro", error.Message);
        }

        [Fact]
        public void DisposeClosesTheConnection()
        {
            var bridge = Connect(server);
            bridge.Dispose();
            // Once the bridge is disposed, its calls raise a COMException instead of reaching the
            // server.
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }
    }

    /// <summary>
    /// There is no class fixture here: each fact owns its server, because stopping or relaying a
    /// shared one would disturb other tests.
    /// </summary>
    public class ReconnectTests
    {
        [Fact]
        public void ProgramLoginReturnsOneWithTheErrorWhenTheServerHasGone()
        {
            var server = new StandInServer();
            var bridge = new KNmPcovn();
            bridge.Set_Appserver(server.Address, StandInServer.Region);
            // The server stops after Set_Appserver, so the login cannot connect, and the bridge
            // must report that as 1 with a non-empty error and 0 in the output rather than by
            // throwing.
            server.Stop();
            object salida;
            string error;
            Assert.Equal(1, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out salida, out error));
            Assert.Equal(0, salida);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void RetryingCallsLogInAgainAfterADroppedConnectionAndOthersRaise()
        {
            using (var server = new StandInServer())
            {
                var records = KNmPcovnTests.Connect(server);
                var execute = KNmPcovnTests.Connect(server);
                var generic = KNmPcovnTests.Connect(server);
                // Stop and Start bring up a new process on the same address with no sessions, so a
                // call succeeds only if the bridge reconnects and logs in again. AS_GetRecords
                // does so, while AS_Execute and Generic, on bridges in the same state, raise
                // instead.
                server.Stop();
                server.Start();

                object owner = "";
                int registros;
                object parametros = "a";
                Assert.Equal("AS_GetRecords|dspEmpleados|1|0||a|", KNmPcovnTests.Text(records.AS_GetRecords("dspEmpleados", 1, out registros, 0, "", ref parametros, ref owner)));
                object salida;
                Assert.Throws<COMException>(() => execute.AS_Execute("dspEmpleados", "DELETE", ref parametros, ref owner));
                Assert.Throws<COMException>(() => generic.Generic(DBNull.Value, out salida));
            }
        }

        [Fact]
        public void ApplyUpdatesAndEjecutarSQLRaiseATimeoutWithoutSendingAgain()
        {
            using (var server = new StandInServer())
            using (var relay = new Relay(server.Address))
            {
                // Both bridges connect through the relay before Hold, so both of their connections
                // are held.
                var updates = KNmPcovnTests.Connect(relay.Address);
                var sql = KNmPcovnTests.Connect(relay.Address);
                relay.Hold();
                object owner = "";
                int errores;
                object salida;
                string error;
                // The server gets each request, but the relay drops its answers, so each call times out
                // after a minute; the bridge then reconnects, and the next call must get its own answer.
                var applied = Task.Run(() => Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("dspNomina", "delta", 3, out errores, ref owner)));
                var run = Task.Run(() => Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "UPDATE" }, out salida, out error)));
                // Result waits for each task and yields the COMException it caught. The calls run
                // on separate tasks, so the two timeouts overlap instead of adding up.
                Assert.Contains("System.TimeoutException", applied.Result.Message);
                Assert.Contains("System.TimeoutException", run.Result.Message);
                // This packet names otro, so a late answer to the earlier delta call would fail
                // the assertion.
                Assert.Equal("AS_ApplyUpdates|dspNomina|otro|3|", KNmPcovnTests.Text(updates.AS_ApplyUpdates("dspNomina", "otro", 3, out errores, ref owner)));
            }
        }
    }
}
