/*
 * Training altitude chart showing the route name, length and climb above the profile, plus a main
 * rider pin, an optional group leader pin, and cluster pins with shaded segments. Time trials also
 * get split markers. Cluster pins and segments live in active lists backed by stacks of hidden
 * spares, so UpdatePins reuses objects as cluster counts rise and fall. A distance maps to x as
 * its share of routeLength times the width, and pin heights come from NormalizedAltitudeFast.
 * Drags of the main rider pin return through MainRiderPinDistanceChangeAction and are reported
 * through the controller as a new absolute distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Training;
using Sydenor.Backend.Training.Riders;
using Sydenor.UI.Common.AltitudeChart;
using Sydenor.UI.Factories;
using PeldaRia.UI;
using Sydenor.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sydenor.UI.Training.AltitudeChart
{
    public class TrainingAltitudeChartView : AltitudeChartView
    {
        private const string AltitudeChartMaterialPath = "Materials/AltitudeChart/TrainingAltitudeChart";
        private const string SegmentMaterialPath = "Materials/AltitudeChart/TrainingAltitudeSegment";

        private const string ClimbIcon = "Images/Icons/icon-climb-new";
        private const string LengthIcon = "Images/Icons/icon-dist-new";

        /// <summary>
        /// groupPins[i] is the pin for cluster i, and groupSegment holds one segment per
        /// multi-rider cluster in cluster order. The stacks keep deactivated spares for reuse.
        /// </summary>
        private List<RiderPinViewBase> groupPins = new List<RiderPinViewBase>();
        private Stack<RiderPinViewBase> groupPinsPool = new Stack<RiderPinViewBase>();
        private List<UIRawImage> groupSegment = new List<UIRawImage>();
        private Stack<UIRawImage> groupSegmentPool = new Stack<UIRawImage>();
        /// <summary>
        /// Null until the first split coroutine runs; UpdateSplits returns early while it is null.
        /// </summary>
        private List<RouteDetailSplitData> routeSplits;
        /// <summary>
        /// Last followed rider distance, the base to which drag deltas are added.
        /// </summary>
        private double mainRiderDistance;

        private UIRect splitsRect;
        private UIRect pinsRect;
        private UIRect clustersRect;

        private UILabel routeNameLabel;
        private UIImageLabel routeClimbLabel;
        private UIImageLabel routeLengthLabel;
        private Material segmentMat;
        private IReadOnlyList<RidersCluster> clusters;

        public bool MainRiderDragging { get; set; } = false;
        public MainRiderPinWithDistanceInfoView MainRiderPin { get; private set; }
        public GroupRideLeaderPinView GroupLeaderPin { get; private set; }
        public bool MainRiderAtFinish { get; set; }

        protected override void Initialize()
        {
            base.Initialize();

            Height = 100;

            // Created in this order so that, with later Unity UI siblings drawn on top, cluster
            // segments lie under the pins and split markers lie over both.
            clustersRect = UIRect.Create<UIRect>(transform, "clustersRect");
            pinsRect = UIRect.Create<UIRect>(transform, "pinsRect");

            splitsRect = UIRect.Create<UIRect>(transform, "splitsRect");

            routeNameLabel = LabelFactory.Create(transform, 16, FontTypeFace.Proportional);
            routeNameLabel.name = "routeNameLabel";
            routeNameLabel.Color = Colors.White;

            routeLengthLabel = ImageLabelFactory.Create(transform, null, string.Empty, 16, FontTypeFace.Proportional);
            routeLengthLabel.name = "routeLengthLabel";
            routeLengthLabel.Label.Alignment = TextAnchor.MiddleRight;
            routeLengthLabel.Image.Sprite = Resources.Load<Sprite>(LengthIcon);
            routeLengthLabel.Image.Size = new Vector2(18, 10);
            routeLengthLabel.Label.Color = Colors.White;
            routeLengthLabel.Image.Color = Colors.White50;

            routeClimbLabel = ImageLabelFactory.Create(transform, Resources.Load<Sprite>(ClimbIcon), string.Empty, 16, FontTypeFace.Proportional);
            routeClimbLabel.name = "routeClimbLabel";
            routeClimbLabel.Image.Size = new Vector2(17, 10);
            routeClimbLabel.Image.Color = Colors.White50;
            routeClimbLabel.Label.Color = Colors.White;

            segmentMat = Resources.Load<Material>(SegmentMaterialPath);
        }

        protected override IAltitudeChartController CreateController()
        {
            return AddComponent<TrainingAltitudeChartController>();
        }

        protected override Material GetAltitudeChartMaterial()
        {
            return Resources.Load<Material>(AltitudeChartMaterialPath);
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            clustersRect.Size = Size;
            pinsRect.Size = Size;
            splitsRect.Size = Size;
            routeClimbLabel.TrimSize();
            routeLengthLabel.TrimSize();
            // 30 covers the two 15-unit gaps between the three labels, so the group is centred.
            // For example, widths 200, 80 and 70 give 380, and the name starts 190 left of
            // CenterX.
            float width = 30f + routeNameLabel.Width + routeClimbLabel.Width + routeLengthLabel.Width;
            
            routeNameLabel.Left = CenterX - width / 2;
            routeNameLabel.Bottom = Height - 22f;
            
            routeLengthLabel.CenterY = routeNameLabel.CenterY;
            routeLengthLabel.Left = routeNameLabel.Right + 15;
            
            routeClimbLabel.CenterY = routeLengthLabel.CenterY;
            routeClimbLabel.Left = routeLengthLabel.Right + 15;

            // Split markers are placed from Width and Height, so they are recomputed on every
            // layout.
            UpdateSplits();
        }

        public override void SetRoute(RouteDetailData route, bool timeTrial = false)
        {
            base.SetRoute(route, timeTrial);

            SetLabels(route);

            if (timeTrial)
            {
                // The markers are applied one frame later by the coroutine.
                StartCoroutine(ShowSplitMarkers(route.Splits));
            }
            else
            {
                // No splits: the markers of a time trial set before are hidden.
                StartCoroutine(ShowSplitMarkers(new List<RouteDetailSplitData>()));
            }
        }

        private void SetLabels(RouteDetailData route)
        {
            routeNameLabel.Text = route.RouteInfo.Name;
            routeNameLabel.TrimSize();
            routeNameLabel.Width += 5;
            routeNameLabel.Height += 2;
            NeedsLayoutChildren = true;

            UpdateUnits();
        }

        public void UpdateUnits()
        {
            // routeClimb and routeLength come from the base chart. The controller also calls this
            // when the unit system changes.
            routeClimbLabel.Text = Units.FormatClimb(routeClimb, Controller.UnitSystem);
            routeLengthLabel.Text = Units.FormatDistance(routeLength, Controller.UnitSystem);
            routeLengthLabel.Label.TrimSize(90);
            routeLengthLabel.Width = routeLengthLabel.Label.Width;

            NeedsLayoutChildren = true;
        }

        protected override double GetChartOffset()
        {
            return 0.5;
        }

        /// <summary>
        /// Reused pins are reactivated and keep their previous mode and colour until UpdatePins
        /// sets them. New pins go under pinsRect and are named after the current list count.
        /// </summary>
        private RiderPinViewBase RequestPin()
        {
            if (groupPinsPool.Count > 0)
            {
                var pin = groupPinsPool.Pop();
                pin.Active = true;
                return pin;
            }

            var pinView = UIRect.Create<RiderPinView>(pinsRect.transform, $"RiderPinView #{groupPins.Count}");
            pinView.Color = Color.white;

            return pinView;
        }

        private void StorePin(RiderPinViewBase pin)
        {
            pin.Active = false;
            groupPinsPool.Push(pin);
        }

        /// <summary>
        /// New segments use the chart's Texture with the segment material and a top-centre pivot,
        /// so UpdatePins can place them by their horizontal centre.
        /// </summary>
        private UIRawImage RequestSegment()
        {
            if (groupSegmentPool.Count > 0)
            {
                var segment = groupSegmentPool.Pop();
                segment.Hidden = false;
                return segment;
            }

            var newSegment = UIRect.Create<UIRawImage>(clustersRect.transform, $"Cluster Segment #{groupSegment.Count}");
            newSegment.Color = Color.white;
            newSegment.RawImageComponent.material = segmentMat;
            newSegment.RectTransform.pivot = new Vector2(0.5f, 1f);
            newSegment.Texture = Texture;

            return newSegment;
        }

        private void StoreSegment(UIRawImage segment)
        {
            segment.Hidden = true;
            groupSegmentPool.Push(segment);
        }

        /// <summary>
        /// The pin is created lazily in blue on the first call. The x position maps distance over
        /// routeLength to the width and centres the pin: 2500 of 10000 on a 400-wide chart gives
        /// 100 minus half the pin width.
        /// </summary>
        public void UpdateFollowedRiderPin(IRouteRider rider)
        {
            if (MainRiderPin == null)
            {
                CreateMainRiderPin(Colors.Blue);
            }
            
            double position = rider.RouteDistance;
            
            float pos = (float)(position / routeLength);
            float alt = NormalizedAltitudeFast(position);
            MainRiderPin.Position = new Vector2(pos * Size.x - MainRiderPin.Size.x / 2, Size.y * (1 - alt) - MainRiderPin.Size.y);
            
            // Stays double.MinValue unless the rider is a RouteRider.
            double climb = double.MinValue;

            if (rider is RouteRider routeRider)
            {
                climb = routeRider.Climb;
            }

            mainRiderDistance = rider.RouteDistance;
            MainRiderPin.UpdateValues(mainRiderDistance, climb);

            MainRiderAtFinish = rider.IsAtFinish;
            // Outside spectator mode the pin keeps the colour it was created with.
            if (Controller.SpectatorMode)
            {
                MainRiderPin.PinColor = rider.UserColor;
            }

            // Moved to the end of pinsRect's children so it draws above the cluster pins.
            MainRiderPin.SetAsLastSibling();
        }

        public void UpdateGroupLeaderPin(IRouteRider rider)
        {
            if (GroupLeaderPin == null)
            {
                GroupLeaderPin = UIRect.Create<GroupRideLeaderPinView>(pinsRect.transform);
            }

            // While the main pin is dragged, the leader pin is created if needed but neither moved
            // nor recoloured.
            if (MainRiderDragging)
            {
                return;
            }

            // The Button is added once and its listeners are replaced on every update, so a click
            // reports the rider from the latest call.
            if (Controller.SpectatorMode)
            {
                var button = GroupLeaderPin.GetComponent<Button>();
                
                if (button == null)
                {
                    button = GroupLeaderPin.AddComponent<Button>();
                }
                    
                button.onClick.RemoveAllListeners();
                    
                button.onClick.AddListener(() =>
                {
                    Controller.RiderPinClickedAction?.Invoke(rider.Id);
                });
            }

            double position = rider.RouteDistance;
            float pos = (float)(position / routeLength);
            float alt = NormalizedAltitudeFast(position);

            GroupLeaderPin.Position = new Vector2(pos * Size.x - GroupLeaderPin.Size.x / 2, Size.y * (1 - alt) - GroupLeaderPin.Size.y);
            GroupLeaderPin.SetColor(rider.UserColor);
            
            GroupLeaderPin.SetAsLastSibling();
        }

        public void CleanGroupLeader()
        {
            if (GroupLeaderPin != null)
            {
                // Destroy takes effect at the end of the frame. Afterwards Unity's null comparison
                // treats GroupLeaderPin as null, so the next UpdateGroupLeaderPin creates a fresh
                // pin.
                Destroy(GroupLeaderPin.gameObject);
            }
        }
        
        /// <summary>
        /// Walks the clusters in order, giving cluster i pin i and each multi-rider cluster the
        /// next segment. It then returns unused pins and segments to their pools, so an empty list
        /// hides them all.
        /// </summary>
        public void UpdatePins(IReadOnlyList<RidersCluster> clustersUpdate)
        {
            clusters = clustersUpdate;
            Vector2 size = Size;
            
            var groupSegmentIndex = 0;

            for (var i = 0; i < clusters.Count; i++)
            {
                var cluster = clusters[i];

                float position = (float)(cluster.MaxDistance / routeLength);

                // The list grows by one at a time, since i never skips past its count.
                if (groupPins.Count <= i)
                {
                    groupPins.Add(RequestPin());
                }

                var pin = groupPins[i];

                if (Controller.SpectatorMode)
                {
                    var button = pin.GetComponent<Button>();
                
                    if (button == null)
                    {
                        button = pin.AddComponent<Button>();
                    }
                    
                    button.onClick.RemoveAllListeners();
                    
                    // cluster is declared inside the loop, so each listener captures its own
                    // cluster and reports that cluster's first rider id.
                    button.onClick.AddListener(() =>
                    {
                        Controller.RiderPinClickedAction?.Invoke(cluster.FirstRiderID);
                    });
                }

                // A single rider sits at its distance. A group gets a segment from MinDistance to
                // MaxDistance, with its count pin over the middle and raised by 3 more.
                if (cluster.RidersCount == 1)
                {
                    pin.SetIconContent(cluster.FirstRiderColor);
                    float alt = NormalizedAltitudeFast(cluster.MaxDistance);
                    pin.Position = new Vector2(position * size.x - pin.Size.x / 2, size.y * (1 - alt) - pin.Size.y);
                }
                else
                {
                    pin.SetTextContent(cluster.RidersCount);

                    if (groupSegment.Count == groupSegmentIndex)
                    {
                        groupSegment.Add(RequestSegment());
                    }

                    var segment = groupSegment[groupSegmentIndex];


                    // Example: MinDistance 2000 and MaxDistance 3000 on a 10000 route drawn 500
                    // wide give start 0.2 and position 0.3. The segment is then 50 wide and
                    // centred at x 125, its UV rect shows the texture slice from 0.2 to 0.3, and
                    // the pin is centred at 125 at the altitude of 2500.
                    float start = (float)(cluster.MinDistance / routeLength);

                    segment.Size = new Vector2((position - start) * size.x, size.y);
                    segment.Position = new Vector2((start + position) * size.x * 0.5f, 0);
                    segment.UvRect = new Rect(start, segment.UvRect.y, position - start, segment.UvRect.height);

                    float posAlt = NormalizedAltitudeFast((cluster.MaxDistance + cluster.MinDistance) / 2);
                    pin.Position = new Vector2((position + start) / 2 * size.x - pin.Size.x / 2, size.y * (1 - posAlt) - pin.Size.y - 3);
                    groupSegmentIndex++;
                }
            }

            // Removing at index clusters.Count repeatedly strips surplus pins from the tail until
            // the list matches the cluster count.
            while (clusters.Count < groupPins.Count)
            {
                StorePin(groupPins[clusters.Count]);
                groupPins.RemoveAt(clusters.Count);
            }

            // Segments after the last one used in this pass are hidden and pooled.
            while (groupSegmentIndex < groupSegment.Count)
            {
                StoreSegment(groupSegment[groupSegmentIndex]);
                groupSegment.RemoveAt(groupSegmentIndex);
            }
        }

        /// <summary>
        /// Inverse of the x mapping: 100 on a 400-wide chart of a 10000 route gives 2500.
        /// </summary>
        public double PositionToDistance(double position)
        {
            return routeLength * position / Width;
        }

        private IEnumerator ShowSplitMarkers(List<RouteDetailSplitData> splits)
        {
            // Waits one frame, then stores the splits and places the markers.
            yield return null;
            routeSplits = splits;
            UpdateSplits();
        }

        private void UpdateSplits()
        {
            if (routeSplits == null)
            {
                return;
            }

            for (var i = 0; i < routeSplits.Count; i++)
            {
                var splitsRectTransform = splitsRect.transform;
                // Existing marker children are reused by index and only missing ones are created.
                // Surplus markers from a longer split list are hidden below.
                var splitMarker = (i < splitsRectTransform.childCount ? 
                        splitsRectTransform.GetChild(i).GetComponent<AltitudeChartSplitMarker>() :
                        UIRect.Create<AltitudeChartSplitMarker>(splitsRectTransform))
                    .transform;

                splitMarker.gameObject.SetActive(true);
                // x scales the split's share of the route to Width; y is Height times the
                // normalised altitude, less Height, plus 5.
                splitMarker.localPosition = new Vector3((float)(routeSplits[i].Distance / routeLength * Width), 
                    (float)(Height * NormalizedAltitudeFast(routeSplits[i].Distance) - Height + 5), 0);
            }

            // Markers left from a longer split list are deactivated, not destroyed, so later lists
            // can reuse them.
            for (var i = routeSplits.Count; i < splitsRect.transform.childCount; i++)
            {
                splitsRect.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        private void CreateMainRiderPin(Color mainRiderColor)
        {
            // Spectator mode gets the distance-info pin, otherwise the climb-info one.
            MainRiderPin = Controller.SpectatorMode ? 
                UIRect.Create<MainRiderPinWithDistanceInfoView>(pinsRect.transform) :
                UIRect.Create<MainRiderPinWithClimbInfoView>(pinsRect.transform);
            
            MainRiderPin.PinColor = mainRiderColor;
            MainRiderPin.GetComponent<MainRiderPinController>().PerformDistanceChangeAction = MainRiderPinDistanceChangeAction;
            MainRiderPin.SetRiderPositionBarHeight(Height);

            // AllowPinDrag is read here only at creation, so changing it later neither adds nor
            // removes the dragger. MainRiderPinDistanceChangeAction still checks it again on every
            // drag.
            if ((Controller as TrainingAltitudeChartController).AllowPinDrag)
            {
                var dragger = MainRiderPin.AddComponent<MainRiderPositionDragger>();
                dragger.AltitudeChart = this;
            }
        }

        private void MainRiderPinDistanceChangeAction(float routeDistanceDelta)
        {
            var controller = Controller as TrainingAltitudeChartController;
            if (controller == null)
            {
                return;
            }

            // Drags are ignored at the finish or when dragging is off. The delta is a route
            // fraction, so 2500 + 10000 * 0.05 = 3000, using the controller's RouteLength rather
            // than the view's routeLength.
            if (controller.AllowPinDrag && !MainRiderAtFinish)
            {
                controller.MainRiderPositionChangedAction?.Invoke(mainRiderDistance + controller.RouteLength * routeDistanceDelta);
            }
        }
    }
}
