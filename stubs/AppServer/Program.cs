// Stand-in for the application server: hosts Servicio under Mono at
// net.tcp://localhost:PORT/IKNmRdepcWCF until its standard input closes.
namespace AppServer
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Xml;
    using KNmRdepcBD.ServiceReference;

    public static class Program
    {
        public static void Main(string[] args)
        {
            Servicio.Iniciar(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.sql")));
            ServiceHost host = new ServiceHost(typeof(Servicio));
            ServiceEndpoint punto = host.AddServiceEndpoint(typeof(IKNmRdepcWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/IKNmRdepcWCF");
            foreach (OperationDescription operacion in punto.Contract.Operations)
            {
                operacion.Behaviors.Add(new Formato(operacion));
            }
            host.Open();
            ChannelDispatcher despachador = (ChannelDispatcher)host.ChannelDispatchers[0];
            despachador.ErrorHandlers.Add(new Errores());
            IChannelListener escucha = despachador.Listener;
            object tcp = escucha.GetType().GetField("inner_listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(escucha);
            tcp.GetType().GetField("accepted_channels", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tcp, new Aceptados());
            Console.WriteLine("AppServer escuchando en " + punto.Address);
            while (Console.ReadLine() != null)
            {
            }
            host.Close();
        }
    }

    // Before it takes a new connection, Mono's TCP listener asks each channel it has accepted for its
    // remote end; for a connection that the client has cut (a call that timed out) that throws, and the
    // new connection is lost. The list serves only checks of that kind, so here it keeps no channel.
    public class Aceptados : System.Collections.Generic.SynchronizedCollection<IDuplexSessionChannel>
    {
        protected override void InsertItem(int index, IDuplexSessionChannel item)
        {
        }
    }

    // Mono's own fault for an exception has an empty fault code, which its writer refuses, and no
    // RelatesTo, so the client never gets it: each error is answered here as a fault with its message.
    public class Errores : IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), null);
            fault.Headers.RelatesTo = Formato.Solicitud;
        }
    }

    // Mono's dispatch formatter does not give an operation's ServiceKnownType to its serializer,
    // so each operation reads and writes its parts with object[] as a known type.
    public class Formato : IOperationBehavior, IDispatchMessageFormatter
    {
        private readonly OperationDescription operacion;

        // The id of the request this thread serves, for the RelatesTo of a fault.
        [ThreadStatic]
        public static UniqueId Solicitud;

        public Formato(OperationDescription operacion)
        {
            this.operacion = operacion;
        }

        private static DataContractSerializer Serializador(MessagePartDescription parte)
        {
            return new DataContractSerializer(parte.Type, parte.Name, parte.Namespace, new[] { typeof(object[]) });
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            Solicitud = message.Headers.MessageId;
            XmlDictionaryReader lector = message.GetReaderAtBodyContents();
            lector.ReadStartElement();
            MessagePartDescriptionCollection partes = operacion.Messages[0].Body.Parts;
            for (int i = 0; i < partes.Count; i++)
            {
                parameters[i] = Serializador(partes[i]).ReadObject(lector);
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return Message.CreateMessage(messageVersion, operacion.Messages[1].Action, new Cuerpo(operacion.Messages[1].Body, parameters, result));
        }

        private class Cuerpo : BodyWriter
        {
            private readonly MessageBodyDescription cuerpo;
            private readonly object[] salidas;
            private readonly object resultado;

            public Cuerpo(MessageBodyDescription cuerpo, object[] salidas, object resultado) : base(true)
            {
                this.cuerpo = cuerpo;
                this.salidas = salidas;
                this.resultado = resultado;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter escritor)
            {
                escritor.WriteStartElement(cuerpo.WrapperName, cuerpo.WrapperNamespace);
                if (cuerpo.ReturnValue != null && cuerpo.ReturnValue.Type != typeof(void))
                {
                    Serializador(cuerpo.ReturnValue).WriteObject(escritor, resultado);
                }
                for (int i = 0; i < cuerpo.Parts.Count; i++)
                {
                    Serializador(cuerpo.Parts[i]).WriteObject(escritor, salidas[i]);
                }
                escritor.WriteEndElement();
            }
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            dispatchOperation.Formatter = this;
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void Validate(OperationDescription operationDescription)
        {
        }
    }
}
