/*
 * Drives a cyclist avatar's animator, wheel spin, visibility and materials from ride values pushed
 * into its public properties. Update first derives DifficultyLevel from a one-second power window,
 * then runs base.Update. It then forwards cadence, slope, speed, pause and difficulty to the
 * animator, sending each only on change where a cached last* field exists. When IsAtFinish turns
 * true, it takes over the video frame for a five-second roll-out that slows the rider to a stop,
 * and keeps the rider shown until fifteen seconds after the finish. FixedUpdate spins the wheel
 * transforms found in Awake, and SetupModels picks bike, helmet and clothing models by gender and
 * time-trial flag.
 */
using System;
using PeldaRia.AR.Characters;
using PeldaRia.Maths;
using PeldaRia.Utility;
using UnityEngine;

namespace PeldaRia.AR.Objects
{
    public class RiderRenderer : BaseRenderer
    {
        /// <summary>
        /// Number of one-second power samples in UpdateDiffciulityLevel's ring buffer. The average
        /// always divides by this count, so until the ring fills, the empty zero slots pull it
        /// down.
        /// </summary>
        private const int PowerWindowSize = 10;

        private const float Circumference               = 2.1309738f;
        private const double SpeedLimitForWheelRotation  = 10;//~36km/h in m/s units
        private const double MaxAngularSpeed      = 1689.3684817282528;
        /// <summary>
        /// Upper bound, in degrees, on how far FixedUpdate turns each wheel in one call.
        /// </summary>
        private const double MaxAnglePerFrame           = 6.5; //deg

        private const float AfterFinishRideInSec = 5;

        /// <summary>
        /// Starts at 1, so the first Update always sends the speed float, and a rider starting at
        /// speed 0 also gets a ride_stop trigger.
        /// </summary>
        private float lastSpeed = 1;
        /// <summary>
        /// -1 never equals a visibility level, so the first Update always applies renderer
        /// enabling.
        /// </summary>
        private float lastVisibilitylevel = -1;
        private bool lastPauseState;
        /// <summary>
        /// float.MinValue lets the first difficulty change pass the two-second gap check in Update.
        /// </summary>
        private float lastDiffLevelChange = float.MinValue;
        private int lastDifficultyLevel;

        /// <summary>
        /// Roll-out state after the finish: seconds since finishing, frames advanced past the
        /// finish frame, the speed captured at the finish, and the forward offset once the video
        /// runs out. All four are zeroed whenever IsAtFinish is false, and afterFinishFrame and
        /// afterFinishOffsetZ both being zero marks the first finishing frame.
        /// </summary>
        private float afterFinishTime;
        private float afterFinishFrame;
        private float finishPassSpeed;
        private float afterFinishOffsetZ;

        /// <summary>
        /// Power ring buffer state: time of the last write, slot last written, running sum of all
        /// slots, time of the last detected peak, and the count of consecutive rising samples.
        /// </summary>
        private float lastPowerWinWrite;
        private int lastPowerWinIndex;
        private float PowerWinSum;
        private float[] powerWindow = new float[PowerWindowSize];
        private float lastPowerPeak = float.MinValue;
        private int powerPeakSum;

        private Transform wheelFront;
        private Transform wheelRear;
            
        private float lookTime;

        private bool lockIdleAnimations;
        
        /// <summary>
        /// Animator parameter ids are hashed once, so per-frame Set calls pass ints instead of
        /// strings.
        /// </summary>
        protected struct AnimatorHash
        {
            public static int speed = Animator.StringToHash("speed");
            public static int win = Animator.StringToHash("win");
            public static int cadence = Animator.StringToHash("cadence");
            public static int slope = Animator.StringToHash("slope");
            public static int rideStop = Animator.StringToHash("ride_stop");
            public static int randomizer = Animator.StringToHash("randomizer");
            public static int difficultyMode = Animator.StringToHash("difficulity_mode");
            public static int padallingChanged = Animator.StringToHash("padalling_changed");
            public static int trainingPause = Animator.StringToHash("training_pause");
            public static int trainingResume = Animator.StringToHash("training_resume");
            public static int look_left = Animator.StringToHash("LookLeft");
            public static int look_right = Animator.StringToHash("LookRight");
            public static int look_down = Animator.StringToHash("LookDown");
            public static int blockIdle = Animator.StringToHash("BlockIdle");
            public static int idleAnimSpeed = Animator.StringToHash("IdleAnimationSpeed");
        }

