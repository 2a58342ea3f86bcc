/*
 * Reasons that block applying a fix, with None as the default zero value.
 */
namespace Soltenor.Core.Segments
{
	public enum ApplyFixBlock
	{ 
		None,
		NotFixable,
		CheckWithoutTags,
		NoChangeableSegments,
		AlreadyApplied
	}
}
