/*
 * Drives the configuration and terminal tabs of Form1 by clicking its buttons against a Python
 * board stub, which the form reaches through a file path typed into its port box, then checks the
 * fields, labels and terminal text the form fills. The constructor waits for the stub to create
 * that path and collects every line the stub prints, so a test can look for a frame it got.
 * Helpers find controls by name, click them and poll while pumping messages, so the form's
 * handlers and timers keep running while a test waits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using AS3006;
using Xunit;

// Each test starts stubs/board.py on a new link and drives a real Form1 against it.
public class Form1Tests : IDisposable
{
    /// <summary>
    /// A fresh folder under the temp path for each test instance, so links from different tests
    /// never share a path.
    /// </summary>
    readonly string carpeta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly string link;
    readonly Process placa;
    readonly List<string> lineasPlaca = new List<string>();
    readonly List<Form1> formularios = new List<Form1>();

    public Form1Tests()
    {
        // Walks up the parent folders from the test binaries until one holds stubs/board.py,
        // wherever the build output sits.
        string raiz = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(raiz, "stubs", "board.py")))
            raiz = Path.GetDirectoryName(raiz.TrimEnd(Path.DirectorySeparatorChar));
        Directory.CreateDirectory(carpeta);
        link = Path.Combine(carpeta, "placa");
        // The value 23 given to --signal is what the signal test and the +CSQ: 23,99 answers
        // expect.
        placa = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(raiz, "stubs", "board.py") + "\" \"" + link + "\" --signal 23")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        });
        // The lock is needed because OutputDataReceived runs on another thread while tests read
        // the list on the test thread.
        placa.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lineasPlaca) lineasPlaca.Add(e.Data); };
        placa.BeginOutputReadLine();
        // The form would fail to open the port if it looked for the link before the stub had made
        // it.
        Esperar(() => File.Exists(link));
        // The exit frame is sent once per run; each test is a run of its own.
        Module1.saliendo = false;
    }

    public void Dispose()
    {
        // Forms are disposed before the stub is killed, and the folder holding the link is deleted
        // last.
        foreach (Form1 formulario in formularios)
            formulario.Dispose();
        placa.Kill();
        Directory.Delete(carpeta, true);
    }

    Form1 NuevoFormulario()
    {
        var formulario = new Form1();
        formularios.Add(formulario);
        // Showing the form makes its buttons visible, which PerformClick needs before it raises
        // Click.
        formulario.Show();
        Control<ComboBox>(formulario, "comboCOMPuertoSerie").Text = link;
        return formulario;
    }

    static T Control<T>(Form formulario, string nombre) where T : Control
    {
        // With searchAllChildren true the search reaches controls nested in tabs and group boxes,
        // and a missing name throws on index 0.
        return (T)formulario.Controls.Find(nombre, true)[0];
    }

    static void Click(Form formulario, string nombre)
    {
        Control<Button>(formulario, nombre).PerformClick();
    }

    static void Esperar(Func<bool> condicion)
    {
        // Polls every 20 ms and fails the test once 15 seconds pass without the condition holding.
        var reloj = Stopwatch.StartNew();
        while (!condicion())
        {
            Assert.True(reloj.ElapsedMilliseconds < 15000, "timed out");
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
    }

    // Opens the TEST tab and clicks INICIAR, as a user does before sending commands.
    static void IniciarTerminal(Form formulario)
    {
        Control<TabControl>(formulario, "tabControl1").SelectedIndex = 1;
        Click(formulario, "btnG24");
    }

    // Clicks the button and waits until tbTerm shows the text.
    static void Terminal(Form formulario, string boton, string esperado)
    {
        TextBox terminal = Control<TextBox>(formulario, "tbTerm");
        Click(formulario, boton);
        Esperar(() => terminal.Text.Contains(esperado));
    }

    [Fact]
    public void LeerCfgFillsTheFieldsFromTheBoard()
    {
        Form1 formulario = NuevoFormulario();
        Click(formulario, "btnLeer");

        Assert.Equal("AS3006-0001", Control<TextBox>(formulario, "txtIdent").Text);
        Assert.Equal("localhost", Control<ComboBox>(formulario, "cbUrl").Text);
        Assert.Equal("5665", Control<ComboBox>(formulario, "cbPort").Text);
        Assert.Equal(1, Control<ComboBox>(formulario, "cbEquipo").SelectedIndex);
        Assert.Equal("Firmware: 1.0.0", Control<Label>(formulario, "lblFirmware").Text);
        Assert.True(Control<GroupBox>(formulario, "gbConfig").Enabled);
        Assert.True(Control<GroupBox>(formulario, "gbSignal").Enabled);
    }

    [Fact]
    public void EscribirCfgStoresWhatLeerCfgShowsNext()
    {
        Form1 formulario = NuevoFormulario();
        Click(formulario, "btnLeer");
        Control<TextBox>(formulario, "txtIdent").Text = "EQUIPO-7";
        Control<ComboBox>(formulario, "cbApn").Text = "m2m.movistar";
        Control<ComboBox>(formulario, "cbEquipo").SelectedIndex = 0;
        Control<TextBox>(formulario, "txtT0").Text = "30";
        Click(formulario, "btnEscribir");

        // A second form reading from the same stub shows the values reached the board and were not
        // only left in the first form.
        Form1 otro = NuevoFormulario();
        Click(otro, "btnLeer");
        Assert.Equal("EQUIPO-7", Control<TextBox>(otro, "txtIdent").Text);
        Assert.Equal("m2m.movistar", Control<ComboBox>(otro, "cbApn").Text);
        Assert.Equal(0, Control<ComboBox>(otro, "cbEquipo").SelectedIndex);
        // The value 115200 follows from cbEquipo index 0, as EquipoSetsVelocidad shows.
        Assert.Equal("115200", Control<TextBox>(otro, "txtBaud").Text);
        Assert.Equal("30", Control<TextBox>(otro, "txtT0").Text);
    }

    [Fact]
    public void SignalShowsTheBoardsValue()
    {
        Form1 formulario = NuevoFormulario();
        Click(formulario, "btnLeer");
        Click(formulario, "btnSignal");
        Label senal = Control<Label>(formulario, "lblSignal");
        // Trimmed so spaces around the number in the label do not matter.
        Esperar(() => senal.Text.Trim() == "23");
    }

    [Fact]
    public void SalirSendsTheExitFrame()
    {
        Form1 formulario = NuevoFormulario();
        Click(formulario, "btnSalir");
        // The frame is address 00 and function 84 with LRC 7C, since 0x84 + 0x7C = 0x100, which is
        // 0 in a byte.
        Esperar(() => { lock (lineasPlaca) return lineasPlaca.Contains(":00847C"); });
    }

    [Fact]
    public void EquipoSetsVelocidad()
    {
        Form1 formulario = NuevoFormulario();
        // Setting SelectedIndex raises the change handler at once, so txtBaud can be checked
        // without waiting.
        Control<ComboBox>(formulario, "cbEquipo").SelectedIndex = 0;
        Assert.Equal("115200", Control<TextBox>(formulario, "txtBaud").Text);
        Control<ComboBox>(formulario, "cbEquipo").SelectedIndex = 1;
        Assert.Equal("19200", Control<TextBox>(formulario, "txtBaud").Text);
    }

    [Fact]
    public void ChequearLrcAcceptsOnlyFramesThatAddUpToZero()
    {
        Assert.True(Module1.MBChequearLRC(":00847C\r"));
        // The sum here is 0x84 + 0x7D = 0x101, which leaves 1 in a byte, so the check fails.
        Assert.False(Module1.MBChequearLRC(":00847D\r"));
    }

    [Fact]
    public void EnviarSendsTheTypedCommandToTheModem()
    {
        Form1 formulario = NuevoFormulario();
        IniciarTerminal(formulario);
        Control<TextBox>(formulario, "tbComando").Text = "AT+CSQ";
        Terminal(formulario, "bComando", "+CSQ: 23,99\r\n\nOK");
    }

    [Fact]
    public void IniciarOnAPortThatDoesNotOpenLeavesTheTerminalIdle()
    {
        Form1 formulario = NuevoFormulario();
        // Nothing was created at this path in the temp folder, so opening it fails.
        Control<ComboBox>(formulario, "comboCOMPuertoSerie").Text = Path.Combine(carpeta, "ninguna");
        IniciarTerminal(formulario);
        // A tick of tmrRx on the closed port would throw out of DoEvents here.
        var reloj = Stopwatch.StartNew();
        // Pumps messages for over a second so that any enabled timer gets to tick; the test passes
        // if nothing throws.
        Esperar(() => reloj.ElapsedMilliseconds > 1200);
    }

    [Fact]
    public void QueryButtonsShowTheModemsAnswers()
    {
        Form1 formulario = NuevoFormulario();
        IniciarTerminal(formulario);
        Terminal(formulario, "btnRegQry", "+CREG: 0,1");
        Terminal(formulario, "btnCsqQry", "+CSQ: 23,99");
        Terminal(formulario, "btnCallQry", "+MIPCALL: 0");
        Terminal(formulario, "btnSrvQry", "+MIPOPEN: 1");
    }

    [Fact]
    public void TestSendsTheIdentToTheServer()
    {
        // Port 0 lets the system pick a free port, which is then read back for cbPort.
        var servidor = new TcpListener(IPAddress.Loopback, 0);
        servidor.Start();
        Form1 formulario = NuevoFormulario();
        Control<TextBox>(formulario, "txtIdent").Text = "EQUIPO-7";
        Control<ComboBox>(formulario, "cbUrl").Text = "localhost";
        Control<ComboBox>(formulario, "cbPort").Text = ((IPEndPoint)servidor.LocalEndpoint).Port.ToString();
        IniciarTerminal(formulario);
        // The clicks follow the modem's order: open the data call, then the socket, then push the
        // data.
        Terminal(formulario, "btnCall", "+MIPCALL: 1");
        Terminal(formulario, "btnSrv", "+MIPOPEN: 1,1");
        Terminal(formulario, "btTest", "AT+MIPPUSH=1");

        // Eight bytes is the length of EQUIPO-7, so the server must receive exactly the ident.
        var recibido = new byte[8];
        using (var cliente = servidor.AcceptTcpClient())
            Assert.Equal(8, cliente.GetStream().Read(recibido, 0, 8));
        Assert.Equal("EQUIPO-7", System.Text.Encoding.ASCII.GetString(recibido));
        servidor.Stop();
    }
}