        public float Cadence { get; set; }

        public int DifficultyLevel { get; set; }

        public float Power { get; set; }

        public float Weight { get; set; }

        public float Slope { get; set; }

        public Texture2D HelmTexture { get; set; }

        public Texture2D BikeTexture { get; set; }

        public bool WinAnimation { get; set; }

        public bool TimeTrialBike { get; private set; }

        public GameObject FakeShadowRenderer { get; set; }

        public bool LockIdleAnimations
        {
            get => lockIdleAnimations;
            // Writes BlockIdle to the animator only when the value actually changes.
            set
            {
                if (value != lockIdleAnimations)
                {
                    animator.SetBool(AnimatorHash.blockIdle, value);
                    lockIdleAnimations = value;
                }
            }
        }
        
        /// <summary>
        /// Caches the wheel transforms that FixedUpdate rotates on every physics step.
        /// </summary>
        protected override void Awake () {
            base.Awake ();

            avatarSetup.GetWheels (ref wheelFront, ref wheelRear);
        }

        /// <summary>
        /// Calls the base Initialize with the gender first, then records the time-trial flag that
        /// GetBike, GetHelmet and GetGlasses read.
        /// </summary>
        public void Initialize(bool male, bool timeTrialBike)
        {
            Initialize(male);
            TimeTrialBike = timeTrialBike;
        }

        /// <summary>
        /// On re-enable, schedules a new look and re-sends the cached difficulty, the pedalling
        /// trigger and, if paused, the pause trigger, so the animator matches the cached state
        /// again; all of this is skipped while animator is null.
        /// </summary>
        void OnEnable()
        {
            if (animator != null)
            { 
                PlanNextLook();
                animator.SetFloat(AnimatorHash.randomizer, UnityEngine.Random.value);
                animator.SetInteger(AnimatorHash.difficultyMode, lastDifficultyLevel);
                animator.SetTrigger(AnimatorHash.padallingChanged);
                if (lastPauseState) animator.SetTrigger(AnimatorHash.trainingPause);
            }
        }

        protected override void Start()
        {
            base.Start();
            animator.SetFloat(AnimatorHash.randomizer, UnityEngine.Random.value);
            // Gives each rider its own idle playback rate between 0.667 and 1.333.
            animator.SetFloat(AnimatorHash.idleAnimSpeed, UnityEngine.Random.Range(0.667f, 1.333f));
            PlanNextLook();
        }

        /// <summary>
        /// Turns both wheels about their local X axis by an angle derived from Speed; while Paused
        /// the angle stays 0. Example: Speed 5 gives 5 / 2.1309738 ≈ 2.35 turns per second and
        /// speedDeg ≈ 844.7, which is then passed through VTMath.Lerp against MaxAngularSpeed and
        /// clamped to 0..MaxAnglePerFrame.
        /// </summary>
        void FixedUpdate()
        {
            double deltaAngle = 0;
            if (!Paused)
            {
                // Wheel turns a second, from the speed over the circumference; at or above the
                // wheel-rotation speed limit the limit is used instead of Speed, so fast riders do
                // not spin the wheels past what one frame can show.
                double wheelTurnsPerSecond = (SpeedLimitForWheelRotation > Speed ? Speed : SpeedLimitForWheelRotation) / Circumference;
                // 60 * 6 is 360, so this is degrees turned per second.
                double speedDeg = 60 * 6 * wheelTurnsPerSecond;
                deltaAngle = Maths.VTMath.Clamp(Maths.VTMath.Lerp(0, 0, MaxAngularSpeed, MaxAnglePerFrame, speedDeg), 0, MaxAnglePerFrame);
            }
            wheelFront.transform.Rotate(new Vector3(1.0f, 0, 0), (float)deltaAngle);
            wheelRear.transform.Rotate(new Vector3(1.0f, 0, 0), (float)deltaAngle);
        }

