// The part of the Delphi program that hosts KNmPneps: connect, log in, apply and read a packet.
using System;
using KNmPnepsBD;

namespace KNmPnepsHost
{
    public class Programa
    {
        public static void Main(string[] args)
        {
            // El programa Delphi lo crea por ProgId: CreateOleObject('KNmPnepsBD.KNmPneps')
            KNmPneps kactus = new KNmPneps();
            // As in the tests, the first argument is the server as host:port and the second the
            // service name.
            kactus.Set_Appserver(args[0], args[1]);

            object datos;
            string error;
            // The later calls need a logged-in session; a result of 0 means the login was
            // accepted.
            int resultado = kactus.ProgramLogin(new object[] { args[2] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);
            if (resultado == 0)
            {
                int errores, registros;
                object owner = null, parametros = DBNull.Value;
                kactus.AS_ApplyUpdates("Empleados", new byte[] { 1, 2, 3 }, 0, out errores, ref owner);
                object paquete = kactus.AS_GetRecords("Empleados", 0, out registros, 0, "", ref parametros, ref owner);
                // The cast assumes the packet comes back as a byte array.
                Console.WriteLine("AS_GetRecords: " + registros + " " + BitConverter.ToString((byte[])paquete));
                Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
            }
            // Once disposed, every call on this object fails.
            kactus.Dispose();
        }
    }
}
