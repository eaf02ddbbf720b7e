/*
 * Checks two Instrument calls that go to the operating system: the free space of a folder's drive,
 * and the memory figures logged on every script step. The shared "Instrument" collection keeps
 * xUnit from running these tests in parallel with the other Rig tests.
 */
using System.IO;
using System.Linq;
using Beltetro.Instrument;
using InstrumentTests;
using log4net.Appender;
using log4net.Config;
using Xunit;
using Instr = Beltetro.Instrument.Instrument;

namespace Modulus.Tests.Coredll
{
    [Collection("Instrument")]
    public class InstrumentSystemCallsTests
    {
        // The Read tab's Start checks the data folder's free space before a run (ReadTabPanel.StartRun).
        [Fact]
        public void FreeSpaceOfTheDataFolderIsThisMachines()
        {
            string folder = Path.GetTempPath();
            long free = Instr.GetFreeSpaceAvailable(folder);
            long seen = new DriveInfo(folder).AvailableFreeSpace;
            // A 1% margin either way, because free space can change between the two readings.
            Assert.InRange(free, seen - (seen / 100), seen + (seen / 100));
            IOException missing = Assert.Throws<IOException>(() => Instr.GetFreeSpaceAvailable(@"\No Such\Folder"));
            // The message quotes only the root part "\No Such" of the path, not the whole folder.
            Assert.Equal("Can't find free space on \"\\No Such\" (error 00000003).", missing.Message);
        }

        // Each step of a script logs the memory figures (Instrument.LogMemory).
        [Fact]
        public void ScriptStepLogsTheMemoryFigures()
        {
            MemoryAppender log = new MemoryAppender();
            // The memory appender captures the messages logged during the run. The configuration
            // is reset right after the run so that later tests do not keep logging into it.
            BasicConfigurator.Configure(log);
            Rig.Start();
            Rig.Add(OperationType.Shaking).ShakeTime = 1;
            Rig.Run();
            log4net.LogManager.ResetConfiguration();
            string physical = log.GetEvents().Select(e => e.RenderedMessage).First(m => m.StartsWith("Total Physical: "));
            // 16 is the length of "Total Physical: ", so only the figure is parsed, and it must be
            // a positive whole number.
            Assert.True(uint.Parse(physical.Substring(16)) > 0);
        }
    }
}