        protected override void Update()
        {
            // Recomputed every frame from Power and Weight before the animator checks below read
            // it, so any value set on DifficultyLevel from outside is overwritten.
            UpdateDiffciulityLevel();

            base.Update();

            // The animator gets cadence 0 for the whole finish sequence.
            animator.SetFloat(AnimatorHash.cadence, IsAtFinish ? 0 : Cadence);
            // Slope is scaled by 100, so 0.05 reaches the animator as 5.
            animator.SetFloat(AnimatorHash.slope, Slope * 100.0f);
            animator.SetFloat(AnimatorHash.randomizer, UnityEngine.Random.value);

            // Local copies that the finish sequence and pause handling override before they are
            // forwarded.
            var speed = Speed;
            bool paused = Paused;

            //finishing sequence
            if (IsAtFinish)
            {
                if (afterFinishTime < AfterFinishRideInSec)
                {
                    // ManualVisibility is 1000 during the finish until the fifteen-second mark,
                    // and 0 while riding.
                    ManualVisibility = 1000;

                    // Video speed at Distance minus AfterFinishRideInSec, used as the reference
                    // for turning the slowing rider speed into video frames.
                    float speedAtFinish = videoSync.GetVideoSpeedAtDistance(Distance - AfterFinishRideInSec);

                    // Both are zero only on the first finishing frame, so the pass speed is
                    // captured once and win fires once; 10 is used when Speed is not positive.
                    if (afterFinishFrame == 0 && afterFinishOffsetZ == 0) {
                        finishPassSpeed = Speed > 0 ? Speed : 10;

                        if(WinAnimation)
                            animator.SetTrigger(AnimatorHash.win);
                    }

                    // Pause is ignored during the roll-out, so the rider keeps moving until it
                    // stops.
                    paused = false;

                    afterFinishTime += Time.deltaTime;
                    // Capped, so the Lerp fraction below never exceeds 1.
                    afterFinishTime = Math.Min(AfterFinishRideInSec, afterFinishTime);
                    // Example: a pass speed of 8 with 2.5 s elapsed gives 8 * (1 - 0.5) = 4.
                    speed = Mathf.Lerp(finishPassSpeed, 0, afterFinishTime / AfterFinishRideInSec);
                    // Frames advance in proportion to rider speed over video speed; at half the
                    // video speed and 30 fps, each second adds 15 frames.
                    afterFinishFrame += speed / speedAtFinish * Time.deltaTime * VideoPlayer.FrameRate;
                    // Finish frame plus roll-out frames, capped at the last camera position.
                    frame = Math.Min((float)(route.CameraPositions.Length - 1), videoSync.GetVideoFrameAtDistance(Distance) + afterFinishFrame);

                    // Once the video has no frames left, the rest of the roll-out moves the rider
                    // forward along z instead.
                    if (frame == route.CameraPositions.Length - 1) {
                        afterFinishOffsetZ += speed * Time.deltaTime;
                    }
                }
                else
                {
                    // Here speed still holds Speed, so ride_stop fires on every frame that the
                    // incoming Speed stays positive after the roll-out.
                    if (speed > 0)
                    {
                        animator.SetTrigger(AnimatorHash.rideStop);
                    }
                    
                    afterFinishTime += Time.deltaTime;
                    speed = 0;

                    // Hidden with -1 once fifteen seconds have passed since the finish, with the
                    // five roll-out seconds counted in.
                    if(afterFinishTime > 15)
                        ManualVisibility = -1;
                    else
                        ManualVisibility = 1000;
                }

                // Sets the roll-out offset before UpdateTransform places the rider.
                PositionOffset.z = afterFinishOffsetZ;
                transform.localScale = Vector3.one * route.RiderScale;

                UpdateTransform();
            }
            else
            {
                transform.localScale = Vector3.one * route.RiderScale;

                if (paused) speed = 0;

                // Resets all finish state, so a later finish starts its roll-out from zero.
                ManualVisibility = 0;
                afterFinishTime = 0;
                afterFinishFrame = 0;
                afterFinishOffsetZ = 0;
                PositionOffset.z = 0;
            
                // When the look time passes, PlanNextLook sets the next one first, then one of
                // three look triggers fires at random; Range(0,3) on ints yields 0, 1 or 2.
                if (Time.time > lookTime)
                {
                    PlanNextLook();
                    switch (UnityEngine.Random.Range(0,3))
                    {
                        case 0:
                            animator.SetTrigger(AnimatorHash.look_down);
                            break;
                        case 1:
                            animator.SetTrigger(AnimatorHash.look_left);
                            break;
                        case 2:
                            animator.SetTrigger(AnimatorHash.look_right);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Fires resume on leaving pause and pause on entering it; lastPauseState is updated
            // here, before the speed and difficulty checks read it.
            if (paused != lastPauseState)
            {
                if (lastPauseState)
                    animator.SetTrigger(AnimatorHash.trainingResume);
                else
                    animator.SetTrigger(AnimatorHash.trainingPause);
                lastPauseState = paused;
            }

            // The speed float is sent only on change; a drop to exactly 0 from moving fires
            // ride_stop, unless the drop comes from pausing.
            if (lastSpeed != speed)
            {
                animator.SetFloat(AnimatorHash.speed, speed);
                if (speed == 0 && lastSpeed > 0f && !lastPauseState)
                {
                    animator.SetTrigger(AnimatorHash.rideStop);
                }
                lastSpeed = speed;                
            }

            // Difficulty reaches the animator only while moving and not paused, and at least two
            // seconds after the last change; until then lastDifficultyLevel keeps the old value,
            // so the change is retried each frame.
            if (lastSpeed > 0 && lastDifficultyLevel != DifficultyLevel && !lastPauseState && Math.Abs(Time.time - lastDiffLevelChange) > 2)
            {
                lastDifficultyLevel = DifficultyLevel;
                animator.SetInteger(AnimatorHash.difficultyMode, lastDifficultyLevel);
                animator.SetTrigger(AnimatorHash.padallingChanged);
                lastDiffLevelChange = Time.time;
            }

            // Runs only when VisibilityLevel changes. Renderers are on for any level above 0,
            // shaders switch when crossing level 1 in either direction, and opacity is pushed for
            // every level below 1.
            if (lastVisibilitylevel != VisibilityLevel)
            {
                foreach (var renderer in avatarSetup.AllRenderers)
                {
                    renderer.enabled = VisibilityLevel > 0;
                }

                if (lastVisibilitylevel == 1 && VisibilityLevel < 1)
                {
                    SetRenderersMaterials();
                }

                if (lastVisibilitylevel < 1 && VisibilityLevel == 1)
                {
                    SetRenderersMaterials();
                }

                if (VisibilityLevel < 1)
                {
                    UpdateRenderersAlpha();
                }

                lastVisibilitylevel = VisibilityLevel;
            }
        }

        /// <summary>
        /// Loads each part model by resource name and hands it to avatarSetup; watch, bibs, socks
        /// and gloves are added only for male riders, and the body goes last. InitMaterials runs
        /// after all parts, so the textures reach the loaded bike and helmet.
        /// </summary>
        protected override void SetupModels() {
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetBike()), CharacterPartData.PartType.Bike);
            avatarSetup.SetupWheels(ARModelLoader.GetResourceModel(GetWheels()));
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetHelmet()), CharacterPartData.PartType.Helmet);
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetBoots()), CharacterPartData.PartType.Shoes);
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetGlasses()), CharacterPartData.PartType.Glasses);
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetJersey()), CharacterPartData.PartType.Jersey);
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetHair()), CharacterPartData.PartType.Hair);
            if (Male)
            {
                avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetWatch()), CharacterPartData.PartType.Watch);
                avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetBibs()), CharacterPartData.PartType.Bibs);
                avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetSocks()), CharacterPartData.PartType.Socks);
                avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetGloves()), CharacterPartData.PartType.Gloves);
            }
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetBody()), CharacterPartData.PartType.Body);

            InitMaterials();
        }

        protected override void InitMaterials()
        {
            base.InitMaterials();
            // Adds the bike and helmet textures on top of the base material setup.
            avatarSetup.SetOtherPartTexture(CharacterPartData.PartType.Bike, BikeTexture);
            avatarSetup.SetOtherPartTexture(CharacterPartData.PartType.Helmet, HelmTexture);
        }

        /// <summary>
        /// Schedules the next look 6–10 s ahead when paused, otherwise 6–15 s, and picks a fresh
        /// idle playback rate.
        /// </summary>
        private void PlanNextLook()
        {
            lookTime = Time.time + UnityEngine.Random.Range(6.0f, Paused ? 10 : 15.0f);
            animator.SetFloat(AnimatorHash.idleAnimSpeed, UnityEngine.Random.Range(0.667f, 1.333f));
        }

        protected virtual void SetRenderersMaterials()
        {
            foreach (var material in avatarSetup.AllMaterials)
            {
                // Opaque shader at full visibility, alpha shader for any other level.
                material.shader = VisibilityLevel == 1 ? shaderNormal : shaderAplha;
            }
        }

        protected virtual void UpdateRenderersAlpha()
        {
            foreach (var material in avatarSetup.AllMaterials)
            {
                // Writes VisibilityLevel as each material's opacity, which takes effect alongside
                // the alpha shader chosen in SetRenderersMaterials.
                material.SetFloat(BaseRenderer.ShaderID.opacity, VisibilityLevel);
            }
        }

        /// <summary>
        /// Sets DifficultyLevel from Power per Weight and from a ten-sample average: 2 for two
        /// seconds after any peak, otherwise 1 when the ratio is above 2, otherwise 0. Example with
        /// Weight 75: Power 200 gives 2.67, so level 1; Power 700 gives 9.33 &gt; 8, a peak, so
        /// level 2. With Weight 0, positive Power divides to infinity and counts as a peak, while
        /// Power 0 gives NaN and level 0.
        /// </summary>
        private void UpdateDiffciulityLevel()
        {
            var currentAvg = PowerWinSum / PowerWindowSize;

            // Takes at most one sample per second. The index moves first, then the oldest slot's
            // value leaves the sum and the new Power takes its place, so the sum always covers all
            // ten slots.
            if (Math.Abs(Time.time - lastPowerWinWrite) >= 1)
            {
                lastPowerWinIndex++;
                lastPowerWinIndex %= PowerWindowSize;

                PowerWinSum -= powerWindow[lastPowerWinIndex];
                powerWindow[lastPowerWinIndex] = Power;
                PowerWinSum += Power;

                lastPowerWinWrite = Time.time;

                currentAvg = PowerWinSum / PowerWindowSize;

                // Counts consecutive samples more than 20% above the average with a ratio above 2;
                // any other sample resets the streak.
                if (Power > currentAvg * 1.2f && Power / Weight > 2)
                {
                    ++powerPeakSum;
                }
                else
                {
                    powerPeakSum = 0;
                }
            }

            // Three such samples in a row, a ratio above 8, or power above three times the average
            // with a ratio above 2 marks a peak at this moment.
            if (Power / Weight > 8 || powerPeakSum > 2 || (Power > currentAvg * 3 && Power / Weight > 2))
            {
                lastPowerPeak = Time.time;
            }

            if (Math.Abs(Time.time - lastPowerPeak) < 2)
            {
                DifficultyLevel = 2;
                return;
            }

            if (Power / Weight > 2)
            {
                DifficultyLevel = 1;
                return;
            }

            DifficultyLevel = 0;
        }

        /// <summary>
        /// Time-trial riders get the time-trial bike and helmet and no glasses model; the other
        /// parts ignore the flag.
        /// </summary>
        private string GetBike()
        {
            if (TimeTrialBike)
            {
                return ARModelLoader.GetTimeTrialBike(Male);
            }
            
            return ARModelLoader.GetDefaultBike(Male);
        }

        private string GetHelmet()
        {
            if (TimeTrialBike)
            {
                return ARModelLoader.GetTimeTrialHelmet(Male);
            }
            
            return ARModelLoader.GetDefaultHelmet(Male);
        }

        private string GetGlasses()
        {
            if (TimeTrialBike)
            {
                return null;
            }
            
            return ARModelLoader.GetGlasses(Male);
        }

        private string GetWheels()
        {
            return ARModelLoader.GetDefaultWheels(Male);
        }
        
        private string GetBoots()
        {
            return ARModelLoader.GetBootsCycling(Male);
        }
        
        private string GetBibs()
        {
            return ARModelLoader.GetDefaultBibs(Male);
        }

        private string GetJersey()
        {
            return ARModelLoader.GetDefaultJersey(Male);
        }

        private string GetSocks()
        {
            return ARModelLoader.GetDefaultSocks(Male);
        }

        private string GetHair()
        {
            return ARModelLoader.GetDefaultHair(Male);
        }

        private string GetWatch()
        {
            return ARModelLoader.GetDefaultWatch(Male);
        }

        private string GetBody()
        {
            return ARModelLoader.GetDefaultBody(Male);
        }

        private string GetGloves()
        {
            return ARModelLoader.GetDefaultGloves(Male);
        }
    }
}
