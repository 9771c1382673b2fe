using System.Threading;
using System.Threading.Tasks;

namespace Finkit.ManicTime.Shared.AppSettings
{
	public interface IDynamicSettingsSourceUpdater
	{
		Task UpdateAsync(DynamicSettings settings, CancellationToken cancellationToken);
	}

	/// <summary>
	/// Holds dynamic settings in memory; Update replaces them.
	/// </summary>
	public class MemorySettingsSource
	{
		/// <summary>
		/// Always the latest object passed in. Earlier holders keep the object they already have.
		/// </summary>
		public DynamicSettings Settings { get; private set; }

		public MemorySettingsSource(DynamicSettings settings)
		{
			Settings = settings;
		}

		/// <summary>
		/// Replaces the whole object and does not merge it with the previous one.
		/// </summary>
		public void Update(DynamicSettings settings)
		{
			Settings = settings;
		}
	}
}
