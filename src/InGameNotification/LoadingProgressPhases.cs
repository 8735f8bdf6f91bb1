/*
 * Loading phases listed from initialization through login and server requests to loaded.
 */
namespace Kiss
{
	public enum LoadingProgressPhases
	{
		primaryInitialization,
		socnetLogin,
		backendConnect,
		getOptions,
		getUser,
		getContest,
		getSaleSlides,
		connectComplete,
		successfullyLoaded
	}
}
