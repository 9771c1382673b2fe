/*
 * Writes migrated last-used tag state into a document database. The constructor registers a
 * configuration for each of the four document types on the passed-in database, so every SaveAsync
 * overload, each a thin pass-through to CreateAsync, runs only after its type has been configured.
 */
using Shared.Storage.DocumentDb;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastActiveTagDatabase
    {
        readonly DocumentDatabase _db;

        public LastActiveTagDatabase(DocumentDatabase documentDatabase)
        {
            _db = documentDatabase;

            // Because configuration happens here, no instance can reach a SaveAsync overload with
            // its type unregistered. Adding a fifth document type needs both a Configure line here
            // and its own overload.
            _db.Configure<LastActiveTagController>(DocumentConfiguration.Create<LastActiveTagController>());
            _db.Configure<LastPomodoroTag>(DocumentConfiguration.Create<LastPomodoroTag>());
            _db.Configure<LastStopwatchTag>(DocumentConfiguration.Create<LastStopwatchTag>());
            _db.Configure<LastTimerDurations>(DocumentConfiguration.Create<LastTimerDurations>());
        }

        /// <summary>
        /// Always calls CreateAsync, so each call writes through the
        /// create path rather than modifying an existing document.
        /// </summary>
        public async Task SaveAsync(LastActiveTagController lastActiveTagController, CancellationToken cancellationToken)
        {
            await _db.CreateAsync(lastActiveTagController, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task SaveAsync(LastStopwatchTag lastStopwatchTag, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context, as in every overload here.
            await _db.CreateAsync(lastStopwatchTag, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task SaveAsync(LastPomodoroTag lastPomodoroTag, CancellationToken cancellationToken)
        {
            await _db.CreateAsync(lastPomodoroTag, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task SaveAsync(LastTimerDurations lastTimerDurations, CancellationToken cancellationToken)
        {
            await _db.CreateAsync(lastTimerDurations, cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
