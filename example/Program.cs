// Plays the COM client's part: mono Example.exe net.tcp://127.0.0.1:PORT REGION USER PASSWORD
namespace Example
{
    using System;
    using System.Text;
    using KNmPcovnBD;

    static class Program
    {
        /// <summary>
        /// Formats a result for the console: object arrays as { a, b }, byte arrays (the server's
        /// packets) as UTF-8 text, and anything else through Convert.ToString.
        /// </summary>
        static string Text(object value)
        {
            var items = value as object[];
            var bytes = value as byte[];
            return items != null ? "{ " + string.Join(", ", items) + " }" : bytes != null ? Encoding.UTF8.GetString(bytes) : Convert.ToString(value);
        }

        static void Main(string[] args)
        {
            var bridge = new KNmPcovn();
            // Must come before every other call; without it the bridge has no channel and raises a
            // COMException.
            bridge.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            // Arguments 2 and 3 are the user and password; 0 means logged in, and 1 comes with an
            // error text.
            int login = bridge.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
            Console.WriteLine("ProgramLogin: {0} {1} {2}", login, Text(salida), error);
            bridge.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: EMP01");
            Console.WriteLine("BuscarFechaServidor: {0}", bridge.BuscarFechaServidor());
            int cuantos = bridge.Generic(new object[] { "consulta", 42 }, out salida);
            Console.WriteLine("Generic: {0} {1}", cuantos, Text(salida));
            int registros;
            object parametros = "ACTIVO";
            object owner = "";
            // The bridge sends the single value ACTIVO as a one-item array and afterwards puts an
            // empty string back into parametros.
            object datos = bridge.AS_GetRecords("dspEmpleados", -1, out registros, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: {0} {1}", registros, Text(datos));
            bridge.Dispose();
        }
    }
}
