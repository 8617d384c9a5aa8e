using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using Xunit;

namespace KNmMcmacBD.Tests
{
    /// <summary>
    /// Drives KNmMcmac as the client program does, against the stand-in application server
    /// hosted in this process on a free loopback port.
    /// </summary>
    public class KNmMcmacTests : IDisposable
    {
        readonly string port;
        ServiceHost host;
        readonly KNmMcmac server = new KNmMcmac();

        public KNmMcmacTests()
        {
            // Binding to port 0 makes the system pick a free loopback port. The listener is
            // stopped before the service host opens that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            host = AppServerService.Start(port);
            server.Set_Appserver("localhost", port);
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// Closing the host breaks KNmMcmac's open session. The new host listens at the same
        /// address, so KNmMcmac can reach it again on its next call.
        /// </summary>
        void RestartServer()
        {
            host.Close();
            host = AppServerService.Start(port);
        }

        int Login(string user)
        {
            object data;
            string error;
            return server.ProgramLogin(new object[] { user }, out data, out error);
        }

        object Write(string provider, string text)
        {
            int errorCount;
            object ownerData = null;
            return server.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(text), 0, out errorCount, ref ownerData);
        }

        /// <summary>
        /// Passes DBNull parameters and an empty command text. It casts the result to bytes, so it
        /// needs something written under that provider first.
        /// </summary>
        string Read(string provider)
        {
            int recsOut;
            object parameters = DBNull.Value, ownerData = null;
            return Encoding.UTF8.GetString((byte[])server.AS_GetRecords(provider, -1, out recsOut, 0, "", ref parameters, ref ownerData));
        }

        [Fact]
        public void ConnectsAndLogsIn()
        {
            object data;
            string error;
            int code = server.ProgramLogin(new object[] { "ana", "clave" }, out data, out error);

            Assert.True(code > 1);
            Assert.Equal(new object[] { "ana", "clave" }, (object[])data);
            Assert.Equal("", error);
        }

        [Fact]
        public void ReadsThroughTheDataAccessInterface()
        {
            // Calling through Midas.IAppServer uses the interface's object-typed parameters, as a
            // COM client of the data-access interface would.
            Midas.IAppServer app = server;
            Login("ana");
            Write("LECTURA", "uno");

            int recsOut;
            object parameters = new object[] { 1, "dos" }, ownerData = null;
            Assert.Equal("uno", Encoding.UTF8.GetString((byte[])app.AS_GetRecords("LECTURA", -1, out recsOut, 0, "select", ref parameters, ref ownerData)));
            Assert.Equal(2, recsOut);
            ownerData = "propio";
            Assert.Contains("LECTURA", ((string)app.AS_GetProviderNames()).Split(','));
            Assert.Equal("propio", app.AS_GetParams("LECTURA", ref ownerData));
            Assert.Equal(2, app.AS_DataRequest("LECTURA", new object[] { "a", "b" }));
            Assert.Equal("fila", app.AS_RowRequest("LECTURA", "fila", 1, ref ownerData));
        }

        [Fact]
        public void WritesThroughTheDataAccessInterface()
        {
            Midas.IAppServer app = server;
            Login("ana");

            int errorCount;
            object ownerData = null;
            app.AS_ApplyUpdates("ESCRITURA", Encoding.UTF8.GetBytes("datos"), 0, out errorCount, ref ownerData);
            Assert.Equal(0, errorCount);
            Assert.Equal("datos", Read("ESCRITURA"));

            object parameters = "antes";
            app.AS_Execute("ESCRITURA", "delete", ref parameters, ref ownerData);
            Assert.Equal("delete", parameters);
        }

        [Fact]
        public void RunsTheProgramOperations()
        {
            Login("ana");
            object data;
            string error;

            Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out data));
            Assert.Equal(new object[] { "a", 1 }, (object[])data);
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.ActualizarSalidas("PROG");
            server.BuscarPathProgramaArreglo(new object[] { "PROG" }, "p", "t", "u", out data);
            Assert.Equal(new object[] { "PROG", "p", "t", "u" }, (object[])data);
            Assert.Equal(2, server.GenerarRMT(new object[] { "a", "b" }));
            server.AsignaEmpresa(new object[] { "EMP" });
            Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out data, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])data);
            Assert.Equal("", error);
        }

        [Fact]
        public void RecoversADroppedSession()
        {
            Login("ana");
            Write("RECONEXION", "guardado");
            int logins = AppServerService.Logins;
            // Reads KNmMcmac's private field "com" by reflection to keep the channel in use before
            // the restart. The test breaks if that field is renamed.
            ICommunicationObject dropped = (ICommunicationObject)typeof(KNmMcmac).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);

            RestartServer();
            Assert.Equal("guardado", Read("RECONEXION"));
            // Exactly one more login shows that KNmMcmac logged in again once while recovering the
            // read. The old channel must also end up closed.
            Assert.Equal(logins + 1, AppServerService.Logins);
            Assert.Equal(CommunicationState.Closed, dropped.State);

            RestartServer();
            object data;
            string error;
            // A second drop is recovered through a different operation, which adds a second login.
            Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out data, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])data);
            Assert.Equal(logins + 2, AppServerService.Logins);
        }

        [Fact]
        public void ReportsFailuresAsComException()
        {
            object ownerData = null;
            Assert.Equal(1, Login(""));
            Assert.Contains("ProviderName vacio", Assert.Throws<COMException>(() => server.AS_GetParams("", ref ownerData)).Message);

            RestartServer();
            Assert.Equal("Usuario vacio", Assert.Throws<COMException>(() => Read("X")).Message);

            RestartServer();
            // The expected message is the exception type name followed directly by a fixed text,
            // with no separator.
            Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                         Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void ReleasesTheConnection()
        {
            Login("ana");
            server.Dispose();

            // After Dispose, a call fails as a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void ConvertsDBNullAndNull()
        {
            Login("ana");
            int recsOut;
            object parameters = DBNull.Value, ownerData = null, data;

            server.AS_GetRecords("NULOS", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal("", ownerData);
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal(1, server.AS_DataRequest("NULOS", DBNull.Value));
            server.Generic(DBNull.Value, out data);
            Assert.Equal(new object[] { "" }, (object[])data);
            Assert.Equal(DBNull.Value, Write("NULOS", "x"));
        }

        [Fact]
        public void ProgramLoginReturnsZeroWhenTheServerIsGone()
        {
            Login("ana");
            // The host is closed and not restarted, so no reconnect can succeed.
            host.Close();

            object data;
            string error;
            // With the server gone, ProgramLogin does not throw. It returns 0, which is distinct
            // from the 1 of a refused user, and puts 0 in the data and a non-empty error text.
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out data, out error));
            Assert.Equal(0, data);
            Assert.NotEmpty(error);
        }
    }
}
