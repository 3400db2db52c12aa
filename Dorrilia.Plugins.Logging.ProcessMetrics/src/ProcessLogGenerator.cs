/*
 * Gathers machine and process figures as string pairs and writes them as a header on log4net lines
 * around a timed action. The constructor reads machine facts and memory status once. Custom pairs
 * sit in a mutable dictionary, and per-call counters are sampled again each time Metrics is read.
 * LogAction rebuilds the header for each of its lines through LogHeader and Metrics, so each line
 * shows the counters at that moment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Dorrilia.Plugins.Logging.ProcessMetrics.Native;
using log4net;
using log4net.Util;

namespace Dorrilia.Plugins.Logging.ProcessMetrics
{
    public class ProcessLogGenerator : IProcessLogGenerator
    {
        /// <summary>
        /// Filled once by the parameterless constructor and not changed afterwards. Its values take
        /// precedence over the other sources in Metrics.
        /// </summary>
        private readonly Dictionary<string, string> _classScopeMetrics;
        private readonly Dictionary<string, string> _customMetrics = new Dictionary<string, string>();
        public ProcessLogGenerator()
        {
            // Metrics that are generated at class level scope
            _classScopeMetrics = new Dictionary<string, string>
                                 {
                                         // OS related
                                         {"OS Build", Environment.OSVersion.Version.Build.ToString()},
                                         {"OS Version", Environment.OSVersion.Version.Major.ToString()},
                                         { "Processor Count", Environment.ProcessorCount.ToString() },
                                         { "OS Is 64bit", (Environment.Is64BitOperatingSystem ? "YES" : "NO") },
                                         { "Process Is 64bit", (Environment.Is64BitProcess ? "YES" : "NO") },
                                         { "OS PageSize", Environment.SystemPageSize.ToString() },
                                         { "CLR Version", Environment.Version.ToString() }
                                 };

            // These stay zero if GlobalMemoryStatusEx fails, so the two RAM metrics then show a
            // zero size and "0%" rather than being left out.
            ulong availablePhysicalMemory = 0;
            uint currentMemoryUtilization = 0;

            var memStatus = new MEMORYSTATUSEX();
            if (NativeMethods.GlobalMemoryStatusEx(memStatus))
            {
                availablePhysicalMemory = memStatus.ullTotalPhys;
                currentMemoryUtilization = memStatus.dwMemoryLoad;
            }

            // Physical RAM ansd CurrentRAM load
            _classScopeMetrics.Add("Available RAM",
                                   Convert.ToInt64(availablePhysicalMemory)
                                          .ToHumanlyReadableMemory(3));
            _classScopeMetrics.Add("Current RAM Load",
                                   $"{currentMemoryUtilization}%");
        }

        /// <summary>
        /// Runs the parameterless constructor first, then swaps in the caller's dictionary.
        /// AddCustomMetrics and ClearCustomMetrics then change that same instance, and it must be
        /// non-null for Metrics to be read.
        /// </summary>
        public ProcessLogGenerator(Dictionary<string, string> customMetrics) : this()
        {
            _customMetrics = customMetrics;
        }

        /// <summary>
        /// Samples the current process afresh on every call: handle count, GDI and user object
        /// counts, private memory and the session id.
        /// </summary>
        private Dictionary<string, string> GetCallMetrics()
        {
            //Metrics calculated every method call.
            var currentProcess = Process.GetCurrentProcess();
            return new Dictionary<string, string>
                   {
                           {"Handle Count", currentProcess.HandleCount.ToString()},
                           {"GDI Objects", NativeMethods.GetGuiResources(currentProcess.Handle,GuiResourceFlags.GR_GDIOBJECTS).ToString()},
                           {"User Handels", NativeMethods.GetGuiResources(currentProcess.Handle,GuiResourceFlags.GR_USEROBJECTS).ToString()},
                           {"Private Working Set", Convert.ToInt64(currentProcess.PrivateMemorySize64).ToHumanlyReadableMemory(3)},
                           {"sessionID", getSessionId()}
                   };
        }

        private string getSessionId()
        {

            // When GetGlobalPropertyFunction is set, it replaces the log4net global context
            // lookup. A null result becomes an empty string.
            var sessionId = GetGlobalPropertyFunction != null ? GetGlobalPropertyFunction("sessionID") : GlobalContext.Properties["sessionID"];

            return sessionId == null ? string.Empty : sessionId.ToString();

        }

        /// <summary>
        /// Builds a new dictionary on every read. A duplicate key keeps the value from the first
        /// source in the order class-scope, custom, per-call, so a custom "OS Build" entry is
        /// shadowed by the constructor's value.
        /// </summary>
        public Dictionary<string, string> Metrics => new[] { _classScopeMetrics, _customMetrics, GetCallMetrics() }
                .SelectMany(dict => dict)
                .ToLookup(pair => pair.Key, pair => pair.Value)
                .ToDictionary(group => group.Key, group => group.First());

        /// <summary>
        /// Adds a stat to be tracked as a custom M{key,value] pair. If key exists, override with latest value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddCustomMetrics(string key, string value)
        {
            //ignore null keys
            if (String.IsNullOrWhiteSpace(key))
                return;
            // Indexer assignment overwrites an existing custom key, where Add would throw.
            _customMetrics[key] = value;
        }



        public Func<string, string> GetGlobalPropertyFunction { get; set; }

        public void ClearCustomMetrics()
        {
            _customMetrics.Clear();
        }

        /// <summary>
        /// Each pair is put in front of the running text, so the header lists the pairs in reverse
        /// order: A=1 then B=2 yields "B = 2; A = 1; ".
        /// </summary>
        public string LogHeader => Metrics.Aggregate(string.Empty, (cumulativeText, kvp) => $"{kvp.Key} = {kvp.Value}; {cumulativeText}");

        /// <summary>
        /// All lines of one call share the same actionId. The finally block logs completion even
        /// when fn or the start line throws; in that case the error line comes first and the
        /// exception is rethrown. Elapsed covers only fn and is zero if the start line throws.
        /// </summary>
        public void LogAction(ILog log, UserActions action, Action fn)
        {
            var stopWatch = new Stopwatch();
            var actionId = Guid.NewGuid();
            try
            {
                log.Info($"{LogHeader}::: Action Started = {action}; {actionId:N}; ::: @ {DateTime.Now}");

                //start the timer
                stopWatch.Start();

                //execute the action
                fn();
            }
            catch (Exception e)
            {
                log.Error($"{LogHeader}::: Action Exception =  {action}; {actionId:N}; ::: Exception: {e}");
                throw;
            }
            finally
            {
                //stop the timer
                stopWatch.Stop();

                //Log Completion
                log.Info($"{LogHeader}::: Action Completed = {action}; {actionId:N}; ::: @ {stopWatch.Elapsed}");
            }
        }
    }
}
