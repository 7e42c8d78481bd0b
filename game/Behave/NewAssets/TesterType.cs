/*
 * Comparison kinds used by Tester: larger, smaller, or equal.
 */
using Behave.Runtime;

namespace Behave.NewAssets {
	enum TesterType {
		Larger,
		Smaller,
		Equal
	}
}
