/*
 * Generic controller base limited to reference types, whose virtual CRUDSource returns null unless
 * a subclass overrides it.
 */
using System;

namespace PrileTor.ICRUDS.Standard.Controller
{
    public abstract class AbstractController<T> where T : class
    {
        protected AbstractController() { }

        protected virtual Object CRUDSource()
        {
            return null;
        }
    }
}
