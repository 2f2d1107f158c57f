// Sustituto sencillo del servidor de aplicaciones Kactus, que aquí no se puede tener: aloja el contrato IKBpDprodWCF
// de la biblioteca en net.tcp://localhost:{puerto}/IKBpDprodWCF y responde con lo que recibe, sin base de datos.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KBpDprodBD.ServiceReference;

namespace KBpDprodServidor
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKBpDprodWCF
    {
        private static Dictionary<string, List<object>> filas = new Dictionary<string, List<object>>();
        private static Dictionary<string, object> parametros = new Dictionary<string, object>();
        private string usuario;
        private string empresa = "";

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKBpDprodWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKBpDprodWCF");
            TiposConocidos.Aplicar(endpoint);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("KBpDprodServidor escuchando en " + host.Description.Endpoints[0].Address);
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }

        private void Verificar()
        {
            if (usuario == null)
                throw new FaultException("Sesión no iniciada");
        }

        private List<object> Filas(string ProviderName)
        {
            Verificar();
            if (!filas.ContainsKey(ProviderName))
                filas[ProviderName] = new List<object>();
            return filas[ProviderName];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (filas)
                Filas(ProviderName).AddRange(Delta as object[] ?? new object[] { Delta });
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] registros;
            lock (filas)
                registros = Filas(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToArray();
            RecsOut = registros.Length;
            return registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Verificar();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Verificar();
            lock (filas)
                return string.Join(",", filas.Where(f => f.Value.Count > 0).Select(f => f.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Verificar();
            object valor;
            lock (filas)
                parametros.TryGetValue(ProviderName, out valor);
            return valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (filas)
                return Filas(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Verificar();
            lock (filas)
                parametros[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "Usuario requerido";
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
                return 1;
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verificar();
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Programa requerido");
            Console.WriteLine("ActualizarSalidas " + pStCodProg + " " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verificar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verificar();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar();
            pDataOUT = new object[0];
            pStError = "Sentencia vacía";
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
                return 1;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
