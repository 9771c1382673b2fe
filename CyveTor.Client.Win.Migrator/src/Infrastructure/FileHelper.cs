/*
 * Copies a file asynchronously in 4096-byte chunks, reporting the running byte total after each
 * write. CopyAsync opens both files and hands the streams to the CopyToAsync extension, checking
 * for cancellation before each open and before the copy.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
    public static class FileHelper
    {
        public static async Task CopyAsync(string sourceFileName, string destinationFileName, bool overwrite, Action<long> progress, CancellationToken cancellationToken) 
        {
            cancellationToken.ThrowIfCancellationRequested();
            // FileShare.ReadWrite lets the source be opened even while another handle is reading
            // or writing it.
            using (var source = File.Open(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // With overwrite false, CreateNew throws an IOException if the destination already
                // exists instead of replacing it.
                using (var destination = File.Open(destinationFileName, overwrite ? FileMode.Create : FileMode.CreateNew))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await source.CopyToAsync(destination, progress, cancellationToken);
                }
            }
        }

        public static async Task CopyToAsync(this Stream source, Stream destination, Action<long> progress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            byte[] buffer = new byte[0x1000];

            int count;

            long total = 0;

            // The loop stops when ReadAsync returns 0 at end of stream. Because of
            // ConfigureAwait(false), the progress callback may run on a thread-pool thread.
            while ((count = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
            {
                await destination.WriteAsync(buffer, 0, count, cancellationToken).ConfigureAwait(false);

                total += count;

                // The value is cumulative, not per chunk: a 10000-byte file read in full chunks
                // reports 4096, 8192, then 10000.
                progress?.Invoke(total);
            }
        }
    }
}
