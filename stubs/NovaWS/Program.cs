// Stand-in for the Nova web service (WSNovaSmartPhone) of the real product: command-line host.
using System;
using System.Threading;

namespace NovaWS
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string puerto = Environment.GetEnvironmentVariable("NOVA_PUERTO"), aviso = Environment.GetEnvironmentVariable("NOVA_AVISO");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--puerto")
                    puerto = args[i + 1];
                else if (args[i] == "--aviso")
                    aviso = args[i + 1];
            }
            Servidor servidor = Servidor.Iniciar(string.IsNullOrEmpty(puerto) ? 8085 : int.Parse(puerto), string.IsNullOrEmpty(aviso) ? null : aviso);
            Console.WriteLine(servidor.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
