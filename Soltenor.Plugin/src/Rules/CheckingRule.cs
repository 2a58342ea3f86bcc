/*
 * Bundles a start flag, a profile source and a file source for one command. Each property forwards
 * on every read, so reading Profile or Files twice runs the rule twice, dialog or document closing
 * included.
 */
namespace Soltenor.Plugin.Rules
{
    public class CheckingRule
    {
        private readonly IStartCheckRule _startCheckRule;
        private readonly IProfileRule _profileRule;
        private readonly IFilesRule _fileRule;

        public bool StartCheck => _startCheckRule.ShouldStartCheck;

        public string Profile => _profileRule.GetProfile();

        public System.Collections.Generic.IEnumerable<string> Files => _fileRule.GetFiles();

        public CheckingRule(IStartCheckRule startCheckRule, IProfileRule profileRule, IFilesRule fileRule)
        {
            _startCheckRule = startCheckRule;
            _profileRule = profileRule;
            _fileRule = fileRule;
        }
    }
}
