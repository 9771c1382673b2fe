/*
 * Holds a server id as a settings value; the constructor sets it through the ServerId property,
 * which can later be read or replaced.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class ServerTagSourceSettings
    {
        private string serverId;

        public string ServerId
        {
            get
            {
                return this.serverId;
            }

            set
            {
                this.serverId = value;
            }
        }

        public ServerTagSourceSettings(string serverId)
        {
            this.ServerId = serverId;
        }
    }
}
