namespace Pelmemex.C1.ProtocolGen
{
	public static class StringExtensions
	{
		/// <summary>
		/// string.Format with the string as the format: "{0} µl".F(10).
		/// </summary>
		public static string F(this string format, params object[] args)
		{
			return string.Format(format, args);
		}
	}
}
