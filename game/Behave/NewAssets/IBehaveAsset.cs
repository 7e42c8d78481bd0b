/*
 * Contract for assets that expose a read-write byte payload and text.
 */
namespace Behave.NewAssets
{
public interface IBehaveAsset
{
	byte[] Data {get; set;}

	string Text {get; set;}
}
}
