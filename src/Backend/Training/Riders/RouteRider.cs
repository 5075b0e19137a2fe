using System;
using System.Collections.Generic;
using Sydenor.Backend.Device;
using Sydenor.Backend.DeviceSet;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Training.Drafting;
using Sydenor.Backend.Training.Riders.Settings;
using Sydenor.Backend.Training.Sample;
using Sydenor.Backend.User;
using Sydenor.Backend.User.Settings;
using UnityEngine;

namespace Sydenor.Backend.Training.Riders
{
    /// <summary>
    /// A rider on a route (without one, a warm-up's flat road without end). The main rider has the
    /// device set: each update it takes the power, cadence and heart rate from it (a runner also the
    /// speed) and sends the slope to the trainer (or TargetPower). A cyclist's speed follows from the power against
    /// rolling, gravity and the air (less what drafting takes off) on the slope at its distance, of
    /// which the ride has RealityLevel percent. A sample of each value is taken every second.
    /// </summary>
    public class RouteRider : IRouteRider
    {
        /// <summary>
        /// Half the air's density times a rider's drag area (kg/m).
        /// </summary>
        internal const double AirResistance = 0.2;

        private const double Gravity = 9.81;
        private const double RollingResistance = 0.004;
        private const double DefaultWeight = 75;
        private const int FtpSeconds = 20 * 60;

        private static int lastId;

        private readonly BaseDeviceSet deviceSet;
        private double routeDistance;
        private BaseDevice slopeTrainer;
        private double sentSlope;
        private double sampleTime;
        private double ftpWindowPower;
        private double bestFtpWindowPower;

        /// <summary>
        /// deviceSet: the main rider's; others have their values set.
        /// </summary>
        public RouteRider(RiderSettings settings, BaseDeviceSet deviceSet = null)
        {
            this.deviceSet = deviceSet;
            Id = ++lastId;
            UserId = settings.UserId;
            Name = settings.UserName;
            Gender = settings.Gender;
            SkinColor = settings.SkinColor;
            UserColor = settings.UserColor;
            JerseyId = settings.JerseyId;
            Ftp = settings.Ftp;
            Weight = settings.Weight > 0 ? settings.Weight : DefaultWeight;
            Sport = settings.Sport;
            BikeType = settings.BikeType;
            Route = settings.Route;
            Altitude = Route?.GetAltitude(0) ?? 0;
            DraftingController = new DraftingController(this);
            foreach (SydenorAttribute attribute in Enum.GetValues(typeof(SydenorAttribute)))
                SamplesBuffers[attribute] = new SamplesBuffer();
        }

        /// <summary>
        /// The rider reached the end of the route.
        /// </summary>
        public event Action<IRouteRider> FinishLineCrossed;

        public int Id { get; protected set; }
        public int UserId { get; protected set; }
        public string Name { get; protected set; }
        public UserGender Gender { get; protected set; }
        public Color SkinColor { get; protected set; }
        public Color UserColor { get; protected set; }
        public int JerseyId { get; protected set; }
        public double Ftp { get; protected set; }

        /// <summary>
        /// Kilograms, without the bike (75 when the user gave none).
        /// </summary>
        public double Weight { get; protected set; }

        public SportProfile Sport { get; }
        public BikeType BikeType { get; }
        public RouteDetailData Route { get; }

        /// <summary>
        /// Kept between the start and the finish; setting it adds no climb.
        /// </summary>
        public double RouteDistance
        {
            get => routeDistance;
            set
            {
                routeDistance = Math.Clamp(value, 0, Route?.Length ?? double.MaxValue);
                Altitude = Route?.GetAltitude(routeDistance) ?? 0;
            }
        }

        public bool IsAtFinish => Route != null && RouteDistance >= Route.Length;

        /// <summary>
        /// Metres a second.
        /// </summary>
        public double Speed { get; set; }

        /// <summary>
        /// Watts; NaN without a value (no power counts as 0).
        /// </summary>
        public double Power { get; set; } = double.NaN;

        public double Cadence { get; set; } = double.NaN;
        public double HeartRate { get; protected set; } = double.NaN;

        /// <summary>
        /// Percent of the route's slope that the ride has.
        /// </summary>
        public double RealityLevel { get; set; } = 100;

        /// <summary>
        /// Watts the trainer holds instead of following the slope (a workout's interval); NaN for none.
        /// </summary>
        public double TargetPower { get; set; } = double.NaN;

        public double Altitude { get; private set; }

        /// <summary>
        /// Metres climbed.
        /// </summary>
        public double Climb { get; internal set; }

        /// <summary>
        /// Joules.
        /// </summary>
        public double Work { get; internal set; }

        /// <summary>
        /// Metres ridden along the route (a move of the rider adds none).
        /// </summary>
        public double RiddenDistance { get; private set; }

        /// <summary>
        /// The average power over the FTP; NaN without an FTP.
        /// </summary>
        public double IntensityFactor => Ftp > 0 ? AveragePower / Ftp : double.NaN;

