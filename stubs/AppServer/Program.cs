// Stand-in for the application server, which can't be had here: it hosts the WCF contract that the
// library calls and answers each call from what it gets, with tables kept in memory.
using AppServerClient.ServiceReference;
using KactusDiscovery;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerWcf
    {
        static readonly Dictionary<string, List<object>> Tables = new Dictionary<string, List<object>>();
        static readonly List<string> TableNames = new List<string>();
        bool loggedIn;

        void Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (!loggedIn && operation != "ProgramLogin")
                throw new InvalidOperationException("Sesión no iniciada");
        }

        static string Show(object value)
        {
            var array = value as object[];
            return array == null ? "" + value : "{" + string.Join(", ", array.Select(Show)) + "}";
        }

        static List<object> Table(string provider)
        {
            lock (Tables)
            {
                if (!Tables.ContainsKey(provider))
                {
                    Tables[provider] = new List<object>();
                    TableNames.Add(provider);
                }
                return Tables[provider];
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            var table = Table(ProviderName);
            lock (table)
                table.AddRange((object[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            var table = Table(ProviderName);
            object[] rows;
            lock (table)
                rows = (Count == -1 ? table : table.Take(Count)).ToArray();
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (Tables)
                return string.Join(",", TableNames);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            var table = Table(ProviderName);
            lock (table)
                return table.Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType);
            var table = Table(ProviderName);
            lock (table)
                return table[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params);
            var table = Table(ProviderName);
            lock (table)
                table.Add(Params);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN);
            var host = (Host)OperationContext.Current.Host;
            loggedIn = pDataIN.Length > 1 && host.User.Equals(pDataIN[0]) && host.Password.Equals(pDataIN[1]);
            pDataOUT = loggedIn ? new object[] { host.User } : null;
            pStError = loggedIn ? "" : "Usuario o clave no válidos";
            return loggedIn ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }

    /// <summary>
    /// Holds the user and password that this host's sessions log in with.
    /// </summary>
    public class Host : ServiceHost
    {
        public readonly string User, Password;

        public Host(string user, string password) : base(typeof(AppServerService))
        {
            User = user;
            Password = password;
        }
    }

    public static class Program
    {
        public static ServiceHost Start(int port, string user, string password)
        {
            var host = new Host(user, password);
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerWcf),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            KnownTypesSerializerBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Stand-in application server listening on net.tcp://localhost:" + args[0] + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
