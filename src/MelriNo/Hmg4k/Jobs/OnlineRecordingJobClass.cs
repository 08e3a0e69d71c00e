using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.OnlineRecording;
using MelriNo.Hmg4k.Measurement.Recording.Devices;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>
    /// One poll of a running online recording: sends the pending command, appends the new records to the recording
    /// (under its lock) with the device's state, and keeps device.MeasurementValues current. A Command set while the
    /// job runs is sent before it ends; one set after that goes with the next poll.
    /// </summary>
    public class OnlineRecordingJobClass : JobClass
    {
        private readonly OnlineRecordingClass onlineRecording;

        private readonly object commandLock = new object();

        /// <summary>The command not sent yet.</summary>
        private RecordingCommandEnum unsent;

        private RecordingCommandEnum command;

        private bool finished;

        public OnlineRecordingJobClass(Hmg4kDeviceClass device, OnlineRecordingClass onlineRecording, RecordingCommandEnum command)
            : base(device)
        {
            this.onlineRecording = onlineRecording;
            this.Command = command;
        }

        /// <summary>The command for the device (Stop or Trigger); may be set while the job runs.</summary>
        public RecordingCommandEnum Command
        {
            get { return this.command; }
            set
            {
                lock (this.commandLock)
                {
                    this.command = value;
                    if (this.finished)
                    {
                        this.onlineRecording.SetPendingCommand(value);
                    }
                    else
                    {
                        this.unsent = value;
                    }
                }
            }
        }

        protected override void Execute()
        {
            try
            {
                this.Send(this.onlineRecording.TakePendingCommand());
                bool polled = false;
                while (true)
                {
                    RecordingCommandEnum next;
                    lock (this.commandLock)
                    {
                        next = this.unsent;
                        this.unsent = RecordingCommandEnum.None;
                        if (next == RecordingCommandEnum.None && polled)
                        {
                            this.finished = true;
                            return;
                        }
                    }
                    this.Send(next);
                    this.Receive(ContentTypeEnum.OnlineRecordingData, reader =>
                    {
                        lock (this.onlineRecording.MyRecordingLocker)
                        {
                            this.onlineRecording.Read(reader);
                        }
                        this.device.MeasurementValues.Read(reader);
                    });
                    polled = true;
                }
            }
            finally
            {
                lock (this.commandLock)
                {
                    this.finished = true;
                    if (this.unsent != RecordingCommandEnum.None)
                    {
                        this.onlineRecording.SetPendingCommand(this.unsent);
                    }
                }
            }
        }

        private void Send(RecordingCommandEnum next)
        {
            if (next != RecordingCommandEnum.None)
            {
                this.Transmit(ContentTypeEnum.RecordingCommand, writer => writer.WriteByte((byte)next));
            }
        }
    }
}
