/*
 * Runs two TCP paths to devices. An event listener accepts inbound connections and passes on each
 * received chunk, and a command sender delivers one command at a time to a device endpoint and
 * returns that device's reply. Both run on background threads and report every outcome as a typed
 * notification to a callback in DeviceManager. Those callbacks log through the user interface,
 * forward command replies and errors to the caller of SendTcp, and update TcpReady, which gates
 * SendTcp. Start must therefore run before commands are accepted. Static XOR helpers append and
 * verify a trailing check byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace DeviceManager
{
    class DeviceManager
    {
        /// <summary>
        /// Accepts connections on one endpoint and reads each on its own thread. The owner hears of
        /// outcomes only through the constructor's callback, and any exception thrown by that
        /// callback is printed to debug output rather than propagated.
        /// </summary>
        private class EventListener
        {
            /// <summary>
            /// Describes one listener event: an address, the kind of event, an exception for error
            /// kinds and the received bytes for Message. Parts that do not apply are null.
            /// </summary>
            public class EventNotification
            {
                public IPAddress Address;
                public EventNotificationType Type;
                public Exception Error;
                public byte[] Data;

                public EventNotification(IPAddress address, EventNotificationType type, Exception error, byte[] data)
                {
                    Address = address;
                    Type = type;
                    Error = error;
                    Data = data;
                }
            }

            public enum EventNotificationType
            {
                Startup,
                StartupError,
                Connect,
                Message,
                Error,
                CriticalError,
                Disconnect,
                Shutdown
            }

            public delegate void EventNotifyCallbackDelegate(EventNotification notification);
            private EventNotifyCallbackDelegate _notify_callback;

            private IPEndPoint _ep;

            private Thread _accept_worker;
            /// <summary>
            /// Cleared by Stop. The accept loop and every connection loop test it, so clearing it
            /// ends them within roughly one 500 ms poll or receive timeout.
            /// </summary>
            private bool _run;


            public EventListener(IPEndPoint ep, EventNotifyCallbackDelegate cb)
            {
                _ep = ep;
                _notify_callback = cb;
            }


            /// <summary>
            /// Reflects only the accept thread; connection threads started for accepted sockets are
            /// not counted.
            /// </summary>
            public bool IsRunning { get { return _accept_worker != null && _accept_worker.IsAlive; } }


            /// <summary>
            /// Runs on the accept thread. It binds and starts the listener, reports Startup, then
            /// polls for connections until _run is cleared. The listener is stopped on every exit
            /// path. Any exception escaping the body, including a failed restart, becomes a
            /// CriticalError notification.
            /// </summary>
            private void AcceptProc(object ep)
            {
                try
                {
                    TcpListener lsnr = new TcpListener((IPEndPoint)ep);
                    try
                    {
                        lsnr.Start(0);

                        // The reported address comes from the bound listener, not from the
                        // configured endpoint.
                        try { _notify_callback(new EventNotification(((IPEndPoint)lsnr.LocalEndpoint).Address, EventNotificationType.Startup, null, null)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при запуске слушателя событий: {0}", e1.Message); }

                        while (_run)
                        {
                            // Polling Pending instead of blocking in AcceptSocket lets the loop
                            // recheck _run at least every 500 ms, so Stop can end it.
                            if (lsnr.Pending())
                            {
                                try
                                {
                                    // Each accepted socket gets its own untracked thread running
                                    // EventProc. Stopping the listener does not wait for these
                                    // threads.
                                    Thread evproc = new Thread(EventProc);
                                    evproc.Start(lsnr.AcceptSocket());
                                }
                                catch
                                {
                                    // If accepting or starting the thread fails, the listener is
                                    // stopped and restarted after a 2 s pause. A failure in this
                                    // restart propagates to the outer catch.
                                    lsnr.Stop();
                                    Thread.Sleep(2000);
                                    lsnr.Start(0);
                                }
                            }

                            Thread.Sleep(500);
                        }
                    }
                    finally
                    {
                        lsnr.Stop();
                    }

                    try { _notify_callback(new EventNotification(((IPEndPoint)lsnr.LocalEndpoint).Address, EventNotificationType.Shutdown, null, null)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при остановке слушателя событий: {0}", e1.Message); }
                }
                catch (Exception err)
                {
                    try { _notify_callback(new EventNotification(IPAddress.Any, EventNotificationType.CriticalError, err, null)); } catch { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при критической ошибке слушателя событий: {0}", err.Message); }
                    // This call runs on the accept thread itself, so Stop only clears _run and
                    // returns without waiting.
                    Stop();
                }
            }


            /// <summary>
            /// Reads one accepted connection until the peer closes it, the listener stops, or an
            /// error or a long silence occurs. It emits Connect, then a Message for each chunk, and
            /// Disconnect on an orderly close. Failures become an Error notification carrying the
            /// peer address.
            /// </summary>
            private void EventProc(object so)
            {
                Socket s = null;
                bool continuous = true;
                IPAddress addr = IPAddress.Any;
                try
                {
                    try
                    {
                        s = (Socket)so;
                        addr = ((IPEndPoint)s.RemoteEndPoint).Address;

                        try { _notify_callback(new EventNotification(addr, EventNotificationType.Connect, null, null)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при подключении сокета событий: {0}", e1.Message); }

                        // Short timeouts make Receive return regularly, so the loop can observe
                        // _run and count idle periods.
                        s.ReceiveTimeout = 500;
                        s.SendTimeout = 500;

                        // One buffer, sized to the socket's receive buffer, is reused for every
                        // read.
                        byte[] rb = new byte[s.ReceiveBufferSize];

                        // Counts consecutive timed-out receives; any completed Receive resets it.
                        int recdel = 0;

                        while (_run && continuous)
                        {
                            int rec = 0;

                            try
                            {
                                rec = s.Receive(rb);
                                recdel = 0;

                                // Zero bytes from Receive means the peer closed the connection in
                                // an orderly way.
                                if (rec == 0)
                                {
                                    try { _notify_callback(new EventNotification(addr, EventNotificationType.Disconnect, null, null)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при отключении сокета событий: {0}", e1.Message); }
                                    continuous = false;
                                    s.Close();
                                }
                            }
                            catch (SocketException se)
                            {
                                // Any socket error other than a timeout is rethrown to the outer
                                // catch, reported as Error, and the socket is closed by the
                                // finally block.
                                if (se.SocketErrorCode != SocketError.TimedOut && se.SocketErrorCode != SocketError.WouldBlock) throw se;
                                else
                                {
                                    recdel++;
                                    // With a 500 ms timeout, the twentieth consecutive timeout
                                    // makes recdel 20, which passes the test. That is about 10 s
                                    // of silence, after which the connection is dropped and
                                    // reported as a NetworkDown Error.
                                    if (recdel > 19)
                                    {
                                        recdel = 0;
                                        throw new SocketException((int)SocketError.NetworkDown);
                                    }
                                }
                            }

                            if (rec > 0)
                            {
                                // Take(rec) copies only the bytes just read, so the callback gets
                                // data that the next Receive into the shared buffer cannot
                                // overwrite.
                                try { _notify_callback(new EventNotification(addr, EventNotificationType.Message, null, rb.Take(rec).ToArray())); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при получении события: {0}", e1.Message); }
                            }
                        }
                    }
                    finally
                    {
                        // Runs on every exit path; the socket may already have been closed after a
                        // Disconnect.
                        if (s != null) s.Close();
                    }
                }
                catch (Exception err)
                {
                    try { _notify_callback(new EventNotification(addr, EventNotificationType.Error, err, null)); } catch { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при ошибке сокета событий: {0}", err.Message); }
                }
            }
            

            /// <summary>
            /// _run is set before the thread starts, so the accept loop does not exit on its first
            /// test. A failure to start is reported as StartupError and followed by Stop.
            /// </summary>
            public void Start()
            {
                try
                {
                    _accept_worker = new Thread(AcceptProc);
                    _run = true;
                    _accept_worker.Start(_ep);
                }
                catch (Exception err)
                {
                    try { _notify_callback(new EventNotification(IPAddress.Any, EventNotificationType.StartupError, err, null)); }
                    catch { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при ошибке запуска слушателя событий: {0}", err.Message); }
                    Stop();
                }
            }


            /// <summary>
            /// Polls every 100 ms until the accept thread ends. The wait is skipped when called on
            /// that thread, since it would otherwise wait on itself forever.
            /// </summary>
            public void Stop()
            {
                _run = false;
                while (IsRunning && Thread.CurrentThread != _accept_worker) { Thread.Sleep(100); }
            }
        }


        /// <summary>
        /// Delivers one command at a time over cached per-endpoint TCP connections. Send only hands
        /// the command to a worker thread. The worker connects if needed, sends, reads one reply
        /// and reports it through the callback. While idle, it probes the open connections to
        /// detect ones that have dropped.
        /// </summary>
        internal class TcpSender
        {
            public class TcpNotification
            {
                public IPAddress Address;
                public TcpNotificationType Type;
                public Exception Error;
                public byte[] Data;

                public TcpNotification(IPAddress address, TcpNotificationType type, Exception error, byte[] data)
                {
                    Address = address;
                    Type = type;
                    Error = error;
                    Data = data;
                }
            }

            public enum TcpNotificationType
            {
                Startup,
                StartupError,
                Connect,
                Send,
                Response,
                Error,
                CriticalError,
                Disconnect,
                Shutdown
            }



            /// <summary>
            /// The cached connection for one endpoint. The socket is reused across commands, Busy
            /// marks an exchange in progress, and Response is the receive buffer created together
            /// with the socket.
            /// </summary>
            private class TcpPeerInfo
            {
                public Socket Socket;
                public bool Busy;
                public byte[] Response;

                public IPEndPoint EndPoint;

                public TcpPeerInfo()
                {
                }
            }



            public delegate void TcpNotifyCallbackDelegate(TcpNotification notification);
            private TcpNotifyCallbackDelegate _notify_callback;

            private Thread _sockets_worker;
            private bool _run;

            private int _connect_timeout;
            private int _send_timeout;
            private int _receive_timeout;
            /// <summary>
            /// Single-slot handoff. Send sets it together with _ep and _data, and the worker clears
            /// it once the exchange ends. While it is set, further Send calls are rejected.
            /// </summary>
            private bool _busy;
            private IPEndPoint _ep;
            private byte[] _data;

            /// <summary>
            /// Entries are only ever added, one per distinct endpoint sent to. _lastpeer is a
            /// shortcut to the most recently created entry.
            /// </summary>
            private List<TcpPeerInfo> _peers = new List<TcpPeerInfo>();
            private TcpPeerInfo _lastpeer;


            public TcpSender(int ctimeout, int stimeout, int rtimeout, TcpNotifyCallbackDelegate cb)
            {
                _notify_callback = cb;
                _connect_timeout = ctimeout;
                _send_timeout = stimeout;
                _receive_timeout = rtimeout;
            }


            public bool IsRunning { get { return _sockets_worker != null && _sockets_worker.IsAlive; } }



            /// <summary>
            /// Does not transmit anything itself. It stores the command for the worker, and the
            /// outcome arrives later as Response or Error notifications. If a command is still
            /// pending, it reports a busy Error at once on the calling thread and leaves the
            /// pending command untouched.
            /// </summary>
            public void Send(IPEndPoint ep, byte[] data)
            {
                try
                {
                    if (_busy)
                    {
                        try { _notify_callback(new TcpNotification(ep.Address, TcpNotificationType.Error, new InvalidOperationException("Менеджер команд TCP занят"), null)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при ошибке отправки команды TCP: {0}", e1.Message); }
                    }
                    else
                    {
                        _ep = ep;
                        _data = data;
                        _busy = true;
                    }
                }
                catch (Exception e2)
                {
                    try { _notify_callback(new TcpNotification(ep.Address, TcpNotificationType.Error, e2, null)); } catch { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при внутренней ошибке отправки команды TCP: {0}", e2.Message); }
                    _busy = false;
                }
            }



            /// <summary>
            /// Worker loop. When a command is pending, it resolves or creates the peer for _ep and
            /// runs the exchange, then clears _busy. Otherwise it probes idle connections and
            /// sleeps 50 ms. An exception escaping the loop becomes CriticalError followed by Stop.
            /// </summary>
            private void SocketsWorkerProc()
            {
                try
                {
                    while (_run)
                    {
                        if (_busy)
                        {
                            TcpPeerInfo peer = null;
                            int sent = 0, recd = 0;

                            try
                            {
                                try
                                {
                                    // The last created peer is checked before searching the list,
                                    // which avoids the search when commands keep going to that
                                    // endpoint.
                                    if (_lastpeer != null && _lastpeer.EndPoint != null && _lastpeer.EndPoint.Equals(_ep))
                                    {
                                        peer = _lastpeer;
                                    }
                                    else
                                    {
                                        peer = _peers.Find(p => p.EndPoint.Equals(_ep));
                                    }
                                }
                                catch { }

                                if (peer == null)
                                {
                                    peer = new TcpPeerInfo { EndPoint = _ep };
                                    _lastpeer = peer;
                                    _peers.Add(peer);
                                }

                                // The exchange runs on its own thread, which is joined at once.
                                // The worker therefore blocks until a reply arrives or the
                                // exchange fails, and the exchange's own errors are caught inside
                                // the thread.
                                Thread trd = new Thread(delegate()
                                {
                                    try
                                    {
                                        if (peer.Busy) throw new Exception("Сокет занят");

                                        peer.Busy = true;

                                        // A new socket is made when none exists or the previous
                                        // one is no longer connected. It gets the configured
                                        // timeouts and a fresh receive buffer.
                                        if (peer.Socket == null || !peer.Socket.Connected)
                                        {
                                            peer.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                                            peer.Socket.SendTimeout = _send_timeout;
                                            peer.Socket.ReceiveTimeout = _receive_timeout;

                                            peer.Response = new byte[peer.Socket.ReceiveBufferSize];

                                            IAsyncResult ar = peer.Socket.BeginConnect(_ep, null, null);
                                            // The connect wait is bounded by _connect_timeout
                                            // milliseconds, which DeviceManager sets to 10000.
                                            // When it expires, a TimedOut error is thrown,
                                            // reported as Error, and the socket is closed.
                                            if (!ar.AsyncWaitHandle.WaitOne(_connect_timeout)) throw new SocketException((int)SocketError.TimedOut);
                                            peer.Socket.EndConnect(ar);
                                            try { _notify_callback(new TcpNotification(peer.EndPoint.Address, TcpNotificationType.Connect, null, null)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при подключении нового сокета менеджера команд TCP: {0}", e1.Message); }
                                        }

                                        if (!peer.Socket.Connected) throw new SocketException((int)SocketError.ConnectionAborted);

                                        sent = peer.Socket.Send(_data);
                                        // A single Send call must accept the whole command; a
                                        // shorter count is treated as a failure.
                                        if (sent != _data.Length)
                                        {
                                            throw new Exception("Не удалось отправить все данные");
                                        }

                                        try { _notify_callback(new TcpNotification(peer.EndPoint.Address, TcpNotificationType.Send, null, _data)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при приёме ответа на команду менеджера команд TCP: {0}", e1.Message); }

                                        if (!peer.Socket.Connected) throw new SocketException((int)SocketError.ConnectionAborted);

                                        // Exactly one Receive call, of up to the buffer size,
                                        // waiting at most _receive_timeout. The notification
                                        // carries only the recd bytes that this call returned.
                                        recd = peer.Socket.Receive(peer.Response);

                                        try { _notify_callback(new TcpNotification(peer.EndPoint.Address, TcpNotificationType.Response, null, peer.Response.Take(recd).ToArray())); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при приёме ответа на команду менеджера команд TCP: {0}", e1.Message); }

                                        peer.Busy = false;
                                    }
                                    catch (Exception ei)
                                    {
                                        try { _notify_callback(new TcpNotification(_ep.Address, TcpNotificationType.Error, ei, null)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при ошибке потока отправки команд менеджера команд TCP: {0}", e1.Message); }
                                        // The socket is closed after a failure, and Busy is
                                        // released so the peer can be used for a later command.
                                        if (peer.Socket != null) { peer.Socket.Close(); }
                                        peer.Busy = false;
                                    }
                                });
                                trd.Start();
                                trd.Join();
                            }
                            catch (Exception e1)
                            {
                                try { _notify_callback(new TcpNotification(IPAddress.Any, TcpNotificationType.Error, e1, null)); } catch (Exception e2) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при ошибке обработки массива соединений менеджера команд TCP: {0}", e2.Message); }
                                if (peer.Socket != null) { peer.Socket.Close(); }
                            }

                            // _busy is cleared only after the exchange thread has been joined, so
                            // Send accepts the next command only once this one has finished.
                            _busy = false;
                        }
                        else
                        {
                            // Idle probe. A zero-length send to each connected peer surfaces a
                            // broken connection. On failure, the socket is closed and a
                            // NetworkDown Error is reported with IPAddress.Any.
                            foreach (var peer in _peers)
                            {
                                if (peer.Socket != null && peer.Socket.Connected)
                                {
                                    try
                                    {
                                        peer.Socket.Send(new byte[1], 0, SocketFlags.None);
                                    }
                                    catch
                                    {
                                        peer.Socket.Close();
                                        try { _notify_callback(new TcpNotification(IPAddress.Any, TcpNotificationType.Error, new SocketException((int)SocketError.NetworkDown), null)); } catch (Exception e2) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при ошибке проверки подключений массива соединений менеджера команд TCP: {0}", e2.Message); }
                                    }
                                }
                            }

                            Thread.Sleep(50);
                        }
                    }
                }
                catch (Exception err)
                {
                    try { _notify_callback(new TcpNotification(IPAddress.Any, TcpNotificationType.CriticalError, err, null)); } catch { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при критической ошибке менеджера команд TCP: {0}", err.Message); }
                    // Called on the worker thread, so Stop does not wait on itself but still emits
                    // Shutdown.
                    Stop();
                }
            }



            /// <summary>
            /// The Startup notification is sent from the caller's thread after the worker has
            /// started; DeviceManager sets TcpReady on receiving it.
            /// </summary>
            internal void Start()
            {
                try
                {
                    _sockets_worker = new Thread(SocketsWorkerProc);
                    _run = true;
                    _sockets_worker.Start();

                    try { _notify_callback(new TcpNotification(IPAddress.Any, TcpNotificationType.Startup, null, null)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при запуске менеджера команд TCP: {0}", e1.Message); }
                }
                catch (Exception err)
                {
                    try { _notify_callback(new TcpNotification(IPAddress.Any, TcpNotificationType.StartupError, err, null)); }
                    catch { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при ошибке запуска менеджера команд TCP: {0}", err.Message); }
                    Stop();
                }
            }

            /// <summary>
            /// Shutdown is emitted even when the worker was not running. DeviceManager clears
            /// TcpReady when it receives it.
            /// </summary>
            internal void Stop()
            {
                _run = false;
                while (IsRunning && Thread.CurrentThread != _sockets_worker) { Thread.Sleep(100); }
                try { _notify_callback(new TcpNotification(IPAddress.Any, TcpNotificationType.Shutdown, null, null)); } catch (Exception e1) { System.Diagnostics.Debug.Print("Необработанная ошибка в обработчике уведомления при остановке менеджера команд TCP: {0}", e1.Message); }
            }
        }




        class UdpSender
        {
        }

        /// <summary>
        /// Sink for every log message produced by the listener and sender callbacks.
        /// </summary>
        private IDeviceManagerUserInterface _ui;

        private EventListener _listener;
        private TcpSender _tcp;

        /// <summary>
        /// Recomputed by TcpCallback after each sender notification. It is false until the sender
        /// reports Startup.
        /// </summary>
        public bool TcpReady;
        public byte[] HubAnswerOk = new byte[] { 0, 0, 0, 0, 0x41 };

        private IPEndPoint _current_tcp_ep;
        /// <summary>
        /// The callback from the most recent SendTcp. It receives every later Response and Error
        /// notification until another SendTcp replaces it.
        /// </summary>
        private TcpSender.TcpNotifyCallbackDelegate _current_tcp_callback;

        /// <summary>
        /// Creates both components but starts neither. ep is used only by the listener. The sender
        /// gets 10000 ms each for the connect, send and receive timeouts.
        /// </summary>
        public DeviceManager(IDeviceManagerUserInterface ui, IPEndPoint ep)
        {
            _ui = ui;

            _listener = new EventListener(ep, EventCallback);

            _tcp = new TcpSender(10000, 10000, 10000, TcpCallback);
        }


        #region Общие функции


        /// <summary>
        /// Appends the XOR of all bytes in data. For example, {0x01, 0x02} becomes {0x01, 0x02,
        /// 0x03}. An empty list gains a single 0x00.
        /// </summary>
        public static void AddXorCS(ref List<byte> data)
        {
            int val = 0;

            foreach (byte b in data)
            {
                val = val ^ b;
            }

            data.Add((byte)val);
        }


        /// <summary>
        /// XORs every byte, including the trailing check byte, and accepts the data when the result
        /// is zero. For example, {0x01, 0x02, 0x03} gives 1^2^3 = 0, so it returns true. Null or a
        /// single byte returns false.
        /// </summary>
        public static bool CheckXorCS(byte[] data)
        {
            if (data != null && data.Length > 1)
            {
                byte val = 0;
                foreach (byte b in data)
                {
                    val = (byte)(val ^ b);
                }
                return val == 0;
            }
            else
            {
                return false;
            }
        }


        #endregion




        #region Работа с TCP/IP



        /// <summary>
        /// When TcpReady is false, cb is invoked at once on the calling thread with an Error.
        /// Otherwise, the Response or Error reaches cb later through TcpCallback, from the sender's
        /// threads.
        /// </summary>
        public void SendTcp(IPEndPoint ep, byte[] data, TcpSender.TcpNotifyCallbackDelegate cb)
        {
            if (TcpReady)
            {
                _current_tcp_ep = ep;
                _current_tcp_callback = cb;

                _tcp.Send(ep, data);
            }
            else
            {
                cb.Invoke(new TcpSender.TcpNotification(ep.Address, TcpSender.TcpNotificationType.Error, new Exception("Менеджер команд TCP не готов"), null));
            }
        }



        #endregion




        #region Контроль состояния



        /// <summary>
        /// Logs each listener notification. Message data is logged only when NotifyEvents is set,
        /// formatted as space-separated hex, so {0x01, 0xAB} becomes "01 AB". An unknown type
        /// throws inside the try block and its message is logged.
        /// </summary>
        private void EventCallback(EventListener.EventNotification n)
        {
            try
            {
                switch (n.Type)
                {
                    case EventListener.EventNotificationType.Startup: _ui.Log(string.Format("Слушатель событий на адресе {0} запущен", n.Address), true); break;
                    case EventListener.EventNotificationType.StartupError: _ui.Log(string.Format("Критическая ошибка при запуске слушателя событий: {0}", n.Error.Message)); break;
                    case EventListener.EventNotificationType.Connect: _ui.Log(string.Format("Подключение сокета событий с адреса {0}", n.Address), true); break;
                    case EventListener.EventNotificationType.Disconnect: _ui.Log(string.Format("Отключение сокета событий с адреса {0}", n.Address), true); break;
                    case EventListener.EventNotificationType.Message: if (NotifyEvents) _ui.Log(string.Format("Событие с адреса {0}: {1}", n.Address, BitConverter.ToString(n.Data).Replace('-', ' ')), true); break;
                    case EventListener.EventNotificationType.Error: _ui.Log(string.Format("Ошибка обработки событий с адреса {0}: {1}", n.Address, n.Error.Message)); break;
                    case EventListener.EventNotificationType.CriticalError: _ui.Log(string.Format("Критическая ошибка слушателя событий: {0}", n.Error.Message)); break;
                    case EventListener.EventNotificationType.Shutdown: _ui.Log(string.Format("Слушатель событий на адресе {0} остановлен", n.Address), true); break;
                    default: throw new Exception(string.Format("Неизвестный тип уведомления о событии с адреса {0}", n.Address));
                }
            }
            catch (Exception err)
            {
                _ui.Log(err.Message);
            }
        }


        /// <summary>
        /// Logs each sender notification and forwards Response and Error to the callback of the
        /// latest SendTcp. An exception from that callback is caught here and logged.
        /// </summary>
        private void TcpCallback(TcpSender.TcpNotification n)
        {
            try
            {
                switch (n.Type)
                {
                    case TcpSender.TcpNotificationType.Startup: _ui.Log(string.Format("Менеджер команд TCP запущен")); break;
                    case TcpSender.TcpNotificationType.StartupError: _ui.Log(string.Format("Критическая ошибка при запуске менеджера команд TCP: {0}", n.Error.Message)); break;
                    case TcpSender.TcpNotificationType.Connect: _ui.Log(string.Format("Подключение сокета команд TCP к адресу {0}", n.Address)); break;
                    case TcpSender.TcpNotificationType.Disconnect: _ui.Log(string.Format("Отключение сокета команд TCP от адреса {0}", n.Address)); break;
                    case TcpSender.TcpNotificationType.Send: _ui.Log(string.Format("Команда TCP на адрес {0}: {1}", n.Address, BitConverter.ToString(n.Data).Replace('-', ' '))); break;
                    case TcpSender.TcpNotificationType.Response: _ui.Log(string.Format("Ответ на команду TCP от адреса {0}: {1}", n.Address, BitConverter.ToString(n.Data).Replace('-', ' '))); _current_tcp_callback.Invoke(n); break;
                    case TcpSender.TcpNotificationType.Error: _ui.Log(string.Format("Ошибка обработки команд TCP на адрес {0}: {1}", n.Address, n.Error.Message)); _current_tcp_callback.Invoke(n); break;
                    case TcpSender.TcpNotificationType.CriticalError: _ui.Log(string.Format("Критическая ошибка менеджера команд TCP: {0}", n.Error.Message)); break;
                    case TcpSender.TcpNotificationType.Shutdown: _ui.Log(string.Format("Менеджер команд TCP остановлен")); break;
                    default: throw new Exception(string.Format("Неизвестный тип уведомления менеджера команд TCP"));
                }

                // Every other notification type sets TcpReady to true, StartupError included; a
                // following Shutdown from Stop clears it.
                TcpReady = n.Type != TcpSender.TcpNotificationType.Shutdown && n.Type != TcpSender.TcpNotificationType.CriticalError;
            }
            catch (Exception err)
            {
                TcpReady = n.Type != TcpSender.TcpNotificationType.Shutdown && n.Type != TcpSender.TcpNotificationType.CriticalError;
                _ui.Log(err.Message);
            }
        }

        private bool _notify_events;
        /// <summary>
        /// Controls only whether listener Message notifications are logged.
        /// </summary>
        public bool NotifyEvents
        {
            get { return _notify_events; }
            set { _notify_events = value; }
        }

        #endregion







        #region Методы запуска и остановки



        /// <summary>
        /// Starts the listener first, then the sender. TcpReady becomes true when the sender
        /// reports Startup.
        /// </summary>
        public void Start()
        {
            _listener.Start();
            _tcp.Start();
        }

        /// <summary>
        /// Each Stop waits for its own worker thread; the listener's connection threads are not
        /// waited for.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
            _tcp.Stop();
        }


        #endregion
    }
}
