// Replacement for the maker's library MelriNo.Recording: a recording of channel values over time and its *.herf4 file.
using System;
using System.Collections.Generic;
using System.IO;

using MelriNo.Io;
using MelriNo.Recording.Channels;
using MelriNo.Recording.Device;
using MelriNo.Recording.Presentation;

namespace MelriNo.Recording
{
    /// <summary>Data common to the whole recording.</summary>
    public class CommonMetaDataClass
    {
        private readonly List<RecordingChannelMetaDataClass> channels;

        public CommonMetaDataClass(List<RecordingChannelMetaDataClass> channels)
        {
            this.channels = channels;
        }

        public DateTime StartTime { get; set; }

        /// <summary>Records received so far.</summary>
        public int RecordCount { get; set; }

        /// <summary>The recording ended by an error, so it may lack its last part.</summary>
        public bool Aborted { get; set; }

        public int ChannelCount
        {
            get { return this.channels.Count; }
        }
    }

    /// <summary>Description of a recording: common data and one entry per channel.</summary>
    public class RecordingMetaDataClass
    {
        public RecordingMetaDataClass()
        {
            this.Common = new CommonMetaDataClass(this.Channels);
        }

        public CommonMetaDataClass Common { get; }

        public List<RecordingChannelMetaDataClass> Channels { get; } = new List<RecordingChannelMetaDataClass>();
    }

    /// <summary>A remark the user set at a record.</summary>
    public class RemarkClass
    {
        public RemarkClass(int recordIndex, int recordNumber)
        {
            this.RecordIndex = recordIndex;
            this.RecordNumber = recordNumber;
        }

        /// <summary>Zero-based index of the record in the recording.</summary>
        public int RecordIndex { get; }

        /// <summary>The device's number of that record.</summary>
        public int RecordNumber { get; }
    }

    /// <summary>The remarks of a recording.</summary>
    public class RemarkListClass : List<RemarkClass>
    {
        public void Add(int recordIndex, int recordNumber)
        {
            this.Add(new RemarkClass(recordIndex, recordNumber));
        }
    }

    /// <summary>Channels, records and remarks of a recording; saved to and loaded from a *.herf4 file.</summary>
    public class RecordingClass
    {
        private const string FileMark = "HERF4";

        public RecordingClass()
        {
            this.ViewManager = new ViewManagerClass(this);
        }

        public RecordingMetaDataClass MetaData { get; } = new RecordingMetaDataClass();

        public List<RecordClass> Records { get; } = new List<RecordClass>();

        public RemarkListClass Remarks { get; } = new RemarkListClass();

        public ViewManagerClass ViewManager { get; }

        /// <summary>The file LoadFromFile reads; SaveToFile sets it.</summary>
        public PathClass FilePath { get; set; }

        public void AddRecord(RecordClass record)
        {
            this.Records.Add(record);
            this.MetaData.Common.RecordCount = this.Records.Count;
        }

        /// <summary>Removes records and remarks; the channels stay.</summary>
        public void ClearRecords()
        {
            this.Records.Clear();
            this.Remarks.Clear();
            this.MetaData.Common.RecordCount = 0;
        }

        public ResultClass SaveToFile(PathClass path)
        {
            try
            {
                using (FileStream stream = new FileStream((string)path, FileMode.Create, FileAccess.Write))
                {
                    BufferWriterClass writer = new BufferWriterClass(stream);
                    writer.WriteString(FileMark);
                    writer.WriteDateTime(this.MetaData.Common.StartTime);
                    writer.WriteBoolean(this.MetaData.Common.Aborted);
                    writer.WriteInt32(this.MetaData.Channels.Count);
                    foreach (RecordingChannelMetaDataClass channel in this.MetaData.Channels)
                    {
                        channel.Write(writer);
                    }
                    writer.WriteInt32(this.Records.Count);
                    foreach (RecordClass record in this.Records)
                    {
                        record.Write(writer);
                    }
                    writer.WriteInt32(this.Remarks.Count);
                    foreach (RemarkClass remark in this.Remarks)
                    {
                        writer.WriteInt32(remark.RecordIndex);
                        writer.WriteInt32(remark.RecordNumber);
                    }
                }
                this.FilePath = path;
                return true;
            }
            catch (Exception e)
            {
                return new ResultClass(e.Message);
            }
        }

        public ResultClass LoadFromFile()
        {
            try
            {
                using (FileStream stream = new FileStream((string)this.FilePath, FileMode.Open, FileAccess.Read))
                {
                    BufferReaderClass reader = new BufferReaderClass(stream);
                    if (reader.ReadString() != FileMark)
                    {
                        return new ResultClass("Not a recording file: " + (string)this.FilePath);
                    }
                    this.MetaData.Channels.Clear();
                    this.ClearRecords();
                    this.MetaData.Common.StartTime = reader.ReadDateTime();
                    this.MetaData.Common.Aborted = reader.ReadBoolean();
                    for (int i = reader.ReadInt32(); i > 0; i--)
                    {
                        this.MetaData.Channels.Add(RecordingChannelMetaDataClass.Read(reader));
                    }
                    for (int i = reader.ReadInt32(); i > 0; i--)
                    {
                        this.AddRecord(RecordClass.Read(reader, this.MetaData.Channels.Count));
                    }
                    for (int i = reader.ReadInt32(); i > 0; i--)
                    {
                        this.Remarks.Add(reader.ReadInt32(), reader.ReadInt32());
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return new ResultClass(e.Message);
            }
        }
    }
}
