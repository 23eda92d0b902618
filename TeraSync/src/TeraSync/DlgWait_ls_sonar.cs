/*
 * Shows a small "Please Wait..." dialog while one background job runs on a worker thread, then
 * closes the dialog when that job ends. Start_Thread picks either a share job or a discovery job,
 * both built on DataList, and ReStart_Thread picks a job that stops and restarts the "Replication"
 * service. Each job writes its results into public fields and clears Thread_flag as its last step.
 * A 500 ms timer on the UI thread watches that flag, joins or aborts the worker, and closes the
 * form. Workers report errors through Invoke on this form, so they need its handle.
 */
namespace TeraSync
{
    using LanguageXML;
    using RsyncModule;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.ServiceProcess;
    using System.Threading;
    using System.Windows.Forms;
    using ServiceController = ServiceManager.ServiceController;

    public class DlgWait_ls_sonar : Form
    {
        /// <summary>
        /// Owns timer1, so Dispose releases the timer along with the form.
        /// </summary>
        private IContainer components;
        private LanguageXML.CLanguage cLanguage;
        /// <summary>
        /// Only the restart job writes this field; the other jobs leave it unchanged.
        /// </summary>
        public bool restartSucceeded;
        private Label label1;
        /// <summary>
        /// Output of the share job, filled by dstlist_read.
        /// </summary>
        public List<HostIpAddressPare> Host_Folder;
        /// <summary>
        /// Output of the discovery job. A run replaces it with a fresh list and fills it only when
        /// the first probe succeeds, so it stays empty on failure.
        /// </summary>
        public List<IpAddressPare> IPaddress;
        /// <summary>
        /// Input to the share job, passed to dstlist_read; set it before calling
        /// Start_Thread(true).
        /// </summary>
        public bool backUp;
        /// <summary>
        /// True while a job runs. The timer closes the dialog only after a worker sets it false, so
        /// without a started job the dialog stays open.
        /// </summary>
        private bool Thread_flag;
        private System.Threading.Thread Wait_thread;
        private System.Windows.Forms.Timer timer1;

