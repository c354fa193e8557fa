using System.Data.Entity;
using PrileTor.ICRUDS;
using PrileTor.CRUDS.Repository;

namespace PrileTor.CRUDS
{
	/// <summary>
	/// Classe Base que implementa os métodos básicos do repositório para uso com WCF
	/// </summary>
	public class ServiceRepository<T> : EntityRepository<T>, IWCFService<T> where T : class
	{

		/// <summary>
		/// Construtor da Classe de Repositório Genérico de Dados
		/// </summary>
		/// <param name="context">Context de banco de Dados</param>
		public ServiceRepository(DbContext context, string relatedObjects = "", bool enableLazyLoading = false) : base(context, relatedObjects, enableLazyLoading)
		{

		}
	}
}
