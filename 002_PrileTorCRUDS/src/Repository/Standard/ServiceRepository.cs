using System.Data.Entity;
using PrileTor.ICRUDS.Standard;
using PrileTor.CRUDS.Repository.Standard;

namespace PrileTor.CRUDS.Repository.Standard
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
		public ServiceRepository(System.Data.Entity.DbContext context, string relatedObjects = "") : base(context, relatedObjects)
		{

		}
	}
}
