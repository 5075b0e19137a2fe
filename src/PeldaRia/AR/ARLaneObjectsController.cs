/*
 * Assigns lanes each frame so that lane-changing AR riders close together along the route sit side
 * by side instead of overlapping. After the base update, the code collects riders within 80 m of
 * the camera, with lap wrap-around on multilap routes, and gives them start-grid distances near
 * the route start. It sorts them by lane, then front to back, and places each one just outside the
 * riders placed before it. Lane changes are rate-limited, side offsets are set, and riders near
 * the camera are pushed sideways when no panorama is selected. Start must run first so the
 * start-row size is known.
 */
using System.Collections;
using System.Collections.Generic;
using PeldaRia.Maths;
using UnityEngine;

namespace PeldaRia.AR
{

    /// <summary>
    /// Allows depicting multiple lane-changing (multitrack) objects.
    /// </summary>
    public abstract class ARLaneObjectsController : ARObjectsController
    {
        //
        // Backstorage for properties.
        //
        public bool AllowStartOrder { get; set; } = true;
        /// <summary>
        /// Largest along-route gap in meters at which two riders still push each other into
        /// separate lanes; inside the start region GetOvertakingThreshold scales it down.
        /// </summary>
        public float OvertakingThreshold { get; set; } = 5f;
        /// <summary>
        /// Sum of the route's left and right side offsets, sampled once in Start;
        /// RiderCountInStartRow is derived from it.
        /// </summary>
        protected float StartRegionRouteWidth { get; private set; }
        protected int RiderCountInStartRow { get; private set; }

        //
        // Start position and lane parameters.
        //
        protected const float LaneWidth = 0.7f;
        /// <summary>
        /// Route distance below which start-grid spacing and the reduced overtaking threshold
        /// apply; both fade linearly and have no effect from this distance on.
        /// </summary>
        protected const float StartRegionDistance = 200; // Meters.
        /// <summary>
        /// Start-grid row spacing in meters, followed by the random jitter ranges along the route
        /// (distance) and across it (width), drawn once per start position.
        /// </summary>
        private const float StartRowsGap = 2.2f;
        private const float StartRowsRandomDistance = 0.4f;
        private const float StartRowsRandomWidth = 0.15f;
        /// <summary>
        /// Overtaking threshold used at route distance 0 when AllowStartOrder is set.
        /// </summary>
        private const float MinCollisionDistance = 1.33f;


        //
        // Shown riders by rider ID.
        //
        protected readonly Dictionary<int, ARLaneObject> riderObjects = new Dictionary<int, ARLaneObject>();

        //
        // Dynamically randomized start positions.
        //
        private readonly Dictionary<int, Vector2> randomizedStartOffsets = new Dictionary<int, Vector2>();

        //
        // List for collision detection.
        //
        private readonly List<ARLaneObject> collisionList = new List<ARLaneObject>();

        /// <summary>
        /// Live view over the dictionary values, so it reflects later additions and removals.
        /// </summary>
        public IEnumerable<ARLaneObject> ArRiders => riderObjects.Values;

        /// <summary>
        /// Try to get an currently shown AR rider with the specified ID.
        /// </summary>
        /// <param name="riderId">The rider ID.</param>
        /// <param name="arRider">Out. The AR rider.</param>
        /// <returns>True, if the rider is actually shown; otherwise, false</returns>
        public bool TryGetArRider(int riderId, out ARLaneObject arRider)
        {
            return this.riderObjects.TryGetValue(riderId, out arRider);
        }

        protected virtual void Start()
        {
            // The 100 is passed where the offset helpers expect a frame. Example: side offsets
            // summing to 3 m give ceil(3 / 0.7) = 5 riders per start row; with no route the width
            // is 0 and the count falls back to 1.
            const float startRegion = 100f;
            StartRegionRouteWidth = GetRouteLeftOffset(startRegion) + GetRouteRightOffset(startRegion);
            RiderCountInStartRow = Mathf.Max(1, Mathf.CeilToInt(StartRegionRouteWidth / ARLaneObjectsController.LaneWidth));
        }

