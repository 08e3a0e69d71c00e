using System;
using System.IO;

using MelriNo.Io;
using MelriNo.Hmg4k.Connection;
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>How a dialog shows the progress of a job.</summary>
    public enum ProgressSequenceEnum
    {
        Normal,
        Global,
        LogReceiving
    }

    /// <summary>
    /// A unit of device communication. It runs on a worker thread, one job at a time per link: a receive job reads
    /// a part of the model from the answer's content, a transmit job writes a part of it into the request.
    /// </summary>
    public abstract class JobClass
    {
        protected readonly Hmg4kDeviceClass device;

        private volatile bool canceled;

        protected JobClass(Hmg4kDeviceClass device)
        {
            this.device = device;
        }

        public Hmg4kDeviceClass Device
        {
            get { return this.device; }
        }

        /// <summary>Null after success; the reason after an error.</summary>
        public string ErrorMessage { get; private set; }

        public bool IsCanceled
        {
            get { return this.canceled; }
        }

        public void Cancel()
        {
            this.canceled = true;
        }

        /// <summary>Runs the job on the calling (worker) thread with the link locked; errors end in ErrorMessage.</summary>
        public void Run()
        {
            try
            {
                lock (this.device.Connection.SyncRoot)
                {
                    this.Execute();
                }
            }
            catch (Exception e)
            {
                this.ErrorMessage = e.Message;
            }
        }

        /// <summary>The job's exchanges with the device.</summary>
        protected abstract void Execute();

        /// <summary>Asks the device for a content type and hands the answer's content to read.</summary>
        protected void Receive(ContentTypeEnum contentType, byte subIndex, Action<BufferReaderClass> read)
        {
            byte[] answer = this.device.Connection.Exchange(FrameTypeEnum.Read, (byte)contentType, subIndex, new byte[0]);
            read(new BufferReaderClass(new MemoryStream(answer)));
        }

        protected void Receive(ContentTypeEnum contentType, Action<BufferReaderClass> read)
        {
            this.Receive(contentType, 0, read);
        }

        /// <summary>Sends a content type whose content write produces.</summary>
        protected void Transmit(ContentTypeEnum contentType, byte subIndex, Action<BufferWriterClass> write)
        {
            MemoryStream content = new MemoryStream();
            write(new BufferWriterClass(content));
            this.device.Connection.Exchange(FrameTypeEnum.Write, (byte)contentType, subIndex, content.ToArray());
        }

        protected void Transmit(ContentTypeEnum contentType, Action<BufferWriterClass> write)
        {
            this.Transmit(contentType, 0, write);
        }
    }
}
