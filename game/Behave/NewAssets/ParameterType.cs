/*
 * Parameter value kinds: a context, a string, or a float.
 */
namespace Behave.NewAssets {

enum ParameterType {
	Context,
	String,
	Float
}
}
