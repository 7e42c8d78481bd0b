/*
 * Lists the asset serialization formats: protocol buffers or JSON.
 */
namespace Behave.NewAssets
{
	public enum AssetFormat
	{
		ProtoBuf,
		JSON
	}
}
