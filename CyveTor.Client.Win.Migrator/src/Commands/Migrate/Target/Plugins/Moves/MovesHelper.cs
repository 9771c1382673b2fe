/*
 * Turns a Moves timeline's text data into user id and name properties for the target timeline,
 * always returning true.
 */
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves
{
    public static class MovesHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            // The values are read as top-level members of the parsed object, with no nested Data
            // object.
            var textDataObject = Source.Plugins.Moves.MovesTextData.Create(textData);

            properties = new Dictionary<string, object>
                {
                    { Core.Constants.PluginProperties.Moves.MovesUserIdProperty, textDataObject.UserId },
                    { Core.Constants.PluginProperties.Moves.MovesNameProperty, textDataObject.Name }
                };

            return true;
        }
    }
}
