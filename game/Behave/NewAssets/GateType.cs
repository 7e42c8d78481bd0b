/*
 * Internal comparison kinds for gates: largest, smallest, or equal.
 */
namespace Behave.NewAssets {

internal enum GateType
{
	Largest,
	Smallest,
	Equal
}

}
