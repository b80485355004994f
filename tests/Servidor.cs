// Starts the stand-in application server (stubs/AppServer) under mono on a free local port.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using KNmRdepcBD;

/// <summary>
/// The constructor picks a port and starts the process, and Dispose stops it; Iniciar and Detener
/// restart the process on the same port.
/// </summary>
public sealed class Servidor : IDisposable
{
    /// <summary>
    /// The path climbs four folders from the test output to the AppServer build output.
    /// </summary>
    private static readonly string Programa = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/AppServer/bin/Debug/net48/AppServer.exe"));
    private Process proceso;

    public string Puerto { get; }

    public Servidor()
    {
        // Port 0 lets the system choose a free port, which is read back and released before
        // AppServer binds to it.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
        libre.Stop();
        Iniciar();
    }

    public void Iniciar()
    {
        if (!File.Exists(Programa))
        {
            throw new InvalidOperationException("No está el stand-in " + Programa + ": compile la solución con dotnet build");
        }
        // The port goes as the only argument, and standard input is redirected so that closing it
        // ends the server's read loop.
        ProcessStartInfo inicio = new ProcessStartInfo("mono", "\"" + Programa + "\" " + Puerto) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        try
        {
            proceso = Process.Start(inicio);
        }
        catch (Win32Exception ex)
        {
            throw new InvalidOperationException("mono no está instalado: apt-get install mono-complete", ex);
        }
        // This waits up to 30 seconds for the first line AppServer prints after opening its host;
        // a null line means the process ended first.
        var linea = proceso.StandardOutput.ReadLineAsync();
        if (!linea.Wait(TimeSpan.FromSeconds(30)) || linea.Result == null)
        {
            proceso.Kill();
            throw new InvalidOperationException("El stand-in no arrancó: " + proceso.StandardError.ReadToEnd());
        }
    }

    public void Detener()
    {
        // Closing standard input makes AppServer close its host and exit; it is killed if it has
        // not exited within 10 seconds.
        proceso.StandardInput.Close();
        if (!proceso.WaitForExit(10000))
        {
            proceso.Kill();
        }
        proceso.Dispose();
    }

    public KNmRdepc Conectar(string usuario = "admin", string clave = "clave1")
    {
        KNmRdepc com = new KNmRdepc();
        com.Set_Appserver("localhost", Puerto);
        // The login's return code is ignored, so a wrong password still returns the client.
        com.ProgramLogin(new object[] { usuario, clave }, out _, out _);
        return com;
    }

    public void Dispose()
    {
        Detener();
    }
}
