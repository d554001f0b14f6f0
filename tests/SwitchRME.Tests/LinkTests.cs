/*
 * Runs Double and SerialLink over real connections. Loopback TCP listeners and clients play the
 * software, the modems and the far end, and pseudo-terminals driven by Python scripts play the
 * serial modem lines. The Double tests check which modem link carries a software connection and
 * that closing one side ends the other. The serial test dials, sends, hangs up, times out and
 * fails through a single SerialLink, and between steps it replaces the configuration with DeInit,
 * StfCfg and Init, in that order. Each test disposes its links and stops its listeners in finally,
 * so a failed assert still frees the ports.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SwitchRME.Link;
using Xunit;

namespace SwitchRME.Tests
{
    public class LinkTests : WorkDirTest
    {
        [Fact]
        public void Double_FallsOverFromADeadBasicClientToTheReserveClient_AndUsesTheBasicOnceItIsUp()
        {
            // basicPort is chosen now but only listened on from the second connection, so the
            // basic client's first connect is refused.
            int softPort = Net.FreePort(), basicPort = Net.FreePort();
            TcpListener basicPeer = new TcpListener(IPAddress.Loopback, basicPort);
            // Port 0 makes the reserve listen at once, on a port the system picks.
            TcpListener reservePeer = new TcpListener(IPAddress.Loopback, 0);
            reservePeer.Start();
            Double doubleLink = new Double();
            doubleLink.SoftLink = new EthernetLink(Net.Eth("Server", softPort));
            doubleLink.ModemBLink = new EthernetLink(Net.Eth("Client", basicPort));
            doubleLink.ModemRLink = new EthernetLink(Net.Eth("Client", ((IPEndPoint)reservePeer.LocalEndpoint).Port));
            doubleLink.Start();
            try
            {
                // The basic's far end is down for the first software connection, then up for the next two.
                for (int connection = 1; connection <= 3; connection++)
                {
                    if (connection == 2) basicPeer.Start();
                    using (TcpClient software = Net.Connect(softPort))
                    using (TcpClient modem = Net.Accept(connection == 1 ? reservePeer : basicPeer))
                    {
                        // Data is written only after the soft link's ReceiveCfg reports Event.
                        Ui.WaitFor(() => doubleLink.SoftLink.ReceiveCfg == Link.Link.ReceiveVariant.Event);
                        Net.Write(software, Encoding.ASCII.GetBytes("up"));
                        Assert.Equal("up", Encoding.ASCII.GetString(Net.Read(modem, 2)));
                        Net.Write(modem, Encoding.ASCII.GetBytes("down"));
                        Assert.Equal("down", Encoding.ASCII.GetString(Net.Read(software, 4)));
                        // Closing the software end makes the link close the modem connection,
                        // which the next assert sees as a zero-byte read.
                        software.Close();
                        Assert.True(Net.Closed(modem));
                    }
                }
            }
            finally
            {
                doubleLink.Dispose();
                reservePeer.Stop();
                basicPeer.Stop();
            }
        }

        [Fact]
        public void Double_WithServerModems_DropsTheSoftwareWhenNoModemIsIn_ElseUsesTheReserve()
        {
            int softPort = Net.FreePort(), reservePort = Net.FreePort();
            Double doubleLink = new Double();
            EthernetConfig soft = Net.Eth("Server", softPort);
            // With no host given, the software port listens on every address.
            soft.tcpipConfig.host = "";
            doubleLink.SoftLink = new EthernetLink(soft);
            // Nothing ever connects to this port, so only the reserve can be in.
            doubleLink.ModemBLink = new EthernetLink(Net.Eth("Server", Net.FreePort()));
            doubleLink.ModemRLink = new EthernetLink(Net.Eth("Server", reservePort));
            doubleLink.Start();
            try
            {
                using (TcpClient software = Net.Connect(softPort))
                {
                    // With no modem connected, the link closes the software connection.
                    Assert.True(Net.Closed(software));
                }
                using (TcpClient reserve = Net.Connect(reservePort))
                {
                    // The software connects only after the reserve link reports that it is
                    // connected; otherwise it would be dropped as above.
                    Ui.WaitFor(() => doubleLink.ModemRLink.IsConnected);
                    using (TcpClient software = Net.Connect(softPort))
                    {
                        Net.Write(software, Encoding.ASCII.GetBytes("up"));
                        Assert.Equal("up", Encoding.ASCII.GetString(Net.Read(reserve, 2)));
                        Net.Write(software, Encoding.ASCII.GetBytes("unread"));
                        // The bytes are waited for, so they are sitting unread in the reserve's
                        // receive buffer when it closes.
                        Ui.WaitFor(() => reserve.Available > 0);
                    }
                    // A modem that closes with bytes unread resets its connection, and is then no longer used.
                    reserve.Client.Close();
                    using (TcpClient software = Net.Connect(softPort))
                    {
                        // The reserve is now out too, so the software is dropped again.
                        Assert.True(Net.Closed(software));
                    }
                }
            }
            finally
            {
                doubleLink.Dispose();
            }
        }

        private static string StubsDirectory()
        {
            // Walks up from the test binaries' directory to the first ancestor that holds
            // stubs/modem.py.
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "stubs", "modem.py"))) return Path.Combine(dir.FullName, "stubs");
            }
            throw new DirectoryNotFoundException("stubs");
        }

        private static bool Dial(SerialLink link)
        {
            using (ManualResetEvent connected = new ManualResetEvent(false))
            {
                // Subscribed before Connect, so an event raised straight away is not missed.
                EventHandler<EventArgs> handler = (s, e) => connected.Set();
                link.ConnectedEventHandler += handler;
                link.Connect();
                // The event also comes after a failed dial, so IsConnected tells the two outcomes
                // apart.
                Assert.True(connected.WaitOne(20000), "no ConnectedEventHandler");
                // Removed so that a later dial cannot set this disposed event.
                link.ConnectedEventHandler -= handler;
                return link.IsConnected;
            }
        }

        /// <summary>
        /// A line whose modem gives these replies to the first commands, then hangs up at the next one.
        /// </summary>
        private static string DyingLine(string name, params string[] replies)
        {
            string path = Path.Combine(Environment.CurrentDirectory, name);
            // The script opens a pseudo-terminal in raw mode and links its slave's name at path.
            // It answers each of the first reads with one reply between CR LF, then waits for one
            // more read and exits, which closes the line.
            string script = "import os,pty,sys,tty; m,s=pty.openpty(); tty.setraw(s); os.symlink(os.ttyname(s),sys.argv[1]); "
                + "[(os.read(m,64), os.write(m,b'\\r\\n'+r.encode()+b'\\r\\n')) for r in sys.argv[2:]]; os.read(m,64)";
            // The replies become separate arguments joined by spaces, so a reply cannot itself
            // contain a space.
            Process.Start(new ProcessStartInfo("python3", "-c \"" + script + "\" \"" + path + "\" " + string.Join(" ", replies)) { UseShellExecute = false });
            // The symlink appears only once the script has opened the terminal.
            Ui.WaitFor(() => File.Exists(path));
            return path;
        }

        [Fact]
        public void SerialLink_DialsThroughTheModem_SendsAndHangsUp_AndReportsAFailedDial()
        {
            // Needs stubs/libptyioctl.so preloaded, as the README's test command does.
            string line = Path.Combine(Environment.CurrentDirectory, "modem0");
            Process modem = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(StubsDirectory(), "modem.py") + "\" \"" + line + "\"") { UseShellExecute = false });
            TcpListener remote = new TcpListener(IPAddress.Loopback, 0);
            remote.Start();
            try
            {
                Ui.WaitFor(() => File.Exists(line));
                STFConfig config = new STFConfig();
                // This line's modem answers ATH1 and hangs up, so the dial fails after the port is open.
                config.serialConfig.port = DyingLine("modem1", "OK");
                config.serialConfig.baudrate = 9600;
                config.serialConfig.dataBits = 8;
                config.serialConfig.stopBits = 1;
                config.serialConfig.handshake = 2;
                // The number dialled is the port of the remote listener, which the test later
                // accepts from.
                config.phoneNumber = ((IPEndPoint)remote.LocalEndpoint).Port.ToString();
                config.tonalPulse = 'T';
                config.noDataTimeout = 60000;
                using (SerialLink link = new SerialLink(config))
                {
                    link.Init();
                    Assert.False(Dial(link));

                    // This line is served by the modem.py stub; DeInit comes before StfCfg is
                    // replaced and Init after, as in every step below.
                    config.serialConfig.port = line;
                    link.DeInit();
                    link.StfCfg = config;
                    link.Init();
                    Assert.True(Dial(link), "not connected: is stubs/libptyioctl.so preloaded?");
                    using (TcpClient far = Net.Accept(remote))
                    {
                        // Bytes sent on the link reach the accepted far end.
                        link.Send(Encoding.ASCII.GetBytes("to modem"));
                        Assert.Equal("to modem", Encoding.ASCII.GetString(Net.Read(far, 8)));
                        link.Disconnect();
                        Assert.False(link.IsConnected);
                        Assert.True(Net.Closed(far));
                    }

                    // Nothing listens on a free port, so this dial fails.
                    config.phoneNumber = Net.FreePort().ToString();
                    link.DeInit();
                    link.StfCfg = config;
                    link.Init();
                    Assert.False(Dial(link));

                    // With no data sent for noDataTimeout ms the link hangs up by itself.
                    config.phoneNumber = ((IPEndPoint)remote.LocalEndpoint).Port.ToString();
                    // 500 ms without data is short enough for the hang-up to come within the
                    // test's waits.
                    config.noDataTimeout = 500;
                    link.DeInit();
                    link.StfCfg = config;
                    link.Init();
                    Assert.True(Dial(link));
                    using (TcpClient far = Net.Accept(remote))
                    {
                        // The far end is closed by the timeout without anything being sent.
                        Assert.True(Net.Closed(far));
                        // IsConnected may clear only after the far end sees the close, so it is
                        // waited for.
                        Ui.WaitFor(() => !link.IsConnected);
                    }

                    // A line that fails during the hang-up is still closed.
                    config.serialConfig.port = DyingLine("modem2", "OK", "CONNECT");
                    config.noDataTimeout = 60000;
                    link.DeInit();
                    link.StfCfg = config;
                    link.Init();
                    Assert.True(Dial(link));
                    link.Disconnect();
                    Assert.False(link.IsConnected);
                }
            }
            finally
            {
                remote.Stop();
                // Killed and waited for even when an assert has failed.
                modem.Kill();
                modem.WaitForExit();
            }
        }
    }
}
