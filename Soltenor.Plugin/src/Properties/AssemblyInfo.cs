using Sdl.Core.PluginFramework;

[assembly: Plugin("Soltenor.Plugin")]
