/*
 * One row of the nearby riders list. It shows an avatar with a colored border, an optional
 * group-leader star, the name, the distance gap, a speed or power value with units and a career
 * badge. For the followed rider in online races, a rank label replaces the avatar. SetRiderItems
 * sets the rider's identity when a row is assigned, while UpdateOrder, UpdateValues and
 * SetLevelBadge run on every list update. Order is a smoothed slot index that the parent list
 * reads to place and squash the row. Text refreshes are limited to one per half second.
 */
using System;
using Sydenor.Backend;
using Sydenor.Backend.User.Settings;
using Sydenor.UI.Common.Avatar;
using Sydenor.UI.Factories;
using Sydenor.UI.UserProfile.New.Career;
using PeldaRia.UI;
using PeldaRia.Utils.Clocks;
using PeldaRia.Utils.Formatters;
using PeldaRia.Utils.Units;
using Sydenor.Utils;
using UnityEngine;
using UnityEngine.UI;
using Units = Sydenor.Utils.Units;
using AvatarView = Sydenor.UI.Common.Avatar.AvatarView;

namespace Sydenor.UI.Training.NearbyRiders
{
    public class RiderView : UIView
    {
        private const int DefaultWidth = 200;
        private const int DefaultHeight = 44;
        
        private const string IconGroupRideLeaderPath = "Images/Icons/icon-leader-star";

        private const float RiderNameLabelWidth = 122f;
        
        /// <summary>
        /// Rows alternate between these two shades according to the parity of Order.
        /// </summary>
        private static readonly Color LightBackground = Colors.Black25;
        private static readonly Color DarkBackground = Colors.Black50;

        private UIView groupRideLeaderBackground;
        private UIView groupRideLeaderIconBackground;
        private UIImage groupRideLeaderIcon;

        private UILabel riderNameLabel;
        private UILabel riderValueLabel;
        private UILabel riderValueUnitsLabel;
        private UILabel riderDistanceDifferenceLabel;
        private UILabel riderDistanceDifferenceUnitsLabel;

        private CurrentCareerLevelImage currentCareerLevelImage;

        /// <summary>
        /// Time of the last text refresh, compared against Clock in UpdateValues. It starts as
        /// TimeSpan.Zero.
        /// </summary>
        private TimeSpan updateValuesTimestamp;

        public AvatarView AvatarView { get; private set; }

        public UILabel RiderRankLabel { get; private set; }
        
        private Material linearGradientMaterial;
        /// <summary>
        /// Canvas scale used to turn the name's layout position into pixels for the fade shader. It
        /// stays 0 until Start runs.
        /// </summary>
        private float scaleFactor;
        
        public int RiderId { get; private set; }
        
        /// <summary>
        /// float.MinValue means no order has been set yet, so the first UpdateOrder call jumps
        /// straight to the given slot.
        /// </summary>
        public float Order { get; set; } = float.MinValue;

        protected override void Start()
        {
            base.Start();
            var canvases = GetComponentsInParent<Canvas>();

            // GetComponentsInParent lists canvases from this object upward, so the last entry is
            // the outermost canvas.
            scaleFactor = canvases[canvases.Length - 1].scaleFactor;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Each row owns its own fade material, so it is destroyed together with the row.
            Destroy(linearGradientMaterial);
        }

