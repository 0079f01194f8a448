/*
 * Drives the app's main activity end to end through Phone, which accepts text commands and exposes
 * the rendered screen as a string, against a VerificationServer started once on a loopback port.
 * The static constructor sets environment variables and starts the server before any test runs.
 * The helpers Start, Unlock and Request build on each other, so each test creates a new
 * MainActivity and walks to the page it needs. One-time passwords the server sends are captured in
 * a shared log and read back by Code. Parallel runs are disabled because tests share the server,
 * the process environment and that log; two tests run Example.exe under mono and treat its
 * standard output as the screen.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android;
using Android.App;
using Android.Content.PM;
using CynoRen.Droid;
using CynoRen.Server;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CynoRen.Tests
{
    /// <summary>Drives MainActivity on the stand-in device as a person would, against the replacement verification server.</summary>
    public class AppTests
    {
        /// <summary>
        /// Collects everything the server writes and is never cleared, so Code searches it from the
        /// end.
        /// </summary>
        static readonly StringWriter sms = new StringWriter();
        static readonly VerificationServer server;

        static AppTests()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so the server
            // can bind that port itself.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            Environment.SetEnvironmentVariable("SELECTED_HOST_URL", "http://127.0.0.1:" + port + "/");
            // A GUID makes the directory unique to each test run.
            Environment.SetEnvironmentVariable("ANDROID_DATA", Path.Combine(Path.GetTempPath(), "cynoren-tests-" + Guid.NewGuid()));
            // The log writer is synchronized because the server writes to it while tests read it.
            server = new VerificationServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.txt"), TextWriter.Synchronized(sms));
            server.Start();
        }

        static void Start(string culture = "en-US", string sensor = "enrolled")
        {
            // Set before the activity is created; tests pass enrolled, none or unenrolled.
            Environment.SetEnvironmentVariable("FINGERPRINT_SENSOR", sensor);
            // The culture is set through Phone.Run before the activity starts, so the main page is
            // shown in that culture.
            Phone.Run(() => CultureInfo.CurrentUICulture = new CultureInfo(culture));
            Phone.Start(new MainActivity());
        }

        static void Shows(string text, Func<string> screen = null)
        {
            // Defaults to the in-process screen; the child-process tests pass their captured
            // output instead.
            screen = screen ?? (() => Phone.Screen);
            // Polls every 50 ms for up to 200 tries, about ten seconds. The assert after the loop
            // makes a timeout fail with the screen in the message.
            for (int i = 0; i < 200 && !screen().Contains(text); i++)
                Thread.Sleep(50);
            Assert.Contains(text, screen());
        }

        static void Unlock()
        {
            Start();
            Phone.Input("tap UnlockButton");
            Phone.Input("finger good");
            // Shows is needed because the request page may appear only after Input returns.
            Shows("[RequestPage]");
        }

        static void Request(string account)
        {
            Unlock();
            Phone.Input("type AccountEntry " + account);
            Phone.Input("tap RequestButton");
        }

        /// <summary>
        /// Multiline lets $ match at each line end, and RightToLeft returns the newest code for the
        /// account; a log line ending "account 10001: your one-time password is 123456" yields
        /// "123456", and no match yields an empty string.
        /// </summary>
        static string Code(string account) => Regex.Match(sms.ToString(), "account " + account + ": your one-time password is (\\d{6})\\s*$", RegexOptions.Multiline | RegexOptions.RightToLeft).Groups[1].Value;

        [Theory]
        [InlineData("en-US", "UnlockButton: <Unlock My Account>", "P1R3: - Your phone can receive SMS message")]
        [InlineData("zh-TW", "UnlockButton: <開始解鎖>", "P1R4: - 已連接穩定的網絡")]
        [InlineData("zh-CN", "UnlockButton: <开始解锁>", "P1R4: - 已连接稳定的网络")]
        public void StartShowsMainPageInTheDeviceLanguage(string culture, string button, string hint)
        {
            Start(culture);
            Assert.StartsWith("[MainPage]", Phone.Screen);
            Assert.Contains(button, Phone.Screen);
            Assert.Contains(hint, Phone.Screen);
        }

        [Fact]
        public void WrongFingerKeepsTheScanAndGoodFingerOpensRequestPage()
        {
            Start();
            Phone.Input("tap UnlockButton");
            // These texts are checked without polling, so they must be on screen as soon as Input
            // returns.
            Assert.Contains("fingerScore: 請掃描指紋", Phone.Screen);
            Phone.Input("finger bad");
            Assert.Contains("fingerScore: 未能識別，請再次確認", Phone.Screen);
            Phone.Input("finger good");
            Assert.DoesNotContain("[dialog]", Phone.Screen);
            Shows("[RequestPage]");
        }

        [Fact]
        public void CancelClosesThePopupAndNoLaterFingerUnlocks()
        {
            Start();
            Phone.Input("tap UnlockButton");
            Phone.Input("tap buttonCancel");
            Assert.DoesNotContain("[dialog]", Phone.Screen);
            Phone.Input("finger good");
            // Nothing is expected to change, so a fixed wait replaces polling.
            Thread.Sleep(1000);
            Assert.StartsWith("[MainPage]", Phone.Screen);
        }

        [Theory]
        [InlineData("none")]
        [InlineData("unenrolled")]
        public void WithoutSensorOrEnrolledFingerThePopupAsksForSms(string sensor)
        {
            Start(sensor: sensor);
            Phone.Input("tap UnlockButton");
            Assert.Contains("fingerScore: 未有設定指紋/面部識別，請使用SMS驗證", Phone.Screen);
            Phone.Input("tap buttonCancel");
            Assert.DoesNotContain("[dialog]", Phone.Screen);
        }

        [Fact]
        public void PermissionResultStartsAScanOnlyWhenGranted()
        {
            Start();
            Phone.Input("tap UnlockButton");
            Phone.Input("tap buttonCancel");
            // The registered IFingerprint is the activity itself, which receives the permission
            // result for request code 101.
            var host = (Activity)DependencyService.Get<IFingerprint>();
            // A denied result must not open the scan popup; the granted one below must.
            Phone.Run(() => host.OnRequestPermissionsResult(101, new[] { "android.permission.USE_FINGERPRINT" }, new[] { Permission.Denied }));
            Assert.DoesNotContain("[dialog]", Phone.Screen);
            Phone.Run(() => host.OnRequestPermissionsResult(101, new[] { "android.permission.USE_FINGERPRINT" }, new[] { Permission.Granted }));
            Assert.Contains("fingerScore: 請掃描指紋", Phone.Screen);
            Phone.Input("finger good");
            Shows("[RequestPage]");
        }

        [Fact]
        public void RequestOpensVerifyPageAndChangeShowsTheSavedAccount()
        {
            Request("10001");
            Shows("[VerifyPage]");
            Phone.Input("tap GoBackButton");
            Shows("[RequestPage]");
            Assert.Contains("AccountEntry: [10001]", Phone.Screen);
        }

        [Theory]
        [InlineData("99999")]
        [InlineData("")]
        public void RequestForAnUnknownOrEmptyAccountFails(string account)
        {
            // An empty account must fail the same way as an unknown one.
            Request(account);
            Shows("[alert]  Request Failed <OK>");
            Assert.StartsWith("[RequestPage]", Phone.Screen);
            Phone.Input("tap OK");
            Assert.DoesNotContain("[alert]", Phone.Screen);
        }

        [Fact]
        public void RightCodeOpensVerifySuccessfulAndBackReturnsToMainPage()
        {
            Request("10001");
            Shows("[VerifyPage]");
            // Reads the code the server sent for 10001 during this request.
            Phone.Input("type SMSVerifyEntry " + Code("10001"));
            Phone.Input("tap UnlockButton");
            Shows("[VerifySuccessful]");
            Phone.Input("tap Reset");
            Shows("[MainPage]");
        }

        [Fact]
        public void WrongCodeShowsInvalidAndStays()
        {
            Request("10001");
            Shows("[VerifyPage]");
            // Five digits, while Code only matches six-digit codes, so this code is never correct.
            Phone.Input("type SMSVerifyEntry 12345");
            Phone.Input("tap UnlockButton");
            Shows("[alert]  Invalid Verification Code <OK>");
            Assert.StartsWith("[VerifyPage]", Phone.Screen);
        }

        [Fact]
        public void WithTheServerDownARequestReenablesTheButtonWithoutAlert()
        {
            // The server is shared by all tests, so finally restarts it whatever the outcome.
            server.Stop();
            try
            {
                Request("10001");
                // Right after the tap the button is disabled.
                Assert.Contains("RequestButton: <Request One-Time Password> (disabled)", Phone.Screen);
                // The newline right after the label means the "(disabled)" suffix is gone.
                Shows("RequestButton: <Request One-Time Password>\n");
                // Gives a late alert time to appear before the checks below.
                Thread.Sleep(500);
                Assert.StartsWith("[RequestPage]", Phone.Screen);
                Assert.DoesNotContain("[alert]", Phone.Screen);
            }
            finally
            {
                server.Start();
            }
        }

        /// <summary>The example in a child process, with an enrolled finger; its output is the screen.</summary>
        static Process Example(out Func<string> screen)
        {
            var output = new StringBuilder();
            // Redirecting standard input and output requires UseShellExecute to be false.
            var info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe")) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            info.EnvironmentVariables["FINGERPRINT_SENSOR"] = "enrolled";
            Process app = Process.Start(info);
            // Output events arrive on another thread, hence the lock. e.Data lacks the line break,
            // so "\n" is added back.
            app.OutputDataReceived += (sender, e) => { lock (output) output.Append(e.Data + "\n"); };
            app.BeginOutputReadLine();
            screen = () => { lock (output) return output.ToString(); };
            return app;
        }

        /// <summary>Mono prints each thread's stack on SIGQUIT: the poller left by a cancelled scan must not pile up frames.</summary>
        [Fact]
        public void AfterACancelledScanThePollerDoesNotGrowTheStack()
        {
            using (Process app = Example(out Func<string> screen))
            {
                Shows("[MainPage]", screen);
                app.StandardInput.WriteLine("tap UnlockButton");
                app.StandardInput.WriteLine("tap buttonCancel");
                Thread.Sleep(2000);
                // SIGQUIT makes mono write its thread dump to standard output, which the next line
                // waits for.
                Process.Start("kill", "-QUIT " + app.Id).WaitForExit();
                Shows("Full thread dump", screen);
                app.StandardInput.WriteLine("quit");
                app.WaitForExit();
                // Fewer than two CheckingObserveTask frames in the dump shows the poller is not
                // nesting calls.
                Assert.True(Regex.Matches(screen(), "CheckingObserveTask").Count < 2, screen());
            }
        }

        /// <summary>The example runs in a child process: the saved account outlives it, and Finish ends it.</summary>
        [Fact]
        public void AfterARestartTheSavedAccountIsFilledInAndFinishEndsTheApp()
        {
            // The in-process request saves 10002, and the child shares the same data directory and
            // server through inherited variables.
            Request("10002");
            Shows("[VerifyPage]");
            using (Process app = Example(out Func<string> screen))
            {
                Shows("[MainPage]", screen);
                app.StandardInput.WriteLine("tap UnlockButton");
                app.StandardInput.WriteLine("finger good");
                Shows("AccountEntry: [10002]", screen);
                app.StandardInput.WriteLine("tap RequestButton");
                Shows("[VerifyPage]", screen);
                app.StandardInput.WriteLine("type SMSVerifyEntry " + Code("10002"));
                app.StandardInput.WriteLine("tap UnlockButton");
                Shows("[VerifySuccessful]", screen);
                app.StandardInput.WriteLine("tap Close");
                // WaitForExit returns false if the app has not ended within ten seconds.
                Assert.True(app.WaitForExit(10000));
            }
        }
    }
}
