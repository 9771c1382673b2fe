/*
 * Carries the target FreshBooks tag source settings as a plain property bag. FreshBooksHelper
 * fills it from the source settings and writes it into a document's SettingsJson through Json.NET;
 * it has one public get/set property per private field and no logic of its own.
 */
using System;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using Finkit.ManicTime.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
	public class FreshBooksTagSourceSettings
	{
		private FreshBooksOAuthCredentials _freshBooksOAuthCredentials;
		private FreshBooksProjectDto[] _projectModelItems;
		/// <summary>
		/// Nullable, so an unset bound stays null rather than becoming the DateTime default, and it
		/// serializes as null.
		/// </summary>
		private DateTime? _lastWorkUpdateFrom;
		private DateTime? _lastWorkUpdateTo;
		private bool _enableRounding;
		private bool _neverRoundToZero;
		/// <summary>
		/// Whole minutes; the helper copies this value unchanged from the source settings, with no
		/// range check.
		/// </summary>
		private int _roundingPrecisionInMinutes;
		private RoundingOption _roundingOption;
		private FreshBooksSyncGroupOption _groupByOption;
		/// <summary>
		/// Per-day, per-project time entry records; each element's Index joins a date and a project
		/// id with an underscore.
		/// </summary>
		private FreshBooksDailyTimeEntryPerProjectDocument[] _documents;

		public FreshBooksOAuthCredentials FreshBooksOAuthCredentials
		{
			get { return _freshBooksOAuthCredentials; }
			set { _freshBooksOAuthCredentials = value; }
		}
		
		public FreshBooksProjectDto[] ProjectModelItems
		{
			get { return _projectModelItems; }
			set { _projectModelItems = value; }
		}
		
		public DateTime? LastWorkUpdateFrom
		{
			get { return _lastWorkUpdateFrom; }
			set { _lastWorkUpdateFrom = value; }
		}
		
		public DateTime? LastWorkUpdateTo
		{
			get { return _lastWorkUpdateTo; }
			set { _lastWorkUpdateTo = value; }
		}
		
		public bool EnableRounding
		{
			get { return _enableRounding; }
			set { _enableRounding = value; }
		}
        
		public bool NeverRoundToZero
		{
			get { return _neverRoundToZero; }
			set { _neverRoundToZero = value; }
		}
		
		public int RoundingPrecisionInMinutes
		{
			get { return _roundingPrecisionInMinutes; }
			set { _roundingPrecisionInMinutes = value; }
		}
        
		public RoundingOption RoundingOption
		{
			get { return _roundingOption; }
			set { _roundingOption = value; }
		}
        
		public FreshBooksSyncGroupOption GroupByOption
		{
			get { return _groupByOption; }
			set { _groupByOption = value; }
		}
		
		public FreshBooksDailyTimeEntryPerProjectDocument[] Documents
		{
			get { return _documents; }
			set { _documents = value; }
		}
	}
}