        protected override void Initialize()
        {
            base.Initialize();
            if (linearGradientMaterial == null)
            {
                // The row's fade material (destroyed with it) that fades white to transparent
                // horizontally in screen space, applied to names too long for the label.
                linearGradientMaterial = new Material(Resources.Load<Shader>("Shaders/UISpecial/ScreenBasedLinearGradient"))
                {
                    color = new Color(1f, 1f, 1f, 1f)
                };

                linearGradientMaterial.SetColor("_ColorStart", Colors.White);
                linearGradientMaterial.SetColor("_ColorEnd", Colors.White0);
                linearGradientMaterial.SetFloat("_Vertical", 0f);
            }
            
            Size = new Vector2(DefaultWidth, DefaultHeight);

            riderNameLabel = LabelFactory.Create(transform, 16, FontTypeFace.Proportional);
            riderNameLabel.name = nameof(riderNameLabel);
            riderNameLabel.Color = Colors.White;
            riderNameLabel.Alignment = TextAnchor.MiddleLeft;
            riderNameLabel.VerticalOverflow = VerticalWrapMode.Truncate;
            riderNameLabel.Size = new Vector2(RiderNameLabelWidth, 22);

            groupRideLeaderBackground =  UIRect.Create<UIView>(transform, nameof(groupRideLeaderBackground));
            groupRideLeaderBackground.Size = new Vector2(38, 38);
            groupRideLeaderBackground.BackgroundColor = Colors.Black;
            // A radius of 19 on a 38 by 38 view makes a circle; the same holds for 8 on 16 below.
            groupRideLeaderBackground.SetCornerRadius(19);
            
            AvatarView = UIRect.Create<AvatarView>(transform, nameof(AvatarView));
            AvatarView.BorderWidth = 2;
            AvatarView.Size = new Vector2(34f, 34f);
            
            // Parented to the avatar, so the star hides along with the avatar when UpdateRank
            // deactivates it.
            groupRideLeaderIconBackground = UIRect.Create<UIView>(AvatarView.transform, nameof(groupRideLeaderIconBackground));
            groupRideLeaderIconBackground.Size = new Vector2(16, 16);
            groupRideLeaderIconBackground.SetCornerRadius(8f);
            groupRideLeaderIconBackground.BackgroundColor = Colors.Black;
            
            groupRideLeaderIcon = UIRect.Create<UIImage>(groupRideLeaderIconBackground.transform, nameof(groupRideLeaderIcon));
            groupRideLeaderIcon.Sprite = Resources.Load<Sprite>(IconGroupRideLeaderPath);
            groupRideLeaderIcon.Size = new Vector2(12, 12);

            RiderRankLabel = LabelFactory.Create(transform, 14, FontTypeFace.Proportional);
            RiderRankLabel.name = nameof(RiderRankLabel);
            RiderRankLabel.Size = new Vector2(34f, 44);
            RiderRankLabel.ResizeTextMaxSize = 14;
            RiderRankLabel.ResizeTextForBestFit = true;
            RiderRankLabel.Color = Colors.White;
            RiderRankLabel.Active = false;

            riderDistanceDifferenceLabel = LabelFactory.Create(transform, null, 14, FontTypeFace.Monospaced);
            riderDistanceDifferenceLabel.name = nameof(riderDistanceDifferenceLabel);
            riderDistanceDifferenceLabel.Color = Colors.White;
            riderDistanceDifferenceLabel.Alignment = TextAnchor.MiddleRight;

            riderDistanceDifferenceUnitsLabel = LabelFactory.Create(transform, 12, FontTypeFace.Proportional);
            riderDistanceDifferenceUnitsLabel.name = nameof(riderDistanceDifferenceUnitsLabel);
            riderDistanceDifferenceUnitsLabel.Color = Colors.White70;
            riderDistanceDifferenceUnitsLabel.Alignment = TextAnchor.MiddleLeft;

            riderValueLabel = LabelFactory.Create(transform, null, 14, FontTypeFace.Monospaced);
            riderValueLabel.name = nameof(riderValueLabel);
            riderValueLabel.Color = Colors.White;
            riderValueLabel.Alignment = TextAnchor.MiddleLeft;

            riderValueUnitsLabel = LabelFactory.Create(transform, 12, FontTypeFace.Proportional);
            riderValueUnitsLabel.name = nameof(riderValueUnitsLabel);
            // Starts as the %FTP unit; SetRiderValueUnitsLabel switches it on later refreshes.
            riderValueUnitsLabel.Text = UnitFormatter.FormatUnit(Unit.PercentFtp);
            riderValueUnitsLabel.Alignment = TextAnchor.MiddleLeft;
            riderValueUnitsLabel.Color = Colors.White70;
            riderValueUnitsLabel.FontSize = 12;

            currentCareerLevelImage = UIRect.Create<CurrentCareerLevelImage>(transform, nameof(currentCareerLevelImage));
            currentCareerLevelImage.Size = new Vector2(36, 36);
        }

        public void SetRiderItems(string avatarUrl, Color riderColor, string riderName, bool groupRideLeader)
        {
            AvatarView.Url = avatarUrl;
            AvatarView.BorderColor = riderColor;
            AvatarView.BackgroundColor = riderColor;

            riderNameLabel.Text = riderName;

            // Names whose trimmed width exceeds 122 get the fade material. LayoutChildren checks
            // for this same material reference before it updates the fade range.
            if (riderNameLabel.GetTrimmedSize().x > RiderNameLabelWidth)
            {
                riderNameLabel.TextComponent.material = linearGradientMaterial;
            }
            else
            {
                riderNameLabel.TextComponent.material = null;
            }

            groupRideLeaderBackground.Active = groupRideLeader;
            groupRideLeaderIconBackground.Active = groupRideLeader;
            groupRideLeaderIcon.Active = groupRideLeader;
        }
        
