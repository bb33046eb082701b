// Stand-in for the Kactus application server, which cannot be had: a console program that hosts the
// IKNmIcbluWCF service over net.tcp on 127.0.0.1 at the port given on its command line, one service
// instance per session. No database: each answer is computed from the call's arguments and the session
// (the user that logged in, the company assigned, the providers used). A login with an empty user or
// password is refused; every other call before a login faults.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmIcbluBD.ServiceReference;

namespace KNmIcbluServidor
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmIcblu : IKNmIcbluWCF
    {
        private string usuario;
        private string empresa = "";
        private List<string> proveedores = new List<string>();

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0]);
            Console.WriteLine("Servidor KNmIcbluWCF en " + host.Description.Endpoints[0].Address + " (Ctrl+C termina)");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(string puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKNmIcblu));
            host.AddServiceEndpoint(typeof(IKNmIcbluWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + puerto + "/" + typeof(IKNmIcbluWCF).Name);
            host.Open();
            return host;
        }

        private string Sesion()
        {
            if (usuario == null)
                throw new FaultException("No hay una sesión iniciada");
            return usuario + "@" + empresa;
        }

        private string Proveedor(string ProviderName)
        {
            string sesion = Sesion();
            if (!proveedores.Contains(ProviderName))
                proveedores.Add(ProviderName);
            return sesion + " " + ProviderName;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIn = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuarioIn };
            if (usuarioIn == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = usuarioIn;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = Proveedor(ProviderName);
            ErrorCount = Delta is byte[] ? 0 : 1;
            return ErrorCount == 0 ? null : "Delta sin paquete de datos para " + ProviderName;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Proveedor(ProviderName) + " " + CommandText.Trim() + " (" + string.Join(",", Params) + ")";
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Proveedor(ProviderName) + " " + Data.Length + " (" + string.Join(",", Data) + ")";
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Proveedor(ProviderName) + " " + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Proveedor(ProviderName) + " " + Row + " " + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Proveedor(ProviderName) + " " + CommandText.Trim() + " (" + Params + ")";
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Sesion(), string.Join(",", pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            string carpeta = "/" + Sesion() + "/" + pStTipUsua + "/";
            pDataOUT = Array.ConvertAll(pArrPrograma, programa => (object)(carpeta + programa + ".exe " + pStParams + " " + pStCodUsua));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { Sesion(), string.Join(",", pDataIN) };
            pStError = "";
            return 0;
        }
    }
}
