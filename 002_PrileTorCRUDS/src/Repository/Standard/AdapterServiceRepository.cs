using System.Collections.Generic;
using PrileTor.ICRUDS.Standard;

namespace PrileTor.CRUDS.Repository.Standard
{
	/// <summary>
	/// Classe Base que implementa os métodos básicos do repositório Adapter dos dados, para uso com WCF
	/// </summary>
	public abstract class AdapterServiceRepository<T, U> : IWCFService<T> where T : class where U : class
	{

		/// <summary>
		/// Obtem o Repositório Genérico de Dados
		/// </summary>
		/// <returns>Retorna uma Variável do Repositório Genérico de Dados EntityRepository do EF para ser manipulada</returns>
		protected virtual EntityRepository<U> GetRepository()
		{
			// The base returns null, so a subclass must override this; every public method below
			// dereferences the result and throws NullReferenceException without it. The method is
			// called once per operation and nothing is cached.
			return null;
		}

		/// <summary>
		/// Mapeia o Objeto do Contrato em um Objeto do EF
		/// </summary>
		/// <param name="contentObject">Objeto do Contrato</param>
		/// <returns>Retorna um Objeto do EF</returns>
		protected virtual U GetEFEntity(T contentObject)
		{
			// Returning null by default means Create, Update, Delete and MethodContent hand null
			// to the repository unless this is overridden.
			return null;
		}

        /// <summary>
        /// Mapeia o Objeto do EF em um Objeto do Contrato
        /// </summary>
        /// <param name="contentObject">Objeto do EF</param>
        /// <returns>Retorna um Objeto do Contrato</returns>
        protected virtual T GetAdapterEntity(U contentObject)
        {
            return null;
        }

        /// <summary>
        /// Mapeia uma lista de Objetos do Contrato em uma Lista de Objetos do EF
        /// </summary>
        /// <param name="list">Lista de Objetos do Contrato</param>
        /// <returns>Retorna uma Lista de Objetos do EF</returns>
        protected virtual List<U> GetEFList(List<T> list)
        {
            return null;
        }

        /// <summary>
        /// Mapeia uma lista de Objetos do EF em uma Lista de Objetos do Contrato
        /// </summary>
        /// <param name="list">Lista de Objetos do EF</param>
        /// <returns>Retorna uma Lista de Objetos do Contrato</returns>
        protected virtual List<T> GetAdapterList(List<U> list)
		{
			return null;
		}

		/// <summary>
		/// Método que efetua o Processo no Repositório Genérico de Dados de Inclusão
		/// </summary>
		/// <param name="contentObject">Parâmetro: Objeto do Contrato</param>
		/// <returns>Retorna um Objeto do Contrato</returns> 
		public T Create(T contentObject)
		{
			// Create, Update and Delete return null when SaveChanges reports no rows written, and
			// that null also reaches GetAdapterEntity.
			return GetAdapterEntity(GetRepository().Create(GetEFEntity(contentObject)));
		}

		/// <summary>
		/// Método que efetua o Processo no Repositório Genérico de Dados de Leitura
		/// </summary>
		/// <param name="id">Parâmetro: Chave primária do objeto</param>
		/// <returns>Retorna um Objeto do Contrato</returns> 
		public T Read(object id)
		{
			// EntityRepository.Read returns null when Find matches nothing, so a GetAdapterEntity
			// override has to handle a null entity.
			return GetAdapterEntity(GetRepository().Read(id));
		}

		/// <summary>
		/// Método que efetua o Processo no Repositório Genérico de Dados de Alteração
		/// </summary>
		/// <param name="contentObject">Parâmetro: Objeto do Contrato</param>
		/// <returns>Retorna um Objeto do Contrato</returns> 
		public T Update(T contentObject)
		{
			// The repository marks the mapped entity as Modified, which writes every property.
			// GetEFEntity must therefore fill all columns, or unset values overwrite the stored
			// ones.
			return GetAdapterEntity(GetRepository().Update(GetEFEntity(contentObject)));
		}

		/// <summary>
		/// Método que efetua o Processo no Repositório Genérico de Dados de Exclusão
		/// </summary>
		/// <param name="contentObject">Parâmetro: Objeto do Contrato</param>
		/// <returns>Retorna um Objeto do Contrato</returns> 
		public T Delete(T contentObject)
		{
			// A detached mapped entity is attached before removal, so it needs its key set for the
			// intended row to be deleted.
			return GetAdapterEntity(GetRepository().Delete(GetEFEntity(contentObject)));
		}

