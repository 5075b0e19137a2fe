// Stand-in for an ANT+ crank torque frequency (CTF) power meter (no radio here): the simulated rider
// pedals about 200 W at about 85 rpm, and the sensor sends its main data pages (0x20: update event
// count, slope, time stamp and torque ticks at each crank revolution) to the app's bike power device.
// Its torque frequency at zero torque (the offset) is 510 Hz; on a calibration request it sends that
// offset, within 2 Hz, in five calibration responses (0x01, 0x10, 0x01) before its main data again.
using System;
using System.Threading.Tasks;
using Sydenor.Backend.Device.Ant.BikePower;

namespace Sydenor.Backend.Device.Simulated
{
    internal class SimulatedCtfPowerMeter
    {
        private const double Offset = 510;
        private const byte Slope = 200;
        private const int CalibrationResponses = 5;

        private readonly Random random = new Random(7);
        private double time;
        private double revolutions;
        private double eventTime;
        private double torqueTicks;
        private int calibrationResponsesLeft;
        private TaskCompletionSource<bool> connecting;
        private float connectedAt;

        public SimulatedCtfPowerMeter()
        {
            var id = "ant-ctf";
            Device = new AntBikePowerDevice(new DeviceInfo { Id = id, Interface = ConnectionInterface.Ant, Manufacturer = "Sydenor Sim", Name = "Simulated CTF Power Meter" },
                new DeviceHwData { Model = "SIM-C1", Serial = id, FwRevision = "1.0" }, Receive);
        }

        public AntBikePowerDevice Device { get; }

        public Task<bool> Connect(float at)
        {
            if (Device.State == DeviceConnectionState.Disconnected)
            {
                Device.SetState(DeviceConnectionState.Connecting);
                connecting = new TaskCompletionSource<bool>();
                connectedAt = at;
            }

            return Device.State == DeviceConnectionState.Connected ? Task.FromResult(true) : connecting.Task;
        }

        public void Disconnect()
        {
            Device.SetState(DeviceConnectionState.Disconnected);
            connecting?.TrySetResult(false);
        }

        /// <summary>
        /// Connects when due; sends a page when it is time for values.
        /// </summary>
        public void Update(float now, bool sendValues, double seconds)
        {
            if (Device.State == DeviceConnectionState.Connecting && now >= connectedAt)
            {
                Device.SetState(DeviceConnectionState.Connected);
                connecting.TrySetResult(true);
            }
            else if (sendValues && Device.State == DeviceConnectionState.Connected)
            {
                Device.ProcessPage(NextPage(seconds));
            }
        }

        /// <summary>
        /// The page the sensor sends after seconds more.
        /// </summary>
        private byte[] NextPage(double seconds)
        {
            // The rider does not pedal while the sensor calibrates.
            if (calibrationResponsesLeft > 0)
            {
                calibrationResponsesLeft--;
                var offset = (int)Offset + random.Next(-2, 3);
                return new byte[] { 0x01, 0x10, 0x01, 0xFF, 0xFF, 0xFF, (byte)(offset >> 8), (byte)offset };
            }

            time += seconds;
            var power = 200 + 10 * Math.Sin(time);
            var cadence = 85 + 3 * Math.Sin(time / 2);
            var counted = (int)revolutions;
            revolutions += cadence / 60 * seconds;
            if ((int)revolutions > counted)
            {
                // The last revolution ended the part of a revolution ago that was pedalled since.
                var lastEvent = time - (revolutions - (int)revolutions) / (cadence / 60);
                var torque = power / (cadence * Math.PI / 30);
                torqueTicks += (Offset + torque * Slope / 10) * (lastEvent - eventTime);
                eventTime = lastEvent;
            }

            var timeStamp = (long)(eventTime * 2000);
            var ticks = (long)torqueTicks;
            return new byte[] { 0x20, (byte)(int)revolutions, 0, Slope, (byte)(timeStamp >> 8), (byte)timeStamp, (byte)(ticks >> 8), (byte)ticks };
        }

        private void Receive(byte[] page)
        {
            if (page[0] == 0x01 && page[1] == 0xAA)
                calibrationResponsesLeft = CalibrationResponses;
        }
    }
}