        public DlgWait_ls_sonar(LanguageXML.CLanguage m_cLanguage)
        {
            this.cLanguage = m_cLanguage;
            this.InitializeComponent();
            // With a 500 ms interval, the dialog closes up to half a second after the job
            // finishes.
            this.timer1.Interval = 500;
            this.timer1.Enabled = true;
            this.Thread_flag = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.label1 = new Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(42, 34);
            this.label1.Name = "label1";
            this.label1.Size = new Size(71, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please Wait...";
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            base.CausesValidation = false;
            base.ClientSize = new Size(192, 84);
            base.ControlBox = false;
            base.Controls.Add(this.label1);
            base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            base.MaximizeBox = false;
            this.MaximumSize = new Size(200, 92);
            base.MinimizeBox = false;
            this.MinimumSize = new Size(200, 92);
            base.Name = "DlgWait_ls_sonar";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterScreen;
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public void ReStart_Thread()
        {
            // Starts true; each failed Stop or Start below, or any other exception, sets it false.
            this.restartSucceeded = true;
            this.Wait_thread = new System.Threading.Thread(new ThreadStart(this.Service_ReStart));
            // The worker's Invoke needs the dialog's handle, which ShowDialog would make only later.
            this.CreateHandle();
            this.Wait_thread.Start();
        }

        private void Service_ReStart()
        {
            try
            {
                // ServiceController is the ServiceManager type aliased above; only the status
                // values come from System.ServiceProcess.
                ServiceController controller = new ServiceController("Replication");
                // If the service is already stopped, no Stop is sent and the code goes straight on
                // to Start.
                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    try
                    {
                        controller.Stop();
                    }
                    catch
                    {
                        // Invoke blocks the worker until the message box is dismissed, and
                        // restartSucceeded is set to false on the UI thread.
                        base.Invoke(new MethodInvoker(delegate {
                            this.restartSucceeded = false;
                            MessageBox.Show(this, this.cLanguage.GetLangText("Msg_Error_04"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }));
                    }
                }
                // Polls every 500 ms until the service reports Stopped or a Stop has failed. If it
                // is seen Running again, it waits 3000 ms and asks it to stop once more.
                while (this.restartSucceeded && controller.Status != ServiceControllerStatus.Stopped)
                {
                    controller.Refresh();
                    if (controller.Status == ServiceControllerStatus.Running)
                    {
                        Thread.Sleep(3000);
                        try
                        {
                            controller.Stop();
                        }
                        catch
                        {
                            base.Invoke(new MethodInvoker(delegate {
                                this.restartSucceeded = false;
                                MessageBox.Show(this, this.cLanguage.GetLangText("Msg_Error_04"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }));
                        }
                    }
                    Thread.Sleep(500);
                }
                // Start is still attempted after a failed Stop, because a failure only ends the
                // wait loop.
                Thread.Sleep(1000);
                try
                {
                    controller.Start();
                }
                catch
                {
                    base.Invoke(new MethodInvoker(delegate {
                        this.restartSucceeded = false;
                        MessageBox.Show(this, this.cLanguage.GetLangText("Msg_Error_05"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }));
                }
                // Waits at most about 5 s. Each pass refreshes, and at i = 10 it breaks, so there
                // are 10 sleeps of 500 ms. A timeout leaves restartSucceeded unchanged.
                for (int i = 0; controller.Status != ServiceControllerStatus.Running; i++)
                {
                    controller.Refresh();
                    if (i >= 10)
                    {
                        break;
                    }
                    Thread.Sleep(500);
                }
            }
            catch (Exception exception)
            {
                this.restartSucceeded = false;
                // Unlike the other errors, this message box is shown directly from the worker
                // thread, with no owner form.
                MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_37") + "\r\n" + exception.Message, this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // Runs after the try/catch, so the dialog closes on success, failure or exception.
            this.Thread_flag = false;
        }

        private void Sonar_Control_Discover()
        {
            List<string> ipaddresslist;
            this.IPaddress = new List<IpAddressPare>();
            ipaddresslist = new List<string>();
            DataList dataList = new DataList(this.cLanguage);
            // Saved addresses are read first, and then the ls, backup and replication lists are
            // cleared before rescanning.
            dataList.IpAddress_read(ref ipaddresslist);
            dataList.lslist_clear();
            dataList.backuplist_clear();
            dataList.replicationlist_clear();
            // The null-address probe must succeed before any saved address is tried.
            if (dataList.ls_sonar_drive(null, true))
            {
                string ErrorIP = null;
                foreach (string addr in ipaddresslist)
                {
                    if (!dataList.ls_sonar_drive(addr, true))
                    {
                        // Concatenating onto null yields a string. For example, failures at a and
                        // b give "\r\nIP:a\r\nIP:b", which is appended to the error text.
                        ErrorIP = ErrorIP + "\r\nIP:" + addr;
                    }
                }
                if (ErrorIP != null)
                {
                    base.Invoke(new MethodInvoker(delegate {
                        MessageBox.Show(this, this.cLanguage.GetLangText("Msg_Error_03") + ErrorIP, this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }));
                }
                // Read even when some addresses failed, so IPaddress holds whatever the successful
                // probes recorded.
                dataList.lslist_read(ref this.IPaddress);
            }
            else
            {
                base.Invoke(new MethodInvoker(delegate {
                    MessageBox.Show(this, this.cLanguage.GetLangText("Msg_Error_03"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }));
            }
            this.Thread_flag = false;
        }

        private void Sonar_Control_Share()
        {
            List<IpAddressPare> ipaddresslist = new List<IpAddressPare>();
            DataList dataList = new DataList(this.cLanguage);
            dataList.lslist_read(ref ipaddresslist);
            dataList.backuplist_clear();
            dataList.replicationlist_clear();
            foreach (IpAddressPare info in ipaddresslist)
            {
                // Passes false, unlike discovery. Each failing address shows its own blocking
                // message box.
                if (!dataList.ls_sonar_drive(info.m_StrIPaddress, false))
                {
                    base.Invoke(new MethodInvoker(delegate {
                        MessageBox.Show(this, this.cLanguage.GetLangText("Msg_Error_03") + "\r\nIP:" + info.m_StrIPaddress, this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }));
                }
            }
            // Runs after every address has been tried, whether or not any of them failed.
            dataList.dstlist_read(ref this.Host_Folder, ipaddresslist, this.backUp);
            this.Thread_flag = false;
        }

        public void Start_Thread(bool Share)
        {
            if (Share)
            {
                // A true Share runs the share job; a false one runs discovery.
                this.Wait_thread = new System.Threading.Thread(new ThreadStart(this.Sonar_Control_Share));
            }
            else
            {
                this.Wait_thread = new System.Threading.Thread(new ThreadStart(this.Sonar_Control_Discover));
            }
            // The worker's Invoke needs the dialog's handle, which ShowDialog would make only later.
            this.CreateHandle();
            this.Wait_thread.Start();
        }

        public string SubMsg
        {
            set
            {
                // Write-only; it replaces the "Please Wait..." text. Call it on the UI thread.
                this.label1.Text = value;
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (!this.Thread_flag)
            {
                // Gives the worker 10 ms to return after clearing the flag; if it has not
                // returned, the thread is aborted.
                if (!this.Wait_thread.Join(10))
                {
                    this.Wait_thread.Abort();
                }
                // Disabled before Close so that no further tick can act on the closing form.
                this.timer1.Enabled = false;
                base.Close();
            }
        }
    }
}