        /// <summary>
        /// After the first call, Order moves toward the target by at most deltaTime * 5 * d, where
        /// d = max(1, gap). A gap of 3 or more jumps at once. Example: Order 2, target 4, deltaTime
        /// 0.02 gives d = 2 and a step of 0.2, so Order becomes 2.2. From 2 to 6, d = 4, so Order
        /// jumps to 6.
        /// </summary>
        public void UpdateOrder(int order)
        {   
            if (Order == float.MinValue)
            {
                Order = order;
            }
            else
            {
                var d = Mathf.Max(1f, Mathf.Abs(order - Order));
                if (d >= 3f)
                {
                    Order = order;
                    return;
                }
                
                Order = Mathf.Clamp(order, Order - (Time.deltaTime * 5 * d), Order + (Time.deltaTime * 5 * d));
            }
        }

        /// <summary>
        /// Swaps the avatar, and the leader star inside it, for a label such as "3." for rank 3.
        /// </summary>
        public void UpdateRank(int rank)
        {
            AvatarView.Active = false;
            RiderRankLabel.Active = true;
            
            RiderRankLabel.Text = $"{rank}.";
        }
        
        /// <summary>
        /// Visibility flags apply on every call, but label text is rewritten only when more than
        /// 0.5 seconds have passed since the last refresh. The followed rider's row hides the
        /// distance gap and the leader background, but keeps the star.
        /// </summary>
        public void UpdateValues(int riderId, double distanceDifference, double value, SydenorAttribute valueAttribute, UnitSystem unitSystem, PowerUnit powerUnit, bool followedRider, bool groupRideLeader)
        {
            RiderId = riderId;
            
            riderDistanceDifferenceLabel.Active = !followedRider;
            riderDistanceDifferenceUnitsLabel.Active = !followedRider;
            
            groupRideLeaderBackground.Active = groupRideLeader && !followedRider;
            groupRideLeaderIconBackground.Active = groupRideLeader;
            groupRideLeaderIcon.Active = groupRideLeader;

            if (Clock.SecondsSince(updateValuesTimestamp) > 0.5)
            {
                if (!followedRider)
                {
                    var distance = Units.FormatDistanceParts(distanceDifference, unitSystem);
                    riderDistanceDifferenceLabel.Text = distance[0];
                    riderDistanceDifferenceLabel.TrimSize();
                    
                    riderDistanceDifferenceUnitsLabel.Text = distance[1];
                    riderDistanceDifferenceUnitsLabel.TrimSize();
                }
                
                // For an attribute other than Speed or Power, this call throws first, so the
                // timestamp is not updated and the next call retries.
                SetRiderValueUnitsLabel(valueAttribute, powerUnit, unitSystem);

                switch (valueAttribute)
                {
                    case SydenorAttribute.Speed:
                        riderValueLabel.Text = Units.FormatSpeedValue(value, unitSystem);
                        riderValueLabel.TrimSize();
                        break;
                    
                    case SydenorAttribute.Power:
                        // %FTP is shown as a whole number and W/kg with one decimal, so 3.456
                        // becomes "3.5". The text and size are reset only when the string changes.
                        var formattedValue = value.ToString(powerUnit == PowerUnit.Ftp ? "0" : "0.0");
                        if (!riderValueLabel.Text.Equals(formattedValue))
                        {
                            riderValueLabel.Text = formattedValue;
                            riderValueLabel.TrimSize();
                        }

                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException(nameof(valueAttribute));
                }

                updateValuesTimestamp = Clock.Now;
                
                NeedsLayoutChildren = true;
            }
            
            // Runs outside the throttle, on every call. Because Order can be fractional, only
            // exact even values count as even: 2 is light, while 2.5 and 3 are dark.
            BackgroundColor = Order % 2 == 0 ? LightBackground : DarkBackground;
        }
        
        /// <summary>
        /// A null badge hides the image. The same URL as before only unhides it, without loading
        /// the image again.
        /// </summary>
        public void SetLevelBadge(Backend.Career.BadgeData badgeData)
        {
            if (badgeData == null) 
            {
                currentCareerLevelImage.Hidden = true;
            }
            else
            {
                currentCareerLevelImage.Hidden = false;
                if (currentCareerLevelImage.Url != null && currentCareerLevelImage.Url.Equals(badgeData.Url))
                {
                    return;
                }

                currentCareerLevelImage.SetLevel(badgeData.Url);
            }
        }

