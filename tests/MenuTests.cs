/*
 * Drives the menu, settings and store scenes through the test host and checks the results in scene
 * objects, PlayerPrefs, the audio listener and the loaded level. Each test resets the host,
 * registers the scenes and loads one with the "scene" command. It then sends click, press and wait
 * commands and reads back state. Every test shares the static state of Host, PlayerPrefs and
 * AudioListener, so the assembly attribute makes the tests run one at a time.
 */
using System.Linq;
using System.Reflection;
using MarchingBytes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Jobs 1 to 8: splash, menu, sound, reset, restore and god mode, settings, store, menu traffic.</summary>
public class MenuTests
{
	static void Open(int scene)
	{
		// Reset runs before Register and the scene load so that each test starts from the host's
		// fresh state, not from what the last test left behind.
		Host.Reset();
		Scenes.Register();
		Commands.Run("scene " + scene);
	}

	static GameObject Find(string path)
	{
		var names = path.Split('/');
		// The search starts only at root objects. Enumerating a Transform yields its direct
		// children, so "MenuUI/Buttons/Start/Text" goes from the root MenuUI down three levels.
		// First throws when a name is not found, so a wrong path fails the test at this line.
		var go = Host.SceneObjects.First(g => g.transform.parent == null && g.name == names[0]);
		foreach (var n in names.Skip(1)) go = go.transform.Cast<Transform>().First(t => t.name == n).gameObject;
		return go;
	}

	static string Text(string path) => Find(path).GetComponent<Text>().text;

