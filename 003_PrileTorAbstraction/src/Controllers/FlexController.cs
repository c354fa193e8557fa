/*
 * Exposes read and list actions that reply in the FlexObject array format instead of as plain JSON
 * objects. Records come from the same repository calls that Read and List use. FlexObject converts
 * them, using the application path to replace "cp_", and list replies carry the total in a
 * ResultFlexObject.
 */
using System.Web.Mvc;
using PrileTor.CRUDS.Repository; 
using PrileTor.ICRUDS;
using System;
using System.Collections.Generic;
using System.Linq;
using PrileTor.Abstraction.Results;

namespace PrileTor.Abstraction.Controllers
{
    public class FlexController<T> : MultipartFormController<T> where T : class
    {
        public FlexController() : base()
        {
            m_DBContext = GetDBContext();
            m_CRUDLMRepository = GetRepository();
        }

        public virtual JsonResult ReadFlex(string id)
        {
            try
            {
                T contentObject = GetRepository().Read(id);
                contentObject = PostRead(contentObject);
                // If the entity has no GetFlex method, or describes itself with ten or fewer
                // entries, the content is null.
                return GetObjectResult(FlexObject.constructFlexObject(contentObject,Request.ApplicationPath), null);
            }
            catch (Exception e)
            {

                return GetObjectResultWithException(null, "", e.Message);
            }
        }
        [HttpGet]
        public virtual JsonResult ListFlex(WebInput webInput)
        {
            try
            {
                int total = (int)GetRepository().MethodObject(new SearchInput(webInput), "ListTotal");
                List<T> lr = GetRepository().List(new SearchInput(webInput));

                // The list header is built with empty key, evaluator and result strings.
                return GetFlexObjectResult(FlexObject.constructFlexList(lr.ToArray(), Request.ApplicationPath,"","",""), total, null);
            }
            catch (Exception listException)
            {
                return GetObjectResultWithException(null, "", listException.Message);

            }
        }
    }
}
