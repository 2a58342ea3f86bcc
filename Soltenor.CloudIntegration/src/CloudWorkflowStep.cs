namespace Soltenor.CloudIntegration
{
	/// <summary>
	/// Represents a workflow step in the translation process
	/// </summary>
	public class CloudWorkflowStep
	{
		public long Id { get; set; }

		public string Name { get; set; }

		public string Abbreviation { get; set; }

		public int WorkflowLevel { get; set; }

		/// <summary>
		/// Gives "Step 2" with no name, or "Review (Step 2)" with one.
		/// </summary>
		public override string ToString()
		{
			return string.IsNullOrEmpty(Name) 
				? $"Step {WorkflowLevel}" 
				: $"{Name} (Step {WorkflowLevel})";
		}
	}
}
