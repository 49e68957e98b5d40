/*
 * Converts an untyped value to an enum member, by runtime Type or by generic parameter, using one
 * rule: strings parse by name, ints map by number, and null or any other type yields the caller's
 * default.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

public static class EnumHelper
{
	public static object ConvertToEnumType(Type enumType, object value, object defaultValue)
	{
		bool flag = value == null;
		object result;
		if (flag)
		{
			result = defaultValue;
		}
		else
		{
			bool flag2 = value is string;
			if (flag2)
			{
				// Case is ignored, and an unknown name throws rather than falling back to the
				// default.
				result = Enum.Parse(enumType, (string)value, true);
			}
			else
			{
				bool flag3 = value is int;
				if (flag3)
				{
					result = Enum.ToObject(enumType, Convert.ToInt32(value));
				}
				else
				{
					result = defaultValue;
				}
			}
		}
		return result;
	}

	public static T ConvertToEnum<T>(object value, T defaultValue) where T : struct
	{
		bool flag = value == null;
		T result;
		if (flag)
		{
			result = defaultValue;
		}
		else
		{
			bool flag2 = value is string;
			if (flag2)
			{
				result = (T)((object)Enum.Parse(typeof(T), (string)value, true));
			}
			else
			{
				bool flag3 = value is int;
				if (flag3)
				{
					result = (T)((object)Enum.ToObject(typeof(T), value));
				}
				else
				{
					result = defaultValue;
				}
			}
		}
		return result;
	}
}
