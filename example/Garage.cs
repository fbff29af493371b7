using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>Scene 2: the camera ParkingMain moves along the row of cars (car n sits 4.5 * (n - 1)
	/// along -x from (45, 1.8, -13); the camera stands distance 198 off it), and its UI.</summary>
	static void Garage()
	{
		GameObject Upgrade(string name) => Ui(name, Label("Text", name), Ui("Slider", typeof(Slider), Ui("Fill")), Ui("Button", Label("Text", "")));

		// Placed where ParkingMain puts it for car 1; the platform stands under car 1.
		var cam = Make("Main Camera", "MainCamera", typeof(ParkingMain), typeof(AudioSource),
			Make("Platform", typeof(AudioSource)).At(-198, -199.8f, -198), Make("ClickOk", typeof(AudioSource))).At(45 + 198, 1.8f + 198, -13 + 198);
		cam.GetComponent<ParkingMain>().distance = 198;
		Ui("UI", "UI", Ui("StartButton", Label("Text", "Start")), Label("NameText", ""), Label("DescriptionText", ""),
			Ui("CashText", typeof(Text), Off(Ui("EText", typeof(Text), typeof(ETextScript)))), Ui("UnlockButton", Label("Text", "")),
			Ui("-"), Ui("-"), Off(Label("LoadingPanel", "Loading...")), Off(Ui("FlatbedButton", Label("Text", "Start with Flatbed"))),
			Off(Ui("UnlockDialog", Label("Text", ""), Label("Text", ""))),
			Off(Ui("Upgrades", Upgrade("Speed"), Upgrade("Torque"), Upgrade("Handling"))), Ui("UpgradeButton", Label("Text", "Upgrade")));
	}
}
