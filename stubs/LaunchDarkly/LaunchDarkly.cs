// Stand-in for the LaunchDarkly client SDK (LaunchDarkly.ClientSdk + LaunchDarkly.Logging.Log4net), which is not served.
// LaunchDarkly is a remote flag service: this client serves the flag values of the JSON file the LAUNCHDARKLY_FLAGS_FILE
// environment variable names ({"flagValues": {"flag-key": value, ...}}, LaunchDarkly's flag-values format), read when the
// client starts and when it identifies a user. Without that file it stays uninitialized, as a client that can't reach the
// service; a flag the file lacks (or of another type) answers with the caller's default. Only the members Dorrilia.Integrations.Common.Settings's
// LaunchDarklyFeatureServiceRepository uses.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using LaunchDarkly.Logging;
using LaunchDarkly.Sdk.Client.Integrations;
using LaunchDarkly.Sdk.Client.Interfaces;
using Newtonsoft.Json.Linq;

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
        internal LdValue(string json) { _json = json; }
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
        private JObject _flags;

        public bool Initialized => _flags != null;
        public bool Offline => false;
        public FlagTracker FlagTracker { get; } = new FlagTracker();

        public static async Task<LdClient> InitAsync(Configuration configuration, User user)
        {
            var client = new LdClient();
            await client.IdentifyAsync(user);
            return client;
        }

        public Task<bool> IdentifyAsync(User user)
        {
            var file = Environment.GetEnvironmentVariable("LAUNCHDARKLY_FLAGS_FILE");
            _flags = File.Exists(file) ? (JObject)JObject.Parse(File.ReadAllText(file))["flagValues"] : null;
            return Task.FromResult(Initialized);
        }

        public bool BoolVariation(string key, bool defaultValue) =>
            _flags?[key]?.Type == JTokenType.Boolean ? (bool)_flags[key] : defaultValue;

        public LdValue JsonVariation(string key, LdValue defaultValue) =>
            _flags?[key] is JToken value ? new LdValue(value.ToString(Newtonsoft.Json.Formatting.None)) : defaultValue;

        public void Dispose() { }
    }
}
