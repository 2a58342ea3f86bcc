using Soltenor.Core.Domain.Enums;

namespace Soltenor.Presentation.Problems.Models
{
    /// <summary>
    /// A problem found while preparing the checks (a checker that cannot run), shown to the user.
    /// </summary>
    public class Problem
    {
        public string Message { get; }

        public string Description { get; }

        public ProblemType Type { get; }

        public Problem(string message, string description, ProblemType type)
        {
            Message = message;
            Description = description;
            Type = type;
        }
    }
}
