/*
 * Main menu screen: puts six tiles in the top row and, depending on BuildConfig.IsLorvavoApp,
 * either logout or Bluetooth and volume tiles in the bottom row, followed by exit. Each tile's
 * click calls a controller method, static for the two build-specific tiles. CreateNavigationMap
 * then joins every tile and the title's close button into a grid where Left and Right wrap across
 * each row and the close button sits at both ends of the top row. The map dereferences the tile
 * fields, so it needs Initialize to have run first.
 */
using Sydenor.UI.Common;
using PeldaRia;
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.Menu
{
    public class MenuScreen : MenuScreenBase<MenuScreenController>
    {
        /// <summary>
        /// Each icon constant is inserted into this Resources path to load that tile's sprite.
        /// </summary>
        private const string IconsPathFormat = "Images/Icons/{0}";
        private const string iconExit = "menu-exit";
        private const string iconLogout = "menu-logout";
        private const string iconAbout = "menu-about";
        private const string iconLastActivities = "menu-last-activities";
        private const string iconVideo = "menu-video";
        private const string iconInRideSettings = "menu-inride-settings";
        private const string iconSensors = "menu-sensors";
        private const string iconTgBt = "menu-tg-bt";
        private const string iconTgVolume = "menu-tg-volume";
        private const string iconTutorial = "menu-tutorial";

        #region private members
        
        private MenuButtonView sensors;
        private MenuButtonView inRideSettings;
        private MenuButtonView video;
        private MenuButtonView lastActivities;
        private MenuButtonView about;
        private MenuButtonView logout;
        private MenuButtonView exit;
        private MenuButtonView bt;
        private MenuButtonView volume;
        private MenuButtonView tutorial;
        
        #endregion

        protected override void Awake()
        {
            base.Awake();
            // Assigned in Awake so the click actions set in Initialize can reference the
            // controller's methods.
            Controller = AddComponent<MenuScreenController>();
        }

        protected override void Initialize()
        {
            base.Initialize();
            CloseOnEscape = true;
            
            var topRowTransform = topRow.transform;
            
            // Every tile is created, named, captioned, given an icon and wired in the same order;
            // SetButtonLabel must follow creation because it reads the button width.
            sensors = UIRect.Create<MenuButtonView>(topRowTransform, "sensors");
            sensors.Button.name = "sensorsButtonView";
            sensors.SetButtonLabel(I18n.Other.Get("menuSensors"));
            sensors.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconSensors)));
            sensors.ButtonClickAction = Controller.ShowSensors;
            
            inRideSettings = UIRect.Create<MenuButtonView>(topRowTransform, "inRideSettings");
            inRideSettings.Button.name = "inRideSettingsButtonView";
            inRideSettings.SetButtonLabel(I18n.Other.Get("menuInRideSettings"));
            inRideSettings.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconInRideSettings)));
            inRideSettings.ButtonClickAction = Controller.ShowInrideSettings;
            
            video = UIRect.Create<MenuButtonView>(topRowTransform, "video");
            video.Button.name = "videoButtonView";
            video.SetButtonLabel(I18n.Other.Get("menuVideo"));
            video.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconVideo)));
            video.ButtonClickAction = Controller.ShowVideo;
            
            lastActivities = UIRect.Create<MenuButtonView>(topRowTransform, "lastActivities");
            lastActivities.Button.name = "lastActivitiesButtonView";
            lastActivities.SetButtonLabel(I18n.Other.Get("menuLastActivities"));
            lastActivities.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconLastActivities)));
            lastActivities.ButtonClickAction = Controller.ShowLastActivities;
            
            about = UIRect.Create<MenuButtonView>(topRowTransform, "about");
            about.Button.name = "aboutButtonView";
            about.SetButtonLabel(I18n.Other.Get("menuAbout"));
            about.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconAbout)));
            about.ButtonClickAction = Controller.ShowAbout;
            
            tutorial = UIRect.Create<MenuButtonView>(topRowTransform, "tutorial");
            tutorial.Button.name = "tutorialButtonView";
            tutorial.SetButtonLabel(I18n.Other.Get("menuStartTutorial"));
            tutorial.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconTutorial)));
            tutorial.ButtonClickAction = Controller.ShowTutorial;

            // The top-row tiles are parented to topRow and the rest to bottomRow, both supplied by
            // the base screen.
            var bottomRowTransform = bottomRow.transform;

            // The Lorvavo build gets Bluetooth and volume buttons in place of logout. Those two
            // call static controller methods.
            if (BuildConfig.IsLorvavoApp)
            {
                bt = UIRect.Create<MenuButtonView>(bottomRowTransform, "bt");
                bt.Button.name = "btButtonView";
                bt.SetButtonLabel(I18n.Other.Get("menuLorvavoBluetooth"));
                bt.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconTgBt)));
                bt.ButtonClickAction = MenuScreenController.Bt;
                
                volume = UIRect.Create<MenuButtonView>(bottomRowTransform, "volume");
                volume.Button.name = "volumeButtonView";
                volume.SetButtonLabel(I18n.Other.Get("menuLorvavoVolume"));
                volume.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconTgVolume)));
                volume.ButtonClickAction = MenuScreenController.Volume;
            }
            else
            {
                logout = UIRect.Create<MenuButtonView>(bottomRowTransform, "logout");
                logout.Button.name = "logoutButtonView";
                logout.SetButtonLabel(I18n.Other.Get("menuLogout"));
                logout.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconLogout)));
                logout.ButtonClickAction = Controller.Logout;
            }
            // Exit is present in both builds, so it is always the last bottom-row tile.
            exit = UIRect.Create<MenuButtonView>(bottomRowTransform, "exit");
            exit.Button.name = "exitButtonView";
            exit.SetButtonLabel(I18n.Other.Get("menuExit"));
            exit.SetButtonIcon(Resources.Load<Sprite>(string.Format(IconsPathFormat, iconExit)));
            exit.ButtonClickAction = Controller.Exit;
        }

        /// <summary>
        /// Adds the base class's nodes first, then links each tile in all four directions.
        /// </summary>
        protected override void CreateNavigationMap()
        {
            base.CreateNavigationMap();
            
            var sensorsButtonNode = Navigation.Add(sensors.Button.ButtonComponent);
            var inRideButtonNode = Navigation.Add(inRideSettings.Button.ButtonComponent);
            var liveVideoButtonNode = Navigation.Add(video.Button.ButtonComponent);
            var lastActivitiesButtonNode = Navigation.Add(lastActivities.Button.ButtonComponent);
            var aboutButtonNode = Navigation.Add(about.Button.ButtonComponent);
            var tutorialButtonNode = Navigation.Add(tutorial.Button.ButtonComponent);
            // The Lorvavo build has Bluetooth and volume where the others have logout.
            var logoutButtonNode = Navigation.Add((logout ?? bt).Button.ButtonComponent);
            // In builds with a logout tile there is no volume tile, so the null checks below route
            // Left and Right between logout and exit directly.
            var volumeButtonNode = Navigation.Add(volume?.Button.ButtonComponent);
            var exitButtonNode = Navigation.Add(exit.Button.ButtonComponent);
            var closeButtonNode = Navigation.Add(title.CloseButton.ButtonComponent);

            // Down goes to the bottom tile nearest below: the first three top tiles to logout (or
            // Bluetooth), the last three to exit; Up from every top tile goes to close.
            sensorsButtonNode.Left(closeButtonNode).Right(inRideButtonNode).Down(logoutButtonNode).Up(closeButtonNode);
            inRideButtonNode.Left(sensorsButtonNode).Right(liveVideoButtonNode).Down(logoutButtonNode).Up(closeButtonNode);
            liveVideoButtonNode.Left(inRideButtonNode).Right(lastActivitiesButtonNode).Down(logoutButtonNode).Up(closeButtonNode);
            lastActivitiesButtonNode.Left(liveVideoButtonNode).Right(aboutButtonNode).Down(exitButtonNode).Up(closeButtonNode);
            aboutButtonNode.Left(lastActivitiesButtonNode).Right(tutorialButtonNode).Down(exitButtonNode).Up(closeButtonNode);
            // Right from the last top tile goes to close, whose Right returns to sensors, so
            // horizontal movement cycles through the top row.
            tutorialButtonNode.Left(aboutButtonNode).Right(closeButtonNode).Down(exitButtonNode).Up(closeButtonNode);
            // The bottom buttons wrap round on Left and Right. Logout goes up to in-ride settings,
            // volume to video, and exit goes up to last activities.
            logoutButtonNode.Left(exitButtonNode).Right(volumeButtonNode ?? exitButtonNode).Down(closeButtonNode).Up(inRideButtonNode);
            // Without volume the bottom row is a two-node loop of logout and exit; with volume it
            // is a three-node loop of Bluetooth, volume and exit.
            exitButtonNode.Left(volumeButtonNode ?? logoutButtonNode).Right(logoutButtonNode).Down(closeButtonNode).Up(lastActivitiesButtonNode);
            volumeButtonNode?.Left(logoutButtonNode).Right(exitButtonNode).Down(closeButtonNode).Up(liveVideoButtonNode);
            // Close sits at both ends of the top row: Left and Down lead to tutorial, Right to
            // sensors, and Up to exit.
            closeButtonNode.Left(tutorialButtonNode).Right(sensorsButtonNode).Down(tutorialButtonNode).Up(exitButtonNode);
            // Focus starts on the close button.
            Navigation.Default = closeButtonNode;
        }
    }
}
