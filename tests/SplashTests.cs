using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SplashTests
{
	[Fact]
	public void SplashAsksForTheMenuAfterOnePointTwoSeconds()
	{
		Host.Reset();
		int opened = -1;
		Host.RegisterScene(0, () => new GameObject("Splash").AddComponent<SplashScript>());
		Host.RegisterScene(1, () => { });
		Host.SceneOpened = n => opened = n;
		Host.LoadScene(0);
		for (int i = 0; i < 71; i++) Host.Frame();
		Assert.Equal(0, opened);
		for (int i = 0; i < 3; i++) Host.Frame();
		Assert.Equal(1, opened);
		Assert.Equal(1, Application.loadedLevel);
	}
}
