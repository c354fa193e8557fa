/*
 * Contract through which a view model holds one current object, an observable list, a processing
 * flag, a status and an exception text.
 */
using System.Collections.ObjectModel;

namespace PrileTor.ICRUDS.Standard.Model
{
    public interface IViewModel<T> where T : class
    {
        void SetObject(T objectModel);

        T GetObject();

        void SetObjectsList(ObservableCollection<T> objectListModel);

        ObservableCollection<T> GetObjectsList();

        object GetModel();

        void SetProcessingStatus(bool status);

        bool GetProcessingStatus();

        string GetStatus();

        void SetStatus(string status);

        string GetException();

        void SetException(string exception);
    }
}
