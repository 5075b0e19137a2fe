// Stand-in for the devices that the ANT+, Bluetooth LE and partner adapters drive (no radio here): a
// smart trainer with a power meter (power, cadence, speed, crank length, calibration; it takes the
// slope or a power to hold, and the brake resistance) or a heart-rate strap. A simulated rider pedals about 200 W at
// about 85 rpm; the trainer's speed follows from that power against rolling, slope, brake and air.
using System;
using System.Threading.Tasks;
using Sydenor.UI.Device;

namespace Sydenor.Backend.Device.Simulated
{
    public class SimulatedDevice : BaseDevice
    {
        private const double RiderPower = 200;
        private const double Mass = 83;
        private const double RollingResistance = 0.004;
        private const double HalfAirDensityTimesDragArea = 0.18;
        private const double MaxBrakeForce = 60;
        private const double MaxSpeed = 25;

        private readonly bool trainer;
        private double slope;
        private double resistance;
        private double targetPower = double.NaN;
        private double time;

        internal SimulatedDevice(ConnectionInterface connection, bool trainer)
        {
            this.trainer = trainer;
            Name = trainer ? "Simulated Trainer" : "Simulated HR Strap";
            var id = $"{connection}-{(trainer ? "trainer" : "hr")}".ToLowerInvariant();
            DeviceInfo = new DeviceInfo { Id = id, Interface = connection, Manufacturer = "Sydenor Sim", Name = Name };
            DeviceHwData = new DeviceHwData { Model = trainer ? "SIM-T1" : "SIM-H1", Serial = id, FwRevision = "1.0" };
            SourceTypes = trainer
                ? DeviceSourceType.CyclingPower | DeviceSourceType.CyclingCadence | DeviceSourceType.CyclingSpeedToPower | DeviceSourceType.CyclingControllable
                : DeviceSourceType.HeartRate;
            SignalStrength = trainer ? 90 : 70;
            Battery = trainer ? null : 87;
            CrankLength = trainer ? 172.5 : null;
        }

        internal TaskCompletionSource<bool> Connecting { get; set; }

        internal float ConnectedAt { get; set; }

        public override bool CanCalibrate => trainer;

        public override Task<bool> SetCrankLength(double millimetres)
        {
            if (State != DeviceConnectionState.Connected)
                return Task.FromResult(false);

            CrankLength = millimetres;
            return Task.FromResult(true);
        }

        public override Task<bool> Calibrate() => Task.FromResult(State == DeviceConnectionState.Connected);

        public override void SetSlope(double percent)
        {
            slope = percent / 100;
            targetPower = double.NaN;
        }

        public override void SetTargetPower(double watts) => targetPower = watts;

        public override void SetResistance(double resistance) => this.resistance = Math.Clamp(resistance, 0, 1);

        internal void SetState(DeviceConnectionState state)
        {
            State = state;
            if (state != DeviceConnectionState.Connected)
                Power = Cadence = Speed = HeartRate = double.NaN;
        }

        /// <summary>
        /// The values after seconds more of riding.
        /// </summary>
        internal void Tick(double seconds)
        {
            time += seconds;
            if (!trainer)
            {
                HeartRate = double.IsNaN(HeartRate) ? 70 : HeartRate + (135 - HeartRate) * 0.02;
                return;
            }

            Power = (double.IsNaN(targetPower) ? RiderPower : targetPower) + 10 * Math.Sin(time);
            Cadence = 85 + 3 * Math.Sin(time / 2);
            var speed = double.IsNaN(Speed) ? 0 : Speed;
            var force = Mass * 9.81 * (RollingResistance + slope) + resistance * MaxBrakeForce + HalfAirDensityTimesDragArea * speed * speed;
            // Halfway to the speed at which this force takes the power: the trainer's inertia.
            Speed = Math.Clamp(speed + (Power / Math.Max(force, 1) - speed) / 2, 0, MaxSpeed);
        }
    }
}
