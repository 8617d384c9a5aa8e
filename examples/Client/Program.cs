// Does the client program's part: loads KNmMcmac in place of the application server, logs in,
// writes a text, reads it back, runs it through EjecutarSQL, asks for the server's date and
// releases the connection. Arguments: host port user text.
using System;
using System.Runtime.InteropServices;
using System.Text;
using KNmMcmacBD;

namespace Client
{
    static class Program
    {
        /// <summary>
        /// Exits with 0 when every call finishes, 1 when ProgramLogin returns 1, and 2 when a call
        /// throws a COMException. It reads args[0] as host, args[1] as port, args[2] as user and
        /// args[3] as the text.
        /// </summary>
        static int Main(string[] args)
        {
            // Created before the try block so that the finally block can dispose it on every exit,
            // including the early return 1.
            KNmMcmac server = new KNmMcmac();
            try
            {
                server.Set_Appserver(args[0], args[1]);

                object loginData;
                string loginError;
                int code = server.ProgramLogin(new object[] { args[2] }, out loginData, out loginError);
                Console.WriteLine("ProgramLogin: " + code + ", data: " + Show(loginData) + ", error: " + loginError);
                // Only code 1 stops the run. Any other code goes on, including 0, which the tests
                // show when the server cannot be reached.
                if (code == 1)
                    return 1;

                int errorCount;
                // The same variable is passed by ref to both data calls, so whatever
                // AS_ApplyUpdates leaves in it reaches AS_GetRecords.
                object ownerData = null;
                object result = server.AS_ApplyUpdates("EJEMPLO", Encoding.UTF8.GetBytes(args[3]), 0, out errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: errors " + errorCount + ", result " + Show(result));

                int recsOut;
                object parameters = DBNull.Value;
                // Count -1 with provider "EJEMPLO" reads back the bytes just written under that
                // provider. The cast assumes the records come back as a byte array.
                object records = server.AS_GetRecords("EJEMPLO", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString((byte[])records));

                object sqlData;
                string sqlError;
                int sqlCode = server.EjecutarSQL(new object[] { args[3] }, out sqlData, out sqlError);
                Console.WriteLine("EjecutarSQL: " + sqlCode + ", data: " + Show(sqlData) + ", error: " + sqlError);

                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                return 0;
            }
            catch (COMException e)
            {
                // KNmMcmac reports server faults, timeouts and use after Dispose as COMException,
                // as the tests check. Any other exception type passes through the finally block
                // and escapes Main.
                Console.WriteLine("COMException: " + e.Message);
                return 2;
            }
            finally
            {
                server.Dispose();
            }
        }

        /// <summary>
        /// Turns an array into bracketed, comma-joined elements: { "ana" } gives "[ana]". DBNull is
        /// shown by name, and anything else goes through Convert.ToString, which gives "" for null.
        /// </summary>
        static string Show(object value)
        {
            if (value is object[])
                return "[" + string.Join(", ", (object[])value) + "]";
            return value is DBNull ? "DBNull" : Convert.ToString(value);
        }
    }
}
