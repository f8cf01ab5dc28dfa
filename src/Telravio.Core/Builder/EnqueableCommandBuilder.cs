/*
 * Assembles an IEnqueableCommand step by step: each With method stores one value and returns the
 * same builder so calls can be chained, and Build copies whatever has been stored into a new
 * EnqueableCommand. The string and Action overloads first build the key or body through their own
 * builders, then hand the result to the typed overloads.
 */
using Telravio.Core.Models;

namespace Telravio.Core.Builder
{
    public class EnqueableCommandBuilder
    {
        private EnqueableCommandKey _enqueableCommandKey;
        private EnqueableCommandBody _enqueableCommandBody;
        private bool _dedicatedThread;

        /// <summary>
        /// Values never set keep their defaults, so an unset key or body is null and
        /// DedicatedThread is false. Each call creates a new command from the current state, so one
        /// builder can produce several commands.
        /// </summary>
        public IEnqueableCommand Build()
        {
            return new EnqueableCommand
            {
                Key = _enqueableCommandKey,
                Body = _enqueableCommandBody,
                DedicatedThread = _dedicatedThread
            };
        }

        public EnqueableCommandBuilder WithKey(EnqueableCommandKey key)
        {
            _enqueableCommandKey = key;
            return this;
        }

        public EnqueableCommandBuilder WithKey(string keyValue)
        {
            var commandKey = new EnqueableCommandKeyBuilder().WithValue(keyValue).Build();
            WithKey(commandKey);
            return this;
        }

        public EnqueableCommandBuilder WithBody(EnqueableCommandBody body)
        {
            _enqueableCommandBody = body;
            return this;
        }

        public EnqueableCommandBuilder WithBody(System.Action toBeExecuted)
        {
            var body = new EnqueableCommandBodyBuilder().WithActionToExecute(toBeExecuted).Build();
            WithBody(body);
            return this;
            
        }

        /// <summary>
        /// The flag can only be switched on; no method on this builder sets it back to false.
        /// </summary>
        public EnqueableCommandBuilder WithDedicatedThread()
        {
            _dedicatedThread = true;
            return this;
        }
    }
}
