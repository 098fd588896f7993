/*
 * Tests of LogFile.Out and NetworkAdapter against the real log file and the machine's own network
 * adapters. The constructor resets LogFile's static settings, so each test starts with a fresh
 * folder, logging on and a call depth of 1. Log wraps Out and returns only the text that one call
 * appended. The tests check the caller lines, masked output, the off switch and HighPrio's
 * matching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using Xunit;

namespace PELMEVEL.Healthcare.ELicense.Tests
{
    /// <summary>
    /// Tests LogFile.Out and NetworkAdapter; one class because LogFile is static state (HighPrio logs too).
    /// </summary>
    public class LogFileTests
    {
        // Each test logs into a fresh temp folder at call depth 1.
        public LogFileTests()
        {
            // A random folder name means no log file exists yet, so Log starts counting from 0 and
            // the off test can check that no file appears.
            LogFile.LogDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            LogFile.DoMLogDebug = true;
            LogFile.LogCallstackDeep = 1;
        }

        // Appends a message and returns what the file gained.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Log(string message)
        {
            // Reading the length first lets Substring keep only this call's text: with 40
            // characters already in the file, the result starts at index 40. NoInlining keeps Log
            // as its own stack frame, so it is the caller that the depth checks count.
            int before = File.Exists(LogFile.LogFileName) ? File.ReadAllText(LogFile.LogFileName).Length : 0;
            LogFile.Out(message);
            return File.ReadAllText(LogFile.LogFileName).Substring(before);
        }

        [Fact]
        public void OutWritesCallerAndMasksSecrets()
        {
            string returned = LogFile.Out("pw <REDACTED_SECRET_1> and <REDACTED_SECRET_2>");
            string written = File.ReadAllText(LogFile.LogFileName);

            Assert.Equal("pw ***** and *****\n", returned);
            Assert.Contains("LogFileTests", written);
            Assert.Contains(".OutWritesCallerAndMasksSecrets(", written);
            Assert.Contains("): pw ***** and *****", written);
            Assert.DoesNotContain("REDACTED", written);
        }

        [Fact]
        public void OutWritesNothingWhileOff()
        {
            // Set after the constructor has turned logging on: Out still returns the masked text
            // but creates no file.
            LogFile.DoMLogDebug = false;

            Assert.Equal("x *****", LogFile.Out("x <REDACTED_SECRET_1>"));
            Assert.False(File.Exists(LogFile.LogFileName));
        }

        [Fact]
        public void CallstackDepthIsClamped()
        {
            // Depth 1 and below: only the caller's line.
            foreach (int depth in new[] { 1, -5 })
            {
                // -5 behaves like 1, so depths below 1 are clamped up.
                LogFile.LogCallstackDeep = depth;
                Assert.DoesNotContain("IS CALLING", Log("one"));
            }

            // Depth 2: the caller's caller (this test) first.
            LogFile.LogCallstackDeep = 2;
            // Log is Out's direct caller, so the next frame up, printed first, is this test.
            string two = Log("two").Split('\n')[0];
            Assert.Contains(".CallstackDepthIsClamped(", two);
            Assert.EndsWith(" IS CALLING", two);

            // Depth 3 and above: one more caller before it, printed once per new caller.
            LogFile.LogCallstackDeep = 3;
            Assert.Contains(" IS CALLING --> \n", Log("three"));
            LogFile.LogCallstackDeep = 99;
            // The lambda adds a frame between this test and Log, yet the first line still names
            // the test.
            Func<string> viaLambda = () => Log("four");
            string four = viaLambda().Split('\n')[0];
            Assert.Contains(".CallstackDepthIsClamped(", four);
            Assert.EndsWith(" IS CALLING --> ", four);
        }

        [Fact]
        public void AdaptersPrintAndRankByWords()
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                NetworkAdapter adapter = new NetworkAdapter(ni);

                Assert.Equal(ni.GetPhysicalAddress() + ", (" + ni.Name + ", " + ni.Description + ")", adapter.ToString());
                // A word matching the name or description in any case makes the result false, and
                // no match makes it true. A null list also gives false.
                Assert.False(adapter.HighPrio(new List<string> { "zzz", ni.Name.ToLowerInvariant() }));
                Assert.False(adapter.HighPrio(new List<string> { ni.Description.ToUpperInvariant() }));
                Assert.True(adapter.HighPrio(new List<string> { "no such adapter word" }));
                Assert.False(adapter.HighPrio(null));
            }
        }
    }
}
