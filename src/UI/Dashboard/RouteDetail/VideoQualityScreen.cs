/*
 * A screen listing a route's videos as quality buttons in a centered horizontal row. SetRouteInfo
 * sorts the videos, keeps one button per quality when a variant flagged IsOFlow exists, and labels
 * each button with its size, an abbreviation and "<height>p". Clicking a button passes its video
 * to VideoQualityChosen and closes the screen. Keyboard or controller navigation is rebuilt after
 * the buttons exist, so that arrow moves cycle between the buttons and the close button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sydenor.Backend.Route.Info;
using Sydenor.UI.Common;
using Sydenor.UI.Common.Navigation;
using Sydenor.UI.Common.Screens;
using Sydenor.UI.Common.Title;
using PeldaRia.UI;
using PeldaRia.Utils.Units;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.Dashboard.RouteDetail
{
    public class VideoQualityScreen : ScreenWithBackground
    {
        public Action<RouteVideoData> VideoQualityChosen;
        
        private const string IconsPathFormat = "Images/Icons/{0}";
        private const string icon2k = "icon-2k";
        
        private TitleViewBase title;
        
        private UINavigation navigation;

        private List<VideoQualityButtonView> buttonList = new List<VideoQualityButtonView>();
        private RouteInfoData routeInfo;

        /// <summary>
        /// Maps a video height to the abbreviation and the font size shown on its button; heights
        /// not listed get an empty abbreviation and size 30.
        /// </summary>
        public IReadOnlyDictionary<int, (string, int)>
            Quality = new Dictionary<int, (string, int)>()
            {
                {540, ("SD", 30)},
                {720, ("HD", 30)},
                {1080, ("FullHD", 25)},
                {1440, ("2K", 30)}
            };

        private UIRect rowContainer;
        private HorizontalLayoutGroup row;

        protected override void Initialize()
        {
            base.Initialize();

            title = UIRect.Create<TitleViewDesktop>(transform);
            title.CloseButtonAction = Close;
            title.SetTitle(I18n.Dashboard.Get("videoQualityScreenTitle"));
            
            CloseOnEscape = true;

            // Sized to the whole screen in LayoutChildren, so the middle-centered row places the
            // buttons in the screen's center.
            rowContainer = UIRect.Create<UIRect>(transform);
            
            row = rowContainer.AddComponent<HorizontalLayoutGroup>();
            // With child control and expansion off, each button keeps its own 90 by 145 size; only
            // the 60-unit spacing comes from the group.
            row.childControlHeight = false;
            row.childControlWidth = false;
            row.childForceExpandHeight = false;
            row.childForceExpandWidth = false;
            row.spacing = 60.0f;
            row.childAlignment = TextAnchor.MiddleCenter;

            navigation = AddComponent<UINavigation>();
            // At this point there are no buttons yet, so only the close button is registered;
            // SetRouteInfo builds navigation again later.
            SetupNavigation();
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            
            title.Width = Width;
            title.Layout(0.5f, 0, 0.5f, 0, 0, 0, 0, 0);

            rowContainer.Width = Width;
            rowContainer.Height = Height;
        }

        public void SetRouteInfo(RouteInfoData routeInfo)
        {
            this.routeInfo = routeInfo;

            // Sorts by ascending quality; within one quality, IsOFlow videos come first.
            List<RouteVideoData> orderedVideos = routeInfo.Videos
                .OrderBy(x => x.Quality)
                .ThenByDescending(x => x.IsOFlow)
                .ToList();
            
            // The quality of the last IsOFlow video seen, used to skip the plain video of that
            // same quality.
            int lastQuality = 0;
            
            foreach(var video in orderedVideos)
            {
                if (video.IsOFlow)
                {
                    lastQuality = video.Quality;
                }
                else if (lastQuality == video.Quality)
                {
                    lastQuality = 0;
                    continue;
                }

                var videoQualityButtonView = UIRect.Create<VideoQualityButtonView>(row.transform);
                // Numbered by creation order, matching the button's index in buttonList.
                videoQualityButtonView.Button.name = $"VideoQualityButton{buttonList.Count.ToString()}";
                videoQualityButtonView.SetButtonLabel(ConvertSize(video.Size));

                string abbreviation = "";
                
                int fontSize = 30;
                if (Quality.ContainsKey(video.Quality))
                {
                    (string, int) p = Quality[video.Quality];
                    abbreviation = p.Item1;
                    fontSize = p.Item2;
                }
                videoQualityButtonView.Abbreviation = abbreviation;
                videoQualityButtonView.AbbreviationFontSize = fontSize;
                
                videoQualityButtonView.SetQuality($"{video.Quality.ToString()}p");

                // Each loop pass has its own video variable, so every button reports the video it
                // was built for.
                videoQualityButtonView.ButtonClickAction = () =>
                {
                    VideoQualityChosen?.Invoke(video);
                    Close();
                };
                
                buttonList.Add(videoQualityButtonView);
            }
            
            SetupNavigation();
        }

        /// <summary>
        /// Above 1e9 bytes the size is shown in gigabytes with one decimal; at or below, in whole
        /// megabytes. Exactly 1e9 bytes takes the megabyte branch.
        /// </summary>
        string ConvertSize(double bytes)
        {
            if (bytes > 1e9)
            {
                return Math
                           .Round(UnitConverter.ConvertInformation(bytes, Unit.Byte, Unit.Gigabyte), 1)
                           .ToString() + " GB";
            }

            return Math
                       .Round(UnitConverter.ConvertInformation(bytes, Unit.Byte, Unit.Megabyte), 0) +
                   " MB";
        }

        private void SetupNavigation()
        {
            // While the navigation component is disabled, nothing is registered.
            if (!navigation.enabled)
            {
                return;
            }

            // Clearing first lets this run again after SetRouteInfo without duplicating nodes.
            navigation.Clear();

            var closeButtonNode = navigation.Add(title.CloseButton.ButtonComponent);
            var lastNode = closeButtonNode;

            foreach (var view in buttonList)
            {
                var currentNode = navigation.Add(view.Button.ButtonComponent);
                // Up and down from every quality button lead to the close button; left leads to
                // the previous node, starting from the close button.
                currentNode.Up(closeButtonNode)
                    .Down(closeButtonNode)
                    .Left(lastNode);
                lastNode.Right(currentNode);
                lastNode = currentNode;
            }

            if (buttonList.Count > 0)
            {
                // Closes the loop: right from the last button and left from the close button meet,
                // and the close button's up and down also go to the last button.
                lastNode.Right(closeButtonNode);
                closeButtonNode.Left(lastNode)
                    .Down(lastNode)
                    .Up(lastNode);
            }

            // Default focus is the last, highest-quality button, or the close button when there
            // are no buttons.
            navigation.Default = lastNode;
            navigation.UpdateTopology();
        }
    }
}
