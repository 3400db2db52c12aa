/*
 * Json.NET shapes for a feature list: Features holds the features array, and each Feature has a
 * name, a type and a Value that can carry a bool or a string.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public class Features
    {
        [JsonProperty("features")]
        public List<Feature> AddinFeatures { get; set; }
    }
    public class Feature : IFeatureSettings
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value")]
        public Value Value { get; set; }

        /// <summary>
        /// Reads Value.Bool with null treated as false, so a value holding only a string reads as
        /// disabled. Setting replaces the whole Value through the implicit bool operator, which
        /// clears any String.
        /// </summary>
        public bool IsEnabled
        {
            get { return this.Value.Bool ?? false; }
            set { this.Value = (Value)value; }
        }
    }

    /// <summary>
    /// Each implicit operator sets exactly one field and leaves the other at null.
    /// </summary>
    public struct Value
    {
        public bool? Bool;
        public string String;

        public static implicit operator Value(bool Bool) => new Value { Bool = Bool };

        public static implicit operator Value(string String) => new Value { String = String };
    }

}
