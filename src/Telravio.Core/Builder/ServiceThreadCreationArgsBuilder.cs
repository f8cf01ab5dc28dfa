/*
 * Gathers what is needed to create a service thread: a ServiceThreadType, the action to run, a
 * loop interval and a DedicatedServiceThreadInfrastructure. Build passes them to the
 * ServiceThreadCreationArgs constructor, with the infrastructure placed before the interval.
 */
using System;
using Telravio.Core.Models;
using Telravio.Core.Types;

namespace Telravio.Core.Builder
{
    public class ServiceThreadCreationArgsBuilder
    {
        private ServiceThreadType _serviceThreadType;
        /// <summary>
        /// The stored action receives a DedicatedServiceThreadInfrastructure as its argument.
        /// </summary>
        private Action<DedicatedServiceThreadInfrastructure> _toBeExecuted;
        private int _interval;
        private DedicatedServiceThreadInfrastructure _dedicatedServiceThreadInfrastructure;

        /// <summary>
        /// Unset values reach the constructor as defaults: type None, a null action or
        /// infrastructure, and an interval of 0.
        /// </summary>
        public ServiceThreadCreationArgs Build()
        {
            return new ServiceThreadCreationArgs(_serviceThreadType, _toBeExecuted,
                _dedicatedServiceThreadInfrastructure, _interval);
        }

        public ServiceThreadCreationArgsBuilder WithThreadType(ServiceThreadType type)
        {
            _serviceThreadType = type;
            return this;
        }

        public ServiceThreadCreationArgsBuilder WithMethodToBeExecuted(Action<DedicatedServiceThreadInfrastructure> toBeExecuted)
        {
            _toBeExecuted = toBeExecuted;
            return this;
        }

        /// <summary>
        /// The interval is a plain int with no unit or range check here, so zero and negative
        /// values are stored as given.
        /// </summary>
        public ServiceThreadCreationArgsBuilder WithLoopInterval(int interval)
        {
            _interval = interval;
            return this;
        }

        public ServiceThreadCreationArgsBuilder WithInfrastructure(
            DedicatedServiceThreadInfrastructure dedicatedInfrastructure)
        {
            _dedicatedServiceThreadInfrastructure = dedicatedInfrastructure;
            return this;
        }
    }
}