        protected override void UpdateObjects(float videoFrame, float visibilityRear, float visibilityFront)
        {
            base.UpdateObjects(videoFrame, visibilityRear, visibilityFront);

            // Lane assignment needs the route's side offsets; without a route or video sync the
            // base update has still run, but lanes keep their previous values.
            if (Route == null || videoSync == null)
            {
                return;
            }
            DetectRidersCollisions(this.CameraDistance);
        }

        /// <summary>
        /// Multitrack logic.
        /// </summary>
        /// <param name="cameraDistance">Actual video player distance (meters).</param>
        private void DetectRidersCollisions(float cameraDistance)
        {
            // Only riders within 80 m on either side of the camera take part; DistanceSort holds
            // the distance used for ordering, shifted by one lap when a rider is counted across
            // the lap seam.
            float rangeFrom = cameraDistance - 80;
            float rangeTo = cameraDistance + 80;
            this.collisionList.Clear();

            // Collecting active riders near the camera.
            foreach (ARLaneObject arRider in this.riderObjects.Values)
            {
                if (arRider.gameObject.activeSelf && !arRider.IsAtFinish)
                {
                    if (arRider.Distance >= rangeFrom && arRider.Distance <= rangeTo)
                    {
                        collisionList.Add(arRider);
                        arRider.DistanceSort = arRider.Distance;
                    }
                    else
                        // Should be added in the case of circular final map too.
                        if (IsMultilap)
                    {
                        // in case of rider is in the end of route, and the player in the beginning.
                        if (arRider.Distance + this.lapLength >= rangeFrom && arRider.Distance + this.lapLength <= rangeTo)
                        {
                            // Example: lap 1000 m, camera at 990, rider at 5: 5 + 1000 = 1005 lies
                            // within 910..1070, so the rider sorts 15 m ahead of the camera.
                            this.collisionList.Add(arRider);
                            arRider.DistanceSort = arRider.Distance + (float)this.lapLength;
                        }
                        else // in case of rider in the beginning, and the player is in the end.
                        if (arRider.Distance - this.lapLength >= rangeFrom && arRider.Distance - this.lapLength <= rangeTo)
                        {
                            // Example: lap 1000 m, camera at 10, rider at 985: 985 − 1000 = −15
                            // lies within −70..90, so the rider sorts 25 m behind the camera.
                            this.collisionList.Add(arRider);
                            arRider.DistanceSort = arRider.Distance - (float)this.lapLength;
                        }
                    }
                }
            }

            // Subsample models distanses
            foreach (var arRider in this.collisionList)
            {
                // Near the start, Distance is replaced by the start-grid distance and DistanceSort
                // is reset to it, so grid rows separate riders that share a route distance.
                if (arRider.RouteDistance < StartRegionDistance)
                {
                    arRider.Distance = GetModelRouteDistance(arRider.StartPosition, arRider.RouteDistance);
                    arRider.DistanceSort = arRider.Distance;
                }
            }

            // Lane ascending, then DistanceSort descending; GetLane relies on this order when it
            // scans earlier entries.
            this.collisionList.Sort((r1, r2) =>
            {
                int res = r1.Lane.CompareTo(r2.Lane);
                if (res == 0)
                {
                    res = r2.DistanceSort.CompareTo(r1.DistanceSort); // Front to back.
                }

                return res;
            });

            var deltaTime = Time.deltaTime;
            for (int i = 0; i < this.collisionList.Count; i++)
            {
                ARLaneObject arRider = this.collisionList[i];
                var oldLane = arRider.Lane;
                // Passing i limits GetLane to riders placed before this one, whose lanes have
                // already been updated this frame.
                var lane = GetLane(arRider.RouteDistance, arRider.DistanceSort, i);
                // LaneWidth stays 0 until the loop below first sets it, and
                // ResetCollisionDetectionParameters zeroes it, so a fresh rider snaps straight to
                // its lane. After that a lane may fall by at most 1 and rise by at most 1.5 lanes
                // per second (at deltaTime 0.02: −0.02..+0.03), and DeltaLane records the rate
                // that drives the lean in ARLaneObject.
                if (arRider.LaneWidth != 0)
                {
                    lane = Mathf.Clamp(lane, oldLane - (1f * deltaTime), oldLane + (1.5f * deltaTime));
                    arRider.DeltaLane = (lane - oldLane) / deltaTime;
                }

                arRider.Lane = lane;
            }

            foreach (ARLaneObject arRider in this.collisionList)
            {
                arRider.LaneWidth = ARLaneObjectsController.LaneWidth;
                // BaseOffset is the route side offset at the rider's frame (left side on
                // left-handed routes, right side otherwise) plus the start-grid sideways jitter,
                // which Mathf.Lerp fades to 0 once Distance reaches 200 m because Unity clamps its
                // t to 0..1.
                float routeLeft = Route.LeftHanded
                    ? GetRouteLeftOffset(arRider.Frame)
                    : GetRouteRightOffset(arRider.Frame);
                Vector2 startOffset = GetStartOffset(arRider.StartPosition);
                float routeStart = Mathf.Lerp(startOffset.x, 0, arRider.Distance / StartRegionDistance);
                arRider.BaseOffset = routeLeft + routeStart;
            }

            // LaneCamera in player area
            if (SelectedPanorama == null)
            {
                // Riders within 4 m of the camera get a sideways LaneCamera offset; for farther
                // riders any existing offset decays toward 0 by deltaTime each frame.
                const float maxAvasionDistance = 4f;
                for (int i = 0; i < this.collisionList.Count; i++)
                {
                    ARLaneObject arRider = this.collisionList[i];
                    var absDistance = System.Math.Abs(arRider.Distance - cameraDistance);
                    if (absDistance > maxAvasionDistance)
                    {
                        if (arRider.LaneCamera > 0)
                        {
                            arRider.LaneCamera = Mathf.Max(0, arRider.LaneCamera - deltaTime);
                        }
                        else if (arRider.LaneCamera < 0)
                        {
                            arRider.LaneCamera = Mathf.Min(0, arRider.LaneCamera + deltaTime);
                        }
                    }
                    else
                    {
                        float shouldBeDelta = VTMath.Lerp(0, 1, maxAvasionDistance, 0, absDistance);
                        float realPos = arRider.Lane * arRider.LaneWidth - arRider.BaseOffset; // Left offsets are negative
                        // Once LaneCamera is nonzero its sign fixes the side, so a rider keeps
                        // evading the same way; only at 0 is the side picked by which side of the
                        // camera the rider is on.
                        bool toLeft;
                        if (arRider.LaneCamera < 0)
                        {
                            toLeft = true;
                        }
                        else if (arRider.LaneCamera > 0)
                        {
                            toLeft = false;
                        }
                        else
                        {
                            toLeft = realPos < 0;
                        }

                        if (toLeft)
                        {
                            // Clamping to ±float.Epsilon keeps LaneCamera nonzero, which preserves
                            // the chosen side for the next frame.
                            arRider.LaneCamera = Mathf.Min(-realPos - shouldBeDelta, -float.Epsilon);
                        }
                        else
                        {
                            arRider.LaneCamera = Mathf.Max(shouldBeDelta - realPos, float.Epsilon);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans collisionList from count − 1 down to 0 and returns the highest lane needed to
        /// clear those riders: each rider within the overtaking threshold raises the result to its
        /// lane plus the collision parameter. The scan stops once a rider's lane is more than one
        /// below the current result. Example: 0.5 m from a rider in lane 0 gives parameter 1 and
        /// lane 1. A count of −1 scans the whole list.
        /// </summary>
        protected float GetLane(float routeDistance, float modelDistance, int count = -1)
        {
            if (count == -1)
            {
                count = this.collisionList.Count;
            }

            // Start Order Profile.
            var threshold = GetOvertakingThreshold(routeDistance);
            float lane = 0;
            for (int i = count - 1; i >= 0; i--)
            {
                ARLaneObject collisionRider = this.collisionList[i];
                if (collisionRider.Lane + 1 < lane)
                {
                    break;
                }

                var delta = GetCollisionParameter(modelDistance, collisionRider.DistanceSort, threshold);
                if (delta > 0)
                {
                    lane = Mathf.Max(collisionRider.Lane + delta, lane);
                }
            }

            return lane;
        }

        /// <summary>
        /// Example: with AllowStartOrder and the default 5 m, route distance 100 gives Lerp(1.33,
        /// 5, 0.5) ≈ 3.17 m; from 200 m on the threshold is OvertakingThreshold itself.
        /// </summary>
        protected float GetOvertakingThreshold(float routeDistance)
        {
            var threshold = OvertakingThreshold;
            if (AllowStartOrder && routeDistance < StartRegionDistance)
            {
                threshold = Mathf.Lerp(ARLaneObjectsController.MinCollisionDistance, threshold, routeDistance / ARLaneObjectsController.StartRegionDistance);
            }

            return threshold;
        }

        /// <summary>
        /// Each start position gets one random offset, drawn on first use and cached, so its jitter
        /// stays fixed across frames; x lies within ±0.15 m across the route and y within ±0.4 m
        /// along it.
        /// </summary>
        private Vector2 GetStartOffset(int atIndex)
        {
            if (this.randomizedStartOffsets.TryGetValue(atIndex, out var offset))
            {
                return offset;
            }

            var x = Random.Range(-ARLaneObjectsController.StartRowsRandomWidth, ARLaneObjectsController.StartRowsRandomWidth);
            var y = Random.Range(-StartRowsRandomDistance, StartRowsRandomDistance);
            offset = new Vector2(x, y);
            this.randomizedStartOffsets.Add(atIndex, offset);
            return offset;
        }

        /// <summary>
        /// Integer division turns the start position into a row index; rows lie 2.2 m apart beyond
        /// a 6 m base, plus the cached jitter, and the extra distance fades to 0 at 200 m. Example:
        /// position 7 with 5 riders per row is row 1, giving 8.2 m plus jitter; at route distance
        /// 50 the factor is 0.75, so the result is about 56.15 m.
        /// </summary>
        public float GetModelRouteDistance(int startPosition, float routeDistance)
        {
            if (AllowStartOrder && routeDistance < ARLaneObjectsController.StartRegionDistance)
            {
                float startDistance = ((startPosition - 1) / RiderCountInStartRow * StartRowsGap) + 6 + GetStartOffset(startPosition).y;
                startDistance = Mathf.Lerp(startDistance, 0, routeDistance / ARLaneObjectsController.StartRegionDistance);
                return routeDistance + startDistance;
            }

            return routeDistance;
        }

        /// <summary>
        /// Maps the absolute gap between two distances to a lane push: 1 below 1 m, 0 above
        /// maxDistance, and in between the VTMath.Lerp result for the points (1, 1) and
        /// (maxDistance, 0).
        /// </summary>
        protected static float GetCollisionParameter(float distSource, float distOther, float maxDistance)
        {
            var delta = distSource - distOther;
            if (delta < 0)
            {
                delta = -delta;
            }

            if (delta < 1f)
            {
                return 1f;
            }

            if (delta > maxDistance)
            {
                return 0;
            }

            return VTMath.Lerp(1, 1f, maxDistance, 0, delta);
        }

        /// <summary>
        /// Returns 0 with no route, so Start can run before a route is assigned; the right-side
        /// helper below does the same.
        /// </summary>
        private float GetRouteLeftOffset(float frame)
        {
            if (Route == null)
            {
                return 0;
            }

            return Route.GetLeftSideOffset(frame);
        }

        private float GetRouteRightOffset(float frame)
        {
            if (Route == null)
            {
                return 0;
            }

            return Route.GetRightSideOffset(frame);
        }
    }
}
