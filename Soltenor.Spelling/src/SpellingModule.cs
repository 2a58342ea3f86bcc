/*
 * Declares a Prism module that MEF finds and that Prism then loads and initializes.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Soltenor.Com.Client;

namespace Soltenor.Spelling
{
    /// <summary>
    /// Exported under its own type so the MEF module catalog can find this class.
    /// </summary>
    [ModuleExport(typeof(SpellingModule))]
    public class SpellingModule : IModule
    {      

        public void Initialize()
        { 
        }
    }
}
