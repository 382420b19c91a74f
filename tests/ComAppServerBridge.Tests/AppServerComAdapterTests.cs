/*
 * Tests for the COM adapter, run against the AppServer host in this same process. Each test
 * instance reserves a free loopback port and starts the host there, with user "ana", password
 * "secreto" and the providers NOMINA and EMPLEADOS, then points the adapter at it. xUnit builds a
 * new instance for every test, so each test gets its own host and adapter, and Dispose aborts that
 * host. The host faults every call made before a login, so most tests call LogIn first. The
 * error-path tests restart the host on the same port, which drops the server session, and then
 * check whether the adapter reconnects, replays the login or reports the fault.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ComAppServerBridge;
using Xunit;

namespace ComAppServerBridge.Tests
    {
    /// <summary>
    /// Drives AppServerComAdapter as the COM client does, against the stand-in app server started
    /// in this process on a free port of 127.0.0.1.
    /// </summary>
    public class AppServerComAdapterTests: IDisposable
        {
        /// <summary>
        /// Found once in the constructor and reused by RestartHost, so the address the adapter
        /// holds stays valid across restarts.
        /// </summary>
        private readonly int port;
        private ServiceHost host;
        private readonly AppServerComAdapter adapter = new AppServerComAdapter();

        public AppServerComAdapterTests ()
            {
            // Binding to port 0 lets the system pick a free port, which is then read back from
            // LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is released right away so the host can bind the same port.
            listener.Stop();
            // The two provider names come back joined as "NOMINA,EMPLEADOS" from
            // AS_GetProviderNames.
            host = AppServer.Program.Start(port, "ana", "secreto", "NOMINA", "EMPLEADOS");
            adapter.Set_Appserver("127.0.0.1", port.ToString());
            }

        public void Dispose ()
            {
            // Abort ends the host at once, without the orderly shutdown that Close performs.
            host.Abort();
            }

        /// <summary>
        /// Returns the server's code: 0 when the user and password match the host's, 1 otherwise.
        /// </summary>
        private int TryLogin (string password, out object dataOut, out string error)
            {
            return adapter.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
            }

        private void LogIn ()
            {
            Assert.Equal(0, TryLogin("secreto", out object dataOut, out string error));
            }

        /// <summary>
        /// Reads the adapter's non-public instance field "com" by reflection, so a test can keep
        /// the current channel and inspect its state later.
        /// </summary>
        private ICommunicationObject Channel ()
            {
            return (ICommunicationObject)typeof(AppServerComAdapter).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(adapter);
            }

        /// <summary>
        /// Drops every session: the stand-in is stopped and started again on the same port.
        /// </summary>
        private void RestartHost (string password = "secreto")
            {
            // The service is per session, so closing the host discards every session together with
            // its login flag; the adapter still holds a channel to the old session.
            host.Close();
            host = AppServer.Program.Start(port, "ana", password, "NOMINA", "EMPLEADOS");
            }

        // *** Each call against the stand-in ***

        [Fact]
        public void ProgramLogin_AcceptsRightPasswordAndRefusesWrongOne ()
            {
            // The host compares both entries with Equals, so "mala" is refused with code 1 and the
            // refusal text.
            Assert.Equal(1, TryLogin("mala", out object dataOut, out string error));
            Assert.Equal("Usuario o clave incorrectos", error);
            Assert.Equal(0, TryLogin("secreto", out dataOut, out error));
            // On success the server sends back a one-element array that holds the user name.
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);
            }

        [Fact]
        public void Generic_ReturnsServerAnswer ()
            {
            LogIn();
            // The server echoes the input and returns its length, 2 here.
            Assert.Equal(2, adapter.Generic(new object[] { "a", "b" }, out object dataOut));
            Assert.Equal(new object[] { "a", "b" }, (object[])dataOut);
            }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerDate ()
            {
            LogIn();
            // The server reads DateTime.Now in this same process, so a window of one minute either
            // side is enough.
            Assert.InRange(adapter.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }

        [Fact]
        public void ActualizarSalidas_Runs ()
            {
            LogIn();
            adapter.ActualizarSalidas("PROG1");
            }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsServerAnswer ()
            {
            LogIn();
            adapter.BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "", "U", "ana", out object dataOut);
            Assert.Equal(new object[] { "p1", "p2" }, (object[])dataOut);
            }

        [Fact]
        public void GenerarRMT_ReturnsServerAnswer ()
            {
            LogIn();
            Assert.Equal(3, adapter.GenerarRMT(new object[] { 1, 2, 3 }));
            }

        [Fact]
        public void AsignaEmpresa_Runs ()
            {
            LogIn();
            adapter.AsignaEmpresa(new object[] { "EMP01" });
            }

        [Fact]
        public void EjecutarSQL_ReturnsServerAnswer ()
            {
            LogIn();
            Assert.Equal(0, adapter.EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal("", error);
            }

        [Fact]
        public void AS_GetRecords_ReturnsServerAnswerAndEmptyParams ()
            {
            LogIn();
            object parameters = new object[] { "a", "b" }, ownerData = null;
            // The result is provider, command and joined params separated by "|". The server does
            // not change Params, yet the test expects the adapter to hand back an empty string in
            // parameters.
            Assert.Equal("NOMINA|SELECT|a,b", adapter.AS_GetRecords("NOMINA", 5, out int recsOut, 0, "SELECT", ref parameters, ref ownerData));
            Assert.Equal(5, recsOut);
            Assert.Equal("", parameters);
            }

        [Fact]
        public void AS_ApplyUpdates_TurnsNullResultIntoDBNull ()
            {
            LogIn();
            object ownerData = null;
            // The server returns null; the test expects the adapter to pass it on as DBNull.Value.
            Assert.Equal(DBNull.Value, adapter.AS_ApplyUpdates("NOMINA", "delta", 0, out int errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            }

        [Fact]
        public void AS_DataRequest_ReturnsServerAnswer ()
            {
            LogIn();
            Assert.Equal("a,b", adapter.AS_DataRequest("NOMINA", new object[] { "a", "b" }));
            }

        [Fact]
        public void AS_GetProviderNames_ReturnsServerAnswer ()
            {
            LogIn();
            Assert.Equal("NOMINA,EMPLEADOS", adapter.AS_GetProviderNames());
            }

        [Fact]
        public void AS_GetParams_ReturnsServerAnswer ()
            {
            LogIn();
            object ownerData = null;
            Assert.Equal("NOMINA", adapter.AS_GetParams("NOMINA", ref ownerData));
            }

        [Fact]
        public void AS_RowRequest_ReturnsServerAnswer ()
            {
            LogIn();
            object ownerData = null;
            Assert.Equal("fila", adapter.AS_RowRequest("NOMINA", "fila", 1, ref ownerData));
            }

        [Fact]
        public void AS_Execute_ReturnsParamsFromServer ()
            {
            LogIn();
            object parameters = null, ownerData = null;
            adapter.AS_Execute("NOMINA", "UPDATE", ref parameters, ref ownerData);
            Assert.Equal("NOMINA|UPDATE", parameters);
            }

        [Fact]
        public void Dispose_ClosesChannel ()
            {
            LogIn();
            adapter.Dispose();
            // Once the adapter is disposed, the test expects a later call to fail with a
            // COMException.
            Assert.Throws<COMException>(() => adapter.BuscarFechaServidor());
            }

        // *** Rules and error paths ***

        [Fact]
        public void Conversions_DBNullScalarAndNullReachServerAsArraysAndEmptyText ()
            {
            LogIn();
            object ownerData = null, parameters = DBNull.Value;
            // DBNull as Params is expected to reach the server as an empty array, so the joined
            // part is empty: "NOMINA|SELECT|".
            Assert.Equal("NOMINA|SELECT|", adapter.AS_GetRecords("NOMINA", -1, out int recsOut, 0, "SELECT", ref parameters, ref ownerData));
            parameters = 7;
            // A null command text arrives as empty text, and the scalar 7 as a one-element array,
            // giving "NOMINA||7".
            Assert.Equal("NOMINA||7", adapter.AS_GetRecords("NOMINA", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal("", adapter.AS_DataRequest("NOMINA", DBNull.Value));
            // Generic shows the shape the server received: a DBNull input arrives as the
            // one-element array {""}, so the length is 1.
            Assert.Equal(1, adapter.Generic(DBNull.Value, out object dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            }

        [Fact]
        public void CallBeforeLogin_GivesServerFaultText ()
            {
            // The host's FaultException text is expected to surface as the COMException message.
            COMException e = Assert.Throws<COMException>(() => adapter.BuscarFechaServidor());
            Assert.Equal("Sesion no iniciada", e.Message);
            }

        [Fact]
        public void DroppedSession_RetryingCallsReconnectAndLogInAgain ()
            {
            LogIn();
            object ownerData = null, parameters = DBNull.Value;
            // The channel is kept here so its state can be checked after the adapter has replaced
            // it.
            ICommunicationObject dropped = Channel();
            RestartHost();
            // The session is gone, so this succeeds only if the adapter reconnects and logs in
            // again with the stored credentials, which the host still accepts.
            Assert.Equal("NOMINA|SELECT|", adapter.AS_GetRecords("NOMINA", -1, out int recsOut, 0, "SELECT", ref parameters, ref ownerData));
            // The reconnect releases the channel that it replaces.
            Assert.Equal(CommunicationState.Closed, dropped.State);
            RestartHost();
            // Each restart drops the session again, so every call here checks a different call
            // that retries.
            Assert.Equal(DBNull.Value, adapter.AS_ApplyUpdates("NOMINA", "delta", 0, out int errorCount, ref ownerData));
            RestartHost();
            Assert.Equal(0, adapter.EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            }

        [Fact]
        public void DroppedSession_CallsThatDoNotRetryReportTheError ()
            {
            LogIn();
            RestartHost();
            // ProgramLogin itself does not reconnect: the test expects code 0 but a non-empty
            // error text over the dropped channel.
            Assert.Equal(0, TryLogin("secreto", out object dataOut, out string error));
            Assert.NotEqual("", error);
            // Calling Set_Appserver again gives the adapter a working connection before the next
            // login.
            adapter.Set_Appserver("127.0.0.1", port.ToString());
            LogIn();
            RestartHost();
            // AS_GetProviderNames does not retry, so the dropped session is expected to surface as
            // an exception carrying that message text.
            COMException e = Assert.Throws<COMException>(() => adapter.AS_GetProviderNames());
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            }

        [Fact]
        public void DroppedSession_RefusedReplayedLoginGivesRefusalText ()
            {
            LogIn();
            // The host now expects "otra", so the login that the adapter replays with "secreto" is
            // refused.
            RestartHost("otra");
            object ownerData = null, parameters = DBNull.Value;
            COMException e = Assert.Throws<COMException>(() => adapter.AS_GetRecords("NOMINA", -1, out int recsOut, 0, "", ref parameters, ref ownerData));
            // The refusal text from the replayed login becomes the exception message.
            Assert.Equal("Usuario o clave incorrectos", e.Message);
            }

        [Fact]
        public void NonArrayInput_GivesInvalidCast ()
            {
            LogIn();
            // Passing a string where an array is expected gives a COMException whose message names
            // InvalidCastException.
            COMException e = Assert.Throws<COMException>(() => adapter.BuscarPathProgramaArreglo("p1", "", "U", "ana", out object dataOut));
            Assert.Contains("InvalidCastException", e.Message);
            // AS_DataRequest, by contrast, is expected to let the InvalidCastException through
            // without wrapping it.
            Assert.Throws<InvalidCastException>(() => adapter.AS_DataRequest("NOMINA", "a"));
            }
        }
    }
