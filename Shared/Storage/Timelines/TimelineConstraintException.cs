/*
 * Exception type that TimelineConstraintService throws when a timeline update breaks a configured
 * limit.
 */
using System;

namespace Shared.Storage.Timelines
{
	public class TimelineConstraintException : Exception
	{
		public TimelineConstraintException()
		{
		}

		public TimelineConstraintException(string message)
			: base(message)
		{
		}

		public TimelineConstraintException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
