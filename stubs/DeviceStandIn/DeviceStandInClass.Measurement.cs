// Stand-in for the measuring device (not the real device): its measurement channels and measured values.
using System;
using System.Collections.Generic;

using MelriNo.Hsi.Device;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Jobs;

namespace MelriNo.Hmg4k.StandIn
{
    public partial class DeviceStandInClass
    {
        /// <summary>What the stand-in keeps of one channel between samples.</summary>
        private class ChannelStateClass
        {
            /// <summary>Clock seconds when the channel became active; its first value comes a little later.</summary>
            public double Since;
            public bool Sampled;
            public double Filtered;
            public double Min;
            public double Max;
        }

        /// <summary>State per encoded channel index, so it stays with a channel when others come and go.</summary>
        private readonly Dictionary<int, ChannelStateClass> channelStates = new Dictionary<int, ChannelStateClass>();

        /// <summary>Clock seconds of the last sample; negative before the first.</summary>
        private double lastSample = -1;

        partial void RegisterMeasurement()
        {
            this.reads[ContentTypeEnum.MeasurementChannelInformation] = (sub, w) =>
            {
                this.UpdateMeasurementChannels();
                this.Memory.MeasurementValues.WriteChannelInformation(w);
            };
            this.reads[ContentTypeEnum.MeasurementValues] = (sub, w) =>
            {
                this.UpdateMeasurementValues();
                this.Memory.MeasurementValues.Write(w);
            };
            this.reads[ContentTypeEnum.ReadoutFilter] = (sub, w) => this.Memory.WriteReadoutFilter(w);
            this.writes[ContentTypeEnum.ReadoutFilter] = (sub, r) => this.Memory.ReadReadoutFilter(r);
            this.writes[ContentTypeEnum.ResetMinMaxValues] = (sub, r) => this.Memory.ReadResetMinMaxValues(r);
        }

        /// <summary>Makes the channel information follow the active channels of the sensor configuration; returns them.</summary>
        private IList<HmgChannelClass> UpdateMeasurementChannels()
        {
            IList<HmgChannelClass> active = this.Memory.SensorConfiguration.GetActiveChannelList();
            MeasurementValuesClass values = this.Memory.MeasurementValues;
            values.SetChannelCount(active.Count);
            for (int i = 0; i < active.Count; i++)
            {
                MeasurementChannelInformationClass item = values.Channels[i];
                item.Id = active[i].Id;
                item.Name = active[i].Name;
                item.Range.CopyFrom(active[i].Range);
                item.Unit = active[i].Unit;
            }
            return active;
        }

        /// <summary>
        /// Takes a new sample of every active channel: values move over time and now and then leave the measuring
        /// range (more than 1.5% beyond it counts as overload error); the readout filter smooths the filtered value;
        /// min/max are kept until a reset was written.
        /// </summary>
        private void UpdateMeasurementValues()
        {
            IList<HmgChannelClass> active = this.UpdateMeasurementChannels();
            double t = this.clock.Elapsed.TotalSeconds;
            double dt = this.lastSample < 0 ? 0 : t - this.lastSample;
            bool poweredUp = this.lastSample < 0;
            this.lastSample = t;
            bool reset = this.Memory.ResetMinMaxValues;
            this.Memory.ResetMinMaxValues = false;
            double alpha = this.Memory.ReadoutFilter == ReadoutFilterEnum.Off ? 1 : 1 - Math.Exp(-dt / FilterSeconds(this.Memory.ReadoutFilter));

            MeasurementValuesClass values = this.Memory.MeasurementValues;
            HashSet<int> gone = new HashSet<int>(this.channelStates.Keys);
            for (int i = 0; i < active.Count; i++)
            {
                int k = active[i].EncodedIndex;
                ChannelStateClass state;
                if (!this.channelStates.TryGetValue(k, out state))
                {
                    state = new ChannelStateClass { Since = poweredUp ? t - 1 : t };
                    this.channelStates[k] = state;
                }
                gone.Remove(k);
                if (t - state.Since < 0.3)
                {
                    values.SetValues(i, false, false, 0, 0, 0, 0);
                    continue;
                }
                double lower = active[i].Range.LowerValue;
                double span = Math.Max(active[i].Range.UpperValue - lower, 1e-6);
                double value = SignalValue(active[i], t);
                if (!state.Sampled || reset)
                {
                    state.Min = value;
                    state.Max = value;
                }
                state.Filtered = state.Sampled ? state.Filtered + alpha * (value - state.Filtered) : value;
                state.Sampled = true;
                state.Min = Math.Min(state.Min, value);
                state.Max = Math.Max(state.Max, value);
                bool overload = value < lower - 0.015 * span || value > lower + 1.015 * span;
                values.SetValues(i, true, overload, value, state.Filtered, state.Min, state.Max);
            }
            foreach (int k in gone)
            {
                this.channelStates.Remove(k);
            }
        }

        /// <summary>
        /// The channel's signal at clock seconds t: a slow swing and a faster ripple; only when both peak together
        /// do they reach 2% beyond either end of the range.
        /// </summary>
        private static double SignalValue(HmgChannelClass channel, double t)
        {
            int k = channel.EncodedIndex;
            double lower = channel.Range.LowerValue;
            double span = Math.Max(channel.Range.UpperValue - lower, 1e-6);
            return lower + span * (0.5 + 0.44 * Math.Sin(2 * Math.PI * t / (8 + k % 7) + k)
                + 0.08 * Math.Sin(2 * Math.PI * t / (2.5 + 0.5 * (k % 5))));
        }

        /// <summary>Time constant of the readout filter in seconds.</summary>
        private static double FilterSeconds(ReadoutFilterEnum filter)
        {
            switch (filter)
            {
                case ReadoutFilterEnum.Fast:
                    return 0.1;
                case ReadoutFilterEnum.Medium:
                    return 0.4;
                case ReadoutFilterEnum.Slow:
                    return 1.5;
                default:
                    return 4;
            }
        }
    }
}
