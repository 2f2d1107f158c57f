/*
 * Builds an unsecured net.tcp client channel for contract T and swaps each operation's data
 * contract serializer behavior for one that serializes with that operation's own known types.
 * ServiceWrapper calls TiposConocidos.Aplicar on the factory endpoint before it creates the
 * channel, and any service host endpoint can take the same call before opening.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name);
            // This must come before CreateChannel, because the factory reads its operation
            // behaviors when the channel is built.
            TiposConocidos.Aplicar(fabrica.Endpoint);
            Channel = fabrica.CreateChannel();
        }
    }

    // Mono ignora [ServiceKnownType] en las operaciones sincrónicas: cada operación serializa con sus propios tipos conocidos.
    public class TiposConocidos : DataContractSerializerOperationBehavior
    {
        private OperationDescription operacion;

        private TiposConocidos(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The knownTypes argument is dropped on purpose and replaced by the KnownTypes list
            // that this behavior's own operation carries.
            return base.CreateSerializer(type, name, ns, operacion.KnownTypes);
        }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                // The default behavior is removed first so that each operation keeps only this
                // subclass as its serializer behavior.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new TiposConocidos(operacion));
            }
        }
    }
}