		/// <summary>
		/// Método que efetua o Processo no Repositório Genérico de Dados de Listagem
		/// </summary>
		/// <param name="searchInput">Parâmetro: Objeto de Pesquisa</param>
		/// <returns>Retorna uma lista de Objetos do Contrato</returns> 
		public List<T> List(SearchInput searchInput)
		{
			// The repository pages only when size and page are both positive; otherwise the whole
			// filtered set is mapped.
			return GetAdapterList(GetRepository().List(searchInput));
		}

		/// <summary>
		/// Método de Chamada de Procedimentos Extraordinários
		/// </summary>
		/// <param name="target">Alvo da Chamada do Procedimento</param>
		/// <returns>Retorna um Objeto que pode ser utilizado pelo chamador</returns> 
		public object Method(string target)
		{
			// target must name a public method taking no arguments on the repository's runtime
			// type. An unknown name yields null, and the result is returned unmapped.
			return GetRepository().Method(target);
		}

		/// <summary>
		/// Método de Chamada de Procedimentos Extraordinários
		/// </summary>
		/// <param name="contentObject">Parâmetro: Objeto do Contrato</param>
		/// <param name="target">Alvo da Chamada do Procedimento</param>
		/// <returns>Retorna um Objeto que pode ser utilizado pelo chamador</returns> 
		public object MethodObject(object contentObject, string target)
		{
			// contentObject is typed object and passed unmapped, so it must already be what the
			// target method accepts.
			return GetRepository().MethodObject(contentObject, target);
		}

		/// <summary>
		/// Método de Chamada de Procedimentos Extraordinários
		/// </summary>
		/// <param name="contentObject">Parâmetro: Objeto do Contrato</param>
		/// <param name="target">Alvo da Chamada do Procedimento</param>
		/// <returns>Retorna um Objeto que pode ser utilizado pelo chamador</returns> 
		public T MethodContent(T contentObject, string target)
		{
			return GetAdapterEntity(GetRepository().MethodContent(GetEFEntity(contentObject), target));
		}

		/// <summary>
		/// Método de Chamada de Procedimentos Extraordinários
		/// </summary>
		/// <param name="contentObjects">Parâmetro: Objetos do Contrato</param>
		/// <param name="target">Alvo da Chamada do Procedimento</param>
		/// <returns>Retorna um Objeto que pode ser utilizado pelo chamador</returns> 
		public List<T> MethodContentList(List<T> contentObjects, string target)
		{
			// Both list mappers default to null, so GetEFList and GetAdapterList are overridden
			// together for the repository to receive a list.
			return GetAdapterList(GetRepository().MethodContentList(GetEFList(contentObjects), target));
		}

		/// <summary>
		/// Método de Chamada de Procedimentos Extraordinários
		/// </summary>
		/// <param name="inputObject">Parâmetro: Objeto de Pesquisa</param>
		/// <param name="target">Alvo da Chamada do Procedimento</param>
		/// <returns>Retorna um Objeto que pode ser utilizado pelo chamador</returns> 
		public T MethodSearch(SearchInput inputObject, string target)
		{
			return GetAdapterEntity(GetRepository().MethodSearch(inputObject, target));
		}

		/// <summary>
		/// Método de Chamada de Procedimentos Extraordinários
		/// </summary>
		/// <param name="inputObject">Parâmetro: Objeto de Pesquisa</param>
		/// <param name="target">Alvo da Chamada do Procedimento</param>
		/// <returns>Retorna um Objeto que pode ser utilizado pelo chamador</returns> 
		public List<T> MethodSearchList(SearchInput inputObject, string target)
		{
			return GetAdapterList(GetRepository().MethodSearchList(inputObject, target));
		}

		/// <summary>
		/// Método de Chamada de Procedimentos Extraordinários
		/// </summary>
		/// <param name="inputObject">Parâmetro: Objeto de Pesquisa</param>
		/// <param name="target">Alvo da Chamada do Procedimento</param>
		/// <returns>Retorna um Objeto que pode ser utilizado pelo chamador</returns> 
		public object MethodSearchObject(SearchInput inputObject, string target)
		{
			return GetRepository().MethodSearchObject(inputObject, target);
		}

	}
}
