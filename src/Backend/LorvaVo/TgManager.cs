/*
 * Keeps the subscription state for the app, decided once when the manager is built and only
 * readable afterwards. The constructor takes the settings and HTTP request managers from its
 * arguments or from the IoC container, then sets the state from the build flags and configuration.
 * In a Lorvavo build a configured fake state is used when present, otherwise a lookup that logs a
 * warning and yields Unknown; other builds always get Unknown. IsSubscriptionValid reads that
 * state, while the OAuth and user profile members throw NotSupportedException.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using AiUnity.NLog.Core;
using JetBrains.Annotations;
using Caliburn.Micro;
using Sydenor.Backend.Api.OAuth2;
using Sydenor.Backend.Device.LorvaVo;
using Sydenor.Backend.Http.RequestManager;
using Sydenor.Backend.Settings;
using Sydenor.Backend.Utils;
using Sydenor.Backend.User;
using PeldaRia;
using PeldaRia.Logging;
using PeldaRia.Utils.Units;

namespace Sydenor.Backend.LorvaVo
{
    [UsedImplicitly]
    public class TgManager
    {
        private static readonly NLogger log = SydenorLogger.GetLogger();

        private readonly AppSettingsManager appSettingsManager;
        private readonly HttpRequestManager requestManager;

        /// <summary>
        /// Asks the logger afresh on each read, so it reflects the log level at the moment of the
        /// call.
        /// </summary>
        private static bool Debug => SydenorLogger.GetLogger().IsDebugEnabled;

        /// <summary>
        /// Null arguments are resolved from the IoC container, which must already have both types
        /// registered; passing them in lets a caller supply its own instances. The subscription
        /// state is set here and nowhere else.
        /// </summary>
        public TgManager(AppSettingsManager appSettingsManager = null, HttpRequestManager requestManager = null)
        {
            this.appSettingsManager = appSettingsManager ?? IoC.Get<AppSettingsManager>();
            this.requestManager = requestManager ?? IoC.Get<HttpRequestManager>();

            InitializeSubscription();
            InitializeHelper();
            SetDebug(Debug);
        }

        /// <summary>
        /// Only InitializeSubscription writes this, so it holds the value chosen at construction
        /// for the life of the instance.
        /// </summary>
        public TgSubscriptionState TgSubscriptionState { get; private set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedParameter.Local")]
        public bool IsUserValid()
        {
            return true;
        }

        public async Task<OAuth2Token> RequestOAuth()
        {
            // Throwing exception as this fonction is from Tech specific code and not available.
            throw new NotSupportedException("Operation not supported on this platform");
        }
        
        public async Task<OAuth2Token> RequestFakeOAuth()
        {
            // Throwing exception as this fonction is from Tech specific code and not available.
            throw new NotSupportedException("Operation not supported on this platform");
        }
        
        public async Task<OAuth2Token> RequestSavedUserOAuth(UserData userData)
        {
            // Throwing exception as this fonction is from Tech specific code and not available.
            throw new NotSupportedException("Operation not supported on this platform");
        }

        public string UserEmail()
        {
            throw new NotSupportedException("Operation not supported on this platform");
        }
        
        public UserGender UserGender()
        {
            throw new NotSupportedException("Operation not supported on this platform");
        }
        
        public UnitSystem UserUnits()
        {
            throw new NotSupportedException("Operation not supported on this platform");
        }

        private void InitializeSubscription()
        {
            if (BuildConfig.IsLorvavoApp)
            {
                // A non-null fake state from the app configuration overrides the real lookup, for
                // example forcing Active; when it is null the real lookup runs.
                TgSubscriptionState = AppConfig.FakeTgSubscription ?? RealSubscriptionStatus();
            }
            else
            {
                TgSubscriptionState = TgSubscriptionState.Unknown;
            }
        }

        private static void InitializeHelper()
        {
        }

        public static void Home()
        {
        }

        public static void Bt()
        {
        }

        public static void Volume()
        {
        }

        private static void SetDebug(bool debugEnabled)
        {
        }

        private static TgSubscriptionState RealSubscriptionStatus()
        {
            var state = TgSubscriptionState.Unknown;
            log.Warn($"Cannot use Real Lorvavo subscription, using {state} instead.");
            return state;
        }
        
        /// <summary>
        /// Inactive, Active and ActiveFamily all count as valid; Unknown and any other state do
        /// not, so a non-Lorvavo build always gets false.
        /// </summary>
        public bool IsSubscriptionValid()
        {
            return TgSubscriptionState == TgSubscriptionState.Inactive ||
                   TgSubscriptionState == TgSubscriptionState.Active ||
                   TgSubscriptionState == TgSubscriptionState.ActiveFamily;
        }
    }
}
