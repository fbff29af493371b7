/*
 * Play-tests the garage, scene 2. Open writes the cash and the padded unlock and upgrade strings,
 * then loads the scene. The tests then click, swipe and press keys through Run, and read the shown
 * texts, the camera's position and sound count, and the saved keys.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests
{
	static Transform UI => GameObject.FindGameObjectWithTag("UI").transform;
	static Transform Camera => GameObject.FindGameObjectWithTag("MainCamera").transform;
	static string Text(Transform t) => t.GetComponent<Text>().text;
	/// <summary>
	/// Here stat counts from 0, while OnUpgradeButton takes 1 to 3 to buy, so button 1's price
	/// shows in Button(0).
	/// </summary>
	static string Button(int stat) => Text(UI.GetChild(10).GetChild(stat).GetChild(2).GetChild(0));
	static string Name => Text(UI.GetChild(1));

	/// <summary>Opens the garage on saved data: cash, then the leading digits of CarsUnlocked,
	/// CarsUpgrades and CarsUpgradesSet, and the car last chosen.</summary>
	static void Open(int cash, string unlocked = "1", string bought = "", string set = "", int cc = 0)
	{
		Host.Reset();
		Scenes.Register();
		PlayerPrefs.SetInt("Cash", cash);
		// One digit per car, as the unlock test shows: "1" leaves only the Van unlocked. The
		// 48-digit upgrade strings are padded the same way.
		PlayerPrefs.SetString("CarsUnlocked", unlocked.PadRight(16, '0'));
		PlayerPrefs.SetString("CarsUpgrades", bought.PadRight(48, '0'));
		PlayerPrefs.SetString("CarsUpgradesSet", set.PadRight(48, '0'));
		// CC is written only when cc > 0; otherwise no CC key is saved.
		if (cc > 0) PlayerPrefs.SetInt("CC", cc);
		Host.LoadScene(2);
		Commands.Wait(0.1f);
	}

	/// <summary>Runs the commands; a click is followed by a few frames, as a player's next tap is.</summary>
	static void Run(params string[] lines)
	{
		foreach (var line in lines)
		{
			Commands.Run(line);
			if (line.StartsWith("click")) Commands.Wait(0.1f);
		}
	}

	[Fact]
	public void BrowseSwipesStepsClicksAndEscapes()
	{
		Host.Reset();
		Scenes.Register();
		Host.LoadScene(1);
		Run("wait 0.1", "click MenuMain.StartGame");
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(new[] { "Van", "Better than nothing", "Cash: 0" }, new[] { Name, Text(UI.GetChild(2)), Text(UI.GetChild(3)) });
		// A 200-pixel swipe to the left moves to the next car. Each change of car plays the
		// camera's sound once, hence 2 plays after the swipe and plus1.
		Run("touch 300 200", "move 100 200", "lift", "wait 1");
		Assert.Equal("Sedan", Name);
		Assert.Equal("Unlock for 2000", Text(UI.GetChild(4).GetChild(0)));
		Run("click ParkingMain.plus1", "wait 1");
		Assert.Equal("Compact", Name);
		Assert.Equal(2, Camera.GetComponent<AudioSource>().plays);
		Run("press Escape");
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void UnlockOpensTheDialogAndBuysTheCar()
	{
		Open(2500);
		// UN closes the dialog without buying. UE then buys: the second unlock digit turns to 1,
		// cash falls from 2500 to 500 and -2000 shows under the cash text.
		Run("click ParkingMain.plus1", "click ParkingMain.OnUnlock");
		var dialog = UI.GetChild(9);
		Assert.Equal("Unlock for 2000?", Text(dialog.GetChild(1)));
		Run("click ParkingMain.UN");
		Assert.False(dialog.gameObject.activeSelf);
		Run("click ParkingMain.OnUnlock");
		// Called without Run's wait, so the closed dialog is checked before any further frame; UI
		// child 0 shows only after the 0.1 s wait.
		Commands.Run("click ParkingMain.UE");
		Assert.Equal("1100000000000000", PlayerPrefs.GetString("CarsUnlocked"));
		Assert.Equal(500, PlayerPrefs.GetInt("Cash"));
		Assert.Equal("-2000", Text(UI.GetChild(3).GetChild(0)));
		Assert.False(dialog.gameObject.activeSelf);
		Commands.Wait(0.1f);
		Assert.True(UI.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void UpgradesBuyAtTheShownPriceLowerAndSave()
	{
		Open(1000);
		Run("click ParkingMain.OnUpgrade");
		Assert.True(UI.GetChild(10).gameObject.activeSelf);
		// The first and third stats' prices fit base × (2n² + n) for level n, with bases 70 and
		// 220: 210, 700 and 1470, and 660 and 17160.
		Assert.Equal(new[] { "210 cash", "480 cash", "660 cash" }, new[] { Button(0), Button(1), Button(2) });
		// Buying speed level 1 leaves 1000 − 210 = 790, and the next level then costs 700.
		Run("click ParkingMain.OnUpgradeButton 1");
		Assert.Equal(790, PlayerPrefs.GetInt("Cash"));
		Assert.StartsWith("100", PlayerPrefs.GetString("CarsUpgrades"));
		Assert.Equal("700 cash", Button(0));
		// Button 4 lowers the first stat's chosen level back to 0, so its button offers "+", a
		// free rise. Handling then costs 660 (790 − 660 = 130), and bought reads 101 while chosen
		// reads 001.
		Run("click ParkingMain.OnUpgradeButton 4");
		Assert.Equal("+", Button(0));
		Run("click ParkingMain.OnUpgradeButton 3", "click ParkingMain.OnUpBack");
		Assert.False(UI.GetChild(10).gameObject.activeSelf);
		Assert.Equal(130, PlayerPrefs.GetInt("Cash"));
		Assert.StartsWith("101", PlayerPrefs.GetString("CarsUpgrades"));
		Assert.StartsWith("001", PlayerPrefs.GetString("CarsUpgradesSet"));
	}

	[Fact]
	public void StartSavesTheCarAndFlatbedTakesASecondPick()
	{
		// OnStart saves the car's name and number and stays in scene 2 at first; scene 3 is loaded
		// within 0.15 s.
		Open(0);
		Run("click ParkingMain.OnStart");
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(("Van", 1), (PlayerPrefs.GetString("CN"), PlayerPrefs.GetInt("CC")));
		Commands.Wait(0.15f);
		Assert.Equal(3, Application.loadedLevel);

		// Cars 1, 13 and 14 are unlocked and car 13, the Flatbed, is chosen. Start opens the
		// second-pick panel (child 8), where plus1 moves to the Bus and a second Start saves it as
		// fbN.
		Open(0, "1000000000001100", cc: 13);
		Assert.Equal("Flatbed", Name);
		Run("click ParkingMain.OnStart");
		Assert.True(UI.GetChild(8).gameObject.activeSelf);
		Run("click ParkingMain.plus1", "wait 1", "click ParkingMain.OnStart");
		Assert.Equal(("Flatbed", "Bus", 13), (PlayerPrefs.GetString("CN"), PlayerPrefs.GetString("fbN"), PlayerPrefs.GetInt("CC")));
	}

	[Fact]
	public void ShortCashBuysNothing()
	{
		// One short of each price buys nothing, while exactly 210 buys and leaves 0.
		Open(1999);
		Run("click ParkingMain.plus1", "click ParkingMain.OnUnlock", "click ParkingMain.UE");
		Assert.Equal("1000000000000000", PlayerPrefs.GetString("CarsUnlocked"));
		Assert.Equal(1999, PlayerPrefs.GetInt("Cash"));

		Open(209);
		Run("click ParkingMain.OnUpgrade", "click ParkingMain.OnUpgradeButton 1");
		Assert.Equal(209, PlayerPrefs.GetInt("Cash"));
		Assert.Equal("210 cash", Button(0));
		PlayerPrefs.SetInt("Cash", 210);
		Run("click ParkingMain.OnUpgradeButton 1");
		Assert.Equal(0, PlayerPrefs.GetInt("Cash"));
	}

	[Fact]
	public void TheLastLevelIsFullyUpgradedAndSellsNoMore()
	{
		// The Van's handling goes up to 6; level 6 costs 220 * (2 * 6^2 + 6), and the cash left would buy a 7th.
		Open(50000, bought: "005", set: "005");
		Run("click ParkingMain.OnUpgrade");
		Assert.Equal("17160 cash", Button(2));
		Run("click ParkingMain.OnUpgradeButton 3");
		Assert.Equal("Fully upgraded", Button(2));
		Run("click ParkingMain.OnUpgradeButton 3");
		// The second click, at full upgrade, charges nothing: 50000 − 17160 = 32840.
		Assert.Equal(32840, PlayerPrefs.GetInt("Cash"));
		Assert.StartsWith("006", PlayerPrefs.GetString("CarsUpgrades"));
	}

	[Fact]
	public void ChosenLevelsRiseFreeUpToTheBoughtOne()
	{
		// With speed bought to 2 and chosen at 0, button 1 raises the choice for free. At 1 it
		// still shows "+"; at 2 the next level, 3, costs 70 × (18 + 3) = 1470, which 0 cash cannot
		// buy.
		Open(0, bought: "200");
		Run("click ParkingMain.OnUpgrade", "click ParkingMain.OnUpgradeButton 1");
		Assert.Equal("+", Button(0));
		Run("click ParkingMain.OnUpgradeButton 1");
		Assert.Equal("1470 cash", Button(0));
		Run("click ParkingMain.OnUpgradeButton 1", "click ParkingMain.OnUpBack");
		Assert.StartsWith("200", PlayerPrefs.GetString("CarsUpgradesSet"));
		Assert.StartsWith("200", PlayerPrefs.GetString("CarsUpgrades"));
	}

	[Fact]
	public void TheEndsClamp()
	{
		Open(0);
		// Held past the first car, the view stops there.
		Run("touch 100 200", "move 900 200", "wait 1");
		Assert.InRange(Camera.position.x, 243, 262);
		Run("lift", "wait 1");
		Assert.Equal("Van", Name);
		Assert.Equal(0, Camera.GetComponent<AudioSource>().plays);

		Open(0, cc: 15);
		// At car 15 neither plus1 nor a leftward swipe moves on: the name stays Tank, currentCar
		// stays 15 and no sound plays.
		Run("click ParkingMain.plus1", "touch 300 200", "move 100 200", "lift", "wait 1");
		Assert.Equal("Tank", Name);
		Assert.Equal(15, Camera.GetComponent<ParkingMain>().currentCar);
		Assert.Equal(0, Camera.GetComponent<AudioSource>().plays);
	}
}
