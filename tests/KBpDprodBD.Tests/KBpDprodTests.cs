/*
 * Each test gets a new instance, as xUnit does, so each test starts a Servidor host on a loopback
 * port that is free at that moment and points a fresh KBpDprod client at it. The assertions check
 * the values that come back and how failures surface. Server faults appear as COMException with
 * the fault's message. A server that is down makes ProgramLogin return 1 with an error text. After
 * a host restart, calls still succeed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBpDprodBD;
using KBpDprodServidor;
using Xunit;

namespace KBpDprodBD.Tests
{
    public class KBpDprodTests : IDisposable
    {
        private int puerto;
        private ServiceHost host;
        private KBpDprod kbp = new KBpDprod();

        public KBpDprodTests()
        {
            // Port 0 makes the OS pick a free port. The listener is stopped at once so that
            // Servidor.Abrir can bind that same number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Abrir(puerto);
            kbp.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without waiting for open sessions to close.
            host.Abort();
        }

        private int Login(string usuario, out object datos, out string error)
        {
            return kbp.ProgramLogin(new object[] { usuario }, out datos, out error);
        }

        private void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("ana", out datos, out error));
        }

        [Fact]
        public void ProgramLogin_AceptaRechazaYExigeSesion()
        {
            object datos;
            string error;
            // Before any login, the server rejects the call with "Sesión no iniciada", and the
            // client raises it as a COMException carrying the same message.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => kbp.GenerarRMT(new object[] { 1 })).Message);
            Assert.Equal(1, Login("", out datos, out error));
            Assert.Equal("Usuario requerido", error);
            Assert.Equal(0, Login("ana", out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramLogin_ServidorCaido_DevuelveUnoYElError()
        {
            object datos;
            string error;
            // This call before Close means the login below runs against a server that was
            // reachable and then went away.
            kbp.BuscarFechaServidor();
            host.Close();
            Assert.Equal(1, Login("ana", out datos, out error));
            // On this failure the client reports the output as the number 0, not as an array.
            Assert.Equal(0, datos);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void Proveedor_EscribeYLee()
        {
            Login();
            int errores, registros;
            object owner = null, prms = DBNull.Value;
            // The server keeps rows in a static dictionary that outlives each host, so the row
            // counts below hold only while no other test writes to the "clientes" provider. A null
            // result from the server reaches the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, kbp.AS_ApplyUpdates("clientes", new object[] { "a", "b" }, -1, out errores, ref owner));
            // A delta that is not an array is appended as a single row, so the provider now holds
            // a, b and c.
            Assert.Equal(DBNull.Value, kbp.AS_ApplyUpdates("clientes", "c", -1, out errores, ref owner));
            Assert.Equal(0, errores);
            // Count 2 takes the first two of the three rows. The DBNull params come back from the
            // client as an empty string.
            Assert.Equal(new object[] { "a", "b" }, kbp.AS_GetRecords("clientes", 2, out registros, 0, null, ref prms, ref owner));
            Assert.Equal(2, registros);
            Assert.Equal("", prms);
            prms = "x";
            // Count -1 means every row, because the server maps it to int.MaxValue, so all three
            // rows return.
            Assert.Equal(new object[] { "a", "b", "c" }, kbp.AS_GetRecords("clientes", -1, out registros, 0, "", ref prms, ref owner));
            Assert.Equal(3, registros);
            // Row 1 is a zero-based index into the stored rows, which gives "b".
            Assert.Equal("b", kbp.AS_RowRequest("clientes", 1, 0, ref owner));
            // Only providers with at least one row are listed, comma-joined.
            Assert.Contains("clientes", ((string)kbp.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void Proveedor_ExecuteGetParamsYDataRequest()
        {
            Login();
            object owner = null, prms = new object[] { "p1", 2 };
            // Execute stores the params under "nomina", and GetParams reads them back for the same
            // provider.
            kbp.AS_Execute("nomina", "update", ref prms, ref owner);
            Assert.Equal(new object[] { "p1", 2 }, kbp.AS_GetParams("nomina", ref owner));
            // DBNull.Value reaches the server as a one-element array holding an empty string,
            // which the server echoes back unchanged.
            Assert.Equal(new object[] { "" }, kbp.AS_DataRequest("nomina", DBNull.Value));
        }

        [Fact]
        public void Generic_DevuelveUsuarioEmpresaEItems()
        {
            Login();
            object datos;
            kbp.AsignaEmpresa(new object[] { "EMP01" });
            // The return value is the item count, 2, and the output is the session's user and
            // company followed by the items.
            Assert.Equal(2, kbp.Generic(new object[] { "x", 5 }, out datos));
            Assert.Equal(new object[] { "ana", "EMP01", "x", 5 }, datos);
            // As with DataRequest, DBNull.Value arrives as one empty-string item, so the count is
            // 1.
            Assert.Equal(1, kbp.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "ana", "EMP01", "" }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFecha()
        {
            // The server's clock is DateTime.Now on the same machine, so a one-minute window
            // absorbs the call's delay.
            Assert.InRange(kbp.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_FallaConElMensajeDelServidor()
        {
            Login();
            kbp.ActualizarSalidas("NMPROG");
            // The fault text "Programa requerido" from the empty program code reaches the
            // COMException message.
            Assert.Equal("Programa requerido", Assert.Throws<COMException>(() => kbp.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            Login();
            object datos;
            kbp.BuscarPathProgramaArreglo(new object[] { "NM", "RH" }, "-a", "U", "1", out datos);
            // Each program name gets ".exe " plus the params string appended: for "NM" and "-a"
            // that is "NM.exe -a".
            Assert.Equal(new object[] { "NM.exe -a", "RH.exe -a" }, datos);
        }

        [Fact]
        public void GenerarRMT_DevuelveElNumeroDeItems()
        {
            Login();
            Assert.Equal(3, kbp.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_RechazaYReconectaTrasReiniciarElServidor()
        {
            Login();
            object datos;
            string error;
            // An empty first item gives code 1 with "Sentencia vacía".
            Assert.Equal(1, kbp.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia vacía", error);
            host.Close();
            // The new host has fresh sessions with no user, so the next call succeeds only if the
            // client reconnects and that new session is logged in.
            host = Servidor.Abrir(puerto);
            Assert.Equal(0, kbp.EjecutarSQL(new object[] { "select 1", 7 }, out datos, out error));
            // A successful statement echoes its input array unchanged.
            Assert.Equal(new object[] { "select 1", 7 }, datos);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // Calling first opens the channel, so the assertion below checks the effect of Dispose
            // on a channel that was in use.
            kbp.BuscarFechaServidor();
            kbp.Dispose();
            Assert.Throws<COMException>(() => kbp.BuscarFechaServidor());
        }
    }
}
