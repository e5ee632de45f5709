// Stand-in support: the IAsyncResult that the XNA stand-ins hand back. Every operation here
// completes at once, so the result is already complete and its wait handle already signalled.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    internal sealed class CompletedAsyncResult : IAsyncResult
    {
        readonly ManualResetEvent waitHandle = new ManualResetEvent(true);

        public CompletedAsyncResult(object result, object asyncState)
        {
            Result = result;
            AsyncState = asyncState;
        }

        public object Result { get; }
        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle { get { return waitHandle; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        /// <summary>Completes an operation: the callback runs at once with the finished result.</summary>
        public static IAsyncResult Complete(object result, AsyncCallback callback, object state)
        {
            CompletedAsyncResult asyncResult = new CompletedAsyncResult(result, state);
            if (callback != null)
                callback(asyncResult);
            return asyncResult;
        }

        public static T ResultOf<T>(IAsyncResult asyncResult)
        {
            CompletedAsyncResult completed = asyncResult as CompletedAsyncResult;
            if (completed == null)
                throw new ArgumentException("The IAsyncResult does not come from this call.", "asyncResult");
            return (T)completed.Result;
        }
    }
}
