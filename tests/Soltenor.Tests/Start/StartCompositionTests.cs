using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using Soltenor.Tests.Common;
using Xunit;
using Xunit.Abstractions;

namespace Soltenor.Tests.Start
{
    /// <summary>
    /// The program's catalog (Soltenor.ProgramAssemblies, the list the bootstrapper composes) over the
    /// types that load here. Every import of those parts must be met. An import may stay open only
    /// when the contract is exported by a part that cannot load under Mono (a WPF view, window or
    /// service): such exports are read from the assemblies' metadata, and the parts that need them
    /// are the ones left out here.
    /// </summary>
    public class StartCompositionTests
    {
        private readonly ITestOutputHelper _output;

        public StartCompositionTests(ITestOutputHelper output)
        {
            _output = output;
        }

        [Fact]
        public void ProgramCatalogComposesAndEveryImportIsMet()
        {
            var assemblies = ProgramAssemblies.Load().ToList();
            var types = assemblies.SelectMany(ProgramCatalog.LoadableTypes).Where(Readable).ToList();
            var catalog = new TypeCatalog(types);
            var container = new CompositionContainer(catalog);
            // The exports of the parts that cannot load here stand as empty exports, so the parts that
            // load are checked through them; those parts are what this composition leaves out.
            var loaded = new HashSet<string>(catalog.Parts.AsEnumerable().SelectMany(p => p.ExportDefinitions).Select(d => d.ContractName));
            var needed = new HashSet<string>();
            var declared = DeclaredExports(assemblies, needed);
            var leftOut = declared.Where(c => !loaded.Contains(c)).OrderBy(c => c).ToList();
            var batch = new CompositionBatch();
            foreach (var contract in leftOut)
            {
                _output.WriteLine("exported only by a part that cannot load here: " + contract);
                batch.AddExport(new Export(contract, new Dictionary<string, object> { { CompositionConstants.ExportTypeIdentityMetadataName, contract } }, () => null));
            }
            container.Compose(batch);
            var faults = catalog.Parts.AsEnumerable()
                .SelectMany(p => p.ImportDefinitions.Where(i => !container.TryGetExports(i, null, out var exports)).Select(i => p + " <- " + i.ContractName))
                .ToList();
            Assert.Empty(faults);
            // What every part takes (also the parts that cannot load here: the shell, the tab providers,
            // the views) and what the code asks the service locator for is exported, or is one of the
            // values the bootstrapper puts into the container.
            var bootstrapper = AttributedModelServices.GetContractName(typeof(Microsoft.Practices.Prism.Regions.IRegionManager));
            Assert.Empty(needed.Except(declared).Except(loaded).Except(new[] { bootstrapper }));
            // The Prism modules of the check parts are among the parts composed.
            Assert.Equal(6, container.GetExports<Microsoft.Practices.Prism.Modularity.IModule>().Count());
        }

        private static bool Readable(Type type)
        {
            try
            {
                new TypeCatalog(type).Parts.SelectMany(p => p.ExportDefinitions.Cast<object>().Concat(p.ImportDefinitions)).ToList();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The contracts the program's types export, read from metadata so types that cannot load count
        /// too. <paramref name="needed"/> gets the contracts of the importing constructors' parameters and of the
        /// [Import] properties (plain ones: no contract name, no collections, no Lazy) and the types the code asks
        /// the service locator for.
        /// </summary>
        private static HashSet<string> DeclaredExports(IEnumerable<Assembly> assemblies, HashSet<string> needed)
        {
            var contracts = new HashSet<string>();
            foreach (var assembly in assemblies)
            {
                using (var module = ModuleDefinition.ReadModule(assembly.Location))
                {
                    foreach (var type in module.GetTypes())
                    {
                        foreach (var attribute in type.CustomAttributes)
                        {
                            var contract = ContractOf(module, type, attribute);
                            if (contract != null)
                                contracts.Add(contract);
                        }
                        foreach (var ctor in type.Methods.Where(m => m.IsConstructor && m.CustomAttributes.Any(a => a.AttributeType.Name == "ImportingConstructorAttribute")))
                        {
                            foreach (var parameter in ctor.Parameters.Where(p => !p.HasCustomAttributes && !p.ParameterType.IsGenericInstance))
                                needed.Add(parameter.ParameterType.FullName.Replace('/', '+'));
                        }
                        foreach (var property in type.Properties.Where(m => m.CustomAttributes.Any(a => a.AttributeType.Name == "ImportAttribute" && !a.HasConstructorArguments)))
                            needed.Add(property.PropertyType.FullName.Replace('/', '+'));
                        foreach (var call in type.Methods.Where(m => m.HasBody).SelectMany(m => m.Body.Instructions).Select(i => i.Operand).OfType<GenericInstanceMethod>())
                        {
                            if (call.ElementMethod.Name == "GetInstance" && call.ElementMethod.DeclaringType.FullName == "CommonServiceLocator.IServiceLocator")
                                needed.Add(call.GenericArguments[0].FullName.Replace('/', '+'));
                        }
                    }
                }
            }
            return contracts;
        }

        private static string ContractOf(ModuleDefinition module, TypeDefinition type, CustomAttribute attribute)
        {
            var scope = attribute.AttributeType.Scope as AssemblyNameReference;
            var attributeType = Type.GetType(attribute.AttributeType.FullName.Replace('/', '+') + ", " + (scope?.FullName ?? module.Assembly.FullName), false);
            if (attributeType == null || !typeof(ExportAttribute).IsAssignableFrom(attributeType))
                return null;
            var typeName = type.FullName.Replace('/', '+');
            var args = attribute.ConstructorArguments.Select(a => a.Value is TypeReference t ? t.FullName.Replace('/', '+') : a.Value).ToArray();
            if (attributeType == typeof(ExportAttribute) || attributeType == typeof(InheritedExportAttribute))
                return args.Length == 0 ? typeName : (string)args[0];
            // Attributes deriving from Export ([ReportTabView], [ModuleExport], [ViewExport]) name their contract themselves.
            var export = (ExportAttribute)Activator.CreateInstance(attributeType, attribute.ConstructorArguments.Select(a => a.Value is TypeReference ? typeof(object) : a.Value).ToArray());
            return export.ContractName ?? (export.ContractType != null ? AttributedModelServices.GetContractName(export.ContractType) : typeName);
        }
    }
}
