/*
 * Evaluates feature flags through the LaunchDarkly client SDK for the signed-in user. A settings
 * change stores the mobile key and relay URL and disposes any client; the base class then
 * resubscribes to tokens. Each user pushed into UserInfo either re-identifies the existing client
 * or builds a new one, optionally through the relay proxy. The client and a generation counter are
 * static, so all instances share one client. Lookups read straight from the client and return
 * errors inside ResultWrapper instead of throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Data.Repositories;
using LaunchDarkly.Logging;
using LaunchDarkly.Sdk;
using LaunchDarkly.Sdk.Client;
using LaunchDarkly.Sdk.Client.Interfaces;
using Newtonsoft.Json;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public class LaunchDarklyFeatureServiceRepository : FeatureServiceRepositoryBase<LaunchDarklyFeatureServiceRepository>, IFeatureServiceRepository
    {
        private readonly IProxyResolver _proxyResolver;
        /// <summary>
        /// Shared by every instance; only OnUserChangedAsync replaces it and only
        /// DisposeLaunchDarklyClient clears it.
        /// </summary>
        private static LdClient _ldClient;

        /// <summary>
        /// Set once a client is installed and reset on each dispose, so callers can wait on
        /// ClientInitialized for a usable client.
        /// </summary>
        private readonly ManualResetEventSlim _clientInitialized = new ManualResetEventSlim(false);
        /// <summary>
        /// The user guid the live client was built or identified with, used to skip IdentifyAsync
        /// when the same user arrives again.
        /// </summary>
        private string _userGuid;
        
        private string _mobileKey;
        private string _relayProxyUrl;
        /// <summary>
        /// Bumped by each client initialisation and each dispose, so an initialisation that
        /// completes after a newer one or after a dispose discards its client.
        /// </summary>
        private static int _initGeneration;

        public LaunchDarklyFeatureServiceRepository(
            IReactiveMessageQueue messageQueue,
            Func<IAuthenticationRepository> authRepoFactory,
            IObservable<IDataSourceSettings> dataSourceSettingsStream,
            IObservable<IEnvironmentSettings> environmentsSettingStream,
            IProxyResolver proxyResolver,
            ILoggingFactory<LaunchDarklyFeatureServiceRepository> loggingFactory)
            : base(authRepoFactory, messageQueue, dataSourceSettingsStream, environmentsSettingStream, loggingFactory)
        {
            _proxyResolver = proxyResolver;
            // UserInfo replays its current value, so this first runs with null and disposes any
            // client.
            UserInfo.Subscribe(async u => await OnUserChangedAsync(u));
        }

        /// <summary>
        /// Returns false on each early exit or failure. A null user, a null tenant or an empty
        /// mobile key each dispose the client first, so lookups fail as not initialized instead of
        /// using stale state.
        /// </summary>
        private async Task<bool> OnUserChangedAsync(Plugins.Data.Models.IUserInfo userInfo)
        {
            if (userInfo == null)
            {
                DisposeLaunchDarklyClient();
                return false;
            }
            
            if (userInfo.CustomerGuid == null)
            {
                DisposeLaunchDarklyClient();
                Log.Error("LaunchDarklyFeatureServiceRepository Error - Tenant is null");
                return false;
            }

            if (string.IsNullOrEmpty(_mobileKey))
            {
                DisposeLaunchDarklyClient();
                Log.Error("LaunchDarklyFeatureServiceRepository Error - Mobile Key is null");
                return false;
            }
            
            try
            {
                // The user key is the user guid and the tenant is a custom attribute, so flag
                // rules can target either one.
                var user = User.Builder(userInfo.UserGuid).Custom("tenant", userInfo.CustomerGuid).Build();

                // The existing client is reused. After a failed identify, _userGuid stays on the
                // old user, so the next update tries IdentifyAsync again.
                if (_ldClient != null)
                {
                    if (_userGuid != userInfo.UserGuid)
                    {
                        var idSuccess = await ((ILdClient)_ldClient).IdentifyAsync(user);
                        if (idSuccess)
                        {
                            _userGuid = userInfo.UserGuid;
                        }
                        else
                        {
                            Log.Error("LaunchDarklyFeatureServiceRepository Error - IdentifyAsync failed");
                            return false;
                        }
                    }

                    ReEvaluateFeatures();

                    return true;
                }

                var config = Configuration.Builder(_mobileKey, ConfigurationBuilder.AutoEnvAttributes.Disabled)
                    .Logging(LdLog4net.Adapter);

                // With a relay URL, the proxy resolved for that URL is applied if there is one,
                // and service endpoints point at the relay.
                if (!string.IsNullOrEmpty(_relayProxyUrl))
                {
                    var proxy = _proxyResolver.ResolveProxy(_relayProxyUrl);

                    if (proxy != null)
                    {
                        config.Http(new LaunchDarkly.Sdk.Client.Integrations.HttpConfigurationBuilder().Proxy(proxy));
                    }

                    config.ServiceEndpoints(Components.ServiceEndpoints().RelayProxy(_relayProxyUrl));
                }

                // Example: this call takes generation 5; a settings change bumps it to 6 before
                // InitAsync returns; 5 != 6, so the new client is disposed, not installed.
                var generation = Interlocked.Increment(ref _initGeneration);
                var client = await LdClient.InitAsync(config.Build(), user);

                if (generation != Volatile.Read(ref _initGeneration))
                {
                    client.Dispose();
                    return false;
                }

                _ldClient = client;

                _userGuid = userInfo.UserGuid;

                // Attached only to newly built clients, so a reused client keeps the single
                // handler it already has.
                _ldClient.FlagTracker.FlagValueChanged += LdClientOnFlagChanged;

                // The client is already in _ldClient when waiters wake or re-evaluation messages
                // go out.
                _clientInitialized.Set();
                ReEvaluateFeatures();

                return true;
            }
            catch (Exception e)
            {
                Log.Error($"LaunchDarklyFeatureServiceRepository cannot initialize - exception was {e.Message}", e);
                return false;
            }
        }

        /// <summary>
        /// The new key or relay URL takes effect only in a new client, so the old one is disposed
        /// before tokens are resubscribed.
        /// </summary>
        protected override void OnSettingsChanged(Func<IAuthenticationRepository> authRepoFactory, IDataSourceSettings dataSourceSettings)
        {
            _mobileKey = dataSourceSettings.LaunchDarklyMobileKey;
            _relayProxyUrl = dataSourceSettings.LaunchDarklyRelayProxyUrl;
            DisposeLaunchDarklyClient();
            base.OnSettingsChanged(authRepoFactory, dataSourceSettings);
        }
        
        protected override void OnSettingsChanged(Func<IAuthenticationRepository> authRepoFactory, IEnvironmentSettings environmentSetting)
        {
            _mobileKey = environmentSetting.LaunchDarklyMobileKey;
            _relayProxyUrl = environmentSetting.LaunchDarklyRelayProxyUrl;
            DisposeLaunchDarklyClient();
            base.OnSettingsChanged(authRepoFactory, environmentSetting);
        }

        private void LdClientOnFlagChanged(object sender, FlagValueChangeEvent e)
        {
            ReEvaluateFeature(e.Key);
        }
        
        public ManualResetEventSlim ClientInitialized => _clientInitialized;
        
        /// <summary>
        /// Bumping the generation first makes any initialisation still in flight discard its client
        /// when it completes.
        /// </summary>
        private void DisposeLaunchDarklyClient()
        {
            Interlocked.Increment(ref _initGeneration);
            _ldClient?.Dispose();
            _ldClient = null;
            _clientInitialized.Reset();
        }
        
        /// <summary>
        /// Fails when there is no initialised client or it is offline. Otherwise the flag is read
        /// as JSON with LdValue.Null as fallback, and its text is deserialised into T. The returned
        /// task is always already complete.
        /// </summary>
        public override Task<ResultWrapper<T>> GetJsonFeatureValueAsync<T>(string featureFlagId,
            CancellationToken cancellationToken = default)
        {
            try
            {
                if (_ldClient == null || !_ldClient.Initialized)
                {
                    throw new Exception("Launch Darkly Client not initialized");
                }

                if (_ldClient.Offline)
                {
                    throw new Exception("Launch Darkly Client Offline");
                }

                var result = _ldClient.JsonVariation(featureFlagId, LdValue.Null);

                Log.Info($"LaunchDarklyFeatureServiceRepository evaluated {featureFlagId} - value was {result}");

                return Task.FromResult(new ResultWrapper<T>(true, JsonConvert.DeserializeObject<T>(result.ToString())));
            }
            catch (Exception ex)
            {
                Log.Error($"LaunchDarklyFeatureServiceRepository evaluated {featureFlagId} - exception was {ex.Message}", ex);
                return Task.FromResult(new ResultWrapper<T>(ex));
            }
        }

        /// <summary>
        /// BoolVariation returns the false fallback for a missing or non-boolean flag, so a false
        /// result does not show that the flag exists.
        /// </summary>
        public override Task<ResultWrapper<bool>> GetBooleanFeatureValueAsync(string featureFlagId, CancellationToken cancellationToken = default)
        {
            try
            {
                if (_ldClient == null || !_ldClient.Initialized)
                {
                    throw new Exception("Launch Darkly Client not initialized");
                }
                
                if (_ldClient.Offline)
                {
                    throw new Exception("Launch Darkly Client Offline");
                }
                
                var result = _ldClient.BoolVariation(featureFlagId, false);

                Log.Info($"LaunchDarklyFeatureServiceRepository evaluated {featureFlagId} - value was {result}");

                return Task.FromResult(new ResultWrapper<bool>(result));
            }
            catch (Exception ex)
            {
                Log.Error($"LaunchDarklyFeatureServiceRepository evaluated {featureFlagId} - exception was {ex.Message}", ex);
                return Task.FromResult(new ResultWrapper<bool>(ex));
            }
        }
    }
}
