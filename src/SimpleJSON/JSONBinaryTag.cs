/*
 * The one-byte tag that starts each node in the binary form written by Serialize.
 */
namespace SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
	}
}
