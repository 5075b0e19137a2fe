using System.Threading.Tasks;
using Sydenor.UI.Device;

namespace Sydenor.Backend.Device
{
    /// <summary>
    /// A sensor or trainer that an adapter found. The adapter keeps its state and live values, on
    /// the main thread; a value is NaN while the device does not measure it or is not connected. A
    /// trainer (a controllable source) takes the route's slope, a power to hold or a brake resistance.
    /// </summary>
    public abstract class BaseDevice
    {
        public string Name { get; protected set; }
        public DeviceInfo DeviceInfo { get; protected set; }
        public DeviceHwData DeviceHwData { get; protected set; }

        /// <summary>
        /// What the device can be the source of.
        /// </summary>
        public DeviceSourceType SourceTypes { get; protected set; }

        public DeviceConnectionState State { get; protected set; }

        /// <summary>
        /// Watts.
        /// </summary>
        public double Power { get; protected set; } = double.NaN;

        /// <summary>
        /// Crank revolutions (running: steps) a minute.
        /// </summary>
        public double Cadence { get; protected set; } = double.NaN;

        /// <summary>
        /// Metres a second.
        /// </summary>
        public double Speed { get; protected set; } = double.NaN;

        /// <summary>
        /// Beats a minute.
        /// </summary>
        public double HeartRate { get; protected set; } = double.NaN;

        /// <summary>
        /// Percent; null when the device does not tell.
        /// </summary>
        public int? Battery { get; protected set; }

        /// <summary>
        /// Percent of the best reception; null when unknown.
        /// </summary>
        public int? SignalStrength { get; protected set; }

        /// <summary>
        /// Millimetres; null for a device without cranks to set (only a power meter has them).
        /// </summary>
        public double? CrankLength { get; protected set; }

        public virtual bool CanCalibrate => false;

        /// <summary>
        /// Writes the crank length to the power meter; false when it refused or is not connected.
        /// </summary>
        public virtual Task<bool> SetCrankLength(double millimetres) => Task.FromResult(false);

        /// <summary>
        /// Sets the power meter's zero offset (the rider does not pedal meanwhile); false when it failed.
        /// </summary>
        public virtual Task<bool> Calibrate() => Task.FromResult(false);

        /// <summary>
        /// The slope the trainer simulates, in percent (negative downhill).
        /// </summary>
        public virtual void SetSlope(double percent)
        {
        }

        /// <summary>
        /// The power in watts the trainer holds, whatever the cadence, until a slope is set.
        /// </summary>
        public virtual void SetTargetPower(double watts)
        {
        }

        /// <summary>
        /// The trainer's brake, from 0 (free) to 1 (its strongest).
        /// </summary>
        public virtual void SetResistance(double resistance)
        {
        }
    }
}
