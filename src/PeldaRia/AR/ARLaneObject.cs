using UnityEngine;

namespace PeldaRia.AR
{

    /// <summary>
    /// Lane-changing AR object.
    /// </summary>
    public class ARLaneObject : ARObject
    {
        //
        // Backing storage for properties.
        //
        private float lean;

        //
        // Constants.
        //
        private const float MaxLean = 8f;
        /// <summary>
        /// Degrees per second; caps how fast the lean angle may follow the lane rate, so a jump in
        /// DeltaLane eases in over several frames.
        /// </summary>
        private const float MaxLeanChange = 30f;

        /// <summary>
        /// Start position of the model along the route (if it is before <see cref="ARLaneObjectsController.StartRegionDistance"/>)
        /// </summary>
        public int StartPosition { get; set; } = 0;

        /// <summary>
        /// True if the rider has finished.
        /// </summary>
        public bool IsAtFinish { get; set; }
        /// <summary>
        /// Actual distance along the route (meters).
        /// </summary>
        public float RouteDistance { get; set; }

        /// <summary>
        /// Desired position across video track measured in lanes.
        /// </summary>
        public float Lane { get; set; }

        /// <summary>
        /// Ground surface offset.
        /// </summary>
        public float BaseOffset { get; set; }

        /// <summary>
        /// The rate of change of the Lane in lanes/second.
        /// </summary>
        public float DeltaLane { get; set; }

        /// <summary>
        /// Lane dimensions in meters.
        /// </summary>
        public float LaneWidth { get; set; }

        /// <summary>
        /// Moving speed in km/h.
        /// </summary>
        public float Speed { get; set; }

        /// <summary>
        /// Offset to move this model sideways viewing widh main camera location.
        /// </summary>
        public float LaneCamera { get; set; } = 0;

        /// <summary>
        /// Is offset to move this model sideways fixed.
        /// </summary>
        public bool FixedCameraLane { get; set; } = false;

        /// <summary>
        /// For sorting in lane assignment procedure.
        /// </summary>
        public float DistanceSort { get; set; }

        /// <summary>
        /// When we exit the panorama mode, we need to reset the lane of the rider
        /// and the lane-changing parameters, so no unwanted lane transitions occur.
        /// </summary>
        public void ResetCollisionDetectionParameters()
        {
            // Everything the lane solver and camera avoidance carry between frames is zeroed.
            // LaneWidth of zero makes the next lane step jump straight to its target instead of
            // being rate-limited.
            StartPosition = 0;
            this.lean = 0;
            Lane = 0;
            DeltaLane = 0;
            LaneWidth = 0;
            LaneCamera = 0;
            FixedCameraLane = false;
            DistanceSort = 0;
        }

        public override void UpdateTransform()
        {
            UpdateLean();
            Quaternion rotation = GetCameraRotation(this.frame);
            Vector3 cameraPosition = GetFilteredCameraPosition(this.frame);

            // A left-handed route mirrors the sideways axis so lane numbers grow toward the same
            // side of the road.
            var handedFactor = route.LeftHanded ? -1f : 1f;
            var laneCamera = FixedCameraLane ? 0 : LaneCamera;
            // Sideways meters: lane index plus camera avoidance, times lane width, minus the
            // ground offset. Example: width 0.7, lane 2, no avoidance, base 1.5 gives 0.7*2-1.5 =
            // -0.1 m before the handed factor.
            Vector3 offset = Vector3.left * handedFactor * ((LaneWidth * (Lane + laneCamera) - BaseOffset));
            transform.position = cameraPosition + rotation * (offset + PositionOffset);
            // Lean is applied last, about the local X axis, on top of the route and model
            // rotations.
            transform.rotation = rotation * Quaternion.Euler(RotationOffset) * Quaternion.Euler(this.lean, 0, 0);
            transform.localScale = Scale;
        }

        /// <summary>
        /// Updates rider lean angle.
        /// </summary>
        private void UpdateLean()
        {
            float lean = DeltaLane;
            // First limit the change per frame to MaxLeanChange*deltaTime, then the absolute angle
            // to ±MaxLean. Example at 60 fps: at most 0.5 degrees per frame, never past 8.
            lean = Mathf.Clamp(lean, this.lean - MaxLeanChange * Time.deltaTime, this.lean + MaxLeanChange * Time.deltaTime);
            this.lean = Mathf.Clamp(lean, -MaxLean, MaxLean);
        }
    }

}
