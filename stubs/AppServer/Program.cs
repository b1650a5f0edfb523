// Plain stand-in for the real application server, which can't be had: it hosts the project's own
// IKBiFactoWCF contract and answers from what it receives. Started as: AppServer <port> <user> <password>
using System;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServidorAplicaciones.Abrir(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/IKBiFactoWCF");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
