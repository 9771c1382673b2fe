using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.DocumentDb
{
	public abstract class DocumentDatabase
	{
		readonly ConcurrentDictionary<Type, object> _configurations = new ConcurrentDictionary<Type, object>();

		public void Configure<T>(DocumentConfiguration<T> configuration)
		{
			_configurations[typeof(T)] = configuration;
		}

		protected DocumentConfiguration<T> GetConfiguration<T>()
		{
			return (DocumentConfiguration<T>)_configurations.GetOrAdd(typeof(T), _ => DocumentConfiguration.Create<T>());
		}

		/// <summary>
		/// Returns the document as stored, with its id and metadata set as its configuration says.
		/// </summary>
		public abstract Task<T> CreateAsync<T>(T document, CancellationToken cancellationToken);

		public abstract Task<T> UpdateAsync<T>(T document, CancellationToken cancellationToken);
	}
}
