/*
 * Keeps a feature-flag repository tied to the current settings and signed-in user. The constructor
 * subscribes to the data source and environment settings streams. Each emission records the
 * features URL and re-subscribes to the token stream from the authentication repository factory.
 * Each token is validated on the thread pool, and the resulting user is pushed into UserInfo for
 * derived classes to watch. ReEvaluateFeatures then publishes a version check when the tenant
 * changes and a re-evaluation message for each known flag; concrete classes supply the JSON and
 * boolean lookups.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Messages;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Features.BaseClasses
{
    /// <summary>
    /// T is the concrete repository type and serves only to pick the typed logger from the logging
    /// factory.
    /// </summary>
    public abstract class FeatureServiceRepositoryBase<T> : IFeatureServiceRepository where T: IFeatureServiceRepository
    {
        protected readonly IReactiveMessageQueue MessageQueue;
        private readonly ILoggingFactory<T> _loggingFactory;
        private readonly Func<IAuthenticationRepository> _authRepoFactory;

        /// <summary>
        /// Static, so all instances of one closed generic type share a single logger, which each
        /// construction and each successful token validation replaces.
        /// </summary>
        protected static ILoggingProxy Log;
        protected const string WriteBackSupportFeatureFlagName = "writeback.officeaddin.flag";
        protected const string WorkbookBackupFeatureFlagName = "workbookbackup.officeaddin.flag";
        protected const string FrontDoorDeprecationFeatureFlagName = "frontdoor.officeaddin.flag";
        protected string FeatureServiceUrl;
        private IDisposable _tokenSubscription;
        private string _tenantId;
        /// <summary>
        /// Starts as null, and BehaviorSubject replays its latest value to each new subscriber, so
        /// subscribers see null until a user is validated.
        /// </summary>
        protected System.Reactive.Subjects.BehaviorSubject<Plugins.Data.Models.IUserInfo> UserInfo =
            new System.Reactive.Subjects.BehaviorSubject<Plugins.Data.Models.IUserInfo>(null);

        protected FeatureServiceRepositoryBase(Func<IAuthenticationRepository> authRepoFactory,
            IReactiveMessageQueue messageQueue,
            IObservable<IDataSourceSettings> dataSourceSettingsStream,
            IObservable<IEnvironmentSettings> environmentsSettingStream,
            ILoggingFactory<T> loggingFactory)
        {
            _authRepoFactory = authRepoFactory;
            MessageQueue = messageQueue;
            _loggingFactory = loggingFactory;

            Log = _loggingFactory.Create<T>();

            // Derived overrides of OnSettingsChanged run from these subscriptions; a stream that
            // emits during Subscribe runs them before the derived constructor body.
            dataSourceSettingsStream.Subscribe(d => OnSettingsChanged(authRepoFactory, d));
            environmentsSettingStream.Subscribe(e => OnSettingsChanged(authRepoFactory, e));
        }

        protected virtual void OnSettingsChanged(Func<IAuthenticationRepository> authRepoFactory, IDataSourceSettings dataSourceSettings)
        {
            OnSettingsChanged(authRepoFactory, dataSourceSettings.FeaturesUrl);
        }
        
        protected virtual void OnSettingsChanged(Func<IAuthenticationRepository> authRepoFactory, IEnvironmentSettings environmentSetting)
        {
            OnSettingsChanged(authRepoFactory, environmentSetting.FeaturesUrl);
        }

        protected virtual void OnSettingsChanged(Func<IAuthenticationRepository> authRepoFactory, string featuresUrl)
        {
            FeatureServiceUrl = featuresUrl;

            // The previous subscription is dropped first, so tokens stop arriving from the
            // repository obtained under the old settings.
            _tokenSubscription?.Dispose();
            // Each token is handled on the thread pool without being awaited, so the stream is
            // never blocked and two tokens can be validated at once.
            _tokenSubscription = authRepoFactory().TokenStream.Subscribe(token => { Task.Run(async () => await OnTokenChanged(token)); });
        }

        /// <summary>
        /// On success the logger is recreated and the validated user is published; on failure the
        /// error is logged and UserInfo keeps its previous value.
        /// </summary>
        protected virtual async Task OnTokenChanged(Plugins.Data.Models.AuthenticationToken token)
        {
            try
            {
                var userInfo = await _authRepoFactory().ValidateAuthentication(token);
                Log = _loggingFactory.Create();
                UserInfo.OnNext(userInfo);
            }
            catch (Exception ex)
            {
                Log.Error("ERROR Validating token", ex);
            }
        }
        
        /// <summary>
        /// Does nothing until a user is known. Example: when the tenant changes from null to A, one
        /// CheckApplicationVersionMessage and three flag messages are published; a later call with
        /// tenant A publishes only the three.
        /// </summary>
        protected void ReEvaluateFeatures()
        {
            if (UserInfo.Value != null)
            {
                if (_tenantId != UserInfo.Value.CustomerGuid)
                {
                    _tenantId = UserInfo.Value.CustomerGuid;
                    Task.Run(() => { MessageQueue.Publish(new CheckApplicationVersionMessage());});
                }

                ReEvaluateFeature(WriteBackSupportFeatureFlagName);
                ReEvaluateFeature(WorkbookBackupFeatureFlagName);
                ReEvaluateFeature(FrontDoorDeprecationFeatureFlagName);
            }
        }

        /// <summary>
        /// Publishes on the thread pool so callers don't wait for queue handlers; each flag gets
        /// its own task, so the messages may arrive in any order.
        /// </summary>
        protected virtual void ReEvaluateFeature(string featureName)
        {
            Task.Run(() =>
            {
                MessageQueue.Publish(new ReevaluateFeatureToggleMessage(featureName));
            });
        }
        
        public abstract Task<ResultWrapper<T2>> GetJsonFeatureValueAsync<T2>(string featureFlagId,
            CancellationToken cancellationToken = new CancellationToken());

        public abstract Task<ResultWrapper<bool>> GetBooleanFeatureValueAsync(string featureFlagId,
            CancellationToken cancellationToken = default);
    }
}
