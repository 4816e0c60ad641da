/*
 * Runs the built program as a child process and checks its console dialogue end to end. Run
 * prepares a temporary working folder, an optional Trades.txt and a PATH, writes all of stdin up
 * front, and then each test pulls output line by line with Until and finishes with ExitCode.
 * Dispose kills any process that is still waiting. ProgramTests covers the menu choice, a missing
 * file, count checks, the order in which links are opened and a missing link handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace TF2OPAutoBump.Tests
{
    // Starts the built program with dotnet from a fresh working folder, stubs/ first on PATH as the
    // README starts it, and types the input on its stdin.
    sealed class Run : IDisposable
    {
        /// <summary>
        /// Climbs four folders up from the test output folder to reach the stubs folder.
        /// </summary>
        static readonly string Stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
        public readonly Process Process;

        public Run(string input, string trades = null, bool handler = true)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            if (trades != null)
                File.WriteAllText(Path.Combine(folder, "Trades.txt"), trades);
            // "dotnet" is looked up on the test's own PATH, so the program's PATH may lack it.
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Program.dll"))
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // With handler off, PATH holds only the empty temporary folder, so no command for
            // opening links can be found. The colon separator assumes a Unix-style PATH.
            info.Environment["PATH"] = handler ? Stubs + ":" + Environment.GetEnvironmentVariable("PATH") : folder;
            Process = Process.Start(info);
            // Every answer is written before any output is read, so input must list all replies in
            // the order the program asks for them.
            Process.StandardInput.Write(input);
            Process.StandardInput.Flush();
        }

        // Reads lines up to the first that contains text and returns them all.
        public string Until(string text)
        {
            var read = new StringBuilder();
            string line;
            do
            {
                // Each line gets at most 30 seconds, so a stalled program fails the test instead
                // of hanging it.
                line = Process.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30)).Result;
                // The failure message includes everything read so far, to show where the output
                // stopped.
                Assert.True(line != null, "Output ended before \"" + text + "\":\n" + read);
                read.AppendLine(line);
            } while (!line.Contains(text));
            return read.ToString();
        }

        public int ExitCode()
        {
            Assert.True(Process.WaitForExit(30000), "The program is still running.");
            return Process.ExitCode;
        }

        public void Dispose()
        {
            // Kill(true) also ends child processes. Tests that leave the program waiting for its
            // next bump rely on this to stop it.
            if (!Process.HasExited)
                Process.Kill(true);
        }
    }

    public class ProgramTests
    {
        /// <summary>
        /// Matches the wait line, whose seconds part may be any value from 1 to 60.
        /// </summary>
        const string Pass = @"\]: Trades bumped\. Next bump in 31 minutes ([1-9]|[1-5][0-9]|60) seconds\.";
        const string Links = "https://a.example/trades/1\nhttps://a.example/trades/2\n";

        [Fact]
        public void OtherChoiceEndsWithoutAnotherPrompt()
        {
            using var run = new Run("3\n");
            run.Until("> Choose the input method: 1 - file | 2 - manual");
            Assert.Equal(0, run.ExitCode());
            // The final "> " prompt has no line break, so Until cannot return it and only
            // ReadToEnd sees it. Nothing else may follow it.
            Assert.Equal("> ", run.Process.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void MissingFileExplainsAndExitsAfterEnter()
        {
            // The second line is the Enter press that lets the program exit after its explanation.
            using var run = new Run("1\n\n");
            run.Until("Trades.txt containing the links");
            Assert.Equal(0, run.ExitCode());
        }

        [Fact]
        public void CountMustBeZeroOrMore()
        {
            foreach (string count in new[] { "abc", "-1" })
            {
                using var run = new Run("2\n" + count + "\n\n");
                run.Until("Make sure that you entered your inputs correctly.");
                Assert.Equal(0, run.ExitCode());
            }
            using var zero = new Run("2\n0\n");
            // A count of 0 reads no links and goes straight to the bump line.
            string read = zero.Until("Trades bumped.");
            Assert.Matches(Pass, read);
            Assert.DoesNotContain("Bumping trade", read);
        }

        [Theory]
        [InlineData("1\n", Links)]
        [InlineData("2\n2\n" + Links, null)]
        public void EachLinkIsOpenedInOrder(string input, string trades)
        {
            using var run = new Run(input, trades);
            for (int n = 1; n <= 2; n++)
            {
                Assert.Contains("Bumping trade " + n + "...", run.Until("Bumping trade"));
                // The opened line must carry the link with "/bump" appended.
                Assert.Equal("opened https://a.example/trades/" + n + "/bump", run.Until("opened").TrimEnd());
            }
            Assert.Matches(Pass, run.Until("Trades bumped."));
            // After bumping, the program keeps running to wait for its next bump.
            Assert.False(run.Process.HasExited);
        }

        [Fact]
        public void LinkWithoutHandlerExplainsAndExitsAfterEnter()
        {
            using var run = new Run("1\n\n", Links, handler: false);
            run.Until("Bumping trade 1...");
            run.Until("Make sure that you entered the inputs correctly.");
            Assert.Equal(0, run.ExitCode());
        }
    }
}
