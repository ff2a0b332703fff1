using AppServerClient;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

public class AppServerProxyTests : IDisposable
{
    readonly int port = FreePort();
    ServiceHost server;
    readonly AppServerProxy proxy = new AppServerProxy();
    object data, ownerData;
    string error;
    int count;

    public AppServerProxyTests()
    {
        // The server and proxy are built per test instance, so each test starts with a fresh
        // session; "admin"/"secreto" are the credentials that Login sends.
        server = AppServer.Program.Start(port, "admin", "secreto");
        proxy.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        server.Abort();
    }

    static int FreePort()
    {
        // Port 0 lets the operating system pick a free loopback port; stopping the listener
        // releases it so the host can bind it next.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    void Login()
    {
        // 0 is ProgramLogin's success code; 1 means refused.
        Assert.Equal(0, proxy.ProgramLogin(new object[] { "admin", "secreto" }, out data, out error));
    }

    object[] ReadAll(string provider)
    {
        // DBNull as the Params value mirrors the example client; DBNullAndNonArrayInputs shows it
        // comes back as "".
        object param = DBNull.Value;
        return (object[])proxy.AS_GetRecords(provider, -1, out count, 0, null, ref param, ref ownerData);
    }

    string ServerOutput(Action call)
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // The server writes one "Operation(args)" line to Console per call, so swapping
        // Console.Out captures it; finally restores the console even when the call throws.
        Console.SetOut(output);
        try { call(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void ProgramLoginReturnsTheUser()
    {
        Login();
        Assert.Equal(new object[] { "admin" }, data);
    }

    [Fact]
    public void GetProviderNamesListsTheTables()
    {
        Login();
        proxy.AS_ApplyUpdates("NAMES", new object[] { "n" }, 0, out count, ref ownerData);
        Assert.Contains("NAMES", ((string)proxy.AS_GetProviderNames()).Split(','));
    }

    [Fact]
    public void ApplyUpdatesThenGetRecordsReadsThemBack()
    {
        Login();
        object rows = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
        // The server returns null, which reaches the caller as DBNull.Value, and ErrorCount 0
        // arrives in count.
        Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("APPLY", rows, 0, out count, ref ownerData));
        Assert.Equal(0, count);
        Assert.Equal(rows, ReadAll("APPLY"));
        // count now holds RecsOut, the number of rows read: 2.
        Assert.Equal(2, count);
    }

    [Fact]
    public void RowRequestGivesTheRow()
    {
        Login();
        proxy.AS_ApplyUpdates("ROWS", new object[] { "a", "b" }, 0, out count, ref ownerData);
        // Row is a zero-based index into the table, so 1 picks "b" from {"a", "b"}.
        Assert.Equal("b", proxy.AS_RowRequest("ROWS", 1, 0, ref ownerData));
    }

    [Fact]
    public void GetParamsCountsTheRows()
    {
        Login();
        proxy.AS_ApplyUpdates("PARAMS", new object[] { "a", "b" }, 0, out count, ref ownerData);
        // AS_GetParams answers with the table's row count, here 2.
        Assert.Equal(2, proxy.AS_GetParams("PARAMS", ref ownerData));
    }

    [Fact]
    public void DataRequestGivesBackTheData()
    {
        Login();
        Assert.Equal(new object[] { "a", 2 }, proxy.AS_DataRequest("P", new object[] { "a", 2 }));
    }

    [Fact]
    public void ExecuteAppendsItsParams()
    {
        Login();
        object param = new object[] { "y" };
        proxy.AS_Execute("EXECUTE", "INSERT", ref param, ref ownerData);
        // AS_Execute appends the whole Params array as one row, so the table holds a single
        // element, {"y"}.
        Assert.Equal(new object[] { param }, ReadAll("EXECUTE"));
    }

    [Fact]
    public void GenericGivesBackItsInput()
    {
        Login();
        // Generic echoes its input and returns its length, 2.
        Assert.Equal(2, proxy.Generic(new object[] { "a", 2 }, out data));
        Assert.Equal(new object[] { "a", 2 }, data);
    }

    [Fact]
    public void BuscarFechaServidorGivesTheServerDate()
    {
        Login();
        // Server and test share one clock, so a one-minute window on each side is enough.
        Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasReachesTheServer()
    {
        Login();
        Assert.Contains("ActualizarSalidas(PROG1)", ServerOutput(() => proxy.ActualizarSalidas("PROG1")));
    }

    [Fact]
    public void BuscarPathProgramaArregloGivesBackThePrograms()
    {
        Login();
        proxy.BuscarPathProgramaArreglo(new object[] { "PROG1" }, "p", "t", "u", out data);
        Assert.Equal(new object[] { "PROG1" }, data);
    }

    [Fact]
    public void GenerarRMTCountsItsInput()
    {
        Login();
        Assert.Equal(2, proxy.GenerarRMT(new object[] { "a", 2 }));
    }

    [Fact]
    public void AsignaEmpresaReachesTheServer()
    {
        Login();
        Assert.Contains("AsignaEmpresa(EMP1)", ServerOutput(() => proxy.AsignaEmpresa(new object[] { "EMP1" })));
    }

    [Fact]
    public void EjecutarSQLGivesBackItsInput()
    {
        Login();
        Assert.Equal(1, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        Assert.Equal(new object[] { "SELECT 1" }, data);
        Assert.Equal("", error);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login();
        proxy.Dispose();
        var e = Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        Assert.Contains("Disposed", e.Message);
    }

    [Fact]
    public void FailuresBeforeASession()
    {
        // A proxy never given a server fails on its first call with a message starting with the
        // NullReferenceException's type name.
        var e = Assert.Throws<COMException>(() => new AppServerProxy().AS_GetProviderNames());
        Assert.StartsWith("System.NullReferenceException", e.Message);
        Assert.Equal(1, proxy.ProgramLogin(new object[] { "admin", "mala" }, out data, out error));
        Assert.Equal("Usuario o clave no válidos", error);
        // After the refused login the session is not logged in, so the server's guard rejects the
        // call with "Sesión no iniciada".
        e = Assert.Throws<COMException>(() => proxy.GenerarRMT(new object[] { 1 }));
        Assert.Contains("Sesión no iniciada", e.Message);
    }

    [Fact]
    public void DBNullAndNonArrayInputs()
    {
        Login();
        object param = DBNull.Value;
        proxy.AS_GetRecords("NULLS", -1, out count, 0, null, ref param, ref ownerData);
        // The DBNull passed as Params comes back as "".
        Assert.Equal("", param);
        // DBNull given as Data is sent as {""}, which the server echoes.
        Assert.Equal(new object[] { "" }, proxy.AS_DataRequest("P", DBNull.Value));
        Assert.Equal(1, proxy.Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { "" }, data);
        // A non-array Data throws InvalidCastException directly rather than a COMException.
        Assert.Throws<InvalidCastException>(() => proxy.AS_DataRequest("P", "texto"));
    }

    void RestartServer(string password)
    {
        // The tables are static in this process, so rows survive the restart while the per-session
        // login is lost.
        server.Close();
        server = AppServer.Program.Start(port, "admin", password);
    }

    [Fact]
    public void AfterARestartSomeCallsLogInAgainAndOthersReport()
    {
        Login();
        proxy.AS_ApplyUpdates("RESTART", new object[] { "r" }, 0, out count, ref ownerData);
        RestartServer("secreto");
        // The read succeeds after the restart and still finds the row written before it.
        Assert.Equal(new object[] { "r" }, ReadAll("RESTART"));
        // Mono reports the lost session as a timeout, after which an update or a statement that the
        // server may already have run is not sent again.
        var calls = new Func<object>[] {
            () => proxy.AS_ApplyUpdates("RESTART", new object[] { "s" }, 0, out count, ref ownerData),
            () => proxy.EjecutarSQL(new object[] { "q" }, out data, out error),
            () => proxy.AS_GetProviderNames() };
        foreach (Func<object> call in calls)
        {
            // Pointing the proxy at the server again and logging in gives each call a live session
            // to lose at the next restart.
            proxy.Set_Appserver("localhost", port.ToString());
            Login();
            RestartServer("secreto");
            var e = Assert.Throws<COMException>(() => call());
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
        }
    }

    [Fact]
    public void AfterARestartWithAnotherPasswordTheFailedLoginIsReported()
    {
        Login();
        RestartServer("otra");
        var e = Assert.Throws<COMException>(() => ReadAll("RESTART"));
        // With the new password the login fails, and its error text becomes the whole exception
        // message.
        Assert.Equal("Usuario o clave no válidos", e.Message);
    }
}
