/*
 * Resource flow direction, Source or Sink, with Undefined as zero.
 */
namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	};
}
