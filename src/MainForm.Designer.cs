namespace DeviceManager
{
    partial class MainForm
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемые ресурсы должны быть удалены; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblListenAddress = new System.Windows.Forms.Label();
            this.txtListenAddress = new System.Windows.Forms.TextBox();
            this.lblListenPort = new System.Windows.Forms.Label();
            this.txtListenPort = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.chkShowEvents = new System.Windows.Forms.CheckBox();
            this.lblHubAddress = new System.Windows.Forms.Label();
            this.txtHubAddress = new System.Windows.Forms.TextBox();
            this.lblHubPort = new System.Windows.Forms.Label();
            this.txtHubPort = new System.Windows.Forms.TextBox();
            this.lblCommand = new System.Windows.Forms.Label();
            this.txtCommand = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblListenAddress
            // 
            this.lblListenAddress.AutoSize = true;
            this.lblListenAddress.Location = new System.Drawing.Point(12, 15);
            this.lblListenAddress.Name = "lblListenAddress";
            this.lblListenAddress.Size = new System.Drawing.Size(112, 13);
            this.lblListenAddress.TabIndex = 0;
            this.lblListenAddress.Text = "Слушатель событий:";
            // 
            // txtListenAddress
            // 
            this.txtListenAddress.Location = new System.Drawing.Point(130, 12);
            this.txtListenAddress.Name = "txtListenAddress";
            this.txtListenAddress.Size = new System.Drawing.Size(100, 20);
            this.txtListenAddress.TabIndex = 1;
            this.txtListenAddress.Text = "127.0.0.1";
            // 
            // lblListenPort
            // 
            this.lblListenPort.AutoSize = true;
            this.lblListenPort.Location = new System.Drawing.Point(236, 15);
            this.lblListenPort.Name = "lblListenPort";
            this.lblListenPort.Size = new System.Drawing.Size(35, 13);
            this.lblListenPort.TabIndex = 2;
            this.lblListenPort.Text = "Порт:";
            // 
            // txtListenPort
            // 
            this.txtListenPort.Location = new System.Drawing.Point(277, 12);
            this.txtListenPort.Name = "txtListenPort";
            this.txtListenPort.Size = new System.Drawing.Size(60, 20);
            this.txtListenPort.TabIndex = 3;
            this.txtListenPort.Text = "5000";
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(343, 10);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(85, 23);
            this.btnStart.TabIndex = 4;
            this.btnStart.Text = "Запустить";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnStop
            // 
            this.btnStop.Enabled = false;
            this.btnStop.Location = new System.Drawing.Point(434, 10);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(85, 23);
            this.btnStop.TabIndex = 5;
            this.btnStop.Text = "Остановить";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // chkShowEvents
            // 
            this.chkShowEvents.AutoSize = true;
            this.chkShowEvents.Location = new System.Drawing.Point(525, 14);
            this.chkShowEvents.Name = "chkShowEvents";
            this.chkShowEvents.Size = new System.Drawing.Size(135, 17);
            this.chkShowEvents.TabIndex = 6;
            this.chkShowEvents.Text = "Показывать события";
            this.chkShowEvents.UseVisualStyleBackColor = true;
            this.chkShowEvents.CheckedChanged += new System.EventHandler(this.chkShowEvents_CheckedChanged);
            // 
            // lblHubAddress
            // 
            this.lblHubAddress.AutoSize = true;
            this.lblHubAddress.Location = new System.Drawing.Point(12, 44);
            this.lblHubAddress.Name = "lblHubAddress";
            this.lblHubAddress.Size = new System.Drawing.Size(33, 13);
            this.lblHubAddress.TabIndex = 7;
            this.lblHubAddress.Text = "Хаб:";
            // 
            // txtHubAddress
            // 
            this.txtHubAddress.Location = new System.Drawing.Point(130, 41);
            this.txtHubAddress.Name = "txtHubAddress";
            this.txtHubAddress.Size = new System.Drawing.Size(100, 20);
            this.txtHubAddress.TabIndex = 8;
            this.txtHubAddress.Text = "127.0.0.1";
            // 
            // lblHubPort
            // 
            this.lblHubPort.AutoSize = true;
            this.lblHubPort.Location = new System.Drawing.Point(236, 44);
            this.lblHubPort.Name = "lblHubPort";
            this.lblHubPort.Size = new System.Drawing.Size(35, 13);
            this.lblHubPort.TabIndex = 9;
            this.lblHubPort.Text = "Порт:";
            // 
            // txtHubPort
            // 
            this.txtHubPort.Location = new System.Drawing.Point(277, 41);
            this.txtHubPort.Name = "txtHubPort";
            this.txtHubPort.Size = new System.Drawing.Size(60, 20);
            this.txtHubPort.TabIndex = 10;
            this.txtHubPort.Text = "5001";
            // 
            // lblCommand
            // 
            this.lblCommand.AutoSize = true;
            this.lblCommand.Location = new System.Drawing.Point(343, 44);
            this.lblCommand.Name = "lblCommand";
            this.lblCommand.Size = new System.Drawing.Size(56, 13);
            this.lblCommand.TabIndex = 11;
            this.lblCommand.Text = "Команда:";
            // 
            // txtCommand
            // 
            this.txtCommand.Location = new System.Drawing.Point(405, 41);
            this.txtCommand.Name = "txtCommand";
            this.txtCommand.Size = new System.Drawing.Size(164, 20);
            this.txtCommand.TabIndex = 12;
            // 
            // btnSend
            // 
            this.btnSend.Enabled = false;
            this.btnSend.Location = new System.Drawing.Point(575, 39);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(85, 23);
            this.btnSend.TabIndex = 13;
            this.btnSend.Text = "Отправить";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // txtLog
            // 
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.Location = new System.Drawing.Point(12, 70);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(648, 359);
            this.txtLog.TabIndex = 14;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(672, 441);
            this.Controls.Add(this.lblListenAddress);
            this.Controls.Add(this.txtListenAddress);
            this.Controls.Add(this.lblListenPort);
            this.Controls.Add(this.txtListenPort);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.chkShowEvents);
            this.Controls.Add(this.lblHubAddress);
            this.Controls.Add(this.txtHubAddress);
            this.Controls.Add(this.lblHubPort);
            this.Controls.Add(this.txtHubPort);
            this.Controls.Add(this.lblCommand);
            this.Controls.Add(this.txtCommand);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.txtLog);
            this.Name = "MainForm";
            this.Text = "Менеджер устройств";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblListenAddress;
        internal System.Windows.Forms.TextBox txtListenAddress;
        private System.Windows.Forms.Label lblListenPort;
        internal System.Windows.Forms.TextBox txtListenPort;
        internal System.Windows.Forms.Button btnStart;
        internal System.Windows.Forms.Button btnStop;
        internal System.Windows.Forms.CheckBox chkShowEvents;
        private System.Windows.Forms.Label lblHubAddress;
        internal System.Windows.Forms.TextBox txtHubAddress;
        private System.Windows.Forms.Label lblHubPort;
        internal System.Windows.Forms.TextBox txtHubPort;
        private System.Windows.Forms.Label lblCommand;
        internal System.Windows.Forms.TextBox txtCommand;
        internal System.Windows.Forms.Button btnSend;
        internal System.Windows.Forms.TextBox txtLog;
    }
}
