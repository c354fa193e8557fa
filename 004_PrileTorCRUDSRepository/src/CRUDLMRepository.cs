/*
 * Gives every repository a base whose CRUD and list calls return null until a subclass overrides
 * them, plus a way to call any public method of the repository by its name. Each public Method*
 * call wraps the name in a MethodInput and hands it to the matching protected CRUDMethod* helper.
 * That helper looks the name up on the instance's runtime type, invokes it on this instance with
 * zero or one argument, and casts the result to the type that entry point promises. A name that
 * matches no public method yields null, not an exception.
 */
using System;
using System.Collections.Generic;
using PrileTor.ICRUDS;

namespace PrileTor.CRUDS.Repository
{
    /// <summary>
    /// None of its members is abstract, so a subclass that overrides nothing gets null from every
    /// CRUD and list call.
    /// </summary>
    public abstract class CRUDLMRepository<T> : ICRUDL<T> where T: class
    {
        public CRUDLMRepository()
        {
        }

        /// <summary>
        /// Create, Read, Update and Delete all default to returning null without touching any
        /// store. That is the same null EntityRepository returns when SaveChanges reports no
        /// written rows.
        /// </summary>
        public virtual T Create(T contentObject)
        {
            return null;
        }
        public virtual T Read(object id)
        {
            return null;
        }
        public virtual T Update(T contentObject)
        {
            return null;
        }
        public virtual T Delete(T contentObject)
        {
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers must check for null when a subclass
        /// does not override it.
        /// </summary>
        public virtual List<T> List(SearchInput queryObject)
        {
            return null;
        }
        /// <summary>
        /// Calls the public method named target with no arguments. For example, Method("ListAll")
        /// on an EntityRepository runs ListAll() and returns its list as an object.
        /// </summary>
        public virtual object Method(String target)
        {
            return this.CRUDMethod(new MethodInput { Target = target });
        }
        /// <summary>
        /// The object goes in as the only argument, so the target must be a public method with one
        /// parameter that contentObject can bind to.
        /// </summary>
        public virtual object MethodObject(object contentObject, string target)
        {
            return this.CRUDMethod(contentObject, new MethodInput { Target = target });
        }

        public virtual T MethodContent(T contentObject, string target)
        {
            return this.CRUDMethodContent(contentObject, new MethodInput { Target = target });
        }

        public virtual List<T> MethodContentList(List<T> contentObjects, string target)
        {
            return this.CRUDMethodList(contentObjects, new MethodInput { Target = target });

        }

        public virtual T MethodSearch(SearchInput inputObject, string target)
        {
            return this.CRUDMethodSearchContent(inputObject, new MethodInput { Target = target });
        }

        /// <summary>
        /// For example, MethodSearchList(input, "ListRandom") on an EntityRepository runs
        /// ListRandom(input) and returns its list.
        /// </summary>
        public virtual List<T> MethodSearchList(SearchInput inputObject, string target)
        {
            return this.CRUDMethodSearchList(inputObject, new MethodInput { Target = target });

        }
        /// <summary>
        /// The result is left uncast, so targets with any return type fit here. With target
        /// "ListTotal" on an EntityRepository, it returns the filtered row count boxed as an int.
        /// </summary>
        public virtual object MethodSearchObject(SearchInput inputObject, string target)
        {
            return this.CRUDMethodSearchObject(inputObject,new MethodInput { Target = target });

        }
        //Funciones del CRUD
        protected virtual object CRUDMethod(MethodInput methodInput)
        {
            // GetType gives the runtime subclass, so public methods declared only in subclasses
            // are found too.
            Type type = this.GetType();
            // GetMethod searches public methods only and throws AmbiguousMatchException when the
            // name has more than one public overload. The same lookup is repeated in every helper
            // below.
            System.Reflection.MemberInfo info =
                type.GetMethod(methodInput.Target);

            if (info != null)
            {
                // The argument array is null, so the target must take no parameters. Any exception
                // the target throws reaches the caller wrapped in a TargetInvocationException.
                return type.InvokeMember(
                    methodInput.Target,
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    this,
                    null);
            }
            else
                return null;
        }
        protected virtual object CRUDMethod(object inputObject, MethodInput methodInput)
        {
            Type type = this.GetType();
            System.Reflection.MemberInfo info =
                type.GetMethod(methodInput.Target);

            if (info != null)
            {
                // The one-element array must fit the target's parameter list, or InvokeMember
                // throws MissingMethodException.
                return type.InvokeMember(
                        methodInput.Target,
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        this,
                        new object[] { inputObject });
            }
            else
                return null;
        }

        protected virtual T CRUDMethodContent(T contentObject, MethodInput methodInput)
        {
            Type type = this.GetType();
            System.Reflection.MemberInfo info =
                type.GetMethod(methodInput.Target);

            if (info != null)
            {
                // The cast throws InvalidCastException when the target returns something that is
                // not a T; a null return passes through as null.
                return (T)type.InvokeMember(
                    methodInput.Target,
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    this,
                    new object[] { contentObject });
            }
            else
                return null;
        }

        protected virtual List<T> CRUDMethodList(List<T> contentObject, MethodInput methodInput)
        {
            Type type = this.GetType();
            System.Reflection.MemberInfo info =
                type.GetMethod(methodInput.Target);

            if (info != null)
            {
                // Same cast rule for List<T>: a target returning a single entity or a count fails
                // here and belongs in MethodSearchObject or MethodObject instead.
                return (List<T>)type.InvokeMember(
                    methodInput.Target,
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    this,
                    new object[] { contentObject });
            }
            else
                return null;
        }

        protected virtual T CRUDMethodSearchContent(SearchInput inputObject, MethodInput methodInput)
        {
            Type type = this.GetType();
            System.Reflection.MemberInfo info =
                type.GetMethod(methodInput.Target);

            if (info != null)
            {
                return (T)type.InvokeMember(
                    methodInput.Target,
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    this,
                    new object[] { inputObject });
            }
            else
                return null;
        }

        protected virtual List<T> CRUDMethodSearchList(SearchInput inputObject, MethodInput methodInput)
        {
            Type type = this.GetType();
            System.Reflection.MemberInfo info =
                type.GetMethod(methodInput.Target);

            if (info != null)
            {
                return (List<T>)type.InvokeMember(
                    methodInput.Target,
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    this,
                    new object[] { inputObject });
            }
            else
                return null;
        }

        protected virtual object CRUDMethodSearchObject(SearchInput inputObject, MethodInput methodInput)
        {
            Type type = this.GetType();
            System.Reflection.MemberInfo info =
                type.GetMethod(methodInput.Target);

            if (info != null)
            {
                return type.InvokeMember(
                    methodInput.Target,
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    this,
                    new object[] { inputObject });
            }
            else
                return null;

        }
    }
}
