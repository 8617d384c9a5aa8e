// Stand-in for the application server (not the real one): answers each operation of the
// contract from what it received, keeps AS_ApplyUpdates data in memory shared by all sessions,
// and prints one line for each call. Mono's WCF can't send an array inside an object-typed
// value, so no array is returned through object.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmMcmacBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKNmMcmacWCF
    {
        static readonly ConcurrentDictionary<string, object> store = new ConcurrentDictionary<string, object>();
        static int logins;

        /// <summary>Number of successful logins so far, in every session.</summary>
        public static int Logins { get { return logins; } }

        /// <summary>Hosts the service at the address that ServiceWrapper builds for this port.</summary>
        public static ServiceHost Start(string port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKNmMcmacWCF), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://localhost:" + port + "/IKNmMcmacWCF");
            host.Open();
            return host;
        }

        static void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
        }

        static string Show(object value)
        {
            if (value == null) return "null";
            if (value is byte[]) return "bytes[" + ((byte[])value).Length + "]";
            if (value is object[]) return "[" + string.Join(", ", ((object[])value).Select(Show)) + "]";
            return value is string ? "\"" + value + "\"" : value.ToString();
        }

        static void Require(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new FaultException(name + " vacio");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Require("ProviderName", ProviderName);
            store[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Require("ProviderName", ProviderName);
            RecsOut = Params == null ? 0 : Params.Length;
            OwnerData = CommandText;
            object records;
            return store.TryGetValue(ProviderName, out records) ? records : null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            Require("ProviderName", ProviderName);
            return Data == null ? 0 : Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            return string.Join(",", store.Keys.OrderBy(k => k));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            Require("ProviderName", ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Require("ProviderName", ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Require("ProviderName", ProviderName);
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            pDataOUT = pDataIN;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacio";
                return 1;
            }
            pStError = "";
            // The login number, counted from 2: 0 and 1 are the client's failure codes.
            return Interlocked.Increment(ref logins) + 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
            Require("pStCodProg", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            Require("pArrPrograma", pArrPrograma.Length == 0 ? null : pArrPrograma[0] as string);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
