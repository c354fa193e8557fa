/*
 * Declares callback signatures, including ObjectParamDelegate, the type the service client's
 * OnMessage event uses. The content-object delegates here are untyped and use object and
 * List<object>.
 */
using System.Collections.Generic;

namespace PrileTor.ICRUDS.Standard
{
    public delegate void NoParamDelegate();

    public delegate void ObjectParamDelegate(object parameter);

    public delegate void BoolParamDelegate(bool parameter);

    public delegate void ListParamDelegate(List<object> list);

    public delegate void ObjectParamEventDelegate(object source, ObjectEventArgument eventArgs);

    public delegate void ContentObjectDelegate(object contentObject, MethodEventArgs eventArgs);

    public delegate void ContentObjectListDelegate(List<object> contentObjectList, MethodEventArgs eventArgs);
}
