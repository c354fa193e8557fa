/*
 * Parameterless CRUD operations, each returning its result as a string.
 */
namespace PrileTor.ICRUDS.Standard
{
    public interface IHttpEmptyCRUD 
    {
        
        string Create();

        string Read();

        string Update();

        string Delete();

    }
}
