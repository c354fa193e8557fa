/*
 * Converts objects into nested positional arrays, driven by a comma-separated descriptor that each
 * object returns from a public GetFlex method. A FlexObject is a fixed-size array with a write
 * cursor that NewItem advances. constructFlexObject reads the descriptor, resolves field names
 * through reflection and fills the array. constructFlexList adds ten header slots and then appends
 * one nested FlexObject for each object that converts.
 */
using System;
using System.Reflection;

namespace PrileTor.Abstraction.Results {
    public class FlexObject {
        public Object[] items;
        /// <summary>
        /// The next slot NewItem writes to. Only the sized constructor and Clear reset it, and a
        /// write past the array length throws IndexOutOfRangeException.
        /// </summary>
        int index;
        public FlexObject() { }
        public FlexObject(int size) {
            items = new Object[size];
            index = 0;
        }
        /// <summary>
        /// The cursor starts at 0 here, so NewItem after this constructor overwrites the given
        /// items from the start.
        /// </summary>
        public FlexObject(Object[] items) {
            this.items = items;
        }
        public Object[] GetItems() {
            return items;
        }
        public void SetItems(Object[] items) {
            this.items = items;
        }
        public void NewItem(Object value) {
            items[index] = value;
            index++;
        }
        /// <summary>
        /// Keeps the current length but drops all values.
        /// </summary>
        public void Clear() {
            this.items = new Object[this.items.Length];
            index = 0;
        }
        public void Clear(int size) {
            this.items = new Object[size];
            index = 0;
        }
        /// <summary>
        /// Looks the name up as a public field, then as a property, then as a parameterless method
        /// named "Get" plus the name. For example, "Total" tries field Total, property Total, then
        /// GetTotal(). Returns null when none exists or when the value is null.
        /// </summary>
        public static Object fieldEvaluator(Object obj, string field) {
            FieldInfo fi = obj.GetType().GetField(field);
            if (fi != null)
                return fi.GetValue(obj);
            else {
                PropertyInfo pi = obj.GetType().GetProperty(field);
                if (pi != null)
                    return pi.GetValue(obj);
                else {
                    MemberInfo mi = obj.GetType().GetMethod("Get" + field);
                    if (mi != null)
                        return obj.GetType().InvokeMember("Get" + field,
                          BindingFlags.InvokeMethod, null, obj, null);
                    else return null;
                }
            }
        }
        public static FlexObject constructFlexObject(Object obj,string contextPath) {
            FlexObject fo = null;
            contextPath = contextPath == null ? "" : contextPath;
            // Produces null for objects that have no GetFlex method, or whose GetFlex returns null
            // or fewer than eleven entries.
            MemberInfo mi = obj.GetType().GetMethod("GetFlex");
            if (mi != null) {
                string fields = (string)obj.GetType().InvokeMember("GetFlex",
                          BindingFlags.InvokeMethod, null, obj, null);
                if (fields != null) {
                    string[] fieldList = fields.Split(',');
                    if (fieldList != null) {
                        if (fieldList.Length > 10) {
                            // Slots 0–3 are evaluator, result, xtype and type; slots 4–9 are
                            // copied as they are in the array branch; entries from index 10 on are
                            // member names whose values fill placeholders or are appended.
                            String evaluator = fieldList[0];
                            string result = fieldList[1];
                            string xtype = fieldList[2];
                            String type = fieldList[3];
                            // Object and function outputs leave fo null, so constructFlexList
                            // skips such objects.
                            if (xtype.Equals("object-output") || xtype.Equals("function-output")) {
                            }else if (xtype.Equals("html-output") ||
                                xtype.Equals("string-output") || xtype.Equals("text-output")) {
                                // Text outputs collapse to a one-item array that holds a single
                                // string.
                                fo = new FlexObject(1);
                                if(result.StartsWith("field")) {
                                    // Strips the five-letter "field" prefix, so "fieldTitle"
                                    // evaluates member Title; if that value is null, the literal
                                    // "Title" stays as the result.
                                    result = result.Substring(5, result.Length-5);
                                    Object resultObj = fieldEvaluator(obj, result);
                                    if (resultObj != null) {
                                        result = resultObj.ToString();
                                    }

                                }
                                // This runs after field substitution, so a "cp_" inside a field
                                // value is replaced too.
                                result = result.Replace("cp_",contextPath);
                                // Placeholder aN_ takes the value of entry N. With "Title" at
                                // index 10, Title = "Hello" and contextPath "/app", "<b>a10_</b>
                                // cp_" becomes "<b>Hello</b> /app"; a null value leaves its
                                // placeholder in place.
                                for (int i = 10; i < fieldList.Length; i++) {
                                    Object subobj = fieldEvaluator(obj, fieldList[i]);
                                    if(subobj != null) {
                                        result = result.Replace("a"+i.ToString()+"_",subobj.ToString());
                                    }
                                }
                                fo.NewItem(result);
                            }else {
                                // The array is sized to the entry count, but null values are
                                // skipped rather than stored, so later items shift left and the
                                // trailing slots stay null.
                                fo = new FlexObject(fieldList.Length);
                                for (int i = 0; i < fieldList.Length; i++) {
                                    if (i < 10) {
                                        if (fieldList[i].StartsWith("field")) {
                                            Object resultObj = fieldEvaluator(obj, fieldList[i].Substring(5, fieldList[i].Length - 5));
                                            if (resultObj != null) {
                                                fo.NewItem(resultObj);
                                            }

                                        }
                                        else {
                                            fo.NewItem(fieldList[i]);
                                        }
                                    }
                                    else {
                                        Object subobj = fieldEvaluator(obj, fieldList[i]);
                                        if (subobj != null) {
                                            fo.NewItem(subobj);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return fo;
        }
        /// <summary>
        /// Ten header slots come before the records: key, evaluator, result, "object" and six empty
        /// strings. For example, three objects give a 13-slot array, with a trailing null for each
        /// object that converts to null.
        /// </summary>
        public static FlexObject constructFlexList(Object[] objectsList,string contextPath,
            Object key,string evaluator,string result) {
            FlexObject flexList = new FlexObject(objectsList.Length+10);
            flexList.NewItem(key);
            flexList.NewItem(evaluator);
            flexList.NewItem(result);
            flexList.NewItem("object");//xtype
            flexList.NewItem("");
            flexList.NewItem("");
            flexList.NewItem("");
            flexList.NewItem("");
            flexList.NewItem("");
            flexList.NewItem("");
            foreach(Object objectItem in objectsList) {
                FlexObject fo = constructFlexObject(objectItem, contextPath);
                if(fo != null) {
                    flexList.NewItem(fo);
                }
            }
            return flexList;
        }
        public static FlexObject constructFlexList(Object[] objectsList, string contextPath,
            Object key, string evaluator, string result, long totalRecords) {
            FlexObject flexList = new FlexObject(objectsList.Length + 10);
            flexList.NewItem(key);
            flexList.NewItem(evaluator);
            flexList.NewItem(result);
            flexList.NewItem("object");//xtype
            // This overload stores the total as a string in slot 4 and leaves five empty slots.
            flexList.NewItem(totalRecords.ToString());
            flexList.NewItem("");
            flexList.NewItem("");
            flexList.NewItem("");
            flexList.NewItem("");
            flexList.NewItem("");
            foreach (Object objectItem in objectsList) {
                FlexObject fo = constructFlexObject(objectItem, contextPath);
                if (fo != null) {
                    flexList.NewItem(fo);
                }
            }
            return flexList;
        }
    }
}
