// Plain stand-in for the real application server: one instance a session, a login checked against
// the user and password it was opened with, and one store of provider packets for the whole server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KBiFactoBD.ServiceReference;

namespace AppServer
{
    // Mono's dispatcher sends a fault's own text, such as "Sesión no iniciada", only with exception details.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicaciones : IKBiFactoWCF
    {
        private static string g_usuario;
        private static string g_clave;
        private static readonly Dictionary<string, object> g_paquetes = new Dictionary<string, object>();
        private bool g_logueado;

        /// <summary>
        /// Opens the host at net.tcp://localhost:port/IKBiFactoWCF for the given user and password.
        /// </summary>
        public static ServiceHost Abrir(int port, string usuario, string clave)
        {
            g_usuario = usuario;
            g_clave = clave;
            var l_host = new ServiceHost(typeof(ServidorAplicaciones));
            l_host.AddServiceEndpoint(typeof(IKBiFactoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKBiFactoWCF");
            l_host.Open();
            return l_host;
        }

        private static string Formato(object valor)
        {
            if (valor is Array l_arr)
                return "{ " + string.Join(", ", l_arr.Cast<object>().Select(Formato)) + " }";
            if (valor is string)
                return "\"" + valor + "\"";
            return valor == null ? "null" : valor.ToString();
        }

        private void Recibir(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Formato)) + ")");
            if (!g_logueado && operacion != "ProgramLogin")
                throw new FaultException("Sesión no iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("ProgramLogin", (object)pDataIN);
            g_logueado = Equals(pDataIN[0], g_usuario) && Equals(pDataIN[1], g_clave);
            pDataOUT = g_logueado ? new object[] { g_usuario } : new object[0];
            pStError = g_logueado ? "" : "Usuario o clave incorrectos";
            return g_logueado ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (g_paquetes) g_paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            lock (g_paquetes) return g_paquetes.TryGetValue(ProviderName, out object l_paquete) ? l_paquete : null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName, Data);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            lock (g_paquetes) return string.Join(";", g_paquetes.Where(p => p.Value != null).Select(p => p.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
    }
}
