/*
 * The four arithmetic operators: addition, subtraction, multiplication and division.
 */
namespace Behave.NewAssets
{
	enum OperatorType
	{
		Addition,
		Subtraction,
		Multiplication,
		Division
	}
}
