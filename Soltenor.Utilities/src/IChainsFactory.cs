/*
 * Builds a chain from a list of result-producing delegates plus a default result; the chain is
 * then run with an attempt count.
 */
using System;
using System.Collections.Generic;

namespace Soltenor.Utilities
{
    public interface IChainsFactory
    {
        IDelegatesChain<T> CreateChain<T>(List<Func<ChainResult<T>>> delegates, ChainResult<T> deafultResult);
    }

    public interface IDelegatesChain<T>
    {
        ChainResult<T> Run(int attempts);
    }
}
