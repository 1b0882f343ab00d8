/// <summary>
/// Holds compile-time string constants: a channel name and application identifiers for three
/// external services.
/// </summary>
public sealed class ThirdPartyConst
{
	public const string TALKING_DATA_CHANNEL_NAME = "TeenPatti";

	public const string TALKING_DATA_APP_ID = "YOUR_TALKINGDATA_APP_ID";

	public const string BUGLY_APP_ID = "YOUR_BUGLY_APP_ID";

	public const string ONE_SIGNAL_APP_ID = "YOUR_ONESIGNAL_APP_ID";
}
