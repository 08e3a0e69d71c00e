// Stand-in for the measuring device (not the real device): answers HSI2 requests from its own instance of the
// program's model, which serves as device memory.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

using MelriNo.Io;
using MelriNo.Hmg4k.Connection;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Jobs;

namespace MelriNo.Hmg4k.StandIn
{
    /// <summary>
    /// The device end of the link. A read request is answered with the part's Write method, a write request is
    /// taken with the part's Read method; each area registers its parts in its own file of this class.
    /// </summary>
    public partial class DeviceStandInClass
    {
        /// <summary>Answers a read request: (sub-index, content of the answer).</summary>
        private readonly Dictionary<ContentTypeEnum, Action<byte, BufferWriterClass>> reads =
            new Dictionary<ContentTypeEnum, Action<byte, BufferWriterClass>>();

        /// <summary>Takes a write request: (sub-index, content of the request).</summary>
        private readonly Dictionary<ContentTypeEnum, Action<byte, BufferReaderClass>> writes =
            new Dictionary<ContentTypeEnum, Action<byte, BufferReaderClass>>();

        private readonly string path;

        /// <summary>Time since the stand-in started; measured values and records follow it.</summary>
        private readonly Stopwatch clock = Stopwatch.StartNew();

        public DeviceStandInClass(string path)
        {
            this.path = path;
            this.Memory = new Hmg4kDeviceClass(null);
            this.Memory.DeviceId.Value = 4000123;
            this.Memory.DeviceId.Family = "Hmg4k";
            this.Memory.DeviceId.Version = 2;
            this.Memory.DeviceId.Release = 16;
            this.Memory.ComVersion = 2;
            this.Memory.PlatformId = 48;
            this.reads[ContentTypeEnum.Identification] = (sub, w) => this.Memory.WriteIdentification(w);
            this.RegisterMeasurement();
            this.RegisterSensor();
            this.RegisterCan();
            this.RegisterRecording();
        }

        /// <summary>The device memory.</summary>
        public Hmg4kDeviceClass Memory { get; }

        partial void RegisterMeasurement();

        partial void RegisterSensor();

        partial void RegisterCan();

        partial void RegisterRecording();

        /// <summary>Serves the link on a background thread until the process ends (opened like the program's port).</summary>
        public void Start()
        {
            Thread thread = new Thread(this.Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Serves until the link closes; then the thread ends.</summary>
        private void Serve()
        {
            using (SerialPort port = new SerialPort(this.path, 115200))
            {
                port.Open();
                Stream stream = port.BaseStream;
                while (true)
                {
                    Hsi2FrameClass request;
                    try
                    {
                        byte[] raw;
                        request = Hsi2FrameClass.Read(stream, out raw);
                        byte[] answer = this.Answer(request).ToBytes();
                        stream.Write(answer, 0, answer.Length);
                    }
                    catch (InvalidDataException)
                    {
                        continue;
                    }
                    catch (Exception e) when (e is IOException || e is TimeoutException || e is ObjectDisposedException)
                    {
                        Console.Error.WriteLine("Stand-in: the link closed: " + e.Message);
                        return;
                    }
                }
            }
        }

        /// <summary>The answer to one request; what the stand-in does not know gets an error frame.</summary>
        public Hsi2FrameClass Answer(Hsi2FrameClass request)
        {
            ContentTypeEnum contentType = (ContentTypeEnum)request.ContentType;
            try
            {
                lock (this.Memory)
                {
                    if (request.FrameType == FrameTypeEnum.Read && this.reads.ContainsKey(contentType))
                    {
                        MemoryStream content = new MemoryStream();
                        this.reads[contentType](request.SubIndex, new BufferWriterClass(content));
                        return new Hsi2FrameClass(FrameTypeEnum.Answer, request.ContentType, request.SubIndex, content.ToArray());
                    }
                    if (request.FrameType == FrameTypeEnum.Write && this.writes.ContainsKey(contentType))
                    {
                        this.writes[contentType](request.SubIndex, new BufferReaderClass(new MemoryStream(request.Content)));
                        return new Hsi2FrameClass(FrameTypeEnum.Answer, request.ContentType, request.SubIndex, null);
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Stand-in: " + contentType + ": " + e.Message);
            }
            return new Hsi2FrameClass(FrameTypeEnum.Error, request.ContentType, request.SubIndex, null);
        }
    }
}
