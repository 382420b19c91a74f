// Stand-in app server: a plain host of IAppServerService for trying and testing the adapter here,
// where the real app server can't be had. It keeps a login per session and echoes its input back.
// Run as: mono AppServer.exe PORT USER PASSWORD [PROVIDER ...]
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using ComAppServerBridge.ServiceReference;

namespace AppServer
    {
    public class AppServerHost: ServiceHost
        {
        public string User, Password;
        public string[] Providers;

        public AppServerHost () : base(typeof(AppServerService)) { }
        }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerService: IAppServerService
        {
        private bool loggedIn;

        private AppServerHost Host { get { return (AppServerHost)OperationContext.Current.Host; } }

        private void CheckLogin ()
            {
            if (!loggedIn) throw new FaultException("Sesion no iniciada");
            }

        public int ProgramLogin (object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
            loggedIn = pDataIN.Length >= 2 && Equals(pDataIN[0], Host.User) && Equals(pDataIN[1], Host.Password);
            pDataOUT = loggedIn ? new object[] { Host.User } : new object[0];
            pStError = loggedIn ? "" : "Usuario o clave incorrectos";
            return loggedIn ? 0 : 1;
            }

        public int Generic (object[] pDataIN, out object[] pDataOUT)
            {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
            }

        public int EjecutarSQL (object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
            CheckLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
            }

        public void BuscarPathProgramaArreglo (object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
            {
            CheckLogin();
            pDataOUT = pArrPrograma;
            }

        public int GenerarRMT (object[] pDataIN) { CheckLogin(); return pDataIN.Length; }
        public DateTime BuscarFechaServidor () { CheckLogin(); return DateTime.Now; }
        public void ActualizarSalidas (string pStCodProg) { CheckLogin(); }
        public void AsignaEmpresa (object[] pDataIN) { CheckLogin(); }

        public object AS_GetRecords (string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
            {
            CheckLogin();
            RecsOut = Count;
            return ProviderName + "|" + CommandText + "|" + string.Join(",", Params);
            }

        public object AS_ApplyUpdates (string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
            CheckLogin();
            ErrorCount = 0;
            return null;
            }

        public object AS_DataRequest (string ProviderName, object[] Data) { CheckLogin(); return string.Join(",", Data); }
        public object AS_GetProviderNames () { CheckLogin(); return string.Join(",", Host.Providers); }
        public object AS_GetParams (string ProviderName, ref object OwnerData) { CheckLogin(); return ProviderName; }
        public object AS_RowRequest (string ProviderName, object Row, int RequestType, ref object OwnerData) { CheckLogin(); return Row; }

        public void AS_Execute (string ProviderName, string CommandText, ref object Params, ref object OwnerData)
            {
            CheckLogin();
            Params = ProviderName + "|" + CommandText;
            }
        }

    public static class Program
        {
        /// <summary>
        /// Opens the service at net.tcp://127.0.0.1:port/IAppServerService and returns its host.
        /// </summary>
        public static ServiceHost Start (int port, string user, string password, params string[] providers)
            {
            AppServerHost host = new AppServerHost { User = user, Password = password, Providers = providers };
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://127.0.0.1:" + port + "/" + typeof(IAppServerService).Name);
            ServiceDebugBehavior debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null) host.Description.Behaviors.Add(debug = new ServiceDebugBehavior());
            debug.IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
            }

        public static void Main (string[] args)
            {
            ServiceHost host = Start(int.Parse(args[0]), args[1], args[2], args.Skip(3).ToArray());
            Console.WriteLine("Stand-in app server listening on port " + args[0] + "; press Enter to stop.");
            // With no console input (started in the background) it runs until it is ended.
            if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            host.Close();
            }
        }
    }
