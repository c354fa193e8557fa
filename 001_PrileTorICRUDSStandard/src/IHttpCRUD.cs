/*
 * String-in, string-out CRUD operations in which Read takes an id and the others take whole
 * content.
 */
namespace PrileTor.ICRUDS.Standard
{
    public interface IHttpCRUD
    {
        string Create(string contentObject);

        string Read(string id);

        string Update(string contentObject);

        string Delete(string contentObject);

    }
}
