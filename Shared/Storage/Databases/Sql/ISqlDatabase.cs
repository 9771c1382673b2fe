using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases.Sql
{
	public interface ISqlDatabase
	{
		Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken);
	}
}
