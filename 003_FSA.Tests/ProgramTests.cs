/*
 * Starts FsaTest.exe from the test's output folder under mono, feeds it input, and compares its
 * console output and the test.txt it writes with fixed expectations.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

#endregion

namespace FSA.Tests {
    /// <summary>
    /// Runs the demo program as its README starts it.
    /// </summary>
    public class ProgramTests {
        [Fact]
        public void DemoPrintsTheRunsThenSavesAndTimesTheIniFile() {
            // A fresh folder serves as working directory, so test.txt is written there and removed
            // with it afterwards.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FsaTest.exe") + "\"") {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = folder
            };
            using (var process = Process.Start(info)) {
                // Two line breaks are written and standard input is then closed, so further reads
                // from it end instead of blocking.
                process.StandardInput.Write("\n\n");
                process.StandardInput.Close();
                // Output is read to the end before WaitForExit, so a full output pipe cannot hold
                // up the process.
                var lines = process.StandardOutput.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                process.WaitForExit();
                Assert.Equal(new[] {
                    "1110110222",
                    " WORD  WORD  WORD  SPACE  WORD  WORD  SPACE  ERROR  ERROR  ERROR ",
                    "Transition: q0 -> q1", "Word: abc", "Transition: q1 -> q0",
                    "Transition: q0 -> q1", "Word: de", "Transition: q1 -> q0", "Transition: q0 -> q2",
                    "", "1110110222", "1110110222", "", "INI files"
                }, lines.Take(14));
                // Only the label at the start of each of these lines is compared, not the rest of
                // the line.
                Assert.StartsWith("Classic: ", lines[19]);
                Assert.StartsWith("Fast Moore Run: ", lines[20]);
                Assert.StartsWith("Fast Mealy Run: ", lines[21]);
            }
            // After the process has exited, test.txt must hold 10100 lines.
            Assert.Equal(10100, File.ReadAllLines(Path.Combine(folder, "test.txt")).Length);
            Directory.Delete(folder, true);
        }
    }
}
