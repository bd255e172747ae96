/*
 * Tests DeviceManager and MainForm over real loopback sockets. LogUi collects log lines under a
 * lock, because the manager may log from its own threads. Wait polls a condition and pumps the
 * message loop, so that MainForm.Log calls posted by BeginInvoke reach txtLog. The window tests
 * drive the form through PerformClick and read the outcome from the log text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DeviceManager.Tests
{
    public class DeviceManagerTests
    {
        class LogUi : IDeviceManagerUserInterface
        {
            public readonly List<string> Lines = new List<string>();

            /// <summary>
            /// Ignores invoke and records at once, so Has sees a line as soon as Log returns.
            /// </summary>
            public void Log(string message, bool invoke = true)
            {
                lock (Lines) Lines.Add(message);
            }

            public bool Has(string text)
            {
                lock (Lines) return Lines.Any(l => l.Contains(text));
            }
        }

        static int FreePort()
        {
            // Port 0 makes the OS pick a free port. Stopping the listener releases it, so the port
            // is free only until another socket takes it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Polls every 50 ms, 5000 ms by default. It checks done once more after the loop, so a
        /// condition that turns true right at the deadline still passes.
        /// </summary>
        static bool Wait(Func<bool> done, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return done();
        }

        [Fact]
        public void EventsAreLoggedInHexOnlyWhileNotifyEventsIsOn()
        {
            LogUi ui = new LogUi();
            int port = FreePort();
            DeviceManager manager = new DeviceManager(ui, new IPEndPoint(IPAddress.Loopback, port));
            manager.NotifyEvents = true;
            manager.Start();
            try
            {
                using (TcpClient device = new TcpClient())
                {
                    device.Connect(IPAddress.Loopback, port);
                    Assert.True(Wait(() => ui.Has("Подключение сокета событий с адреса 127.0.0.1")));

                    // Expects the three bytes to be logged as space-separated hex pairs: "01 A0
                    // FF".
                    device.GetStream().Write(new byte[] { 0x01, 0xA0, 0xFF }, 0, 3);
                    Assert.True(Wait(() => ui.Has("Событие с адреса 127.0.0.1: 01 A0 FF")));

                    manager.NotifyEvents = false;
                    device.GetStream().Write(new byte[] { 0x02 }, 0, 1);
                    // The pause gives the manager time to read byte 0x02 before the socket closes.
                    // The later check for ": 02" then shows that the event was suppressed, not
                    // just unread.
                    Thread.Sleep(1500);
                }
                Assert.True(Wait(() => ui.Has("Отключение сокета событий с адреса 127.0.0.1")));
                Assert.False(ui.Has(": 02"));
                Assert.False(ui.Has("Ошибка"));
            }
            finally
            {
                manager.Stop();
            }
        }

        [Fact]
        public void WindowStartsAndStopsTheManager()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                // The default listener port 5000 may be in use, so a fresh port is taken before
                // Start.
                form.txtListenPort.Text = FreePort().ToString();

                form.btnStart.PerformClick();
                Assert.True(Wait(() => form.txtLog.Text.Contains("Слушатель событий на адресе 127.0.0.1 запущен")));
                Assert.Contains("Менеджер команд TCP запущен", form.txtLog.Text);

                form.btnStop.PerformClick();
                Assert.True(Wait(() => form.txtLog.Text.Contains("Слушатель событий на адресе 127.0.0.1 остановлен")));
                Assert.Contains("Менеджер команд TCP остановлен", form.txtLog.Text);
            }
        }

        static int Count(MainForm form, string text)
        {
            return form.txtLog.Lines.Count(l => l.Contains(text));
        }

        [Fact]
        public void WindowSendsCommandWithChecksumAndLogsHubAcknowledgement()
        {
            TcpListener hub = new TcpListener(IPAddress.Loopback, 0);
            hub.Start();
            List<byte[]> received = new List<byte[]>();
            // Fake hub: it accepts a single connection, records each chunk it receives and answers
            // 0,0,0,0,0x41 after a 1 s delay. The delay keeps the first command pending when the
            // second click comes. The thread is a background thread, so it does not keep the test
            // process alive.
            Thread device = new Thread(() =>
            {
                using (Socket s = hub.AcceptSocket())
                {
                    byte[] buf = new byte[100];
                    int n;
                    while ((n = s.Receive(buf)) > 0)
                    {
                        lock (received) received.Add(buf.Take(n).ToArray());
                        Thread.Sleep(1000);
                        s.Send(new byte[] { 0, 0, 0, 0, 0x41 });
                    }
                }
            });
            device.IsBackground = true;
            device.Start();

            using (MainForm form = new MainForm())
            {
                form.Show();
                form.txtListenPort.Text = FreePort().ToString();
                string hubPort = ((IPEndPoint)hub.LocalEndpoint).Port.ToString();
                form.txtHubPort.Text = hubPort;
                form.txtCommand.Text = "01 A0 FF";

                form.btnStart.PerformClick();
                form.btnSend.PerformClick();

                // Вторая команда, пока хаб ещё не ответил на первую, отклоняется и не рвёт обмен
                Assert.True(Wait(() => { lock (received) return received.Count == 1; }, 20000), form.txtLog.Text);
                // This click lands inside the hub's 1 s delay, so the manager must log that it is
                // busy, and only one acknowledgement may follow.
                form.btnSend.PerformClick();
                Assert.True(Wait(() => Count(form, "Хаб подтвердил команду") == 1), form.txtLog.Text);
                Assert.Contains("Менеджер команд TCP занят", form.txtLog.Text);

                // После ошибки на другом адресе команда хабу идёт по уже открытому соединению
                Thread.Sleep(300);
                // Nothing listens on this fresh port, so the send fails; the test expects the
                // error text on two log lines.
                form.txtHubPort.Text = FreePort().ToString();
                form.btnSend.PerformClick();
                Assert.True(Wait(() => Count(form, "Ошибка обработки команд TCP") == 2), form.txtLog.Text);
                Thread.Sleep(300);
                form.txtHubPort.Text = hubPort;
                // The hub accepts only once, so a second recorded frame shows that this command
                // went over the connection that was already open.
                form.btnSend.PerformClick();
                Assert.True(Wait(() => Count(form, "Хаб подтвердил команду") == 2), form.txtLog.Text);
                form.Close();
            }
            // 0x01 ^ 0xA0 = 0xA1, and 0xA1 ^ 0xFF = 0x5E, so the frame XORs to zero.
            Assert.Equal(new byte[] { 0x01, 0xA0, 0xFF, 0x5E }, received[0]);
            Assert.Equal(2, received.Count);
            hub.Stop();
        }

        [Fact]
        public void SendTcpBeforeStartReportsManagerNotReady()
        {
            DeviceManager manager = new DeviceManager(new LogUi(), new IPEndPoint(IPAddress.Loopback, FreePort()));
            Exception error = null;

            // The manager was never started. The error arrives through the callback before SendTcp
            // returns, since the assert below does not wait.
            manager.SendTcp(new IPEndPoint(IPAddress.Loopback, FreePort()), new byte[] { 1, 1 }, n => error = n.Error);

            Assert.Equal("Менеджер команд TCP не готов", error.Message);
        }

        [Fact]
        public void XorChecksumHoldsOnlyForUnchangedFrames()
        {
            List<byte> frame = new List<byte> { 0x01, 0xA0, 0xFF };
            DeviceManager.AddXorCS(ref frame);

            Assert.True(DeviceManager.CheckXorCS(frame.ToArray()));
            // Flipping one bit in a middle byte makes the XOR of the frame nonzero.
            frame[1] ^= 0x10;
            Assert.False(DeviceManager.CheckXorCS(frame.ToArray()));
            // A lone zero byte XORs to zero, yet it must be rejected.
            Assert.False(DeviceManager.CheckXorCS(new byte[] { 0 }));
        }
    }
}
