/*
 * Two priority selector variants, Standard and Record, in that order.
 */
namespace Behave.NewAssets {

enum PrioritySelectorType {
	Standard,
	Record
}
}
