using System;
using System.Collections.Generic;

namespace PrileTor.ICRUDS
{
    /// <summary>
    /// Object Event Delegate
    /// 
    /// Template from System Event Handler
    /// </summary>
    /// <param name="source"> an object as source of the event</param>
    /// <param name="eventArgs">A EventArgument <see cref="ObjectEventArgument"/></param>
    public delegate void ObjectParamEventDelegate(object source, ObjectEventArgument eventArgs);

    /// <summary>
    /// Delegate be used in generic Method
    /// Main callback delegate for asynchronous operations.
    /// </summary>
    /// <param name="parameter">an asynchronous result</param>
    public delegate void ObjectParamDelegate(object parameter);

    /// <summary>
    /// Delegate be used in generic Method
    /// Main callback delegate for asynchronous operations.
    /// </summary>
    public delegate void NoParamDelegate();

    /// <summary>
    /// Delegate be used in generic Method. Main callback delegate for asynchronous operations. 
    /// </summary>
    /// <param name="list">list a list of objects</param>
    public delegate void ListParamDelegate(List<object> list);
}
