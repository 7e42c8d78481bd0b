/*
 * Marker attribute with no members; Tester and Writer both carry it.
 */
namespace Behave.NewAssets {

internal class RequiresRecords : System.Attribute {
}
}
