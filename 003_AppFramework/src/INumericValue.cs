/*
 * Declares a COM monetary value with a decimal amount, currency, symbol and sign. Format and
 * FormatDigits render it as text, and Add and Subtract each return an INumericValue.
 */
using System.Runtime.InteropServices;

[ComImport]
[Guid("E14F2D53-A570-484A-8F1C-3A1346A70DB7")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface INumericValue
{
	decimal Amount { get; }

	string Currency { get; }

	string Symbol { get; }

	bool IsNegative { get; }

	string Format();

	string FormatDigits(int digits);

	INumericValue Add(INumericValue other);

	INumericValue Subtract(INumericValue other);
}
