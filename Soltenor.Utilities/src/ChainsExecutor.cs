/*
 * Runs an ordered list of result-producing delegates, stops at the first success, and repeats the
 * whole pass up to a given number of attempts. The factory is exported to MEF composition under
 * IChainsFactory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Soltenor.Utilities
{
    [Export(typeof(IChainsFactory))]
    class ChainsFactory : IChainsFactory
    {
        public IDelegatesChain<T> CreateChain<T>(List<Func<ChainResult<T>>> delegates, ChainResult<T> deafultResult)
        {
            return new DelegatesChain<T>(delegates, deafultResult);
        }
    }

    class DelegatesChain<T> : IDelegatesChain<T>
    {
        /// <summary>
        /// The caller's list is kept by reference, so later changes to it change what the chain
        /// runs.
        /// </summary>
        private readonly List<Func<ChainResult<T>>> _delegates;
        private readonly ChainResult<T> _defaultResult;

        public DelegatesChain(List<Func<ChainResult<T>>> delegates, ChainResult<T> defaultResult)
        {
            _defaultResult = defaultResult;
            _delegates = delegates;
        }

        public ChainResult<T> Run(int attempts)
        {
            ChainResult<T> result = null;
            for (var i = 0; i < attempts; i++)
            {
                result = RunInternal();
                if (result != null && result.IsSuccess)
                    return result;
            }
            // Returns the last pass's result. The default is used only when no pass ran (attempts
            // of zero or less) or when the last pass had no delegates.
            return result ?? _defaultResult;
        }

        private ChainResult<T> RunInternal()
        {
            var results = new List<ChainResult<T>>(_delegates.Count);
            foreach (var executor in _delegates)
            {
                var curResult = executor();
                if (curResult.IsSuccess)
                    return curResult;
                results.Add(curResult);
            }
                    
            // With no success, a plain failure is preferred over one from an exception. For
            // example, results [exception, failure A, failure B] give A.
            return results.FirstOrDefault(x => !x.IsException) ?? results.FirstOrDefault();
        }
    }
}
