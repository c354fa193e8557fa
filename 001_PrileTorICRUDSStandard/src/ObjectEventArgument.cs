/*
 * Event data wrapping one arbitrary object; the parameterless constructor leaves Value null.
 */
using System;

namespace PrileTor.ICRUDS.Standard
{
    public class ObjectEventArgument : EventArgs
    {
        public object Value { get; set; }

        public ObjectEventArgument() : base()
        {

        }


        public ObjectEventArgument(object parameter) : base()
        {
            Value = parameter;
        }

    }
}
