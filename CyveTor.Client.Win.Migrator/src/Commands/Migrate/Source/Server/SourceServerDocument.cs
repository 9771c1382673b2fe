// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    /// <summary>
    /// Plain holder for one document record tied to a server. It has no logic, so the meaning of
    /// Name and Data depends entirely on the code that reads or writes them.
    /// </summary>
    public class SourceServerDocument
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public bool IsPaused { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public long ServerId { get; set; }

        public long Id { get; set; }

        public string Name { get; set; }

        public string Data { get; set; }

        public SourceServerDocument()
        {
        }

        /// <summary>
        /// Sets only the four values it is given, with no checks. IsPaused keeps its default of
        /// false.
        /// </summary>
        public SourceServerDocument(long id, long serverId, string name, string data)
        {
            Id = id;
            ServerId = serverId;
            Name = name;
            Data = data;
        }
    }
}
