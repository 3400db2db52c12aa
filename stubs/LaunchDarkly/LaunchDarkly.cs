// Stand-in for the LaunchDarkly client SDK (LaunchDarkly.ClientSdk + LaunchDarkly.Logging.Log4net), which is not served.
// LaunchDarkly is a remote flag service: this client never connects, stays uninitialized and offline, and answers every
// flag with the caller's default ("not set"). Only the members 035's LaunchDarklyFeatureServiceRepository uses.
using System;
using System.Net;
using System.Threading.Tasks;
using LaunchDarkly.Logging;
using LaunchDarkly.Sdk.Client.Integrations;
using LaunchDarkly.Sdk.Client.Interfaces;

namespace LaunchDarkly.Logging
{
    public interface ILogAdapter { }

    public static class LdLog4net
    {
        public static ILogAdapter Adapter { get; } = new Log4netAdapter();

        private class Log4netAdapter : ILogAdapter { }
    }
}

namespace LaunchDarkly.Sdk
{
    public class User
    {
        public string Key { get; private set; }

        public static UserBuilder Builder(string key) => new UserBuilder(key);

        public class UserBuilder
        {
            private readonly string _key;
            internal UserBuilder(string key) { _key = key; }
            public UserBuilder Custom(string name, string value) => this;
            public User Build() => new User { Key = _key };
        }
    }

    public struct LdValue
    {
        private readonly string _json;
        private LdValue(string json) { _json = json; }
        public static LdValue Null => new LdValue("null");
        public override string ToString() => _json ?? "null";
    }
}

namespace LaunchDarkly.Sdk.Client.Interfaces
{
    public interface ILdClient : IDisposable
    {
        Task<bool> IdentifyAsync(User user);
    }

    public class FlagValueChangeEvent : EventArgs
    {
        public string Key { get; set; }
    }

    public class FlagTracker
    {
        public event EventHandler<FlagValueChangeEvent> FlagValueChanged;
    }
}

namespace LaunchDarkly.Sdk.Client.Integrations
{
    public class HttpConfigurationBuilder
    {
        public HttpConfigurationBuilder Proxy(IWebProxy proxy) => this;
    }

    public class ServiceEndpointsBuilder
    {
        public ServiceEndpointsBuilder RelayProxy(string relayProxyUrl) => this;
    }
}

namespace LaunchDarkly.Sdk.Client
{
    public static class Components
    {
        public static ServiceEndpointsBuilder ServiceEndpoints() => new ServiceEndpointsBuilder();
    }

    public class Configuration
    {
        public static ConfigurationBuilder Builder(string mobileKey, ConfigurationBuilder.AutoEnvAttributes autoEnvAttributes) => new ConfigurationBuilder();
    }

    public class ConfigurationBuilder
    {
        public enum AutoEnvAttributes { Enabled, Disabled }

        public ConfigurationBuilder Logging(ILogAdapter adapter) => this;
        public ConfigurationBuilder Http(HttpConfigurationBuilder http) => this;
        public ConfigurationBuilder ServiceEndpoints(ServiceEndpointsBuilder endpoints) => this;
        public Configuration Build() => new Configuration();
    }

    public class LdClient : ILdClient
    {
        public bool Initialized => false;
        public bool Offline => true;
        public FlagTracker FlagTracker { get; } = new FlagTracker();

        public static Task<LdClient> InitAsync(Configuration configuration, User user) => Task.FromResult(new LdClient());

        public Task<bool> IdentifyAsync(User user) => Task.FromResult(false);
        public bool BoolVariation(string key, bool defaultValue) => defaultValue;
        public LdValue JsonVariation(string key, LdValue defaultValue) => defaultValue;
        public void Dispose() { }
    }
}