        /// <summary>
        /// Text is replaced only when it differs from the wanted unit. A unit system or power unit
        /// that matches neither branch leaves the text as it is, but the label is still trimmed to
        /// size.
        /// </summary>
        private void SetRiderValueUnitsLabel(SydenorAttribute attribute, PowerUnit powerUnit, UnitSystem unitSystem)
        {
            switch (attribute)
            {
                case SydenorAttribute.Speed:
                    if (unitSystem == UnitSystem.Metric && riderValueUnitsLabel.Text != UnitFormatter.FormatUnit(Unit.KilometersPerHour))
                    {
                        riderValueUnitsLabel.Text = UnitFormatter.FormatUnit(Unit.KilometersPerHour);
                    }
                    else if (unitSystem == UnitSystem.English && riderValueUnitsLabel.Text != UnitFormatter.FormatUnit(Unit.MilesPerHour))
                    {
                        riderValueUnitsLabel.Text = UnitFormatter.FormatUnit(Unit.MilesPerHour);
                    }

                    break;
                
                case SydenorAttribute.Power:
                    if (powerUnit == PowerUnit.Ftp && riderValueUnitsLabel.Text != UnitFormatter.FormatUnit(Unit.PercentFtp))
                    {
                        riderValueUnitsLabel.Text = UnitFormatter.FormatUnit(Unit.PercentFtp);
                    }
                    else if (powerUnit == PowerUnit.Watts && riderValueUnitsLabel.Text != UnitFormatter.FormatUnit(Unit.WattPerKg))
                    {
                        riderValueUnitsLabel.Text = UnitFormatter.FormatUnit(Unit.WattPerKg);
                    }

                    break;
                
                default:
                    throw new ArgumentOutOfRangeException(nameof(attribute));
            }

            riderValueUnitsLabel.TrimSize();
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
          
            riderNameLabel.Layout(0, 0f, 0, 0f, 46, 5, 0, 0);

            groupRideLeaderBackground.Layout(0, 0, 0, 0, 4, 2, 0, 0);

            AvatarView.Layout(0f, 0f, 0, 0, 6f, 4, 0, 0);

            groupRideLeaderIconBackground.Layout(1, 0, 0.5f, 0.5f, 0f, 5, 5, 0f);
            groupRideLeaderIcon.Layout(0.5f, 0.5f, 0.5f, 0.5f, 0f, 0f, 0f, 0f);
            
            if (riderNameLabel.TextComponent.material == linearGradientMaterial)
            {
                // Converts the name's right edge to a 0 to 1 fraction of screen width, and the
                // fade covers the last 15 layout units. Example: Right 168, scaleFactor 2 and a
                // screen width of 1920 give an end of 336/1920 = 0.175 and a start of 306/1920 ≈
                // 0.159.
                float pivotRight = riderNameLabel.Right * scaleFactor;
                linearGradientMaterial.SetFloat("_PositionStart", (pivotRight - 15 * scaleFactor) / Screen.width);
                linearGradientMaterial.SetFloat("_PositionEnd", pivotRight / Screen.width);
            }

            // The unit labels sit 0.6 units lower than the number labels next to them.
            var mainTextPositionY = Height - 5f;
            var unitsTextPositionY = Height - 5.6f;

            riderDistanceDifferenceUnitsLabel.Bottom = unitsTextPositionY;
            // The distance gap is right-aligned to the name's right edge, with its number 3 units
            // left of its units.
            riderDistanceDifferenceUnitsLabel.Right = riderNameLabel.Right;

            riderDistanceDifferenceLabel.Right = riderDistanceDifferenceUnitsLabel.Left - 3;
            riderDistanceDifferenceLabel.Bottom = mainTextPositionY;

            riderValueLabel.Bottom = mainTextPositionY;
            // The value starts at 46, the same left inset as the name label.
            riderValueLabel.Left = 46f;
            
            riderValueUnitsLabel.Bottom = unitsTextPositionY;
            riderValueUnitsLabel.Left = riderValueLabel.Right + 3;

            // After the anchored layout, the badge's right edge is set to the row's Right value
            // and it is centered vertically at half the row height.
            currentCareerLevelImage.Layout(1, 0.5f, 1, 0.5f, 0, 0, 10, 0);
            currentCareerLevelImage.Right = Right;
            currentCareerLevelImage.CenterY = Height*0.5f;
        }
    }
}
