// Stand-in for the Kactus application server, which can't be had here: it hosts the WCF contract
// KNmEmrecBD.ServiceReference.IKNmEmrecWCF over net.tcp and answers every call from one SQLite database.
// Run with mono: KactusAppServer.exe port user password [database file]
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KNmEmrecBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KactusAppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KNmEmrecWCF : IKNmEmrecWCF
    {
        static string User, Password;
        static SqliteConnection Db;
        string usuario, empresa;

        static void Main(string[] args)
        {
            User = args[1];
            Password = args[2];
            Db = new SqliteConnection("Data Source=" + (args.Length > 3 ? args[3] : ":memory:"));
            Db.Open();
            Query("create table if not exists SALIDAS (PROGRAMA, USUARIO, EMPRESA, FECHA); create table if not exists RMT (ID integer primary key, USUARIO, EMPRESA, DATOS); create table if not exists PROGRAMAS (CODIGO, RUTA)");
            ServiceHost host = new ServiceHost(typeof(KNmEmrecWCF));
            string address = "net.tcp://localhost:" + args[0] + "/KNmEmrecWCF";
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmEmrecWCF), new NetTcpBinding(SecurityMode.None), address);
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializer(operation));
            }
            host.Description.Behaviors.Add(new FaultReplies());
            host.Open();
            Console.WriteLine("KactusAppServer listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }

        // Runs sql with its positional (?) parameters; the rows, each an object[], null for NULL.
        static object[] Query(string sql, params object[] parameters)
        {
            lock (Db)
            {
                if (string.IsNullOrEmpty(sql))
                    return new object[0];
                using (SqliteCommand command = new SqliteCommand(sql, Db))
                {
                    foreach (object value in parameters ?? new object[0])
                        command.Parameters.Add(new SqliteParameter { Value = value });
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        List<object> rows = new List<object>();
                        while (reader.Read())
                            rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
                        return rows.ToArray();
                    }
                }
            }
        }

        // The first column of the first row, null when there is none.
        static object Value(string sql, params object[] parameters)
        {
            return Query(sql, parameters).Select(row => ((object[])row)[0]).FirstOrDefault();
        }

        static object[] Columns(string table)
        {
            lock (Db)
                using (SqliteCommand command = new SqliteCommand("select * from " + table + " limit 0", Db))
                using (SqliteDataReader reader = command.ExecuteReader())
                    return Enumerable.Range(0, reader.FieldCount).Select(i => (object)reader.GetName(i)).ToArray();
        }

        void Check()
        {
            if (usuario == null)
                throw new InvalidOperationException("Sesión no iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (Equals(pDataIN[0], User) && Equals(pDataIN[1], Password))
            {
                usuario = User;
                pDataOUT = new object[] { User };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave no válidos";
            return 1;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Check();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Check();
            Query("insert into SALIDAS values (?, ?, ?, ?)", pStCodProg, usuario, empresa, DateTime.Now);
        }

        public DateTime BuscarFechaServidor()
        {
            Check();
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Check();
            try
            {
                pDataOUT = Query((string)pDataIN[0], pDataIN.Skip(1).ToArray());
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Check();
            pDataOUT = Query((string)pDataIN[0], pDataIN.Skip(1).ToArray());
            return pDataOUT.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Check();
            return Convert.ToInt32(Value("insert into RMT (USUARIO, EMPRESA, DATOS) values (?, ?, ?); select last_insert_rowid()", usuario, empresa, string.Join("|", pDataIN)));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pArrPrograma.Select(code => Value("select RUTA from PROGRAMAS where CODIGO = ?", code) is object path ? path + " " + pStParams : "").ToArray<object>();
        }

        public object AS_GetProviderNames()
        {
            Check();
            return string.Join(",", Query("select name from sqlite_master where type = 'table'").Select(row => ((object[])row)[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Check();
            return Columns(ProviderName);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Check();
            object[] rows = Query(CommandText == "" ? "select * from " + ProviderName : CommandText, Params);
            if (Count != -1)
                rows = rows.Take(Count).ToArray();
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Check();
            return Query("select * from " + ProviderName + " where " + Columns(ProviderName)[0] + " = ?", Row).FirstOrDefault();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Check();
            return Value((string)Data[0], Data.Skip(1).ToArray());
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Check();
            lock (Db)
            {
                Query(CommandText, Params as object[]);
                OwnerData = Convert.ToInt32(Value("select changes()"));
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Check();
            string insert = "insert into " + ProviderName + " values (" + string.Join(", ", Columns(ProviderName).Select(column => "?")) + ")";
            List<object> errors = new List<object>();
            foreach (object[] row in (object[])Delta)
            {
                if (MaxErrors != -1 && errors.Count > MaxErrors)
                    break;
                try
                {
                    Query(insert, row);
                }
                catch (SqliteException ex)
                {
                    errors.Add(ex.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : errors.ToArray();
        }
    }

    // Mono's formatter leaves out an operation's known types; this serializer puts them back.
    class KnownTypesSerializer : DataContractSerializerOperationBehavior
    {
        readonly OperationDescription operation;

        public KnownTypesSerializer(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, operation.KnownTypes);
        }
    }

    // Mono's fault replies carry no RelatesTo, so the client would drop them: each error goes back as a fault built here.
    class FaultReplies : IServiceBehavior, IErrorHandler
    {
        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), new FaultReason(error.Message)), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
