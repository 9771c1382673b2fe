namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public static class RandomSequenceCloner
    {
        public static char[] Clone(char[] value)
        {
            return (char[])value.Clone();
        }
    }
}
