/*
 * Builds and lays out a route summary panel with a video thumbnail on the right, the route name
 * and a selected/recommended title to its left, and a bottom row of download button, length, climb
 * and country flag. Awake attaches a RouteInfoViewController that drives the view: it feeds route
 * data through SetRoute and polls download status and progress into SetDownloadStatus and
 * SetDownloadProgress, while button clicks call back into it. Initialize creates every child, so
 * it must run before SetRoute. SetRoute only marks layout dirty, but SetDownloadStatus repositions
 * the button at once against positions that LayoutChildren set earlier.
 */
using Sydenor.Backend.Route.Video;
using Sydenor.UI.Common;
using PeldaRia.UI;
using PeldaRia.Utils;
using PeldaRia.Utils.Units;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.Workout.WorkoutDetail
{
    public class RouteInfoView : UIRect
    {
        private const string LengthIconPath = "Images/Workouts/Icons/icon-trainer-ready";
        private const string ClimbIconPath = "Images/Workouts/Icons/icon-elevation";
        private const string DownloadIconPath = "Images/Workouts/Icons/icon-video-download";
        private const string DownloadingOutlineIconPath = "Images/Workouts/Icons/icon-video-downloading-outline";
        private const string PauseIconPath = "Images/Workouts/Icons/icon-video-pause";
        private const string DownloadedIconPath = "Images/Workouts/Icons/icon-video-downloaded";
        /// <summary>
        /// LayoutChildren trims the route name label to at most this width, so long names cannot
        /// push the bottom row or title off the panel.
        /// </summary>
        private const int MaxRouteNameLabelWidth = 350;
        /// <summary>
        /// Height of both the whole panel and the video thumbnail.
        /// </summary>
        private const int ViewHeight = 112;
        /// <summary>
        /// Also used as the size of the length and climb icons and of the generated progress
        /// sprite.
        /// </summary>
        private const int DownloadIconSize = 16;

        public RouteInfoViewController Controller { get; private set; }

        private UILabel routeTitleLabel;
        private UILabel routeNameLabel;
        private UIImageLabel routeLengthLabel;
        private UILabel routeLengthUnitLabel;
        private UIImageLabel routeElevationLabel;
        private UILabel routeElevationUnitLabel;
        private CountryFlagImage flagImage;
        private UICachedRawImageView videoImage;
        private UIButton downloadButton;
        private UIImage downloadProgressImage;
        /// <summary>
        /// Null until the first SetDownloadStatus call, so that first call always updates the
        /// button, even for None.
        /// </summary>
        private RouteVideoDownloadStatus? lastDownloadStatus;

        protected override void Awake()
        {
            base.Awake();
            // The controller's own Awake fetches this view with GetComponent, so both components
            // share one GameObject and the controller exists from Awake on.
            Controller = this.AddComponent<RouteInfoViewController>();
        }

        protected override void Initialize()
        {
            base.Initialize();
            routeTitleLabel = Factories.LabelFactory.Create(transform, 18, Fonts.Workouts.Roboto500);
            routeTitleLabel.name = "routeTitleLabel";
            routeTitleLabel.Color = Colors.Workouts.Light;
            routeNameLabel = Factories.LabelFactory.Create(transform, 24, Fonts.Workouts.Roboto700);
            routeNameLabel.name = "routeNameLabel";
            routeNameLabel.Alignment = TextAnchor.MiddleRight;
            routeNameLabel.Color = Colors.Workouts.White;
            videoImage = Create<UICachedRawImageView>(transform, "videoImage");
            videoImage.Color = Colors.Workouts.Surface;
            videoImage.Size = new Vector2(220, ViewHeight);
            videoImage.SetCornerRadius(16);
            videoImage.MaskChildren = true;
            // The thumbnail starts tinted with the Surface colour as a placeholder and turns white
            // once its texture loads, so the image then shows untinted.
            videoImage.Loaded = () => videoImage.Color = Color.white;
            routeLengthLabel = Factories.ImageLabelFactory.Create(transform, 14, Fonts.Workouts.Roboto700);
            routeLengthLabel.name = "routeLengthLabel";
            routeLengthLabel.Space = 8;
            routeLengthLabel.Image.Sprite = Resources.Load<Sprite>(LengthIconPath);
            routeLengthLabel.Image.Size = new Vector2(DownloadIconSize, DownloadIconSize);
            routeLengthLabel.Image.Color = Colors.Workouts.Light;
            routeLengthLabel.Label.Color = Colors.Workouts.White;
            routeLengthUnitLabel = Factories.LabelFactory.Create(transform, 12, Fonts.Workouts.Roboto400);
            routeLengthUnitLabel.name = "routeLengthUnitLabel";
            routeLengthUnitLabel.Color = Colors.Workouts.White;
            routeElevationLabel = Factories.ImageLabelFactory.Create(transform, 14, Fonts.Workouts.Roboto700);
            routeElevationLabel.name = "routeElevationLabel";
            routeElevationLabel.Space = 8;
            routeElevationLabel.Image.Sprite = Resources.Load<Sprite>(ClimbIconPath);
            routeElevationLabel.Image.Size = new Vector2(DownloadIconSize, DownloadIconSize);
            routeElevationLabel.Image.Color = Colors.Workouts.Light;
            routeElevationLabel.Label.Color = Colors.Workouts.White;
            routeElevationUnitLabel = Factories.LabelFactory.Create(transform, 12, Fonts.Workouts.Roboto400);
            routeElevationUnitLabel.name = "routeElevationUnitLabel";
            routeElevationUnitLabel.Color = Colors.Workouts.White;
            flagImage = Create<CountryFlagImage>(transform);
            flagImage.name = "flagImage";
            flagImage.Color = Colors.Workouts.Surface;
            flagImage.Size = new Vector2(24, 16);
            downloadButton = Create<UIButton>(transform);
            downloadButton.name = "downloadButton";
            downloadButton.MinWidth = 44;
            downloadButton.Height = 36;
            downloadButton.BackgroundColor = Colors.Clear;
            downloadButton.Label.Font = Fonts.Workouts.Roboto700;
            downloadButton.Label.FontSize = 14;
            downloadButton.Image.Size = new Vector2(DownloadIconSize, DownloadIconSize);
            downloadButton.LeftInset = 0;
            downloadButton.RightInset = 0;
            downloadButton.Space = 8;
            downloadButton.OnClick.AddListener(OnDownloadButtonClicked);
            downloadButton.AddComponent<MouseOverPointer>();
            // A child of the button that sits over the button's icon; UpdateDownloadButton
            // re-centres it on each status change.
            downloadProgressImage = Create<UIImage>(downloadButton.transform);
            downloadProgressImage.name = "downloadProgressImage";
            downloadProgressImage.Size = new Vector2(DownloadIconSize, DownloadIconSize);
            downloadProgressImage.Color = Colors.Workouts.Jonquil;
            // With a Filled image, Radial360 fill, top origin and clockwise sweep, a FillAmount of
            // 0.25 colours the quarter from twelve to three o'clock.
            downloadProgressImage.Sprite = CreateDownloadingFillIconSprite();
            downloadProgressImage.ImageType = Image.Type.Filled;
            downloadProgressImage.FillMethod = Image.FillMethod.Radial360;
            downloadProgressImage.FillOrigin = (int)Image.Origin360.Top;
            downloadProgressImage.FillClockwise = true;
        }

        public void SetRoute(Backend.Route.Info.RouteInfoData route, UnitSystem unitSystem, bool isSelectedRoute)
        {
            // A cached texture may already be loaded for the new URL, and then it is shown at
            // once. Otherwise the previous route's texture is cleared so it does not linger, and
            // the placeholder colour stays until the Loaded callback fires.
            videoImage.Url = route.VideoScreen;

            if (videoImage.IsLoaded)
                videoImage.Color = Color.white;
            else
            {
                videoImage.Texture = null;
                videoImage.Color = Colors.Workouts.Surface;
            }

            routeNameLabel.Text = route.Name;

            // Index 0 is the number and index 1 the unit, which goes into the smaller unit label
            // to its right.
            var length = Utils.Units.FormatDistanceParts(route.Length, unitSystem);
            routeLengthLabel.Text = length[0];
            routeLengthUnitLabel.Text = length[1];

            var elevation = Utils.Units.FormatClimbParts(route.Upclimb, unitSystem);
            routeElevationLabel.Text = elevation[0];
            routeElevationUnitLabel.Text = elevation[1];

            flagImage.CountryCode = route.CountryCode;
            // Replaces the Surface placeholder tint from Initialize once a country code is set.
            flagImage.Color = Color.white;

            if (isSelectedRoute)
                routeTitleLabel.Text = I18n.Workout.Get("selectedRoute");
            else
                routeTitleLabel.Text = I18n.Workout.Get("recommendedRoute");

            // Layout is deferred; LayoutChildren later re-trims every label to its new text.
            NeedsLayoutChildren = true;
        }

        public void SetDownloadStatus(RouteVideoDownloadStatus status)
        {
            // The controller polls every half second, so repeated identical statuses are skipped
            // to avoid reloading sprites and resizing the button each time.
            if (lastDownloadStatus.HasValue && status == lastDownloadStatus.Value)
                return;

            lastDownloadStatus = status;

            UpdateDownloadButton(status);
            // The button width can change with the new text, and its right edge stays anchored, so
            // it grows or shrinks leftward.
            LayoutDownloadButton();
        }

        public void SetDownloadProgress(float value)
        {
            // Expects 0 to 1; the controller clamps the value before calling.
            downloadProgressImage.FillAmount = value;
        }
        
        public void SetPrefferedSize()
        {
            // Sums the bottom row using the same 16 and 2 gaps as LayoutChildren, so it is
            // meaningful only after the labels are trimmed. Example: button 100, length 40+2+20,
            // climb 40+2+20, flag 24 and three 16 gaps give 296.
            float buttonsWidth =
                downloadButton.Width + 16 +
                routeLengthLabel.Width + 2 + routeLengthUnitLabel.Width + 16 +
                       routeElevationLabel.Width + 2 + routeElevationUnitLabel.Width + 16 +
                       flagImage.Width;

            // Takes the wider of the name and the bottom row, then adds the 24 gap and the 220
            // video width. With a 180-wide name and the 296 row from the previous example, the
            // result is 296+24+220 = 540.
            float widthForVideo = Mathf.Max(routeNameLabel.Width, buttonsWidth) + 24 + videoImage.Width;

            Size = new Vector2(widthForVideo, ViewHeight);
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            // Placed first because every other child is positioned from the video's left edge and
            // centre.
            videoImage.Layout(1f, 0.5f);

            // The label first fits its full text and is trimmed again only if that exceeds the
            // cap, so short names keep their natural width.
            routeNameLabel.TrimSize();
            
            if (routeNameLabel.Width > MaxRouteNameLabelWidth)
                routeNameLabel.TrimSize(MaxRouteNameLabelWidth);
            
            routeNameLabel.CenterY = videoImage.CenterY;
            routeNameLabel.Right = videoImage.Left - 24;

            routeTitleLabel.TrimSize();
            routeTitleLabel.Right = routeNameLabel.Right;
            // The title sits 8 above the name and shares its right edge.
            routeTitleLabel.Bottom = routeNameLabel.Top - 8;

            // The bottom row is chained right to left: flag, climb unit, climb value, length unit,
            // length value, then the button. It uses 16 between groups and 2 between value and
            // unit, and each step reads the left edge of the previous one, so the order cannot
            // change.
            flagImage.Top = routeNameLabel.Bottom + 8;
            flagImage.Right = routeNameLabel.Right;

            routeElevationUnitLabel.TrimSize();
            routeElevationUnitLabel.Bottom = flagImage.Bottom;
            routeElevationUnitLabel.Right = flagImage.Left - 16;

            routeElevationLabel.TrimSize();
            routeElevationLabel.Bottom = routeElevationUnitLabel.Bottom;
            routeElevationLabel.Right = routeElevationUnitLabel.Left - 2;

            routeLengthUnitLabel.TrimSize();
            routeLengthUnitLabel.Bottom = routeElevationLabel.Bottom;
            routeLengthUnitLabel.Right = routeElevationLabel.Left - 16;

            routeLengthLabel.TrimSize();
            routeLengthLabel.Right = routeLengthUnitLabel.Left - 2;
            routeLengthLabel.Bottom = routeLengthUnitLabel.Bottom;

            LayoutDownloadButton();
        }

        private void LayoutDownloadButton()
        {
            // Depends on routeLengthLabel already being placed, which is why SetDownloadStatus can
            // reuse it without a full layout.
            downloadButton.Right = routeLengthLabel.Left - 16;
            downloadButton.CenterY = flagImage.CenterY;
        }

        private void UpdateDownloadButton(RouteVideoDownloadStatus status)
        {
            downloadButton.Text = GetDownloadStatusString(status);
            downloadButton.Label.Color = GetDownloadButtonTextColor(status);
            downloadButton.Icon = GetDownloadStatusIcon(status);
            // No icon exists for Cancelling, Cancelled, Failed or unmapped statuses, so the image
            // slot is hidden.
            downloadButton.Image.Hidden = downloadButton.Icon == null;

            // Width and child layout are recomputed before the progress image is centred, so
            // Image.Center reflects the new icon position.
            downloadButton.SetPreferredWidth();
            downloadButton.LayoutChildrenIfNeeded();
            
            // The progress ring shows only while Running, overlaid on the downloading outline
            // icon.
            downloadProgressImage.Hidden = status != RouteVideoDownloadStatus.Running;
            downloadProgressImage.Center = downloadButton.Image.Center;
        }

        private void OnDownloadButtonClicked()
        {
            // Asks the controller for the current status rather than using lastDownloadStatus.
            // None starts a download via the quality screen and Paused resumes. Every other
            // status, including Running, Done and Failed, opens the video manager.
            switch (Controller.GetVideoDownloadStatus())
            {
                case RouteVideoDownloadStatus.None:
                    Controller.DownloadVideo();
                    break;

                case RouteVideoDownloadStatus.Paused:
                    Controller.ResumeVideoDownload();
                    break;

                default:
                    Controller.ShowVideoManager();
                    break;
            }
        }

        /// <summary>
        /// Pausing and Paused share the pause icon; a null result hides the button image.
        /// </summary>
        private static Sprite GetDownloadStatusIcon(RouteVideoDownloadStatus status)
        {
            switch (status)
            {
                case RouteVideoDownloadStatus.None:
                    return Resources.Load<Sprite>(DownloadIconPath);

                case RouteVideoDownloadStatus.Running:
                    return Resources.Load<Sprite>(DownloadingOutlineIconPath);

                case RouteVideoDownloadStatus.Pausing:
                case RouteVideoDownloadStatus.Paused:
                    return Resources.Load<Sprite>(PauseIconPath);

                case RouteVideoDownloadStatus.Cancelling:
                case RouteVideoDownloadStatus.Cancelled:
                case RouteVideoDownloadStatus.Failed:
                    return null;

                case RouteVideoDownloadStatus.Done:
                    return Resources.Load<Sprite>(DownloadedIconPath);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Unmapped statuses return null text.
        /// </summary>
        private static string GetDownloadStatusString(RouteVideoDownloadStatus status)
        {
            switch (status)
            {
                case RouteVideoDownloadStatus.None:
                    return I18n.Other.Get("videoManagerDownload");

                case RouteVideoDownloadStatus.Running:
                    return I18n.Other.Get("videoManagerDownloading");

                case RouteVideoDownloadStatus.Pausing:
                    return I18n.Other.Get("videoManagerPausing");

                case RouteVideoDownloadStatus.Paused:
                    return I18n.Other.Get("videoManagerPaused");

                case RouteVideoDownloadStatus.Cancelling:
                    return I18n.Other.Get("videoManagerCancelling");

                case RouteVideoDownloadStatus.Cancelled:
                    return I18n.Other.Get("videoManagerCancelled");

                case RouteVideoDownloadStatus.Failed:
                    return I18n.Other.Get("videoManagerFailed");

                case RouteVideoDownloadStatus.Done:
                    return I18n.Other.Get("videoManagerDownloaded");

                default:
                    return null;
            }
        }

        /// <summary>
        /// Statuses in progress share Jonquil, the cancel states share Pumpkin, and Failed and Done
        /// get their own colours.
        /// </summary>
        private static Color GetDownloadButtonTextColor(RouteVideoDownloadStatus status)
        {
            switch (status)
            {
                case RouteVideoDownloadStatus.None:
                case RouteVideoDownloadStatus.Running:
                case RouteVideoDownloadStatus.Pausing:
                case RouteVideoDownloadStatus.Paused:
                    return Colors.Workouts.Jonquil;

                case RouteVideoDownloadStatus.Cancelling:
                case RouteVideoDownloadStatus.Cancelled:
                    return Colors.Workouts.Pumpkin;

                case RouteVideoDownloadStatus.Failed:
                    return Colors.Workouts.ImperialRed;

                case RouteVideoDownloadStatus.Done:
                    return Colors.Workouts.Malachite;

                default:
                    return Colors.Workouts.Jonquil;
            }
        }

        /// <summary>
        /// The sprite is built in code at icon size; Initialize tints it Jonquil and uses it as the
        /// radial fill shape.
        /// </summary>
        private Sprite CreateDownloadingFillIconSprite()
        {
            return UIUtils.CreateSprite(DownloadIconSize, DownloadIconSize, Vector4.one * 8);
        }
    }
}
