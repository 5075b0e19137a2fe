/*
 * Builds the user's avatar model in an attached AvatarView and keeps it current. Awake resolves
 * the view and both managers, and reads the selected sport profile once. Start builds the model
 * and subscribes to the current bike device set. Later, a device set change and both user messages
 * all lead to UpdateModel, which re-applies colours, jersey, gender and, for cycling, the bike
 * type. Because the profile is read only in Awake, a later profile switch does not change which
 * branch InitModel or UpdateModel takes.
 */
using JetBrains.Annotations;
using Sydenor.Backend.DeviceSet;
using Sydenor.Backend.User;
using Sydenor.Backend.User.Settings;
using Sydenor.Utils;
using UnityEngine;
using PeldaRia.UI.Controller;

namespace Sydenor.UI.UserProfile.New.Career
{
    public class AvatarViewController : ViewController, Caliburn.Micro.IHandle<UserDataChangedMessage>, Caliburn.Micro.IHandle<UserRefreshedMessage>
    {
        /// <summary>
        /// Falls back to Road when there is no bike device set, so callers always get a usable bike
        /// type.
        /// </summary>
        private BikeType BikeType => deviceSetManager.BikeDeviceSet?.BikeType ?? BikeType.Road;

        [CanBeNull] public SportProfile SportProfile { get; private set; }

        private AvatarView view;
        private IUserManager userManager;
        private DeviceSetManager deviceSetManager;

        protected override void Awake()
        {
            base.Awake();
            view = GetComponent<AvatarView>();
            userManager = Caliburn.Micro.IoC.Get<IUserManager>(null);
            deviceSetManager = Caliburn.Micro.IoC.Get<DeviceSetManager>(null);

            // Read once here and never refreshed; a null profile makes InitModel skip both
            // branches, leaving the view uninitialised.
            SportProfile = userManager.GetSettings().SelectedSportProfile;
        }

        protected override void Start()
        {
            base.Start();
            InitModel();

            // Subscribes only if a bike device set exists at Start; a set that appears later is
            // not listened to.
            if (deviceSetManager.BikeDeviceSet is { } bikeDeviceSet)
            {
                bikeDeviceSet.DeviceSetChanged += BikeDeviceSet_DeviceSetChanged;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribes from whichever bike device set is current at destroy time, mirroring
            // Start.
            if (deviceSetManager.BikeDeviceSet is { } bikeDeviceSet)
            {
                bikeDeviceSet.DeviceSetChanged -= BikeDeviceSet_DeviceSetChanged;
            }
        }

        private void InitModel()
        {
            var user = userManager.GetUser();
            var skinColor = ColorUtils.FromHex(user.SkinColor);
            var jerseyColor = ColorUtils.FromHex(user.JerseyColor);
            // Cycling uses the current bike type, while running always shows the Road bike; any
            // other profile builds nothing.
            if (SportProfile == SportProfile.Cycling)
            {
                view.InitModel(user.Gender, skinColor, jerseyColor, user.JerseyId, BikeType);
            }
            else if (SportProfile == SportProfile.Running)
            {
                view.InitModel(user.Gender, skinColor, jerseyColor, user.JerseyId, BikeType.Road);
            }
        }

        private void UpdateModel()
        {
            var user = userManager.GetUser();
            var skinColor = ColorUtils.FromHex(user.SkinColor);
            var jerseyColor = ColorUtils.FromHex(user.JerseyColor);

            view.SetModelJerseyColor(jerseyColor);
            view.SetModelSkinColor(skinColor);
            view.SetModelJersey(user.JerseyId);
            view.SetModelGender(user.Gender);
            // Only cycling updates the bike, so a running avatar keeps the Road bike set in
            // InitModel.
            if (SportProfile == SportProfile.Cycling)
            {
                view.SetModelBike(BikeType);
            }
        }

        private void BikeDeviceSet_DeviceSetChanged(object sender, BaseDeviceSet e)
        {
            // Device set events and user messages can still arrive after OnDestroy, so the view is
            // not touched then.
            if (IsDestroyed)
            {
                return;
            }
            UpdateModel();
        }

        void Caliburn.Micro.IHandle<UserDataChangedMessage>.Handle(UserDataChangedMessage message)
        {
            if (IsDestroyed)
            {
                return;
            }
            UpdateModel();
        }

        void Caliburn.Micro.IHandle<UserRefreshedMessage>.Handle(UserRefreshedMessage message)
        {
            if (IsDestroyed)
            {
                return;
            }

            UpdateModel();
        }
    }
}
