using System;
using System.Threading.Tasks;
using Sydenor.Backend.Device.Ant.BikePower.Ctf;
using Sydenor.Backend.Device.Ant.Common;
using Sydenor.UI.Device;

namespace Sydenor.Backend.Device.Ant.BikePower
{
  /// <summary>
  /// An ANT+ bike power sensor as the ANT+ adapter drives it: the adapter sets its state, hands it
  /// each page the sensor sends (ProcessPage) and sends the pages it asks for. A crank torque
  /// frequency sensor's main data pages and calibration responses go through CtfDevice, whose
  /// samples give the power and cadence.
  /// </summary>
  public class AntBikePowerDevice : BaseDevice
  {
    /// <summary>
    /// The calibration request: page 0x01, calibration id 0xAA.
    /// </summary>
    private static readonly byte[] CalibrationRequest = { 0x01, 0xAA, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

    private readonly CtfDevice ctfDevice;
    private readonly Action<byte[]> sendPage;
    private TaskCompletionSource<bool> calibration;
    private bool calibrationAnswered;

    public AntBikePowerDevice(DeviceInfo deviceInfo, DeviceHwData deviceHwData, Action<byte[]> sendPage)
    {
      this.Name = deviceInfo.Name;
      this.DeviceInfo = deviceInfo;
      this.DeviceHwData = deviceHwData;
      this.SourceTypes = DeviceSourceType.CyclingPower | DeviceSourceType.CyclingCadence;
      this.sendPage = sendPage;
      this.ctfDevice = new CtfDevice(this.OnSampleChanged);
    }

    public override bool CanCalibrate => true;

    /// <summary>
    /// Asks the sensor for its zero offset; true once it answered and went back to its main data.
    /// </summary>
    public override Task<bool> Calibrate()
    {
      if (this.State != DeviceConnectionState.Connected)
        return Task.FromResult(false);

      this.calibration ??= new TaskCompletionSource<bool>();
      this.sendPage(CalibrationRequest);
      return this.calibration.Task;
    }

    public void SetState(DeviceConnectionState state)
    {
      this.State = state;
      if (state == DeviceConnectionState.Connected)
        return;

      this.Power = this.Cadence = double.NaN;
      this.EndCalibration(false);
    }

    public void ProcessPage(byte[] data)
    {
      var calibrationPage = data[0] == (byte)BikePowerPage.CalibrationMainData0x01;
      this.ctfDevice.ProcessPageValue(calibrationPage ? new CtfCalibrationResponseMainDataPageValue(data) : new CtfMainDataPageValue(data));
      if (calibrationPage)
        this.calibrationAnswered = this.calibration != null;
      else if (this.calibrationAnswered)
        this.EndCalibration(true);
    }

    private void EndCalibration(bool calibrated)
    {
      this.calibration?.TrySetResult(calibrated);
      this.calibration = null;
      this.calibrationAnswered = false;
    }

    private void OnSampleChanged(object sender, CrankTorqueFrequencyComputation computation)
    {
      this.Power = computation.Power;
      this.Cadence = computation.Cadence;
    }
  }
}
