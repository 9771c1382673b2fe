/*
 * Holds a parsed command and its parameter map, both set once in the constructor. ToString returns
 * only the command.
 */
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
    public class CommandLineParserResult
    {
        private readonly string _command;
        /// <summary>
        /// Keys have no leading dashes. The parser passes a case-insensitive dictionary, and this
        /// class keeps that same reference.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _parameters;

        public string Command
        {
            get { return _command; }
        }

        public IReadOnlyDictionary<string, string> Parameters
        {
            get { return _parameters; }
        }

        public CommandLineParserResult(string command, IReadOnlyDictionary<string, string> parameters)
        {
            _command = command;
            _parameters = parameters;
        }

        public override string ToString()
        {
            return _command;
        }
    }
}
