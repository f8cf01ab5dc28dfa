/*
 * Assembles an IEnqueableCommandWithResult<TReturned> the same way as the plain command builder.
 * Chained With calls store a key, a plain body, a body that yields a TReturned, and a
 * dedicated-thread flag, and Build copies them into a new EnqueableCommandWithResult. The string,
 * Action and Func overloads go through the key builder, the body builder or the result-body
 * constructor before storing.
 */
using Telravio.Core.Models;

namespace Telravio.Core.Builder
{
    public class EnqueableCommandWithResultBuilder<TReturned>
    {
        private EnqueableCommandKey _enqueableCommandKey;
        private EnqueableCommandBody _enqueableCommandBody;
        private EnqueableCommandBodyWithResult<TReturned> _enqueableCommandBodyWithResult;
        private bool _dedicatedThread;

        /// <summary>
        /// Build does not assign TaskCompletionSource. Anything unset keeps its default: null
        /// bodies or key, and false for DedicatedThread.
        /// </summary>
        public IEnqueableCommandWithResult<TReturned> Build()
        {
            return new EnqueableCommandWithResult<TReturned>
            {
                Key = _enqueableCommandKey,
                Body = _enqueableCommandBody,
                BodydWithResult = _enqueableCommandBodyWithResult,
                DedicatedThread  = _dedicatedThread
            };
        }

        public EnqueableCommandWithResultBuilder<TReturned> WithKey(EnqueableCommandKey key)
        {
            _enqueableCommandKey = key;
            return this;
        }

        public EnqueableCommandWithResultBuilder<TReturned> WithKey(string keyValue)
        {
            var commandKey = new EnqueableCommandKeyBuilder().WithValue(keyValue).Build();
            WithKey(commandKey);
            return this;
        }

        public EnqueableCommandWithResultBuilder<TReturned> WithBody(EnqueableCommandBody body)
        {
            _enqueableCommandBody = body;
            return this;
        }

        public EnqueableCommandWithResultBuilder<TReturned> WithBody(System.Action toBeExecuted)
        {
            var body = new EnqueableCommandBodyBuilder().WithActionToExecute(toBeExecuted).Build();
            WithBody(body);
            return this;

        }
        public EnqueableCommandWithResultBuilder<TReturned> WithDedicatedThread()
        {
            _dedicatedThread = true;
            return this;
        }

        /// <summary>
        /// The plain body and the result body live in separate fields, so setting one never
        /// replaces the other. Both are passed on by Build.
        /// </summary>
        public EnqueableCommandWithResultBuilder<TReturned> WithBodyWithResult(EnqueableCommandBodyWithResult<TReturned> methodWithResult)
        {
            _enqueableCommandBodyWithResult = methodWithResult;
            return this;
            
        }

        /// <summary>
        /// Lets a lambda be passed directly; it is wrapped in a body with result.
        /// </summary>
        public EnqueableCommandWithResultBuilder<TReturned> WithBodyWithResult(System.Func<TReturned> methodWithResult)
        {
            return WithBodyWithResult(new EnqueableCommandBodyWithResult<TReturned>(methodWithResult));
        }
    }
}
