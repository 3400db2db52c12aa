/*
 * Two log4net behaviours are checked. The appender holds events while the global LogBaseUrl and
 * LogKey properties are unset, then sends all of them in one HTTP request to a local listener once
 * both are set. ProcessLogGenerator.LogAction writes a start line, an error line and a completed
 * line sharing one id around an action that throws, and then lets the exception escape.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Plugins.Logging.QuatavioLogAppender;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using Xunit;

namespace Dorrilia.Logging.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// No repository and no exception; logger name "test" at Info level.
        /// </summary>
        private static LoggingEvent Event(string message) =>
            new LoggingEvent(typeof(LoggingTests), null, "test", Level.Info, message, null);

        [Fact]
        public async Task AppenderQueuesEventsUntilUrlAndKeyAreSetThenSendsThemInOneBatch()
        {
            // Binding to port 0 makes the system pick a free port; the listener is stopped so that
            // HttpListener can take the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var http = new HttpListener())
            {
                http.Prefixes.Add($"http://127.0.0.1:{port}/");
                http.Start();
                var layout = new PatternLayout("%message");
                layout.ActivateOptions();
                var appender = new QuatavioLogAppender { Layout = layout };
                // Both properties are cleared, so the first two events arrive while the appender
                // has nowhere to send them.
                GlobalContext.Properties["LogBaseUrl"] = null;
                GlobalContext.Properties["LogKey"] = null;
                appender.DoAppend(Event("first"));
                appender.DoAppend(Event("second"));

                GlobalContext.Properties["LogBaseUrl"] = $"http://127.0.0.1:{port}/";
                GlobalContext.Properties["LogKey"] = "tok";
                // The third event, with URL and key now set, must bring the two held events out
                // with it.
                appender.DoAppend(Event("third"));

                var contextTask = http.GetContextAsync();
                // WhenAny returns whichever task finishes first; if the 10 s delay wins, the
                // request never came and the assertion fails.
                Assert.Same(contextTask, await Task.WhenAny(contextTask, Task.Delay(10000)));
                var context = await contextTask;
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close();
                // Cleared again so that later appends in this process find no URL.
                GlobalContext.Properties["LogBaseUrl"] = null;

                Assert.Equal("/log/events", context.Request.Url.AbsolutePath);
                Assert.Equal("DorriliaAuthToken tok", context.Request.Headers["Authorization"]);
                // IndexOf gives -1 for a missing word, so this order check alone could pass
                // without "first"; the next line rules that out.
                Assert.True(body.IndexOf("first") < body.IndexOf("second") && body.IndexOf("second") < body.IndexOf("third"), body);
                // Greater than 0 (not just 0 or more) also shows that something comes before the
                // first message in the body.
                Assert.True(body.IndexOf("first") > 0, body);
            }
        }

        [Fact]
        public void LogActionWritesStartExceptionAndCompletedLinesAndRethrows()
        {
            // A repository with a unique name, so the MemoryAppender holds only this test's
            // events.
            var repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
            var memory = new MemoryAppender();
            BasicConfigurator.Configure(repository, memory);
            var log = LogManager.GetLogger(repository.Name, "test");

            Assert.Throws<InvalidOperationException>(() =>
                new ProcessLogGenerator().LogAction(log, UserActions.Refresh, () => throw new InvalidOperationException("boom")));

            var lines = memory.GetEvents().Select(e => (e.Level, Text: e.RenderedMessage)).ToArray();
            Assert.Equal(3, lines.Length);
            Assert.Contains("Action Started = Refresh;", lines[0].Text);
            Assert.Equal(Level.Error, lines[1].Level);
            // The expected text keeps the two spaces after "=" exactly as the line is written.
            Assert.Contains("Action Exception =  Refresh;", lines[1].Text);
            Assert.Contains("boom", lines[1].Text);
            Assert.Contains("Action Completed = Refresh;", lines[2].Text);
            // The id is taken from the start line as 32 lowercase hex digits; every line must
            // carry the same "Refresh; id;" pair.
            var id = System.Text.RegularExpressions.Regex.Match(lines[0].Text, @"Refresh; ([0-9a-f]{32});").Groups[1].Value;
            Assert.NotEmpty(id);
            Assert.All(lines, l => Assert.Contains($"Refresh; {id};", l.Text));
        }
    }
}