        /// <summary>
        /// The hours ridden times the intensity factor squared, times 100.
        /// </summary>
        public double TrainingStressScore => SamplesBuffers[SydenorAttribute.Power].Samples.Count / 3600.0 * IntensityFactor * IntensityFactor * 100;

        /// <summary>
        /// 95 % of the best 20 minutes' average power; 0 before 20 minutes.
        /// </summary>
        public double EstimatedFtp => 0.95 * bestFtpWindowPower;

        /// <summary>
        /// The FTP the user's career has reached (the training sets it).
        /// </summary>
        public double CareerFtp { get; set; }

        public double CareerIntensityFactor => CareerFtp > 0 ? AveragePower / CareerFtp : double.NaN;

        public Dictionary<SydenorAttribute, SamplesBuffer> SamplesBuffers { get; } = new Dictionary<SydenorAttribute, SamplesBuffer>();

        public DraftingController DraftingController { get; }

        /// <summary>
        /// The part of the air drag that drafting takes off.
        /// </summary>
        protected virtual double DraftingFactor => DraftingController.Factor;

        private double AveragePower => SamplesBuffers[SydenorAttribute.Power].Average;

        private double BikeWeight =>
            deviceSet != null && DeviceEnvironment.GetInstance().BikeWeight > 0 ? DeviceEnvironment.GetInstance().BikeWeight : BikeType.BikeWeight();

        public SamplesBuffer GetSamplesBuffer(SydenorAttribute attribute) => SamplesBuffers.TryGetValue(attribute, out var buffer) ? buffer : null;

        /// <summary>
        /// NaN without a value.
        /// </summary>
        public double GetCurrentValue(SydenorAttribute attribute) => attribute switch
        {
            SydenorAttribute.Speed => Speed,
            SydenorAttribute.Power => Power,
            SydenorAttribute.Cadence => Cadence,
            SydenorAttribute.HeartRate => HeartRate,
            SydenorAttribute.Altitude => Altitude,
            SydenorAttribute.RealityLevel => RealityLevel,
            _ => double.NaN
        };

        public virtual void BackToStart() => RouteDistance = 0;

        /// <summary>
        /// Rides on for the seconds.
        /// </summary>
        public virtual void Update(double deltaTime)
        {
            if (deviceSet != null)
            {
                Power = deviceSet.GetPower();
                Cadence = deviceSet.GetCadence();
                HeartRate = deviceSet.GetHeartRate();
            }

            var slope = (Route?.GetSlope(RouteDistance) ?? 0) * RealityLevel / 100;
            if (Sport == SportProfile.Running)
            {
                if (deviceSet != null)
                    Speed = OrZero(deviceSet.GetSpeed());
            }
            else
            {
                var mass = Weight + BikeWeight;
                var angle = Math.Atan(slope / 100);
                var resistance = mass * Gravity * (RollingResistance * Math.Cos(angle) + Math.Sin(angle))
                                 + AirResistance * (1 - DraftingFactor) * Speed * Speed;
                Speed = Math.Max(0, Speed + (OrZero(Power) / Math.Max(Speed, 1) - resistance) / mass * deltaTime);
            }

            MoveTo(RouteDistance + Speed * deltaTime);
            Work += OrZero(Power) * deltaTime;
            SendSlope(slope);
            Sample(deltaTime);
        }

        /// <summary>
        /// Rides to the distance: adds the distance ridden and the climb, and raises FinishLineCrossed on reaching the finish.
        /// </summary>
        protected void MoveTo(double distance)
        {
            var wasAtFinish = IsAtFinish;
            var altitude = Altitude;
            var from = RouteDistance;
            RouteDistance = distance;
            RiddenDistance += RouteDistance - from;
            Climb += Math.Max(0, Altitude - altitude);
            if (!wasAtFinish && IsAtFinish)
                FinishLineCrossed?.Invoke(this);
        }

        private void SendSlope(double slope)
        {
            var trainer = deviceSet?.GetTrainer();
            var sent = double.IsNaN(TargetPower) ? slope : TargetPower;
            if (trainer == null || trainer == slopeTrainer && sent == sentSlope)
                return;

            if (double.IsNaN(TargetPower))
                trainer.SetSlope(slope);
            else
                trainer.SetTargetPower(TargetPower);
            slopeTrainer = trainer;
            sentSlope = sent;
        }

        private void Sample(double deltaTime)
        {
            for (sampleTime += deltaTime; sampleTime >= 1; sampleTime--)
            {
                foreach (var pair in SamplesBuffers)
                    pair.Value.Add(GetCurrentValue(pair.Key));

                var power = SamplesBuffers[SydenorAttribute.Power].Samples;
                ftpWindowPower += OrZero(power[power.Count - 1]) / FtpSeconds;
                if (power.Count > FtpSeconds)
                    ftpWindowPower -= OrZero(power[power.Count - 1 - FtpSeconds]) / FtpSeconds;
                if (power.Count >= FtpSeconds)
                    bestFtpWindowPower = Math.Max(bestFtpWindowPower, ftpWindowPower);
            }
        }

        private static double OrZero(double value) => double.IsNaN(value) ? 0 : value;
    }
}
