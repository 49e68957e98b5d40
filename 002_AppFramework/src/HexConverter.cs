/*
 * Turns bytes into lowercase hexadecimal text, two digits per byte, e.g. {0x0A, 0xFF} gives
 * "0aff".
 */
using System.Text;

[MarkerAttribute]
public static class HexConverter
{
	[MarkerAttribute]
	public static string ToHexString(byte[] bytes)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < bytes.Length; i++)
		{
			stringBuilder.Append(bytes[i].ToString("x2"));
		}
		return stringBuilder.ToString();
	}
}
