// Stand-in for the application server, which can't be had here: it hosts the session contract
// IPcovService at net.tcp://HOST:PORT/REGION and answers each call from that call's input and the
// session's state. Start: mono PcovServer.exe net.tcp://127.0.0.1:PORT REGION PROVIDER...
// It runs until its standard input ends.
namespace PcovServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using System.Text;
    using PcovClient.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class PcovService : IPcovService
    {
        internal static string[] Providers;
        string user;
        string company = "";
        readonly List<string> exits = new List<string>();

        void Enter(string operation)
        {
            Console.WriteLine(operation);
            if (user == null)
            {
                throw new FaultException(operation + ": the session has not logged in");
            }
        }

        void Enter(string operation, string provider)
        {
            Enter(operation + " " + provider);
            if (Array.IndexOf(Providers, provider) < 0)
            {
                throw new FaultException(operation + ": unknown provider " + provider);
            }
        }

        /// <summary>A data packet: the operation, the provider and the arguments as text.</summary>
        static byte[] Packet(params object[] parts)
        {
            var items = parts.SelectMany(part => part as object[] ?? new[] { part });
            return Encoding.UTF8.GetBytes(string.Join("|", items));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Enter("AS_ApplyUpdates", ProviderName);
            ErrorCount = 0;
            return Delta == null ? null : Packet("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Enter("AS_GetRecords", ProviderName);
            RecsOut = Params.Length;
            return Packet("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Enter("AS_DataRequest", ProviderName);
            return Packet("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Enter("AS_GetProviderNames");
            return string.Join(",", Providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Enter("AS_GetParams", ProviderName);
            return Packet("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Enter("AS_RowRequest", ProviderName);
            return Packet("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Enter("AS_Execute", ProviderName);
            Params = Packet("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            pDataOUT = new object[0];
            pStError = "";
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "user and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Enter("Generic");
            pDataOUT = new object[] { user, company, string.Join(",", exits) }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Enter("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Enter("ActualizarSalidas");
            exits.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Enter("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(programa => (object)(pStTipUsua + "/" + pStCodUsua + "/" + programa + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Enter("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Enter("AsignaEmpresa");
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Enter("EjecutarSQL");
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            PcovService.Providers = args.Skip(2).ToArray();
            var address = args[0].TrimEnd('/') + "/" + args[1];
            var host = new ServiceHost(typeof(PcovService));
            // Mono's listener can miss a connection that arrives just as it starts to wait for one,
            // and only looks again when that wait (the receive timeout) ends. Sessions stay open
            // when it ends.
            var binding = new NetTcpBinding(SecurityMode.None) { ReceiveTimeout = TimeSpan.FromSeconds(1) };
            host.AddServiceEndpoint(typeof(IPcovService), binding, address);
            // Mono serves ten sessions at a time unless told otherwise.
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 100 });
            host.Open();
            Console.WriteLine("listening on " + address);
            Console.In.ReadToEnd();
            host.Close(TimeSpan.FromSeconds(1));
        }
    }
}
