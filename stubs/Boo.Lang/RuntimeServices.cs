// A stand-in for the one piece of the Boo runtime the decompiled UnityScript calls.
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static int UnboxInt32(object value)
		{
			// A float is truncated here; Boo's own conversion rounds it.
			return value is float ? (int)(float)value : Convert.ToInt32(value);
		}
	}
}
