using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Shared.Storage.DocumentDb
{
	public static class DocumentConfiguration
	{
		public static DocumentConfiguration<T> Create<T>()
		{
			return new DocumentConfiguration<T>();
		}

		internal static string GetMemberName(LambdaExpression expression)
		{
			var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
			return ((MemberExpression)body).Member.Name;
		}
	}

	/// <summary>
	/// How documents of one type are stored: the table, how the id and key are found, which
	/// members hold metadata, how the stored metadata is bound back, and the indexes. A type
	/// without a configuration gets its own table, named after it, and generated ids.
	/// </summary>
	public class DocumentConfiguration<T>
	{
		internal string Name = typeof(T).Name;
		internal string SequenceName;
		internal Func<T, int> GetId;
		internal Action<T, int> SetId;
		internal Func<T, string> GetKey;
		internal Func<string, string> NormalizeKey = key => key;
		internal Func<T, string> GetTimestamp;
		internal Func<T, DateTime, T> UpdateTimestamp;
		internal Func<T, DocumentMetadata, T> Bind;
		internal readonly List<string> MembersNotInDocument = new List<string>();
		internal readonly List<Tuple<string[], bool>> Indexes = new List<Tuple<string[], bool>>();

		/// <summary>
		/// The members of all indexes, each once: each gets a column of its own.
		/// </summary>
		internal string[] IndexColumns => Indexes.SelectMany(i => i.Item1).Distinct().ToArray();

		public DocumentConfiguration<T> HasName(string name)
		{
			Name = name;
			return this;
		}

		/// <summary>
		/// A key of 0 gets a generated id on create. Without includeInDocument the key is kept
		/// only beside the document and comes back through the metadata binding.
		/// </summary>
		public DocumentConfiguration<T> HasKey(Expression<Func<T, int>> key, bool includeInDocument)
		{
			GetId = key.Compile();
			return Include(key, includeInDocument);
		}

		public DocumentConfiguration<T> KeyToString(Func<T, string> keyToString, Func<string, string> normalizeKey)
		{
			GetKey = keyToString;
			NormalizeKey = normalizeKey;
			return this;
		}

		public DocumentConfiguration<T> HasMetadata(Expression<Func<T, DateTime>> updatedUtcTime, bool includeInDocument)
		{
			return Include(updatedUtcTime, includeInDocument);
		}

		public DocumentConfiguration<T> HasMetadata(Expression<Func<T, string>> timestamp, bool includeInDocument = true)
		{
			return Include(timestamp, includeInDocument);
		}

		public DocumentConfiguration<T> BindMetadata(Func<T, DocumentMetadata, T> bind)
		{
			Bind = bind;
			return this;
		}

		/// <summary>
		/// Rebuilds a document from its stored metadata, when it is created and when it is read.
		/// </summary>
		public DocumentConfiguration<T> OnCreate(Func<T, DocumentMetadata, T> create)
		{
			return BindMetadata(create);
		}

		/// <summary>
		/// Ids are generated from the sequence of this name rather than the table's.
		/// </summary>
		public DocumentConfiguration<T> AutoGenerateIdConvention(string sequenceName)
		{
			SequenceName = sequenceName;
			return this;
		}

		public DocumentConfiguration<T> IdConvention(Func<T, int> getId, Action<T, int> setId)
		{
			GetId = getId;
			SetId = setId;
			return this;
		}

		public DocumentConfiguration<T> TimestampConvention(Func<T, string> getTimestamp)
		{
			GetTimestamp = getTimestamp;
			return this;
		}

		/// <summary>
		/// Called with the time of each write; the timestamp convention then reads the result.
		/// </summary>
		public DocumentConfiguration<T> TimestampUpdateConvention(Func<T, DateTime, T> updateTimestamp)
		{
			UpdateTimestamp = updateTimestamp;
			return this;
		}

		public DocumentConfiguration<T> CreateIndex(Expression<Func<T, object>> member, bool isUnique)
		{
			Indexes.Add(Tuple.Create(new[] { DocumentConfiguration.GetMemberName(member) }, isUnique));
			return this;
		}

		/// <summary>
		/// A unique index over the members, in the order given.
		/// </summary>
		public DocumentConfiguration<T> CreateIndex(params Expression<Func<T, object>>[] members)
		{
			Indexes.Add(Tuple.Create(members.Select(DocumentConfiguration.GetMemberName).ToArray(), true));
			return this;
		}

		DocumentConfiguration<T> Include(LambdaExpression member, bool includeInDocument)
		{
			if (!includeInDocument)
				MembersNotInDocument.Add(DocumentConfiguration.GetMemberName(member));
			return this;
		}
	}
}
