/*
 * Animates a runner avatar from Speed and an optional Cadence, loading only shoe, jersey, hair and
 * body models. Each Update sends the speed, which is 0 while paused, and a cadence value to the
 * animator, and entering pause fires the Pause trigger.
 */
using PeldaRia.AR.Characters;
using PeldaRia.Maths;
using PeldaRia.Maths.Spline;
using UnityEngine;

namespace PeldaRia.AR.Objects
{
    public class RunnerRenderer : BaseRenderer
    {
        protected struct AnimatorHash
        {
            public static readonly int Speed = Animator.StringToHash("Speed");
            public static readonly int Cadence = Animator.StringToHash("Cadence");
            public static readonly int Pause = Animator.StringToHash("Pause");
        }

        public float Cadence { get; set; }

        /// <summary>
        /// Static, so all runners share one curve; each instance's Awake rebuilds it with the same
        /// four speed-to-cadence points.
        /// </summary>
        private static LinearSpline cadenceForSpeedCurve;
        
        protected override void Awake()
        {
            base.Awake();
            cadenceForSpeedCurve = new LinearSpline();
            cadenceForSpeedCurve.AddPoint(1.0, 80);
            cadenceForSpeedCurve.AddPoint(2.0, 180);
            cadenceForSpeedCurve.AddPoint(4.0, 225);
            cadenceForSpeedCurve.AddPoint(7.0, 300);
        }

        protected override void SetupModels() {
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetBoots()), CharacterPartData.PartType.Shoes);
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetJersey()), CharacterPartData.PartType.Jersey);
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetHair()), CharacterPartData.PartType.Hair);
            avatarSetup.SetupModels(ARModelLoader.GetResourceModel(GetBody()), CharacterPartData.PartType.Body);
        }

        protected override void Update()
        {
            base.Update();

            float speed = Paused ? 0 : Speed;

            animator.SetFloat(AnimatorHash.Speed, speed);
            
            // A positive Cadence is sent as given; otherwise a value is derived from speed through
            // the curve.
            var cadence = Cadence > 0 ? Cadence : GetAnimatorCadenceForSpeed(speed);
            
            animator.SetFloat(AnimatorHash.Cadence, cadence);
        }

        /// <summary>
        /// The trigger is sent only on entering pause; no trigger is sent when resuming.
        /// </summary>
        protected override void OnPause(bool paused)
        {
            base.OnPause(paused);

            if (paused)
            {
                animator.SetTrigger(AnimatorHash.Pause);
            }
        }

        /// <summary>
        /// Divides the curve value by 240: at speed 2 the curve point 180 gives 0.75, and at speed
        /// 7 the point 300 gives 1.25.
        /// </summary>
        private float GetAnimatorCadenceForSpeed(float speed)
        {
            return ((float)cadenceForSpeedCurve.Y(speed)) / 240.0f;
        }

        private string GetBoots()
        {
            return ARModelLoader.GetBootsRunning(Male);
        }

        private string GetJersey()
        {
            return ARModelLoader.GetDefaultJerseyRunning(Male);
        }

        private string GetBody()
        {
            return ARModelLoader.GetDefaultBodyRunning(Male);
        }

        private string GetHair()
        {
            return ARModelLoader.GetDefaultHairRunning(Male);
        }
    }
}
