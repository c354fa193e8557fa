using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// Collects what a client or controller of either part reports and waits for the event that ends a call.
    /// </summary>
    public class Events
    {
        public readonly List<string> Seen = new List<string>();
        public readonly List<object> Messages = new List<object>();
        public object Result;
        public dynamic Args;
        private readonly ManualResetEventSlim done = new ManualResetEventSlim();

        public void Done(string name, object result, object args)
        {
            lock (Seen)
                Seen.Add(name);
            Result = result;
            Args = args;
            done.Set();
        }

        /// <summary>
        /// Keeps the MethodType of each ActionMessage.
        /// </summary>
        public void Message(object message)
        {
            lock (Messages)
                Messages.Add(((dynamic)message).MethodType);
        }

        public Events Wait()
        {
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no result event");
            done.Reset();
            return this;
        }
    }
}
