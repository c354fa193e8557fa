/*
 * Abstract generic base that gives controllers events for reporting messages, errors, exception
 * objects and results, along with virtual CRUD and list entry points. Each Report method raises
 * its matching event only when a handler is attached, so reporting with no subscribers does
 * nothing. Create, Read, Update, Delete, List and EmptyMethod all throw NotImplementedException in
 * this class. A derived controller overrides the operations it supports and calls the Report
 * methods to pass results to listeners.
 */
using System;
using System.Collections.Generic;

namespace PrileTor.ICRUDS.Standard.Controller
{
    public abstract class EmptyCRUDController<T>: AbstractController<T>, IEmptyCRUD<T>, IEmptyCRUDL<T>, IEmptyCRUDM where T : class
    {
        public EmptyCRUDController() {  } 

        /// <summary>
        /// OnMessage is raised with a single ActionMessage argument, while every other event also
        /// passes a MethodEventArgs alongside its object.
        /// </summary>
        public event ObjectParamDelegate OnMessage = null;
        public event ObjectDelegate OnExceptionObject = null;
        public event ObjectDelegate OnError = null;
        public event ObjectDelegate OnObject = null;
        public event ContentObjectDelegate OnContentObject = null;
        public event ContentObjectListDelegate OnContentObjectList = null;

        /// <summary>
        /// These delegate types are nested in the generic class, so each closed
        /// EmptyCRUDController&lt;T&gt; has its own ContentObjectDelegate and
        /// ContentObjectListDelegate types.
        /// </summary>
        public delegate void ContentObjectDelegate(T contentObject, MethodEventArgs eventArgs);
        public delegate void ContentObjectListDelegate(List<T> contentObjectList, MethodEventArgs eventArgs);
        public delegate void ObjectDelegate(Object contentObject, MethodEventArgs eventArgs);


        public void ReportMessage(ActionMessage actionMessage)
        {
            if (OnMessage != null)
                OnMessage(actionMessage);
        }

        public void ReportExceptionObject(Object exceptionObject, MethodEventArgs methodEventArgs)
        {
            if (OnExceptionObject != null)
                OnExceptionObject(exceptionObject, methodEventArgs);
        }

        public void ReportError(Object contentObject, MethodEventArgs methodEventArgs)
        {
            if (OnError != null)
                OnError(contentObject, methodEventArgs);
        }

        public void ReportObject(Object contentObject, MethodEventArgs methodEventArgs)
        {
            if ( OnObject != null)
                OnObject(contentObject, methodEventArgs);
        }

        public void ReportContentObject(T contentObject, MethodEventArgs methodEventArgs)
        {
            if (OnContentObject != null)
                OnContentObject(contentObject, methodEventArgs);
        }

        public void ReportContentObjectList(List<T> contentObjectsList, MethodEventArgs methodEventArgs)
        {
            if (OnContentObjectList != null)
                OnContentObjectList(contentObjectsList, methodEventArgs);
        }

        /// <summary>
        /// Calling an operation that a subclass did not override throws NotImplementedException.
        /// None of these operations takes arguments, so an override has to work from its own state.
        /// </summary>
        public virtual T Create()
        {
            throw new NotImplementedException();
        }

        public virtual T Read()
        {
            throw new NotImplementedException();
        }

        public virtual T Update()
        {
            throw new NotImplementedException();
        }

        public virtual T Delete()
        {
            throw new NotImplementedException();
        }

        public virtual List<T> List()
        {            
            throw new NotImplementedException();
        }

        public virtual Object EmptyMethod(String target)
        {
            throw new NotImplementedException();
        }
    }
}
