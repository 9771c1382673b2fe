/*
 * Turns a raw argument array into a command name and a map of recognised parameters, or null when
 * the array is empty. The first argument is the command. Later arguments are matched against the
 * supplied definitions, and unmatched ones are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
    public class CommandLineParser
    {
        public static CommandLineParserResult Parse(string[] args, params CommandLineParameter[] commandLineParameters)
        {
            if (args.Length < 1)
            {
                return null;
            }

            var command = args[0];

            var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            for (int i = 1; i < args.Length; i++)
            {
                // Names match ignoring case, so "--Path" finds a definition named "--path".
                var commandLineParameter = commandLineParameters.FirstOrDefault(p => string.Equals(p.Name, args[i], StringComparison.OrdinalIgnoreCase));
                if (commandLineParameter == null)
                {
                    continue;
                }

                string value = null;
                if (commandLineParameter.Switch == false)
                {
                    // A value parameter takes the next argument as its value. If it is the last
                    // argument, value stays null and the parameter is dropped.
                    i++;
                    if (i < args.Length)
                    {
                        value = args[i];
                    }
                }
                else
                {
                    value = string.Empty;
                }

                if (value == null)
                {
                    continue;
                }

                // Keys lose their leading dashes and the first occurrence wins, so "--out a --out
                // b" keeps "a".
                if (parameters.ContainsKey(commandLineParameter.Name.TrimStart('-')) == false)
                {
                    parameters[commandLineParameter.Name.TrimStart('-')] = value;
                }
            }

            return new CommandLineParserResult(command, parameters);
        }
    }
}
