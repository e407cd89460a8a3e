/*
 * Formats floats as text: two decimals, or rounded whole numbers with group separators.
 */
namespace branoren
{	
	public class NumberFormatter
	{
		public static string format(float value)
		{
			return value.ToString("0.00");
		}
		
		public static string formatToInt(float value)
		{
			return value.ToString("##,0");
		}
	}
}
