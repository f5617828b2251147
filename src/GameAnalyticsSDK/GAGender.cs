/*
 * Gender values, with Undefined first, followed by male and female.
 */
namespace GameAnalyticsSDK
{
	public enum GAGender
	{
		Undefined,
		male,
		female
	};
}
