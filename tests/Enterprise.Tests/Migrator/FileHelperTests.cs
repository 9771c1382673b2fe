using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Infrastructure;
using Xunit;

namespace Enterprise.Tests.Migrator
{
    public class FileHelperTests
    {
        [Fact]
        public async Task A_source_held_open_for_writing_is_copied_with_its_running_total()
        {
            var source = Path.GetTempFileName();
            var destination = source + ".copy";
            File.WriteAllBytes(source, new byte[5000]);
            var progress = new List<long>();

            // The source stays open for writing with ReadWrite sharing. The copy must open it with
            // sharing that allows a writer, or it would throw IOException.
            using (new FileStream(source, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                await FileHelper.CopyAsync(source, destination, false, progress.Add, CancellationToken.None);

            // The running total is reported once per 4096-byte block: 5000 bytes give 4096, then
            // 5000.
            Assert.Equal(new long[] { 4096, 5000 }, progress);
            Assert.Equal(5000, new FileInfo(destination).Length);
        }
    }
}
