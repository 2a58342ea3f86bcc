/*
 * Load outcome of a file: Loaded, the default zero value, or one of nine other statuses ending
 * with the general Failed.
 */
namespace Soltenor.Core.Data.Files
{
	public enum BlFileLoadStatus
	{
		Loaded,
		Missing,
		Locked,
		Unsupported,
		Unlicensed,
		AccessDenied,
		OutOfMemory,
		InvalidXml,
		PathTooLong,
		Failed
	}
}
