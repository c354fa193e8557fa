/*
 * Describes a view model for content of type T through paired setters and getters. It holds the
 * latest object, content and content-list responses, the bound CRUDView, the current object and
 * content, an observable content list and error objects. Processing flags and status strings are
 * kept separately for the whole model, the single-item view and the list. Commands for create,
 * read, update, delete and list are exposed as ICommand for UI binding.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using PrileTor.ICRUDS.CRUDS;
using PrileTor.ICRUDS.Views;

namespace PrileTor.ICRUDS.Model
{
    /// <summary>
    /// IViewModel
    /// </summary>
    /// <typeparam name="T">Type parameter</typeparam>
    public interface IViewModel<T> where T: class
    {
        void SetCRUDSObjectResponse(CRUDSObjectResponse objectResponse);
        CRUDSObjectResponse GetCRUDSObjectResponse();

        void SetCRUDSContentResponse(CRUDSContentResponse<T> contentResponse);
        CRUDSContentResponse<T> GetCRUDSContentResponse();

        void SetCRUDSContentListResponse(CRUDSContentListResponse<T> contentResponse);
        CRUDSContentListResponse<T> GetCRUDSContentListResponse();

        void SetCRUDView(CRUDView<T> crudView);
        CRUDView<T> GetCRUDView();

        void SetObject(object objectModel);
        object GetObject();
        void SetContent(T objectModel);
        T GetContent();
        /// <summary>
        /// An ObservableCollection raises change notifications on add and remove, so a bound list
        /// view updates without the collection being replaced.
        /// </summary>
        void SetContentsList(ObservableCollection<T> objectListModel);
        ObservableCollection<T> GetContentsList();

        void SetErrors(ErrorObject[] errorObjects);
        ErrorObject [] GetErrors();

        object GetModel();

        #region crud

        /// <summary>
        /// This flag and the view and list flags below are independent, so each area can show its
        /// own busy state.
        /// </summary>
        void SetProcessing(bool status);
        bool GetProcessing();

        void SetViewProcessing(bool status);
        bool GetViewProcessing();

        void SetListProcessing(bool status);
        bool GetListProcessing();

        void SetStatus(string status);
        string GetStatus();
        
        void SetViewStatus(string status);
        string GetViewStatus();

        void SetListStatus(string status);
        string GetListStatus();

        string GetException();
        void SetException(string exception);


        #endregion

        #region "Commands"

        ICommand GetCreateCommand();
        ICommand GetReadCommand();
        ICommand GetUpdateCommand();
        ICommand GetDeleteCommand();
        ICommand GetListCommand();


        #endregion
    }
}
