/*
 * Turns an XML text blob into name/value pairs, one for each non-empty, non-nil child of the root,
 * with activityId values remapped through relatedActivityIdMap.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class SourceEntityTextDataHelper
	{
		public static IEnumerable<KeyValuePair<string, object>> GetMappedValuesFromTextData(string textData, Dictionary<int, int> relatedActivityIdMap)
		{
			if (string.IsNullOrWhiteSpace(textData))
				yield break;

			if (textData[0] == '\0')
				textData = textData.Substring(1);

			// Parsing is deferred until enumeration, so malformed XML throws from the caller's
			// loop rather than from the call.
			var element = string.IsNullOrWhiteSpace(textData) ? null : XDocument.Parse(textData).Root;
			if (element == null)
				yield break;

			foreach (var subElement in element.Elements())
			{
				if (subElement.IsEmpty || (bool?)subElement.Attribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "nil") == true) continue;

				object value;
				// For example, <activityId>5</activityId> with the map {5: 12} yields
				// ("activityId", 12); a non-numeric or unmapped id drops the pair instead of
				// passing the old id through.
				if(subElement.Name.LocalName == "activityId")
				{
					if (!int.TryParse(subElement.Value, out var activityId))
						continue;
					if (!relatedActivityIdMap.ContainsKey(activityId))
						continue;

					value = relatedActivityIdMap[activityId];
				}
				else
					value = subElement.Value;

				yield return new KeyValuePair<string, object>(subElement.Name.LocalName, value);
			}
		}
	}
}
