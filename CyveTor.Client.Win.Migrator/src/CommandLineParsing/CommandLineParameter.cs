namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
    /// <summary>
    /// One option the parser recognises: a switch stands alone, any other option takes the next
    /// argument as its value.
    /// </summary>
    public class CommandLineParameter
    {
        public string Name { get; }
        public bool Switch { get; }

        public CommandLineParameter(string name, bool isSwitch = false)
        {
            Name = name;
            Switch = isSwitch;
        }
    }
}
