// Stand-in for the ANT+, Bluetooth LE and partner device adapters (no radio here): each one offers a
// simulated smart trainer and a heart-rate strap (SimulatedDevice), the ANT+ one also a CTF power meter
// (SimulatedCtfPowerMeter, whose pages go to the app's AntBikePowerDevice), found half a second into a search,
// connected half a second after asked, sending their values four times a second while connected. It
// runs on the engine's frames, as a Unity plug-in's callbacks come on the main thread. With debug set
// (AppConfig.DebugAntAdapter, DebugBleAdapter) it logs what it does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AiUnity.NLog.Core;
using UnityEngine;

namespace Sydenor.Backend.Device.Simulated
{
    public class SimulatedDeviceAdapter : MonoBehaviour, IDeviceAdapter
    {
        private const float FoundAfter = 0.5f;
        private const float ConnectedAfter = 0.5f;
        private const float ValuesEvery = 0.25f;

        private readonly List<SimulatedDevice> devices = new List<SimulatedDevice>();
        private readonly HashSet<BaseDevice> found = new HashSet<BaseDevice>();
        private readonly NLogger log = new NLogger(typeof(SimulatedDeviceAdapter).FullName);
        private bool debug;
        private bool searching;
        private float searchStarted;
        private float nextValues;
        private SimulatedCtfPowerMeter ctfPowerMeter;

        public static SimulatedDeviceAdapter Create(ConnectionInterface connection, bool debug)
        {
            var adapter = new GameObject(connection + "DeviceAdapter").AddComponent<SimulatedDeviceAdapter>();
            adapter.Interface = connection;
            adapter.debug = debug;
            adapter.devices.Add(new SimulatedDevice(connection, true));
            adapter.devices.Add(new SimulatedDevice(connection, false));
            if (connection == ConnectionInterface.Ant)
                adapter.ctfPowerMeter = new SimulatedCtfPowerMeter();
            return adapter;
        }

        public ConnectionInterface Interface { get; private set; }

        public event Action<BaseDevice> DeviceFound;

        public void StartSearch()
        {
            Log("search started");
            searching = true;
            searchStarted = Time.time;
            found.Clear();
        }

        public void StopSearch()
        {
            Log("search stopped");
            searching = false;
        }

        public Task<bool> Connect(BaseDevice device)
        {
            if (device == ctfPowerMeter?.Device)
                return ctfPowerMeter.Connect(Time.time + ConnectedAfter);

            var simulated = (SimulatedDevice)device;
            if (simulated.State == DeviceConnectionState.Connected)
                return Task.FromResult(true);

            if (simulated.State == DeviceConnectionState.Disconnected)
            {
                Log("connecting " + device.DeviceInfo.Id);
                simulated.SetState(DeviceConnectionState.Connecting);
                simulated.Connecting = new TaskCompletionSource<bool>();
                simulated.ConnectedAt = Time.time + ConnectedAfter;
            }

            return simulated.Connecting.Task;
        }

        public void Disconnect(BaseDevice device)
        {
            Log("disconnected " + device.DeviceInfo.Id);
            if (device == ctfPowerMeter?.Device)
            {
                ctfPowerMeter.Disconnect();
                return;
            }

            var simulated = (SimulatedDevice)device;
            simulated.SetState(DeviceConnectionState.Disconnected);
            simulated.Connecting?.TrySetResult(false);
        }

        private void Update()
        {
            if (searching && Time.time >= searchStarted + FoundAfter)
            {
                foreach (var device in devices)
                {
                    if (found.Add(device))
                    {
                        Log("found " + device.DeviceInfo.Id);
                        DeviceFound?.Invoke(device);
                    }
                }

                if (ctfPowerMeter != null && found.Add(ctfPowerMeter.Device))
                    DeviceFound?.Invoke(ctfPowerMeter.Device);
            }

            var sendValues = Time.time >= nextValues;
            if (sendValues)
                nextValues = Time.time + ValuesEvery;
            foreach (var device in devices)
            {
                if (device.State == DeviceConnectionState.Connecting && Time.time >= device.ConnectedAt)
                {
                    Log("connected " + device.DeviceInfo.Id);
                    device.SetState(DeviceConnectionState.Connected);
                    device.Connecting.TrySetResult(true);
                }
                else if (sendValues && device.State == DeviceConnectionState.Connected)
                {
                    device.Tick(ValuesEvery);
                    Log($"{device.DeviceInfo.Id}: {device.Power:0} W {device.Cadence:0} rpm {device.Speed:0.0} m/s {device.HeartRate:0} bpm");
                }
            }

            ctfPowerMeter?.Update(Time.time, sendValues, ValuesEvery);
        }

        private void Log(string message)
        {
            if (debug)
                log.Info(message);
        }
    }
}
