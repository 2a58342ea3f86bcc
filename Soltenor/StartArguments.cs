using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Exceptions;

namespace Soltenor
{
    /// <summary>
    /// The command line the start acts on: what the Trados plug-in sends
    /// (-files "a"?"b" [-startcheck] -plugin True [-profile "p"]) and the restart's -waitpid &lt;pid&gt;.
    /// </summary>
    public class StartArguments
    {
        public IReadOnlyList<string> Files { get; private set; } = new string[0];

        public string Profile { get; private set; }

        public bool StartCheck { get; private set; }

        public bool IsPlugin { get; private set; }

        public int? WaitPid { get; private set; }

        /// <summary>Throws <see cref="CommandLineException"/> for an unknown switch, a stray or missing value.</summary>
        public static StartArguments Parse(string[] args)
        {
            var result = new StartArguments();
            for (var i = 0; i < args.Length; i++)
            {
                var name = args[i];
                if (name.Length < 2 || name[0] != '-' && name[0] != '/')
                    throw new CommandLineException("Unexpected argument: " + name);
                switch (name.Substring(1).ToLowerInvariant())
                {
                    case "startcheck":
                        result.StartCheck = true;
                        break;
                    case "files":
                        // The plug-in joins the quoted paths with '?', which no path holds.
                        result.Files = Value(args, ref i).Split('?').Select(f => f.Trim('"', ' ')).Where(f => f.Length > 0).ToArray();
                        break;
                    case "profile":
                        result.Profile = Value(args, ref i).Trim('"');
                        break;
                    case "plugin":
                        bool plugin;
                        if (!bool.TryParse(Value(args, ref i), out plugin)) throw new CommandLineException("-plugin takes True or False: " + args[i]);
                        result.IsPlugin = plugin;
                        break;
                    case "waitpid":
                        int pid;
                        if (!int.TryParse(Value(args, ref i), out pid)) throw new CommandLineException("-waitpid takes a process id: " + args[i]);
                        result.WaitPid = pid;
                        break;
                    default:
                        throw new CommandLineException("Unknown switch: " + name);
                }
            }
            return result;
        }

        private static string Value(string[] args, ref int i)
        {
            if (i + 1 >= args.Length || args[i + 1].StartsWith("-", StringComparison.Ordinal))
                throw new CommandLineException(args[i] + " needs a value.");
            return args[++i];
        }
    }
}
