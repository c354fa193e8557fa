/*
 * Event payload wrapping one value; the parameterless constructor leaves Value null.
 */
using System;

namespace PrileTor.ICRUDS
{
    public class ObjectEventArgument : EventArgs
    {
        public object Value { get; set; }

        public ObjectEventArgument()
        {

        }
        public ObjectEventArgument(object parameter)
        {
            Value = parameter;
        }
    }
}