	[Fact]
	public void SplashOpensTheMenuAfterOnePointTwoSeconds()
	{
		Open(0);
		// At 1.15 s level 0 is still loaded; after 0.1 s more, at 1.25 s in total, the 1.2 s mark
		// has passed and level 1 is loaded.
		Commands.Wait(1.15f);
		Assert.Equal(0, Application.loadedLevel);
		Commands.Wait(0.1f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(GameObject.Find("MenuUI"));
	}

	[Fact]
	public void MenuOpensPanelsAndGoesBackAndStartsTheGarage()
	{
		Open(1);
		Commands.Run("click MenuMain.Settings");
		Assert.False(Find("MenuUI").activeSelf);
		Assert.True(Find("SettingsUI").activeSelf);
		Commands.Run("press Escape");
		Assert.True(Find("MenuUI").activeSelf);
		Commands.Run("click MenuMain.Store");
		Assert.True(Find("StoreUI").activeSelf);
		Commands.Run("click MenuMain.Back");
		Assert.False(Find("StoreUI").activeSelf);
		Commands.Run("click MenuMain.Yay");
		Assert.False(Find("MenuUI/AG").activeSelf);
		Commands.Run("click MenuMain.Click");
		Assert.Equal(1, Find("Menu").GetComponent<AudioSource>().plays);
		Commands.Run("click MenuMain.StartGame");
		// The label changes on the click, but the level changes only on the next frame.
		Assert.Equal("Loading...", Text("MenuUI/Buttons/Start/Text"));
		Host.Frame();
		Assert.Equal(2, Application.loadedLevel);
		// The garage is loaded now, so the menu is reopened to test Quit.
		Open(1);
		Commands.Run("click MenuMain.Quit");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void SoundOnOffFlipsMutedAndTheListenerFollows()
	{
		Open(1);
		Commands.Run("click MenuMain.Settings");
		Commands.Run("click MenuMain.OnOff");
		// A frame runs before the checks, so the pref, the label and the listener are read after
		// the update that follows the click.
		Host.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("Muted"));
		Assert.Equal("OFF", Text("SettingsUI/Sound/button/Text"));
		Assert.Equal(0, AudioListener.volume);
		Commands.Run("click MenuMain.OnOff");
		Host.Frame();
		Assert.Equal(0, PlayerPrefs.GetInt("Muted"));
		Assert.Equal("ON", Text("SettingsUI/Sound/button/Text"));
		Assert.Equal(1, AudioListener.volume);
		// Muted, the garage's start and the chase keep the listener silent.
		Commands.Run("click MenuMain.OnOff");
		Commands.Run("click MenuMain.StartGame");
		Commands.Wait(0.2f);
		// The volume is forced back to 1 here, so the 0 read after OnStart proves that the garage
		// sets it from the muted pref.
		AudioListener.volume = 1;
		Commands.Run("click ParkingMain.OnStart");
		Assert.Equal(0, AudioListener.volume);
		Commands.Wait(1);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(0, AudioListener.volume);
	}

	[Fact]
	public void ResetAsksThenErasesSavedDataAndReopensTheSplash()
	{
		Open(1);
		// Cash is set first so that the cancel path can be shown to keep saved data.
		PlayerPrefs.SetInt("Cash", 500);
		Commands.Run("click MenuMain.Settings");
		Commands.Run("click MenuMain.Reset");
		Assert.True(Find("SettingsUI/ResetDialog").activeSelf);
		Commands.Run("click MenuMain.OnCancel");
		Assert.False(Find("SettingsUI/ResetDialog").activeSelf);
		Assert.Equal(500, PlayerPrefs.GetInt("Cash"));
		Commands.Run("click MenuMain.OnOk");
		Host.Frame();
		// After OK and one frame, the only saved key left is CC, with value 1.
		Assert.Equal(new[] { "CC" }, Host.SavedPrefs.Keys);
		Assert.Equal(1, PlayerPrefs.GetInt("CC"));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void RestoreAndGodModeNeedTheCheaterKey()
	{
		Open(1);
		// Without the Cheater key these two clicks write neither Cash nor GM.
		Commands.Run("click MenuMain.Restore");
		Commands.Run("click MenuMain.Store");
		Assert.False(PlayerPrefs.HasKey("Cash"));
		Assert.False(PlayerPrefs.HasKey("GM"));
		PlayerPrefs.SetInt("Cheater", 1);
		Commands.Run("click MenuMain.Restore");
		Assert.Equal(100000, PlayerPrefs.GetInt("Cash"));
		Commands.Run("click MenuMain.Store");
		Assert.Equal(1, PlayerPrefs.GetInt("GM"));
		// A player car (layer 16) now falls through a building (layer 11).
		var building = Scenes.Make("Building", 11, typeof(BoxCollider)).Box(10, 1, 10).At(0, 100, 0);
		var car = Scenes.Make("Car", 16, typeof(Rigidbody), typeof(BoxCollider)).At(0, 102, 0);
		Commands.Wait(1);
		Assert.True(car.transform.position.y < 99);
		// A second Store click turns GM back to 0, so the reset car now rests on the building.
		Commands.Run("click MenuMain.Store");
		Assert.Equal(0, PlayerPrefs.GetInt("GM"));
		car.transform.position = new Vector3(0, 102, 0);
		Commands.Wait(1);
		Assert.True(car.transform.position.y > 100);
	}

	[Fact]
	public void SettingsSceneShowsAndFlipsTheSoundAndGoesBack()
	{
		Host.Reset();
		Scenes.Register();
		// Muted is set before the load, so the scene shows OFF as soon as it opens.
		PlayerPrefs.SetInt("Muted", 1);
		Commands.Run("scene 4");
		Assert.Equal("OFF", Text("UI/Sound/Button/Text"));
		Commands.Run("click SettingsMain.OnOff");
		Assert.Equal(0, PlayerPrefs.GetInt("Muted"));
		Assert.Equal("ON", Text("UI/Sound/Button/Text"));
		Commands.Run("click SettingsMain.Reset");
		// This reset leaves no saved keys at all, unlike the menu's reset, which keeps CC.
		Assert.Empty(Host.SavedPrefs);
		Commands.Run("click SettingsMain.OnBack");
		Assert.Equal("Loading...", Text("UI/Back/Text"));
		Host.Frame();
		Assert.Equal(0, Application.loadedLevel);
		Open(4);
		Commands.Run("press Escape");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StoreSceneAddsCashOnTheWayBack()
	{
		Open(5);
		Commands.Run("click StoreScrpit.OnBack");
		Assert.Equal("Loading...", Text("UI/Back/Text"));
		Host.Frame();
		Assert.Equal(0, Application.loadedLevel);
		// The scene is reloaded without a host reset, so the Cash written on the way out through
		// OnBack is still there when Escape is checked.
		Commands.Run("scene 5");
		Commands.Run("press Escape");
		Assert.Equal(200000, PlayerPrefs.GetInt("Cash"));
		Assert.Equal(0, Application.loadedLevel);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MenuTrafficDrivesAlongTheRoadAndIsPooledOutOfView()
	{
		Host.Reset();
		Scenes.Register();
		// A fixed seed keeps the spawns and the speeds the same from run to run.
		UnityEngine.Random.InitState(7);
		Host.LoadScene(1);
		Commands.Wait(1.5f);
		var car = Traffic().Single(g => g.transform.position.x < 0);
		float z = car.transform.position.z;
		Commands.Wait(1);
		Assert.InRange(car.transform.position.z - z, 9, 22);
		// The precision of 1 compares the lane position rounded to one decimal place.
		Assert.Equal(-3, car.transform.position.x, 1);
		Commands.Wait(3);
		Assert.False(car.activeSelf);
		Assert.True(car.GetComponent<PoolObject>().isPooled);
		// Once both spawners have drawn a gas truck, a bus or nothing, vehicles still come.
		var dontSpawn = typeof(TrafficSpawnerScript).GetField("dontSpawn", BindingFlags.NonPublic | BindingFlags.Instance);
		Commands.Wait(60);
		Assert.All(Host.SceneObjects.Select(g => g.GetComponent<TrafficSpawnerScript>()).Where(s => s), s => Assert.True((bool)dontSpawn.GetValue(s)));
		var live = Traffic();
		int came = 0;
		// Over 1200 frames, each frame adds the traffic that was not live on the frame before, so
		// one car that stays live is counted once.
		for (int i = 0; i < 20 * 60; i++) { Host.Frame(); var now = Traffic(); came += now.Except(live).Count(); live = now; }
		Assert.True(came > 1);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// The implicit bool of the component drops objects without a NewTrafficScript.
	/// </summary>
	static GameObject[] Traffic() => Host.SceneObjects.Where(g => g.activeInHierarchy && g.GetComponent<NewTrafficScript>()).ToArray();
}
