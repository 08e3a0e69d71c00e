using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using MelriNo.Forms;
using MelriNo.Hmg4k.Jobs;

namespace MelriNo.Hmg4k.Device.Forms
{
    /// <summary>
    /// A dialog of a device: it runs its jobs one at a time on a worker thread and hears their outcome on the UI
    /// thread through the On* hooks; with refresh set, its timer calls OnRefresh while no job is pending.
    /// </summary>
    public class DeviceDialogClass : ManagedDialogClass
    {
        /// <summary>Jobs running longer than this show the wait cursor (milliseconds).</summary>
        private const int WaitCursorDelay = 300;

        /// <summary>The device whose jobs this dialog runs.</summary>
        protected Hmg4kDeviceClass device;

        private readonly bool refresh;

        private readonly Stopwatch jobWatch = new Stopwatch();

        /// <summary>The job scheduled or running; null when the dialog is ready for the next one.</summary>
        private JobClass pendingJob;

        private ProgressSequenceEnum pendingSequence;

        /// <summary>True while a hook runs: the timer does not call OnRefresh re-entrantly from modal loops.</summary>
        private bool inHook;

        private bool closed;

        /// <summary>Creates the dialog; refresh makes the timer call OnRefresh.</summary>
        public DeviceDialogClass(string name, Hmg4kDeviceClass device, bool refresh)
            : base(name)
        {
            this.device = device;
            this.refresh = refresh;
            this.BaseDialog.TimerInterval = 100;
            this.BaseDialog.TimerTick += this.TimerTick;
            this.BaseDialog.TimerEnabled = true;
            this.BaseDialog.Closed += this.DialogClosed;
        }

        /// <summary>The device of this dialog.</summary>
        public Hmg4kDeviceClass Device
        {
            get { return this.device; }
        }

        /// <summary>The job whose outcome the hooks are reporting.</summary>
        protected JobClass CurrentJob { get; private set; }

        /// <summary>Starts a job with the normal progress display.</summary>
        protected void Schedule(JobClass job)
        {
            this.Schedule(job, ProgressSequenceEnum.Normal);
        }

        /// <summary>
        /// Starts a job on a worker thread; ignored while another job of this dialog is pending or after close.
        /// Normal shows the wait cursor on this dialog, Global on every window, LogReceiving nothing.
        /// </summary>
        protected void Schedule(JobClass job, ProgressSequenceEnum progressSequence)
        {
            if (this.pendingJob != null || this.closed || this.BaseDialog.Form.IsDisposed)
            {
                return;
            }
            Form form = this.BaseDialog.Form;
            if (form.IsHandleCreated == false)
            {
                // The completion is posted through the form, which needs its window handle for that.
                IntPtr handle = form.Handle;
            }
            this.pendingJob = job;
            this.pendingSequence = progressSequence;
            this.jobWatch.Restart();
            ThreadPool.QueueUserWorkItem(state =>
            {
                job.Run();
                try
                {
                    form.BeginInvoke(new Action<JobClass>(this.Complete), job);
                }
                catch (InvalidOperationException)
                {
                    // The window is gone: the dialog closed, and nobody waits for the outcome.
                }
            });
        }

        /// <summary>Sets the interval at which OnRefresh is called.</summary>
        protected void SetRefreshInterval(int milliseconds)
        {
            this.BaseDialog.TimerInterval = milliseconds;
        }

        /// <summary>Called by the timer while refresh is set and no job is pending.</summary>
        protected virtual void OnRefresh()
        {
        }

        /// <summary>Called when the current job succeeded.</summary>
        protected virtual void OnTransmissionSuccess()
        {
        }

        /// <summary>Called when the current job failed; shows the communication error.</summary>
        protected virtual void OnTransmissionError()
        {
            StandardWindows.ShowMessage(MessageIconEnum.Error, this.BaseDialog.Form.Text,
                Texts.DeviceDialogTransmissionError + "\n" + this.CurrentJob.ErrorMessage, MessageButtonsEnum.Ok);
        }

        /// <summary>Called when the current job was canceled; says so.</summary>
        protected virtual void OnTransmissionCancel()
        {
            StandardWindows.ShowMessage(MessageIconEnum.Information, this.BaseDialog.Form.Text,
                Texts.DeviceDialogTransmissionCanceled, MessageButtonsEnum.Ok);
        }

        /// <summary>Called after every job end, after the success, error or cancel hook.</summary>
        protected virtual void OnTransmitterReady()
        {
        }

        /// <summary>Hands the outcome of a finished job to the hooks (UI thread).</summary>
        private void Complete(JobClass job)
        {
            if (this.closed || job != this.pendingJob)
            {
                return;
            }
            this.pendingJob = null;
            this.ShowProgress(false);
            this.CurrentJob = job;
            bool outerHook = this.inHook;
            this.inHook = true;
            try
            {
                if (job.IsCanceled)
                {
                    this.OnTransmissionCancel();
                }
                else if (job.ErrorMessage != null)
                {
                    this.OnTransmissionError();
                }
                else
                {
                    this.OnTransmissionSuccess();
                }
                this.OnTransmitterReady();
            }
            finally
            {
                this.inHook = outerHook;
            }
        }

        private void TimerTick(DialogClass sender, EventArgs e)
        {
            if (this.closed)
            {
                return;
            }
            if (this.pendingJob != null)
            {
                this.ShowProgress(this.jobWatch.ElapsedMilliseconds > WaitCursorDelay);
            }
            else if (this.refresh && this.inHook == false)
            {
                this.inHook = true;
                try
                {
                    this.OnRefresh();
                }
                finally
                {
                    this.inHook = false;
                }
            }
        }

        private void ShowProgress(bool waiting)
        {
            Cursor cursor = waiting ? Cursors.WaitCursor : Cursors.Default;
            if (this.pendingSequence == ProgressSequenceEnum.Global)
            {
                foreach (Form form in Application.OpenForms)
                {
                    form.Cursor = cursor;
                }
            }
            else if (this.pendingSequence == ProgressSequenceEnum.Normal)
            {
                this.BaseDialog.Form.Cursor = cursor;
            }
        }

        /// <summary>After close: no timer, the pending job is canceled and its outcome dropped.</summary>
        private void DialogClosed(DialogClass sender, EventArgs e)
        {
            this.closed = true;
            this.BaseDialog.TimerEnabled = false;
            if (this.pendingJob != null)
            {
                this.pendingJob.Cancel();
                this.ShowProgress(false);
                this.pendingJob = null;
            }
        }
    }
}
