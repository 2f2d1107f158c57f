// Ejemplo que hace la parte del cliente COM de Kactus: Cliente host puerto usuario empresa [items...]
using System;
using System.Linq;
using KBpDprodBD;

namespace Cliente
{
    public class Cliente
    {
        /// <summary>
        /// The arguments are host, port, user, company and then any items for Generic. With fewer
        /// than four arguments, indexing args throws before any output.
        /// </summary>
        public static int Main(string[] args)
        {
            KBpDprod servidor = new KBpDprod();
            servidor.Set_Appserver(args[0], args[1]);
            object datosLogin;
            string error;
            // A nonzero result means the login failed, so the error text is printed and the
            // process exits with 1.
            if (servidor.ProgramLogin(new object[] { args[2] }, out datosLogin, out error) != 0)
            {
                Console.WriteLine(error);
                return 1;
            }
            servidor.AsignaEmpresa(new object[] { args[3] });
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            object datosOut;
            // Skip(4) forwards every argument after the company as an object item. With exactly
            // four arguments, Generic gets an empty array.
            int codigo = servidor.Generic(args.Skip(4).ToArray<object>(), out datosOut);
            Console.WriteLine("Generic: " + codigo + " [" + string.Join(", ", (object[])datosOut) + "]");
            servidor.Dispose();
            return 0;
        }
    }
}
