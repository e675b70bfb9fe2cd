/*
 * Replaces each operation's data contract serializer behaviour on an endpoint with one whose
 * serializers also know the types that [ServiceKnownType] names on the operation's synchronous
 * method. ServiceWrapper and the server's startup call Aplicar before the channel is created or
 * the host is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono's WCF does not apply an operation's [ServiceKnownType] to synchronous operations:
    // this serializer behaviour adds the types they name.
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        readonly Type[] knownTypes;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            // Attributes are read once, at construction, with inherited ones included; an
            // operation without any gets an empty array, and the serializer then has only the
            // types WCF passes in.
            knownTypes = operation.SyncMethod.GetCustomAttributes(typeof(ServiceKnownTypeAttribute), true)
                .Cast<ServiceKnownTypeAttribute>().Select(a => a.Type).ToArray();
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Concat(this.knownTypes).ToList());
        }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
