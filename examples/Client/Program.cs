// Does what the COM host (a Delphi MIDAS client) does through ProgId KRlArexpBD.KRlArexp.
// Usage: Client.exe host port user
using System;
using KRlArexpBD;

namespace Client
{
    static class Program
    {
        /// <summary>
        /// args[0..2] are host, port and user; fewer arguments throw IndexOutOfRangeException.
        /// </summary>
        static int Main(string[] args)
        {
            KRlArexp servidor = new KRlArexp();
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // A return of 1 means the login was refused, and error holds the reason.
            if (servidor.ProgramLogin(new object[] { args[2] }, out datos, out error) == 1)
            {
                Console.WriteLine("Error de ingreso: " + error);
                return 1;
            }
            Console.WriteLine("Ingreso: " + string.Join(", ", (object[])datos));
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            Console.WriteLine("Tablas: " + string.Join(", ", (object[])servidor.AS_GetProviderNames()));
            servidor.Dispose();
            return 0;
        }
    }
}
