/*
 * Severity levels for reported errors, from Undefined up to Critical.
 */
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info, 
		Warning,
		Error,
		Critical
	};
}
