/*
 * Writes 200 lines in parallel through two Log objects sharing one prefix, and checks that the
 * single resulting file holds each line exactly once.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ERR_ThreadSafeLogger;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        [Fact]
        public void LinesFromManyThreadsThroughTwoInstancesAllLand()
        {
            string prefix = Path.Combine(Path.GetTempPath(), "logtest" + Guid.NewGuid().ToString("N"));
            // The expected name is the prefix, an underscore, today's short date with slashes as
            // dashes, and .txt.
            string file = prefix + "_" + DateTime.Today.ToShortDateString().Replace('/', '-') + ".txt";
            var logs = new[] { new Log(prefix), new Log(prefix) };

            Parallel.For(0, 200, i => logs[i % 2].Write("line " + i));

            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal(200, lines.Length);
            Assert.All(lines, l => Assert.Matches(@"\.\d{1,3}: line \d+$", l));
            // Sorting both sides ignores thread order while still catching lost or doubled lines.
            Assert.Equal(Enumerable.Range(0, 200).Select(i => "line " + i).OrderBy(s => s),
                lines.Select(l => l.Substring(l.IndexOf(": ") + 2)).OrderBy(s => s));
        }
    }
}
