/*
 * Runs a DeviceManager from this window. Start builds the manager from the listener address and
 * port fields, copies the checkbox into NotifyEvents and starts it. Stop, and closing the form,
 * stop it. Send parses the command box as hex bytes, appends a XOR checksum and passes the frame
 * to SendTcp for the hub endpoint; SendCallback then logs whether the hub's reply matched
 * HubAnswerOk. Stop and Send are enabled only after Start succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace DeviceManager
{
    partial class MainForm : Form, IDeviceManagerUserInterface
    {
        private DeviceManager _manager;

        public MainForm()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Called from another thread, this re-posts itself through BeginInvoke with invoke false,
        /// so the posted call appends directly on the UI thread. The caller does not wait for the
        /// text to appear.
        /// </summary>
        public void Log(string message, bool invoke = true)
        {
            if (invoke && InvokeRequired)
            {
                BeginInvoke(new Action(() => Log(message, false)));
                return;
            }

            txtLog.AppendText(message + Environment.NewLine);
        }


        private void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                // A parse failure or a throwing Start jumps to the catch, which logs the message
                // and leaves the buttons unchanged.
                _manager = new DeviceManager(this, new IPEndPoint(IPAddress.Parse(txtListenAddress.Text), int.Parse(txtListenPort.Text)));
                _manager.NotifyEvents = chkShowEvents.Checked;
                _manager.Start();

                btnStart.Enabled = false;
                btnStop.Enabled = true;
                btnSend.Enabled = true;
            }
            catch (Exception err)
            {
                Log(err.Message);
            }
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            _manager.Stop();

            btnStart.Enabled = true;
            btnStop.Enabled = false;
            btnSend.Enabled = false;
        }

        private void chkShowEvents_CheckedChanged(object sender, EventArgs e)
        {
            if (_manager != null) _manager.NotifyEvents = chkShowEvents.Checked;
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                List<byte> data = new List<byte>();
                foreach (string b in txtCommand.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Each space-separated token is read as one base-16 byte, so "01 A0 FF" gives
                    // 0x01, 0xA0, 0xFF. A token such as "1FF" or "zz" throws and is logged by the
                    // catch.
                    data.Add(Convert.ToByte(b, 16));
                }
                if (data.Count == 0) throw new Exception("Команда не задана");

                // Appends the checksum in place, so "01 A0 FF" is sent as 01 A0 FF 5E.
                DeviceManager.AddXorCS(ref data);

                _manager.SendTcp(new IPEndPoint(IPAddress.Parse(txtHubAddress.Text), int.Parse(txtHubPort.Text)), data.ToArray(), SendCallback);
            }
            catch (Exception err)
            {
                Log(err.Message);
            }
        }

        private void SendCallback(DeviceManager.TcpSender.TcpNotification n)
        {
            // Only hub responses are reported here; other notification types are not logged by
            // this callback.
            if (n.Type == DeviceManager.TcpSender.TcpNotificationType.Response)
            {
                Log(n.Data.SequenceEqual(_manager.HubAnswerOk) ? "Хаб подтвердил команду" : "Хаб не подтвердил команду");
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The manager is still null if Start was never clicked.
            if (_manager != null) _manager.Stop();
        }
    }
}
