/*
 * A Windows Forms tool that talks to a board over one serial port, with a CONFIG tab and a TEST
 * tab. On the CONFIG tab, ConsultarPlaca sends framed requests and returns the reply: function
 * 0x81 reads nine semicolon-separated settings into the controls, 0x82 writes eight of them back,
 * and timer1 polls 0x83 every two seconds for the signal label. On the TEST tab, btnG24 sends a
 * start frame and turns on tmrRx, which echoes received characters into tbTerm. The command
 * buttons queue AT text in pendienteTx, and tmrTx writes that text out one character at a time.
 * All of these paths share serialPort1 and go through ComprobarPuertoSerie. When the form is
 * disposed, LiberarRecursos and btnSalir_Click send a closing frame before the port is closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;

using System.Threading;

namespace AS3006
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// The one port that every handler uses. Its error paths close it, so the next
        /// ComprobarPuertoSerie call opens it again with the name currently shown in
        /// comboCOMPuertoSerie.
        /// </summary>
        private System.IO.Ports.SerialPort serialPort1;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1Pass;
        private System.Windows.Forms.TextBox txtPass;
        private System.Windows.Forms.Button btnAceptarPass;
        private System.Windows.Forms.Button btnCancelarPass;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label lblFirmware;
        private System.Windows.Forms.Button btnSalir;
        private System.Windows.Forms.Button btnEscribir;
        private System.Windows.Forms.Button btnLeer;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboCOMPuertoSerie;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.GroupBox gbSignal;
        private System.Windows.Forms.Button btnSignal;
        private System.Windows.Forms.Label lblSignal;
        private System.Windows.Forms.GroupBox gbConfig;
        private System.Windows.Forms.ComboBox cbPort;
        private System.Windows.Forms.ComboBox cbEquipo;
        private System.Windows.Forms.ComboBox cbUrl;
        private System.Windows.Forms.ComboBox cbApn;
        private System.Windows.Forms.TextBox txtT0;
        private System.Windows.Forms.TextBox txtVentana;
        private System.Windows.Forms.TextBox txtBaud;
        private System.Windows.Forms.TextBox txtIdent;
        private System.Windows.Forms.Label lblApn;
        private System.Windows.Forms.Label lblUrl;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.Label lblIdent;
        private System.Windows.Forms.Label lblT0;
        private System.Windows.Forms.Label lblBaud;
        private System.Windows.Forms.Label lblVent;
        private System.Windows.Forms.Label lblEquipo;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox gbComandos;
        private System.Windows.Forms.TextBox tbTerm;
        private System.Windows.Forms.Button btnCsqQry;
        private System.Windows.Forms.Button btnCall;
        private System.Windows.Forms.Button btnSrvQry;
        private System.Windows.Forms.Button btnCallQry;
        private System.Windows.Forms.Button btnRegQry;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnG24;
        private System.Windows.Forms.Button btnSrv;
        private System.Windows.Forms.Timer tmrTx;
        private System.Windows.Forms.Timer tmrRx;
        private System.Windows.Forms.Button bComando;
        private System.Windows.Forms.TextBox tbComando;
        private System.Windows.Forms.Button btTest;
        private System.Windows.Forms.Timer tmrRx1;

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the controls and wires the handlers. gbConfig and gbSignal start disabled, and
        /// only a successful btnLeer_Click enables them. timer1 ticks every 2000 ms, tmrRx every
        /// 500 ms and tmrTx every 30 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.lblFirmware = new System.Windows.Forms.Label();
            this.btnSalir = new System.Windows.Forms.Button();
            this.btnEscribir = new System.Windows.Forms.Button();
            this.btnLeer = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboCOMPuertoSerie = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.gbSignal = new System.Windows.Forms.GroupBox();
            this.btnSignal = new System.Windows.Forms.Button();
            this.lblSignal = new System.Windows.Forms.Label();
            this.gbConfig = new System.Windows.Forms.GroupBox();
            this.cbPort = new System.Windows.Forms.ComboBox();
            this.cbEquipo = new System.Windows.Forms.ComboBox();
            this.cbUrl = new System.Windows.Forms.ComboBox();
            this.cbApn = new System.Windows.Forms.ComboBox();
            this.txtT0 = new System.Windows.Forms.TextBox();
            this.txtVentana = new System.Windows.Forms.TextBox();
            this.txtBaud = new System.Windows.Forms.TextBox();
            this.txtIdent = new System.Windows.Forms.TextBox();
            this.lblApn = new System.Windows.Forms.Label();
            this.lblUrl = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblIdent = new System.Windows.Forms.Label();
            this.lblT0 = new System.Windows.Forms.Label();
            this.lblBaud = new System.Windows.Forms.Label();
            this.lblVent = new System.Windows.Forms.Label();
            this.lblEquipo = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.gbComandos = new System.Windows.Forms.GroupBox();
            this.btTest = new System.Windows.Forms.Button();
            this.bComando = new System.Windows.Forms.Button();
            this.tbComando = new System.Windows.Forms.TextBox();
            this.tbTerm = new System.Windows.Forms.TextBox();
            this.btnCsqQry = new System.Windows.Forms.Button();
            this.btnCall = new System.Windows.Forms.Button();
            this.btnSrv = new System.Windows.Forms.Button();
            this.btnSrvQry = new System.Windows.Forms.Button();
            this.btnCallQry = new System.Windows.Forms.Button();
            this.btnRegQry = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.btnG24 = new System.Windows.Forms.Button();
            this.tmrRx = new System.Windows.Forms.Timer(this.components);
            this.tmrTx = new System.Windows.Forms.Timer(this.components);
            this.tmrRx1 = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gbSignal.SuspendLayout();
            this.gbConfig.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.gbComandos.SuspendLayout();
            this.SuspendLayout();


            this.serialPort1.BaudRate = 19200;
            this.serialPort1.ReadTimeout = 1500;
            this.serialPort1.WriteBufferSize = 512;
            this.serialPort1.WriteTimeout = 1000;


            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);


            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(2, 1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(592, 381);
            this.tabControl1.TabIndex = 43;

            this.tabPage1.Controls.Add(this.lblFirmware);
            this.tabPage1.Controls.Add(this.btnSalir);
            this.tabPage1.Controls.Add(this.btnEscribir);
            this.tabPage1.Controls.Add(this.btnLeer);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.gbSignal);
            this.tabPage1.Controls.Add(this.gbConfig);
            this.tabPage1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage1.Location = new System.Drawing.Point(4, 23);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(584, 354);
            this.tabPage1.TabIndex = 2;
            this.tabPage1.Text = "  CONFIG  ";
            this.tabPage1.UseVisualStyleBackColor = true;

            this.lblFirmware.AutoSize = true;
            this.lblFirmware.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.lblFirmware.Location = new System.Drawing.Point(18, 320);
            this.lblFirmware.Name = "lblFirmware";
            this.lblFirmware.Size = new System.Drawing.Size(69, 17);
            this.lblFirmware.TabIndex = 48;
            this.lblFirmware.Text = "Firmware:";

            this.btnSalir.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.btnSalir.Location = new System.Drawing.Point(404, 281);
            this.btnSalir.Name = "btnSalir";
            this.btnSalir.Size = new System.Drawing.Size(105, 32);
            this.btnSalir.TabIndex = 47;
            this.btnSalir.Text = "SALIR";
            this.btnSalir.UseVisualStyleBackColor = true;
            this.btnSalir.Click += new System.EventHandler(this.btnSalir_Click);

            this.btnEscribir.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.btnEscribir.Location = new System.Drawing.Point(246, 281);
            this.btnEscribir.Name = "btnEscribir";
            this.btnEscribir.Size = new System.Drawing.Size(105, 32);
            this.btnEscribir.TabIndex = 45;
            this.btnEscribir.Text = "Escribir CFG";
            this.btnEscribir.UseVisualStyleBackColor = true;
            this.btnEscribir.Click += new System.EventHandler(this.btnEscribir_Click);

            this.btnLeer.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.btnLeer.Location = new System.Drawing.Point(88, 281);
            this.btnLeer.Name = "btnLeer";
            this.btnLeer.Size = new System.Drawing.Size(105, 32);
            this.btnLeer.TabIndex = 46;
            this.btnLeer.Text = "Leer CFG";
            this.btnLeer.UseVisualStyleBackColor = true;
            this.btnLeer.Click += new System.EventHandler(this.btnLeer_Click);

            this.groupBox1.Controls.Add(this.comboCOMPuertoSerie);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Location = new System.Drawing.Point(372, 151);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(191, 112);
            this.groupBox1.TabIndex = 44;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "PUERTO COM PC";

            this.comboCOMPuertoSerie.FormattingEnabled = true;
            this.comboCOMPuertoSerie.Location = new System.Drawing.Point(88, 33);
            this.comboCOMPuertoSerie.Name = "comboCOMPuertoSerie";
            this.comboCOMPuertoSerie.Size = new System.Drawing.Size(72, 22);
            this.comboCOMPuertoSerie.TabIndex = 19;
            this.comboCOMPuertoSerie.Text = "COM5";
            this.comboCOMPuertoSerie.MouseDown += new System.Windows.Forms.MouseEventHandler(this.comboCOMPuertoSerie_MouseDown);

            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.label1.Location = new System.Drawing.Point(28, 73);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(105, 17);
            this.label1.TabIndex = 33;
            this.label1.Text = "Baud:     19200";

            this.label16.AutoSize = true;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.label16.Location = new System.Drawing.Point(28, 34);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(54, 17);
            this.label16.TabIndex = 33;
            this.label16.Text = "Puerto:";

            this.gbSignal.Controls.Add(this.btnSignal);
            this.gbSignal.Controls.Add(this.lblSignal);
            this.gbSignal.Enabled = false;
            this.gbSignal.Location = new System.Drawing.Point(372, 13);
            this.gbSignal.Name = "gbSignal";
            this.gbSignal.Size = new System.Drawing.Size(191, 129);
            this.gbSignal.TabIndex = 43;
            this.gbSignal.TabStop = false;
            this.gbSignal.Text = "SEÑAL GSM (0..31)";

            this.btnSignal.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSignal.Location = new System.Drawing.Point(54, 86);
            this.btnSignal.Name = "btnSignal";
            this.btnSignal.Size = new System.Drawing.Size(85, 32);
            this.btnSignal.TabIndex = 34;
            this.btnSignal.Text = "INICIAR";
            this.btnSignal.UseVisualStyleBackColor = true;
            this.btnSignal.Click += new System.EventHandler(this.btnSignal_Click);

            this.lblSignal.AutoSize = true;
            this.lblSignal.Font = new System.Drawing.Font("Verdana", 20F);
            this.lblSignal.Location = new System.Drawing.Point(70, 34);
            this.lblSignal.Name = "lblSignal";
            this.lblSignal.Size = new System.Drawing.Size(48, 32);
            this.lblSignal.TabIndex = 33;
            this.lblSignal.Text = " --";
            this.lblSignal.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.gbConfig.Controls.Add(this.cbPort);
            this.gbConfig.Controls.Add(this.cbEquipo);
            this.gbConfig.Controls.Add(this.cbUrl);
            this.gbConfig.Controls.Add(this.cbApn);
            this.gbConfig.Controls.Add(this.txtT0);
            this.gbConfig.Controls.Add(this.txtVentana);
            this.gbConfig.Controls.Add(this.txtBaud);
            this.gbConfig.Controls.Add(this.txtIdent);
            this.gbConfig.Controls.Add(this.lblApn);
            this.gbConfig.Controls.Add(this.lblUrl);
            this.gbConfig.Controls.Add(this.lblPort);
            this.gbConfig.Controls.Add(this.lblIdent);
            this.gbConfig.Controls.Add(this.lblT0);
            this.gbConfig.Controls.Add(this.lblBaud);
            this.gbConfig.Controls.Add(this.lblVent);
            this.gbConfig.Controls.Add(this.lblEquipo);
            this.gbConfig.Enabled = false;
            this.gbConfig.Location = new System.Drawing.Point(19, 13);
            this.gbConfig.Name = "gbConfig";
            this.gbConfig.Size = new System.Drawing.Size(332, 250);
            this.gbConfig.TabIndex = 41;
            this.gbConfig.TabStop = false;
            this.gbConfig.Text = "CFG GENERAL";

            this.cbPort.FormattingEnabled = true;
            this.cbPort.Items.AddRange(new object[] {
            "5665",
            "1001"});
            this.cbPort.Location = new System.Drawing.Point(93, 108);
            this.cbPort.MaxLength = 30;
            this.cbPort.Name = "cbPort";
            this.cbPort.Size = new System.Drawing.Size(106, 22);
            this.cbPort.TabIndex = 39;

            this.cbEquipo.FormattingEnabled = true;
            this.cbEquipo.Items.AddRange(new object[] {
            "Pegasus",
            "TS2621-TR"});
            this.cbEquipo.Location = new System.Drawing.Point(93, 135);
            this.cbEquipo.MaxLength = 30;
            this.cbEquipo.Name = "cbEquipo";
            this.cbEquipo.Size = new System.Drawing.Size(106, 22);
            this.cbEquipo.TabIndex = 39;
            this.cbEquipo.SelectedIndexChanged += new System.EventHandler(this.cbEquipo_SelectedIndexChanged);

            this.cbUrl.FormattingEnabled = true;
            this.cbUrl.Items.AddRange(new object[] {
            "telemetry-server.example",
            "203.0.113.10",
            "203.0.113.11"});
            this.cbUrl.Location = new System.Drawing.Point(93, 81);
            this.cbUrl.MaxLength = 30;
            this.cbUrl.Name = "cbUrl";
            this.cbUrl.Size = new System.Drawing.Size(210, 22);
            this.cbUrl.TabIndex = 39;

            this.cbApn.FormattingEnabled = true;
            this.cbApn.Items.AddRange(new object[] {
            "internet.ctimovil.com.ar",
            "igprs.claro.com.ar",
            "datos.personal.com",
            "gprs.personal.com",
            "wap.gprs.unifon.com.ar",
            "internet.gprs.unifon.com.ar",
            "m2m.movistar",
            "tigo.com.py",
            "claro.com.br",
            "tim.br",
            "gprs.oi.com.br",
            "zap.vivo.com.br",
            "brt.br",
            "gprs.amazoniacelular.com.br",
            "gprs.telemigcelular.com.br",
            "ctbc.br",
            "wap-movil.com.bo",
            "wap.movil.com.bo",
            "internet.tigo.bo",
            "internet.nuevatel.com",
            "bam.clarochile.cl",
            "imovil.entelpcs.cl",
            "web.tmovil.cl",
            "web.colombiamovil.com.co",
            "internet.movistar.com.co",
            "internet.comcel.com.co"});
            this.cbApn.Location = new System.Drawing.Point(93, 53);
            this.cbApn.MaxLength = 30;
            this.cbApn.Name = "cbApn";
            this.cbApn.Size = new System.Drawing.Size(210, 22);
            this.cbApn.TabIndex = 39;

            this.txtT0.Location = new System.Drawing.Point(93, 188);
            this.txtT0.MaxLength = 3;
            this.txtT0.Name = "txtT0";
            this.txtT0.Size = new System.Drawing.Size(106, 22);
            this.txtT0.TabIndex = 35;
            this.txtT0.Text = "15";
            this.txtT0.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;

            this.txtVentana.Location = new System.Drawing.Point(93, 214);
            this.txtVentana.MaxLength = 3;
            this.txtVentana.Name = "txtVentana";
            this.txtVentana.Size = new System.Drawing.Size(106, 22);
            this.txtVentana.TabIndex = 35;
            this.txtVentana.Text = "10";
            this.txtVentana.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;

            this.txtBaud.Location = new System.Drawing.Point(93, 162);
            this.txtBaud.MaxLength = 5;
            this.txtBaud.Name = "txtBaud";
            this.txtBaud.ReadOnly = true;
            this.txtBaud.Size = new System.Drawing.Size(106, 22);
            this.txtBaud.TabIndex = 35;
            this.txtBaud.Text = "0";
            this.txtBaud.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;

            this.txtIdent.Location = new System.Drawing.Point(93, 25);
            this.txtIdent.MaxLength = 20;
            this.txtIdent.Name = "txtIdent";
            this.txtIdent.Size = new System.Drawing.Size(210, 22);
            this.txtIdent.TabIndex = 35;

            this.lblApn.AutoSize = true;
            this.lblApn.Location = new System.Drawing.Point(24, 58);
            this.lblApn.Name = "lblApn";
            this.lblApn.Size = new System.Drawing.Size(37, 14);
            this.lblApn.TabIndex = 33;
            this.lblApn.Text = "APN:";

            this.lblUrl.AutoSize = true;
            this.lblUrl.Location = new System.Drawing.Point(24, 86);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new System.Drawing.Size(54, 14);
            this.lblUrl.TabIndex = 33;
            this.lblUrl.Text = "IP/URL:";

            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(24, 112);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(54, 14);
            this.lblPort.TabIndex = 33;
            this.lblPort.Text = "Puerto:";

            this.lblIdent.AutoSize = true;
            this.lblIdent.Location = new System.Drawing.Point(24, 32);
            this.lblIdent.Name = "lblIdent";
            this.lblIdent.Size = new System.Drawing.Size(46, 14);
            this.lblIdent.TabIndex = 33;
            this.lblIdent.Text = "Ident:";

            this.lblT0.AutoSize = true;
            this.lblT0.Location = new System.Drawing.Point(24, 191);
            this.lblT0.Name = "lblT0";
            this.lblT0.Size = new System.Drawing.Size(51, 14);
            this.lblT0.TabIndex = 33;
            this.lblT0.Text = "Per Tx:";

            this.lblBaud.AutoSize = true;
            this.lblBaud.Location = new System.Drawing.Point(23, 165);
            this.lblBaud.Name = "lblBaud";
            this.lblBaud.Size = new System.Drawing.Size(71, 14);
            this.lblBaud.TabIndex = 33;
            this.lblBaud.Text = "Velocidad:";

            this.lblVent.AutoSize = true;
            this.lblVent.Location = new System.Drawing.Point(24, 217);
            this.lblVent.Name = "lblVent";
            this.lblVent.Size = new System.Drawing.Size(64, 14);
            this.lblVent.TabIndex = 33;
            this.lblVent.Text = "Ventana:";

            this.lblEquipo.AutoSize = true;
            this.lblEquipo.Location = new System.Drawing.Point(24, 138);
            this.lblEquipo.Name = "lblEquipo";
            this.lblEquipo.Size = new System.Drawing.Size(55, 14);
            this.lblEquipo.TabIndex = 33;
            this.lblEquipo.Text = "Equipo:";

            this.tabPage2.Controls.Add(this.gbComandos);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Controls.Add(this.btnG24);
            this.tabPage2.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage2.Location = new System.Drawing.Point(4, 23);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(584, 354);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "   TEST   ";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.tabPage2.Leave += new System.EventHandler(this.tabPage2_Leave);

            this.gbComandos.Controls.Add(this.btTest);
            this.gbComandos.Controls.Add(this.bComando);
            this.gbComandos.Controls.Add(this.tbComando);
            this.gbComandos.Controls.Add(this.tbTerm);
            this.gbComandos.Controls.Add(this.btnCsqQry);
            this.gbComandos.Controls.Add(this.btnCall);
            this.gbComandos.Controls.Add(this.btnSrv);
            this.gbComandos.Controls.Add(this.btnSrvQry);
            this.gbComandos.Controls.Add(this.btnCallQry);
            this.gbComandos.Controls.Add(this.btnRegQry);
            this.gbComandos.Location = new System.Drawing.Point(6, 63);
            this.gbComandos.Name = "gbComandos";
            this.gbComandos.Size = new System.Drawing.Size(569, 273);
            this.gbComandos.TabIndex = 37;
            this.gbComandos.TabStop = false;
            this.gbComandos.Text = " COMANDOS ";

            this.btTest.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btTest.Location = new System.Drawing.Point(465, 178);
            this.btTest.Name = "btTest";
            this.btTest.Size = new System.Drawing.Size(85, 35);
            this.btTest.TabIndex = 38;
            this.btTest.Text = "TEST";
            this.btTest.UseVisualStyleBackColor = true;
            this.btTest.Click += new System.EventHandler(this.btTest_Click);

            this.bComando.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.bComando.Location = new System.Drawing.Point(379, 223);
            this.bComando.Name = "bComando";
            this.bComando.Size = new System.Drawing.Size(80, 35);
            this.bComando.TabIndex = 37;
            this.bComando.Text = "ENVIAR";
            this.bComando.UseVisualStyleBackColor = true;
            this.bComando.Click += new System.EventHandler(this.bComando_Click);

            this.tbComando.Location = new System.Drawing.Point(10, 230);
            this.tbComando.Name = "tbComando";
            this.tbComando.Size = new System.Drawing.Size(363, 22);
            this.tbComando.TabIndex = 36;
            this.tbComando.Text = "AT";

            this.tbTerm.Location = new System.Drawing.Point(10, 21);
            this.tbTerm.Multiline = true;
            this.tbTerm.Name = "tbTerm";
            this.tbTerm.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbTerm.Size = new System.Drawing.Size(363, 186);
            this.tbTerm.TabIndex = 0;
            this.tbTerm.TextChanged += new System.EventHandler(this.tbTerm_TextChanged);

            this.btnCsqQry.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCsqQry.Location = new System.Drawing.Point(379, 55);
            this.btnCsqQry.Name = "btnCsqQry";
            this.btnCsqQry.Size = new System.Drawing.Size(80, 35);
            this.btnCsqQry.TabIndex = 35;
            this.btnCsqQry.Text = "SEÑAL?";
            this.btnCsqQry.UseVisualStyleBackColor = true;
            this.btnCsqQry.Click += new System.EventHandler(this.btnCsqQry_Click);

            this.btnCall.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCall.Location = new System.Drawing.Point(465, 96);
            this.btnCall.Name = "btnCall";
            this.btnCall.Size = new System.Drawing.Size(85, 35);
            this.btnCall.TabIndex = 35;
            this.btnCall.Text = "CON_GWY";
            this.btnCall.UseVisualStyleBackColor = true;
            this.btnCall.Click += new System.EventHandler(this.btnCall_Click);

            this.btnSrv.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSrv.Location = new System.Drawing.Point(465, 137);
            this.btnSrv.Name = "btnSrv";
            this.btnSrv.Size = new System.Drawing.Size(85, 35);
            this.btnSrv.TabIndex = 35;
            this.btnSrv.Text = "CON_SRV";
            this.btnSrv.UseVisualStyleBackColor = true;
            this.btnSrv.Click += new System.EventHandler(this.btnSrv_Click);

            this.btnSrvQry.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSrvQry.Location = new System.Drawing.Point(379, 137);
            this.btnSrvQry.Name = "btnSrvQry";
            this.btnSrvQry.Size = new System.Drawing.Size(80, 35);
            this.btnSrvQry.TabIndex = 35;
            this.btnSrvQry.Text = "SOCKET?";
            this.btnSrvQry.UseVisualStyleBackColor = true;
            this.btnSrvQry.Click += new System.EventHandler(this.btnSrvQry_Click);

            this.btnCallQry.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCallQry.Location = new System.Drawing.Point(379, 96);
            this.btnCallQry.Name = "btnCallQry";
            this.btnCallQry.Size = new System.Drawing.Size(80, 35);
            this.btnCallQry.TabIndex = 35;
            this.btnCallQry.Text = "GWAY?";
            this.btnCallQry.UseVisualStyleBackColor = true;
            this.btnCallQry.Click += new System.EventHandler(this.btnCallQry_Click);

            this.btnRegQry.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRegQry.Location = new System.Drawing.Point(379, 14);
            this.btnRegQry.Name = "btnRegQry";
            this.btnRegQry.Size = new System.Drawing.Size(80, 35);
            this.btnRegQry.TabIndex = 35;
            this.btnRegQry.Text = "REG?";
            this.btnRegQry.UseVisualStyleBackColor = true;
            this.btnRegQry.Click += new System.EventHandler(this.btnRegQry_Click);

            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(144, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(358, 48);
            this.label2.TabIndex = 36;
            this.label2.Text = "Acceso al modem mediante comandos AT\r\nOpción válida los primeros 10seg luego del " +
    "encendido\r\ny luego de Leer CFG";

            this.btnG24.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnG24.Location = new System.Drawing.Point(23, 12);
            this.btnG24.Name = "btnG24";
            this.btnG24.Size = new System.Drawing.Size(85, 35);
            this.btnG24.TabIndex = 35;
            this.btnG24.Text = "INICIAR";
            this.btnG24.UseVisualStyleBackColor = true;
            this.btnG24.Click += new System.EventHandler(this.btnG24_Click);

            this.tmrRx.Interval = 500;

            this.tmrRx.Tick += new System.EventHandler(this.tmrRx_Tick);

            this.tmrTx.Interval = 30;

            this.tmrTx.Tick += new System.EventHandler(this.tmrTx_Tick);



            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(596, 380);
            this.Controls.Add(this.tabControl1);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AS3010 - Modem GSM [V1.0.0]";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbSignal.ResumeLayout(false);
            this.gbSignal.PerformLayout();
            this.gbConfig.ResumeLayout(false);
            this.gbConfig.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.gbComandos.ResumeLayout(false);
            this.gbComandos.PerformLayout();
            this.ResumeLayout(false);
        }

        private void  LiberarRecursos()
        {
            // The closing frame is sent before the port is closed and the container disposed,
			// because btnSalir_Click needs an open port. Application.Exit inside it leads back
			// here, and the Module1.saliendo check is what stops a second run.
			btnSalir_Click(this, System.EventArgs.Empty);
			if (this.serialPort1.IsOpen)
			{
				this.serialPort1.Close();
			}
			// serialPort1 and the timers were created with this container, so disposing it also
			// disposes them.
			if (this.components != null)
			{
				this.components.Dispose();
			}
        }

        /// <summary>
        /// SelectedIndex 1 sets 19200 and index 0 sets 115200. Any other index, including -1 when
        /// nothing is selected, leaves txtBaud unchanged. txtBaud is read-only, so this handler and
        /// btnLeer_Click are the only places that set it.
        /// </summary>
        private void  cbEquipo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (cbEquipo.SelectedIndex == 1)
			{
				this.txtBaud.Text = "19200";
			}
			else if (cbEquipo.SelectedIndex == 0)
			{
				this.txtBaud.Text = "115200";
			}
        }

        /// <summary>
        /// DiscardInBuffer runs first so that the next ReadLine sees only the reply to this line
        /// and not leftover bytes. Any exception closes the port and returns false.
        /// </summary>
        private bool  WriteLineSerialConExceptions(string cadena)
        {
			try
			{
				serialPort1.DiscardInBuffer();
				serialPort1.WriteLine(cadena);
			}
			catch ( System.Exception)
			{
				serialPort1.Close();
				return false;
			}
            return true;
        }

        /// <summary>
        /// There are two ways to get an empty result. A failed or timed-out read closes the port,
        /// while a line that fails MBChequearLRC, or makes it throw, leaves the port open. The
        /// timeout stays set on the port for later reads.
        /// </summary>
        private string  ReadLineSerialConExceptions(int rxTimeout)
        {
            string  linea = null;
			
			try
			{
				serialPort1.ReadTimeout = rxTimeout;
				linea = serialPort1.ReadLine();
			}
			catch ( System.Exception)
			{
				serialPort1.Close();
				return "";
			}
			
			try
			{
				if (Module1.MBChequearLRC(linea) == false)
				{
					return "";
				}
				
				return linea;
			}
			catch ( System.Exception)
			{
				return "";
			}
        }

        private bool  ComprobarPuertoSerie()
        {
            // A port's name can only be changed while it is closed, so a new selection closes the
            // port first and then resets the timeout and the 19200 baud rate.
            if (serialPort1.PortName != comboCOMPuertoSerie.Text)
			{
				if (serialPort1.IsOpen == true)
				{
					
					try
					{
						serialPort1.Close();
					}
					catch ( System.Exception)
					{
					}
				}
				serialPort1.PortName = comboCOMPuertoSerie.Text;
				serialPort1.ReadTimeout = 1500;
				serialPort1.BaudRate = 19200;
			}
			
			// Open failures are swallowed here, and callers learn the outcome only from the IsOpen
			// value this method returns.
			if (serialPort1.IsOpen == false)
			{
				
				try
				{
					serialPort1.Open();
				}
				catch ( System.Exception)
				{
				}
			}
			Module1.bh = 0;
            return serialPort1.IsOpen;
        }

        /// <summary>
        /// The list is rebuilt on every mouse down, before the drop-down opens, so adapters plugged
        /// in since the last click show up.
        /// </summary>
        private void  comboCOMPuertoSerie_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
			string[] puertos = null;
			
			try
			{
				puertos = System.IO.Ports.SerialPort.GetPortNames();
			}
			catch ( System.ComponentModel.Win32Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, "Log 4", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information);
			}
			
			this.comboCOMPuertoSerie.Items.Clear();
			for (int i = 0; i < puertos.Length; i++)
			{
				this.comboCOMPuertoSerie.Items.Add(puertos[i]);
			}
        }

        /// <summary>
        /// Toggles the signal polling, and the button text names the action the next click will
        /// take.
        /// </summary>
        private void  btnSignal_Click(object sender, System.EventArgs e)
        {
            if (this.timer1.Enabled == true)
			{
				this.timer1.Enabled = false;
				this.btnSignal.Text = "INICIAR";
			}
			else
			{
				this.timer1.Enabled = true;
				this.btnSignal.Text = "DETENER";
			}
        }

        // Sends the frame of that function and returns the data of the board's reply of the same
        // function, or null when the port is not open or no valid reply came.
        private string  ConsultarPlaca(byte funcion, string datos)
        {
            string respuesta = null;
			
			if (ComprobarPuertoSerie() == true)
			{
				// The write result is ignored here. A failed write has already closed the port, so
				// the following read fails and returns an empty string.
				WriteLineSerialConExceptions(Module1.MBArmarTrama(funcion, datos));
				respuesta = Module1.MBLeerDatos(ReadLineSerialConExceptions(1500), funcion);
			}
            return respuesta;
        }

        private void  btnLeer_Click(object sender, System.EventArgs e)
        {
            string[] campos = null;
			string datos = ConsultarPlaca(0x81, "");
			
			if (datos != null)
			{
				campos = datos.Split(';');
			}
			// The reply must split into exactly nine fields, for example
			// "ID;apn;host;5665;0;115200;15;10;1.0".
			if ((campos == null) || (campos.Length != 9))
			{
				System.Windows.Forms.MessageBox.Show("La placa no responde.", "Leer CFG", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
			else
			{
				this.txtIdent.Text = campos[0];
				this.cbApn.Text = campos[1];
				this.cbUrl.Text = campos[2];
				this.cbPort.Text = campos[3];
				// Setting SelectedIndex fires cbEquipo_SelectedIndexChanged, which overwrites
				// txtBaud. The next line then replaces that with the board's own value, so these
				// two lines must stay in this order.
				this.cbEquipo.SelectedIndex = int.Parse(campos[4]);
				this.txtBaud.Text = campos[5];
				this.txtT0.Text = campos[6];
				this.txtVentana.Text = campos[7];
				this.lblFirmware.Text = "Firmware: " + campos[8];
				this.gbConfig.Enabled = true;
				this.gbSignal.Enabled = true;
			}
        }

        private void  btnEscribir_Click(object sender, System.EventArgs e)
        {
            // Holds the first eight read fields in the same order, with the equipment sent as its
            // index number (-1 if nothing is selected), for example
            // "ID;apn;host;5665;0;115200;15;10".
            string cadena = txtIdent.Text + ";" + cbApn.Text + ";" + cbUrl.Text + ";" + cbPort.Text + ";" + cbEquipo.SelectedIndex + ";" + txtBaud.Text + ";" + txtT0.Text + ";" + txtVentana.Text;
			
			// Only a null reply is reported, and the contents of a non-null reply are not checked.
			if (ConsultarPlaca(0x82, cadena) == null)
			{
				System.Windows.Forms.MessageBox.Show("La placa no responde.", "Escribir CFG", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
        }

        private void  timer1_Tick(object sender, System.EventArgs e)
        {
            // Runs every 2000 ms while timer1 is on. A null result shows " --", the same text the
            // label starts with.
            string senal = ConsultarPlaca(0x83, "");
			
			if (senal == null)
			{
				senal = " --";
			}
			this.lblSignal.Text = senal;
        }

        private void  btnSalir_Click(object sender, System.EventArgs e)
        {
            string cadena = ":00847C\r\n";
			
			serialPort1.ReadTimeout = 250;
			// Module1.saliendo is set before the loop, so once set here, any later call skips the
			// send-and-exit block.
			if (Module1.saliendo == false)
			{
				Module1.saliendo = true;
				int intentos = 0;
				// Sends the frame at most three times and ignores any reply. The loop stops early
				// if the port cannot be opened, and Exit is called in either case.
				while (ComprobarPuertoSerie() == true)
				{
					WriteLineSerialConExceptions(cadena);
					ReadLineSerialConExceptions(1500);
					intentos = intentos + 1;
					if (intentos >= 3)
					{
						break;
					}
				}
				System.Windows.Forms.Application.Exit();
			}
        }

        private void btnG24_Click(object sender, System.EventArgs e)
        {
            // Closing first makes ComprobarPuertoSerie open the port again before the start frame
            // is written.
            serialPort1.Close();
            ComprobarPuertoSerie();
            // tmrRx reads the port, so it runs only when the frame went out on an open port.
            tmrRx.Enabled = WriteLineSerialConExceptions(":1111111");
            Module1.bc = 1;
            // Clears the terminal so only output after this start appears.
            tbTerm.Clear();
        }

        /// <summary>
        /// Each tick drains every byte waiting on the port. A CR becomes CRLF in the text box, and
        /// every other character, LF included, is appended as it is. Module1.bc is decreased once
        /// per character but never below 0.
        /// </summary>
        private void  tmrRx_Tick(object sender, System.EventArgs e)
        {
            int caracter;
			
			if (serialPort1.BytesToRead != 0)
			{
				do
				{
					caracter = serialPort1.ReadChar();
					
					if (Module1.bc != 0)
					{
						Module1.bc = (byte)(Module1.bc - 1);
					}
					
					if (caracter == '\r')
					{
						tbTerm.AppendText("\r\n");
					}
					else
					{
						tbTerm.Text = tbTerm.Text + (char)caracter;
					}
				} while (serialPort1.BytesToRead != 0);
			}
        }

        /// <summary>
        /// Leaving the tab stops both timers but keeps pendienteTx, so queued text goes out once
        /// EnviarComando next turns tmrTx on.
        /// </summary>
        private void  tabPage2_Leave(object sender, System.EventArgs e)
        {
            tmrTx.Enabled = false;
			tmrRx.Enabled = false;
        }

        // Text that tmrTx still has to write, one character a tick.
        private string pendienteTx = "";

        // Shows the command in tbComando and queues it, with its CR, for tmrTx.
        private void  EnviarComando(string comando)
        {
            tbComando.Text = comando;
			// Appending keeps rapid clicks in order. btTest_Click, for example, queues its two
			// commands back to back.
			pendienteTx = pendienteTx + comando + '\r';
			tmrTx.Enabled = true;
        }

        /// <summary>
        /// Writes one character per 30 ms tick, so "AT\r" takes three ticks. If a write throws, the
        /// port is closed and the character is still removed from the queue.
        /// </summary>
        private void  tmrTx_Tick(object sender, System.EventArgs e)
        {
            if (pendienteTx.Length != 0)
			{
				try
				{
					serialPort1.Write(pendienteTx.Substring(0, 1));
				}
				catch ( System.Exception)
				{
					serialPort1.Close();
				}
				pendienteTx = pendienteTx.Substring(1);
			}
			if (pendienteTx.Length == 0)
			{
				tmrTx.Enabled = false;
			}
        }

        private void  bComando_Click(object sender, System.EventArgs e)
        {
            EnviarComando(tbComando.Text);
        }

        private void  btnRegQry_Click(object sender, System.EventArgs e)
        {
            EnviarComando("AT+CREG?");
        }

        private void  btnCsqQry_Click(object sender, System.EventArgs e)
        {
            EnviarComando("AT+CSQ");
        }

        private void  btnCallQry_Click(object sender, System.EventArgs e)
        {
            EnviarComando("AT+MIPCALL?");
        }

        private void  btnSrvQry_Click(object sender, System.EventArgs e)
        {
            EnviarComando("AT+MIPOPEN?");
        }

        private void  btnCall_Click(object sender, System.EventArgs e)
        {
            // With APN text apn this queues AT+MIPCALL=1,"apn".
            EnviarComando("AT+MIPCALL=1,\"" + cbApn.Text + "\"");
        }

        private void  btnSrv_Click(object sender, System.EventArgs e)
        {
            // With host text host and port 5665 this queues AT+MIPOPEN=1,0,"host",5665,0.
            EnviarComando("AT+MIPOPEN=1,0,\"" + cbUrl.Text + "\"," + cbPort.Text + ",0");
        }

        private void  btTest_Click(object sender, System.EventArgs e)
        {
            // Turns the ident into uppercase hex, so "AB1" gives bytes 41 42 31 and then "414231".
            // Characters outside ASCII become '?' (3F) under Encoding.ASCII.
            string hex = System.BitConverter.ToString(System.Text.Encoding.ASCII.GetBytes(txtIdent.Text)).Replace("-", "");
			
			EnviarComando("AT+MIPSEND=1,\"" + hex + "\"");
			EnviarComando("AT+MIPPUSH=1");
        }

        private void  Form1_Load(object sender, System.EventArgs e)
        {
        }

        private void tbTerm_TextChanged(object sender, EventArgs e)
        {

        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void  Dispose(bool disposing)
        {
            // base.Dispose(true) sits in finally so the base disposal still runs if sending the
            // closing frame throws. The exception itself still propagates.
            if (disposing)
			{
				
				try
				{
					LiberarRecursos();
                }
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
        }
    }
}
