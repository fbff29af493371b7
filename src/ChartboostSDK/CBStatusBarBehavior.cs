/*
 * Status bar handling options, with Ignore explicitly set to zero.
 */
namespace ChartboostSDK {

	public enum CBStatusBarBehavior {
		Ignore = 0,
		RespectButtons,
		Respect
	}

}
