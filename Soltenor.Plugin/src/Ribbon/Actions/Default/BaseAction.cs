/*
 * Serves as the base for every ribbon and menu command. Each subclass supplies a CheckingRule, and
 * Execute resolves its profile, start flag and file list and passes them to the shared process
 * service. Enabled is set at construction from the registry install check.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi;
using Soltenor.Plugin.Exceptions;
using Soltenor.Plugin.Services;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Default
{
    public abstract class BaseAction : AbstractAction
    {
        protected readonly IProcessPluginService _processPluginService;

        protected CheckingRule Rule { get; private set; }

        protected BaseAction(CheckingRule rule)
        {
            Rule = rule;
            _processPluginService = ProcessPluginService.Instance;
            var registryPluginService = RegistryPluginService.Instance;
            Enabled = registryPluginService.IsSoltenorInstalled();
            if (!Enabled)
            {
                ToolTipText =
                    "Plugin is successfully installed. " +
                    "To use the plugin, please install Soltenor 2.1 (or higher) software. " +
                    "Download it from www.qa-checker.example.";
            }
        }

        protected override void Execute()
        {
            // A cancelled profile dialog throws ActionCanceledException before Rule.Files is
            // evaluated. It is swallowed below, so nothing is passed on and no message appears.
            try
            {
                // The profile first, which may open a dialog, so that a cancel leaves the documents
                // open; then the files, which closes them.
                var profile = Rule.Profile;
                _processPluginService.RunSoltenor(Rule.Files, profile, Rule.StartCheck);
            }
            catch (ActionCanceledException)
            {
            }
        }
    }
}
