namespace PrileTor.ICRUDS.Processor
{
    /// <summary>
    /// An Enumeration of type of controllers for use in tieing to front-end.
    /// </summary>
    public enum ControllerType 
    {
        /// <summary>
        /// Controller uses Web Service type
        /// </summary>
        ServiceController
        /// <summary>
        /// Controller uses WCF Service type
        /// </summary>
        ,WCFServiceController
        /// <summary>
        /// Controller uses Http Client type
        /// </summary>
        ,HttpClientController
    }
}

namespace PrileTor.ICRUDS
{
    /// <summary>
    /// An enumeration list of CRUDL methods avaialabe in ICRUDS interface 
    /// Names indicate Method-types in synchronous and asynchronous, and
    /// asynchronous pattern types and callback type
    /// </summary>
    public enum MethodType
    {
        /// <summary>
        /// Each operation takes five members in a fixed order: sync, Async, Begin, End, CallBack.
        /// With no explicit values, each member's number is its position, for example Create is 0,
        /// ReadAsync is 6 and ListCallBack is 24.
        /// </summary>
        Create, CreateAsync, BeginCreate, EndCreate, CreateCallBack
        ,
        Read, ReadAsync, BeginRead, EndRead, ReadCallBack
        ,
        Update, UpdateAsync, BeginUpdate, EndUpdate, UpdateCallBack
        ,
        Delete, DeleteAsync, BeginDelete, EndDelete, DeleteCallBack
        ,
        List, ListAsync, BeginList, EndList, ListCallBack
        ,
        Method, MethodAsync, BeginMethod, EndMethod, MethodCallBack
        ,
        /// <summary>
        /// Inserting or reordering any group shifts the numbers of every later member, so stored or
        /// transmitted values would then name a different member.
        /// </summary>
        MethodObject, MethodObjectAsync, BeginMethodObject, EndMethodObject ,
        MethodObjectCallBack
        ,
        /// <summary>
        /// These groups match the extra operations of IWCFService and IWCFServiceAsync by name, so
        /// each Begin and End member pairs with the method of the same name.
        /// </summary>
        MethodContent, MethodContentAsync, BeginMethodContent,
        EndMethodContent, MethodContentCallBack
        ,
        MethodContentList, MethodContentListAsync, BeginMethodContentList,
        EndMethodContentList, MethodContentListCallBack
        ,
        MethodSearch, MethodSearchAsync, BeginMethodSearch,
        EndMethodSearch, MethodSearchCallBack
        ,
        MethodSearchList, MethodSearchListAsync, BeginMethodSearchList,
        EndMethodSearchList, MethodSearchListCallBack
        ,
        MethodSearchObject, MethodSearchObjectAsync, BeginMethodSearchObject,
        EndMethodSearchObject, MethodSearchObjectCallBack
    };
}
