/*
 * Error values for a click, from an invalid link to an internal failure.
 */
namespace ChartboostSDK {

	public enum CBClickError {
		UriInvalid,
		UriUnrecognized,
		AgeGateFailure,
		Internal
	}

}
