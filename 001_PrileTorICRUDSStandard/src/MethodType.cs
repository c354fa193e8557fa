/*
 * Identifies which operation, and which stage of it, an ActionMessage describes.
 */
namespace PrileTor.ICRUDS.Standard
{
    /// <summary>
    /// Twelve operations, each with five stages: plain, Async, Begin, End and CallBack. Values are
    /// implicit and counted from zero, so Create is 0, Read is 5, Null is 60 and EmptyMethod is 61.
    /// Inserting a member shifts every value after it.
    /// </summary>
    public enum MethodType
    {
        Create, CreateAsync, BeginCreate, EndCreate, CreateCallBack,
        Read, ReadAsync, BeginRead, EndRead, ReadCallBack,
        Update, UpdateAsync, BeginUpdate, EndUpdate, UpdateCallBack,
        Delete, DeleteAsync, BeginDelete, EndDelete, DeleteCallBack,
        List, ListAsync, BeginList, EndList, ListCallBack,
        Method, MethodAsync, BeginMethod, EndMethod, MethodCallBack,
        MethodObject, MethodObjectAsync, BeginMethodObject, EndMethodObject, MethodObjectCallBack,
        MethodContent, MethodContentAsync, BeginMethodContent, EndMethodContent, MethodContentCallBack,
        MethodContentList, MethodContentListAsync, BeginMethodContentList, EndMethodContentList, MethodContentListCallBack,
        MethodSearch, MethodSearchAsync, BeginMethodSearch, EndMethodSearch, MethodSearchCallBack,
        MethodSearchList, MethodSearchListAsync, BeginMethodSearchList, EndMethodSearchList, MethodSearchListCallBack,
        MethodSearchObject, MethodSearchObjectAsync, BeginMethodSearchObject, EndMethodSearchObject, MethodSearchObjectCallBack,
        Null, EmptyMethod
    }
}
