// Plays the client program's part: creates AppServerProxy and calls it as that program does.
using AppServerClient;
using System;

static class Program
{
    static void Main(string[] args)
    {
        var proxy = new AppServerProxy();
        // Set_Appserver takes the host and then the port, as the tests pass "localhost" and a port
        // number; args 2 and 3 are the user and password.
        proxy.Set_Appserver(args[0], args[1]);
        object dataOut, ownerData = null;
        string error;
        int login = proxy.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + error);
        // ProgramLogin gives 0 on success and 1 on refused credentials; without a session the
        // server rejects every call other than ProgramLogin.
        if (login == 1)
            return;
        proxy.AsignaEmpresa(new object[] { "01" });
        int errorCount, recsOut;
        object rows = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
        Console.WriteLine("AS_ApplyUpdates: " + proxy.AS_ApplyUpdates("EMPLEADOS", rows, 0, out errorCount, ref ownerData) + " errors " + errorCount);
        Console.WriteLine("AS_GetProviderNames: " + proxy.AS_GetProviderNames());
        object param = DBNull.Value;
        // Count -1 asks for all rows; the result is the object[] of rows that AS_ApplyUpdates
        // stored, and recsOut holds their number.
        var records = (object[])proxy.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, null, ref param, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + recsOut + " rows");
        foreach (object[] row in records)
            Console.WriteLine("  " + string.Join(", ", row));
        Console.WriteLine("BuscarFechaServidor: " + proxy.BuscarFechaServidor());
        Console.WriteLine("EjecutarSQL: " + proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error) + " " + string.Join(", ", (object[])dataOut));
        // After Dispose a further call throws a COMException, as the tests check.
        proxy.Dispose();
    }
}
