/*
 * Describes a stored tag source instance: an editable provider id, name, starting tags, approval
 * flag and free-form ExpandoObject settings, plus an id, update time and timestamp that only the
 * full constructor can set. The parameterless constructor leaves those three at 0, the DateTime
 * default and null.
 */
using System;
using System.Dynamic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
	public class TagSourceInstanceDocument
	{
		/// <summary>
		/// Read-only with no setter, so the id cannot change after construction; the database's
		/// OnCreate callback supplies it from metadata.
		/// </summary>
		private readonly int _tagSourceInstanceId;
		private string _serviceProviderId;
		private string _name;
		private string[] _startingTags;
		private bool _isApprovedTagSource;
		/// <summary>
		/// An ExpandoObject lets settings of any shape be stored without a fixed type for each
		/// provider.
		/// </summary>
		private ExpandoObject _settings;
		private readonly DateTime _updatedUtcTime;
		private readonly string _timestamp;
		
		public int TagSourceInstanceId
		{
			get { return _tagSourceInstanceId; }
		}

		public string ServiceProviderId
		{
			get { return _serviceProviderId; }
			set { _serviceProviderId = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		public string[] StartingTags
		{
			get { return _startingTags; }
			set { _startingTags = value; }
		}

		public bool IsApprovedTagSource
		{
			get { return _isApprovedTagSource; }
			set { _isApprovedTagSource = value; }
		}

		public ExpandoObject Settings
		{
			get { return _settings; }
			set { _settings = value; }
		}

		public DateTime UpdatedUtcTime
		{
			get { return _updatedUtcTime; }
		}

		public string Timestamp
		{
			get { return _timestamp; }
		}
		
		public TagSourceInstanceDocument() { }
		
		public TagSourceInstanceDocument(
			int tagSourceInstanceId,
			string serviceProviderId,
			string name,
			string[] startingTags,
			bool isApprovedTagSource,
			ExpandoObject settings,
			DateTime updatedUtcTime,
			string timestamp)
		{
			_tagSourceInstanceId = tagSourceInstanceId;
			ServiceProviderId = serviceProviderId;
			_updatedUtcTime = updatedUtcTime;
			Name = name;
			_startingTags = startingTags;
			_isApprovedTagSource = isApprovedTagSource;
			_settings = settings;
			_timestamp = timestamp;
		}
	}
}
