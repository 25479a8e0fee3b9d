// Stand-in for the Kactus application server: a plain WCF service over IGatewayService that lets
// KNmPneps run. It keeps the applied packets in memory and prints each call it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ServiceGateway.ServiceReference;

namespace GatewayServer
{
    // Mono's WCF sends a plain FaultException's message only when exception details are included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class GatewayService : IGatewayService
    {
        private static Dictionary<string, List<byte[]>> proveedores = new Dictionary<string, List<byte[]>>();
        private string usuario, empresa;

        public static void Main(string[] args)
        {
            Abrir(args[0], args[1]);
            Console.WriteLine("Escuchando en net.tcp://" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(string server, string service)
        {
            ServiceHost host = new ServiceHost(typeof(GatewayService));
            host.AddServiceEndpoint(typeof(IGatewayService), new NetTcpBinding(SecurityMode.Transport), "net.tcp://" + server + "/" + service);
            host.Open();
            return host;
        }

        private void Recibe(string operacion, params object[] entradas)
        {
            Console.WriteLine(operacion + " " + Texto(entradas));
            if (operacion != "ProgramLogin" && usuario == null)
                throw new FaultException("Sesion no iniciada");
        }

        private static string Texto(object valor)
        {
            if (valor is byte[]) return BitConverter.ToString((byte[])valor);
            if (valor is object[]) return "{" + string.Join(",", ((object[])valor).Select(Texto)) + "}";
            return valor == null ? "null" : valor.ToString();
        }

        private static List<byte[]> Paquetes(string ProviderName)
        {
            if (!proveedores.ContainsKey(ProviderName))
                throw new FaultException("Proveedor no existe: " + ProviderName);
            return proveedores[ProviderName];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibe("ProgramLogin", pDataIN);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario requerido";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibe("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    proveedores[ProviderName] = new List<byte[]>();
                proveedores[ProviderName].Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibe("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (proveedores)
            {
                List<byte[]> paquetes = Paquetes(ProviderName);
                if (Count > 0) paquetes = paquetes.Take(Count).ToList();
                RecsOut = paquetes.Count;
                return paquetes.SelectMany(p => p).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibe("AS_DataRequest", ProviderName, Data);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Recibe("AS_GetProviderNames");
            lock (proveedores) return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibe("AS_GetParams", ProviderName, OwnerData);
            lock (proveedores) return Paquetes(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibe("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibe("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibe("AsignaEmpresa", pDataIN);
            empresa = (string)pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibe("Generic", pDataIN);
            pDataOUT = new object[] { empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibe("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibe("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibe("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(codigo => (object)(codigo + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibe("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibe("EjecutarSQL", pDataIN);
            string sentencia = (string)pDataIN[0];
            pDataOUT = null;
            if (string.IsNullOrEmpty(sentencia))
            {
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = new object[] { sentencia };
            pStError = "";
            return 0;
        }
    }
}
