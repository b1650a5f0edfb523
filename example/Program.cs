// Plays the COM caller: Example <host> <port> <user> <password>
using System;
using System.Text;
using KBiFactoBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Disposing KBiFacto at the end of the using block closes its channel to the server.
            using (var l_kbi = new KBiFacto())
            {
                l_kbi.Set_Appserver(args[0], args[1]);
                int l_ret = l_kbi.ProgramLogin(new object[] { args[2], args[3] }, out object l_out, out string l_error);
                Console.WriteLine("ProgramLogin: " + l_ret + " " + l_error);
                // Any result other than 0 is a failed login, with the reason in l_error.
                if (l_ret != 0) return;

                Console.WriteLine("BuscarFechaServidor: " + l_kbi.BuscarFechaServidor());
                object l_owner = "";
                l_kbi.AS_ApplyUpdates("dspClientes", Encoding.UTF8.GetBytes("cliente 1"), 0, out int l_errores, ref l_owner);
                object l_params = DBNull.Value;
                // This reads back under the same provider name that AS_ApplyUpdates wrote to.
                // Params of DBNull.Value go out as { "" }, as the tests show.
                var l_paquete = (byte[])l_kbi.AS_GetRecords("dspClientes", -1, out int l_recs, 0, null, ref l_params, ref l_owner);
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(l_paquete));
            }
        }
    }
}
