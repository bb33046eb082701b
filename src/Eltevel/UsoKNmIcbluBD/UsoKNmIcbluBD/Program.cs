/*
 * Command-line client: takes server, port, user and password, stops after printing the login
 * result unless the answer is 0, then prints the server date, one record read and the provider
 * names.
 */
using System;
using KNmIcbluBD;

namespace UsoKNmIcbluBD
{
    // Does the client program's part: connects KNmIcblu to the application server, logs in and prints a few answers.
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("Uso: UsoKNmIcbluBD.exe servidor puerto usuario clave");
                return;
            }

            // The using block disposes the client, and so closes its channel, on both the early
            // return after a refused login and the normal end.
            using (KNmIcblu servidor = new KNmIcblu())
            {
                servidor.Set_Appserver(args[0], args[1]);

                object salida;
                string error;
                int respuesta = servidor.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
                Console.WriteLine("ProgramLogin: " + respuesta + " " + error);
                // Any answer other than 0 is treated as a failed login, so no data call is made.
                if (respuesta != 0)
                    return;

                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());

                int registros;
                // The tests expect DBNull parameters to be sent as a one-element list, counting 1
                // record, and a null command text to arrive as an empty string.
                object parametros = DBNull.Value;
                object propietario = null;
                object datos = servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, null, ref parametros, ref propietario);
                Console.WriteLine("AS_GetRecords: " + datos + " (" + registros + " registros)");
                Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
            }
        }
    }
}
