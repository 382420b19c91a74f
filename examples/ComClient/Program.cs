// Plays the COM client's part: logs in through AppServerComAdapter and reads a few answers.
// Run as: mono ComClient.exe SERVER PORT USER PASSWORD
using System;
using ComAppServerBridge;

namespace ComClient
    {
    /// <summary>
    /// Drives AppServerComAdapter from the command line: it points the adapter at the server named
    /// by the first two arguments and logs in with the next two. Only when the login returns code
    /// zero does it print the server date, the provider names and the records of the first listed
    /// provider. The using block disposes the adapter on every exit path.
    /// </summary>
    public static class Program
        {
        public static void Main (string[] args)
            {
            using (AppServerComAdapter adapter = new AppServerComAdapter())
                {
                // Expects at least four arguments, in the order server, port, user, password.
                adapter.Set_Appserver(args[0], args[1]);
                int code = adapter.ProgramLogin(new object[] { args[2], args[3] }, out object dataOut, out string error);
                Console.WriteLine("ProgramLogin: " + code + " " + error);
                if (code != 0) return;
                Console.WriteLine("BuscarFechaServidor: " + adapter.BuscarFechaServidor());
                string names = (string)adapter.AS_GetProviderNames();
                Console.WriteLine("AS_GetProviderNames: " + names);
                object parameters = DBNull.Value, ownerData = null;
                // The provider list is split on commas and its first entry is queried; parameters
                // start as DBNull and owner data as null, both passed by reference.
                object records = adapter.AS_GetRecords(names.Split(',')[0], -1, out int recsOut, 0, "", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + records);
                }
            }
        }
    }
