// Stand-in for the Kactus application server, which cannot be had here: it serves
// KRlArexpBD.ServiceReference.IKRlArexpWCF over net.tcp, on an in-memory SQLite database.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KRlArexpBD.ServiceReference;

namespace KRlArexpWCF
{
    public static class Program
    {
        public static ServiceHost Iniciar(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(KRlArexpWCF));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKRlArexpWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + puerto + "/IKRlArexpWCF");
            KnownTypesBehavior.Aplicar(endpoint);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Iniciar((args.Length > 0) ? int.Parse(args[0]) : 8001);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
