/*
 * Drives a car-selection screen: the camera slides along a row of cars spaced step units apart on
 * x, by touch fling or by plus1 and minus1, and the car it faces becomes currentCar. Unlock state,
 * bought upgrade levels and chosen upgrade levels are kept in PlayerPrefs as digit strings, one
 * digit per car for unlocks and three per car for upgrades, and each Update reads them to refresh
 * texts, buttons and sliders. OnCarChange, setUS and setU write chosen and bought levels back,
 * while OnStart saves the pick and loads another scene. UI elements are found by child index, so
 * their order in the hierarchy must not change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParkingMain : MonoBehaviour
{
    /// <summary>
    /// 1-based position of the selected car; every lookup into cars and into the saved strings
    /// subtracts 1.
    /// </summary>
    public int currentCar = 1;
    /// <summary>
    /// Point the camera frames; car n's slot is rootPosition.x - step*(n-1), so car 3 sits at x =
    /// 45 - 9 = 36.
    /// </summary>
    private Vector3 targpos;
    private Vector3 rootPosition = new Vector3(45, 1.8f, -13);
    private float step = 4.5f;
    public float up;
    public float side;
    public float distance;
    /// <summary>
    /// Order in this array fixes each car's index, which is also its place in the CarsUnlocked,
    /// CarsUpgrades and CarsUpgradesSet strings.
    /// </summary>
    private Car[] cars;

    //Touch
    private Vector2 slideDir;
    /// <summary>
    /// Turns projected finger speed into world units, e.g. 1000 pixels per second moves targpos 20
    /// units per second.
    /// </summary>
    private float sensivity = 0.02f;
    private Vector2 touchVel;
    /// <summary>
    /// Finger speed along slideDir in pixels per second; while nothing touches the screen it is
    /// either zeroed for snapping or decayed.
    /// </summary>
    private float touchVelToDir;
    public float notch = 5;
    private bool touched;
    private bool waszero;

    //UI
    private Text nameText;
    private Text descriptionText;
    private Text cashText;
    private GameObject UI;
    private GameObject startButton;
    private GameObject unlockButton;
    private GameObject fbButton;
    private GameObject pausePanel;
    /// <summary>
    /// Set by plus1 and minus1 so Update keeps the stepped car number instead of deriving it from
    /// the camera x, until the camera reaches that car.
    /// </summary>
    private bool customCN;
    /// <summary>
    /// Set once Flatbed has been started; OnStart then treats the next start as picking a second
    /// car.
    /// </summary>
    private bool fbed;
    private MonoBehaviour m;
    /// <summary>
    /// UI width per upgrade level, e.g. three levels draw a bar 60 wide.
    /// </summary>
    private float upgradeStep = 20;

    private GameObject ptr;
    /// <summary>
    /// Platform's world position taken in Start, when the camera already sits at startcar; Update
    /// lerps the platform toward ptrr shifted by step*(currentCar - startcar) at rate deltaTime*30.
    /// </summary>
    private Vector3 ptrr;
    private int startcar;
    private GameObject dialog;
    private GameObject Upgrades;
    private GameObject SpeedSlider;
    private GameObject TorqueSlider;
    private GameObject HandlingSlider;
    private GameObject UpgradeButton;

    /// <summary>
    /// Bought levels of the selected car, one digit each from CarsUpgrades.
    /// </summary>
    private int spdup;
    private int trqup;
    private int hndup;

    /// <summary>
    /// 0 means no car handled yet, so the first Update always calls OnCarChange.
    /// </summary>
    private int prevcar = 0;
    /// <summary>
    /// Chosen levels of the selected car, kept in CarsUpgradesSet; OnUpgradeButton raises them
    /// toward the bought level for free and lowers them down to 0.
    /// </summary>
    public int tspdup;
    public int ttrqup;
    public int thndup;

    private GameObject sbut;
    private GameObject tbut;
    private GameObject hbut;

    /// <summary>
    /// Price of the next bought level in each slot, recomputed every Update.
    /// </summary>
    private int spr;
    private int tpr;
    private int hpr;

    private GameObject EText;

    private AudioSource click;
    private AudioSource engstart;
    private AudioSource clickok;

    /// <summary>
    /// Count of OnCarChange calls, used to keep the first one silent.
    /// </summary>
    private int occc;

    // Use this for initialization
    void Start()
    {
        // Swipe axis on screen; only the part of the finger velocity along (7,3) moves the row.
        slideDir = new Vector2(7, 3);
        cars = new Car[] { 
                new Car("Van", 1, "Better than nothing","986" ,70,160,220),
                new Car("Sedan",2000, "Scrap","999" ,160,170,150),
                new Car("Compact",4000, "Nibmle","967" ,190,170,110),
                new Car("Pickup",8000, "Sample Text","668" ,180,180,190),
                new Car("SUV",15000, "Heavy and powerful","749" ,200,210,220),
                new Car("Wagon",17500, "Family car","999" ,110,110,110),
                new Car("Charge",35000, "Wroom Wroom" ,"999" ,230,180,120),
                new Car("Stylo",35500, "Electric is the love","999" ,220,170,110),
                new Car("Racer",45000, "Speed is the key","957" ,100,230,280),
                new Car("Rally",60000, "Made for offroad","988" ,210,230,170),
                new Car("Drifter",60500, "True drift car","974" ,220,220,200),
                new Car("Super",133700, "Almost perfect","999" ,300,270,210),
                new Car("Flatbed",140000, "Two lives","559" ,370,350,300),
                new Car("Bus",223000, "5x cash","987" ,400,300,350),
                new Car("Tank",770000, "Pew Pew","999" ,500,600,500)};
        targpos = rootPosition;
        UI = GameObject.FindGameObjectWithTag("UI");
        dialog = UI.transform.GetChild(9).gameObject;
        nameText = UI.transform.GetChild(1).GetComponent<Text>();
        descriptionText = UI.transform.GetChild(2).GetComponent<Text>();
        cashText = UI.transform.GetChild(3).GetComponent<Text>();
        startButton = UI.transform.GetChild(0).gameObject;
        unlockButton = UI.transform.GetChild(4).gameObject;
        fbButton = UI.transform.GetChild(8).gameObject;
        pausePanel = UI.transform.GetChild(7).gameObject;
        if (PlayerPrefs.HasKey("CC"))
        {
            // CC holds the last started car, 1-based; the camera is placed on it at once instead
            // of gliding from car 1.
            targpos = rootPosition - new Vector3(step * (PlayerPrefs.GetInt("CC") - 1), 0, 0);
            currentCar = PlayerPrefs.GetInt("CC");
            transform.position = new Vector3(targpos.x + distance, targpos.y + distance + up, targpos.z + distance + side);
            startcar = PlayerPrefs.GetInt("CC");
        }
        else
        {
            PlayerPrefs.SetInt("CC", 1);
            targpos = rootPosition;
            startcar = 1;
        }
        // The platform is a child of this object, so its start position is read only after the
        // camera has moved to the saved car.
        ptr = transform.GetChild(0).gameObject;
        ptrr = ptr.transform.position;

        EText = UI.transform.GetChild(3).GetChild(0).gameObject;

        Upgrades = UI.transform.GetChild(10).gameObject;

        SpeedSlider = Upgrades.transform.GetChild(0).GetChild(1).gameObject;
        TorqueSlider = Upgrades.transform.GetChild(1).GetChild(1).gameObject;
        HandlingSlider = Upgrades.transform.GetChild(2).GetChild(1).gameObject;
        UpgradeButton = UI.transform.GetChild(11).gameObject;

        sbut = Upgrades.transform.GetChild(0).GetChild(2).gameObject;
        tbut = Upgrades.transform.GetChild(1).GetChild(2).gameObject;
        hbut = Upgrades.transform.GetChild(2).GetChild(2).gameObject;

        click = GetComponent<AudioSource>();
        // Child 0 serves as both the platform and the engine sound source; child 1 holds the
        // confirm click.
        engstart = transform.GetChild(0).GetComponent<AudioSource>();
        clickok=transform.GetChild(1).GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if(transform.position.x>1000)
        {
			PlayerPrefs.SetInt("Cheater",1);
			if(!PlayerPrefs.HasKey("GM"))
			{
				PlayerPrefs.SetInt("GM",0);
			}
        }
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel(1);
        }
        if (Input.touchCount > 0)
        {
            // Only the first touch is used.
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                // A zero deltaTime keeps the previous velocity instead of dividing by zero.
                if (touch.deltaTime != 0)
                {
                    touchVel = touch.deltaPosition / touch.deltaTime;
                }
                // Projection onto slideDir: a purely horizontal 100 pixels per second gives 700 /
                // 7.62, about 92.
                touchVelToDir = (touchVel.x * slideDir.x + touchVel.y * slideDir.y) / slideDir.magnitude;
            }
            if (touch.phase == TouchPhase.Ended)
            {

                // Lifting the finger drops the speed to 0, so from the next frame the row snaps to
                // currentCar's slot.
                touchVelToDir = 0;
            }
            touched = true;
        }
        else
        {
            touched = false;
        }
        if (customCN == false)
        {
            // Inverse of the camera placement: the car number follows from how many steps the
            // camera x lies from rootPosition, truncated toward zero.
            currentCar = -(int)((transform.position.x - rootPosition.x) / step) + 45;
        }
        // Clamping also stops any fling, so the row cannot run past the first or last car.
        if (currentCar < 1)
        {
            currentCar = 1;
            touchVelToDir = 0;
        }
        if (currentCar > cars.Length)
        {
            currentCar = cars.Length;
            touchVelToDir = 0;
        }
        // Once the position-derived number matches a stepped choice, normal tracking resumes.
        if (-(int)((transform.position.x - rootPosition.x) / step) + 45 == currentCar)
        {
            customCN = false;
        }
        if (!touched)
        {
            if (Mathf.Abs(touchVelToDir) < 50)
            {
                touchVelToDir = 0;
                // Eases about a sixth of the remaining gap per frame at 60 fps.
                targpos = Vector3.Lerp(targpos, rootPosition - new Vector3(step * (currentCar - 1), 0, 0), Time.deltaTime * 10f);
            }
            else
            {
                // Fling speed loses 3*deltaTime of itself per frame, about 5% at 60 fps, until it
                // falls under 50 and snapping takes over.
                touchVelToDir = touchVelToDir - (touchVelToDir * 3f * Time.deltaTime);
            }
        }
        //UI
        nameText.text = cars[currentCar - 1].name;
        descriptionText.text = cars[currentCar - 1].description;
        if (PlayerPrefs.HasKey("Cash"))
        {
            // If Cash is absent it is created as 0 and the label updates on the next frame.
            cashText.text = "Cash: " + PlayerPrefs.GetInt("Cash").ToString();
        }
        else
        {
            PlayerPrefs.SetInt("Cash", 0);
        }
        //Car managemnet
        if (!PlayerPrefs.HasKey("CarsUnlocked"))
        {
            // Defaults: CarsUnlocked is '1' followed by one '0' per car, so with 15 cars it has 16
            // characters and only car 1 is unlocked; both upgrade strings get three '0' digits per
            // car plus three extra.
            string str = "1";
            for (int i = 0; i < cars.Length; i++)
            {
                str = str + "0";
            }
            PlayerPrefs.SetString("CarsUnlocked", str);
        }
        if (!PlayerPrefs.HasKey("CarsUpgrades"))
        {
            string str = "000";
            for (int i = 0; i < cars.Length; i++)
            {
                str = str + "000";
            }
            PlayerPrefs.SetString("CarsUpgrades", str);
        }
        if (!PlayerPrefs.HasKey("CarsUpgradesSet"))
        {
            string str = "000";
            for (int i = 0; i < cars.Length; i++)
            {
                str = str + "000";
            }
            PlayerPrefs.SetString("CarsUpgradesSet", str);
        }
        for (int i = 0; i < cars.Length; i++)
        {
            // Character i is '1' when car i+1 is unlocked.
            cars[i].unlocked = PlayerPrefs.GetString("CarsUnlocked")[i] == '1';
        }
        if (cars[currentCar - 1].unlocked)
        {
            // The start button stays hidden while the upgrade panel is open, and the upgrade
            // button while either panel is open, so this per-frame refresh does not show them over
            // a panel.
            if (!Upgrades.activeSelf)
            {
                startButton.SetActive(true);
            }
            unlockButton.SetActive(false);
            // After Flatbed has been started, its button stays visible for every unlocked car.
            if (fbed == true)
            {
                fbButton.SetActive(true);
            }
            if(!Upgrades.activeSelf && !pausePanel.activeSelf)
            {
                UpgradeButton.SetActive(true);
            }
            // Digit characters minus 48 ('0') give 0 to 9; slot (car-1)*3 is speed, +1 torque, +2
            // handling, e.g. car 2's speed is character 3.
            spdup = PlayerPrefs.GetString("CarsUpgrades")[(currentCar - 1) * 3] - 48;
            // The bar is as wide as the bought level and its maxValue equals it, while the child
            // behind it is as wide as the car's maximum level.
            SpeedSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(upgradeStep * spdup, SpeedSlider.GetComponent<RectTransform>().sizeDelta.y);
            SpeedSlider.GetComponent<Slider>().maxValue = spdup;
            SpeedSlider.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2((cars[currentCar - 1].maxUpgrades[0] - 48) * upgradeStep, SpeedSlider.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);

            trqup = PlayerPrefs.GetString("CarsUpgrades")[(currentCar - 1) * 3 + 1] - 48;
            TorqueSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(upgradeStep * trqup, TorqueSlider.GetComponent<RectTransform>().sizeDelta.y);
            TorqueSlider.GetComponent<Slider>().maxValue = trqup;
            TorqueSlider.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2((cars[currentCar - 1].maxUpgrades[1] - 48) * upgradeStep, TorqueSlider.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);


            hndup = PlayerPrefs.GetString("CarsUpgrades")[(currentCar - 1) * 3 + 2] - 48;
            HandlingSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(upgradeStep * hndup, HandlingSlider.GetComponent<RectTransform>().sizeDelta.y);
            HandlingSlider.GetComponent<Slider>().maxValue = hndup;
            HandlingSlider.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2((cars[currentCar - 1].maxUpgrades[2] - 48) * upgradeStep, HandlingSlider.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
        }
        else
        {
            startButton.SetActive(false);
            // Locked cars show the price, hide the start, upgrade and Flatbed buttons, and close
            // the upgrade panel.
            unlockButton.transform.GetChild(0).GetComponent<Text>().text = "Unlock for " + cars[currentCar - 1].price.ToString();
            unlockButton.SetActive(true);
            fbButton.SetActive(false);
            UpgradeButton.SetActive(false);
            Upgrades.SetActive(false);

        }
        //Costs
        if (currentCar != prevcar)
        	OnCarChange();
        
        // Price multiplier for bought level L is 2(L+1)² + (L+1): 3 at level 0, 10 at level 1, 21
        // at level 2.
        spr = (int)(cars[currentCar - 1].s * ((spdup + 1) * (spdup + 1) * 2 + spdup + 1));
        tpr = (int)(cars[currentCar - 1].t * ((trqup + 1) * (trqup + 1) * 2 + trqup + 1));
        hpr = (int)(cars[currentCar - 1].h * ((hndup + 1) * (hndup + 1) * 2 + hndup + 1));


        // While the chosen level is below the bought one the next press is free and shows '+'; at
        // the car's maximum it reads 'Fully upgraded'; otherwise it shows the price.
        if (tspdup != spdup)
        {
            sbut.transform.GetChild(0).GetComponent<Text>().text = "+";
        }
        else
        {
            if (spdup == cars[currentCar - 1].maxUpgrades[0] - 48)
            {
                sbut.transform.GetChild(0).GetComponent<Text>().text = "Fully upgraded";
            }
            else
            {
                sbut.transform.GetChild(0).GetComponent<Text>().text = spr.ToString() + " cash";
            }
        }
        if (ttrqup != trqup)
        {
            tbut.transform.GetChild(0).GetComponent<Text>().text = "+";
        }
        else
        {
            if (trqup == cars[currentCar - 1].maxUpgrades[1] - 48)
            {
                tbut.transform.GetChild(0).GetComponent<Text>().text = "Fully upgraded";
            }
            else
            {
                tbut.transform.GetChild(0).GetComponent<Text>().text = tpr.ToString() + " cash";
            }
        }

        if (thndup != hndup)
        {
            hbut.transform.GetChild(0).GetComponent<Text>().text = "+";
        }
        else
        {
            if (hndup == cars[currentCar - 1].maxUpgrades[2] - 48)
            {
                hbut.transform.GetChild(0).GetComponent<Text>().text = "Fully upgraded";
            }
            else
            {
                hbut.transform.GetChild(0).GetComponent<Text>().text = hpr.ToString() + " cash";
            }
        }

        //Car position
        if (!Upgrades.activeSelf && !dialog.activeSelf)
        {
            // Fling movement is held while the upgrade panel or unlock dialog is open, but the
            // camera still follows targpos.
            targpos = targpos + new Vector3(touchVelToDir * Time.deltaTime * sensivity, 0, 0);
        }
        // Camera sits at a fixed offset from targpos and looks at a point notch units along -x
        // from it.
        transform.position = new Vector3(targpos.x + distance, targpos.y + distance + up, targpos.z + distance + side);
        transform.LookAt(new Vector3(targpos.x - notch, targpos.y, targpos.z));

        //Platform
        ptr.transform.position = Vector3.Lerp(ptr.transform.position, ptrr - new Vector3(step * (currentCar - startcar), 0, 0), Time.deltaTime * 30);

        //Set slider vals

        SpeedSlider.GetComponent<Slider>().value = Mathf.Lerp(SpeedSlider.GetComponent<Slider>().value, tspdup,Time.deltaTime*25);
        // Like the speed slider above, each slider eases toward the chosen level, not the bought
        // one.
        TorqueSlider.GetComponent<Slider>().value = Mathf.Lerp(TorqueSlider.GetComponent<Slider>().value, ttrqup, Time.deltaTime * 25);
        HandlingSlider.GetComponent<Slider>().value = Mathf.Lerp(HandlingSlider.GetComponent<Slider>().value, thndup, Time.deltaTime * 25);

        prevcar = currentCar;
    }
    //Start
    public void OnStart()
    {
        // Applies the Muted setting from the settings screen before any sound plays.
        if (PlayerPrefs.GetInt("Muted") == 1)
        {
            AudioListener.volume = 0;
        }
        else
        {
             AudioListener.volume = 1;
        }
        // The first start with Flatbed only arms fbed and saves CC; the next start, with another
        // car, launches the game.
        if (cars[currentCar - 1].name == "Flatbed")
        {
            fbed = true;
            startButton.SetActive(false);
            fbButton.SetActive(true);
            PlayerPrefs.SetInt("CC", currentCar);
        }
        else if (fbed == true)
        {
            // CC is left on Flatbed, so the selection screen reopens on it; fbN records the second
            // car.
            PlayerPrefs.SetString("CN", "Flatbed");
            PlayerPrefs.SetString("fbN", cars[currentCar - 1].name);
			pausePanel.SetActive (true);
			UpgradeButton.SetActive (false);
			// Chosen levels are saved before the scene loads 0.2 seconds later.
			setUS ((currentCar - 1) * 3, tspdup);
			setUS ((currentCar - 1) * 3 + 1, ttrqup);
			setUS ((currentCar - 1) * 3 + 2, thndup);
			engstart.Play ();
			StartCoroutine (load(0.2f));

        }
        else
        {
            PlayerPrefs.SetString("CN", cars[currentCar - 1].name);
            PlayerPrefs.SetInt("CC", currentCar);
			pausePanel.SetActive (true);
			UpgradeButton.SetActive (false);
			setUS ((currentCar - 1) * 3, tspdup);
			setUS ((currentCar - 1) * 3 + 1, ttrqup);
			setUS ((currentCar - 1) * 3 + 2, thndup);
			engstart.Play ();
			StartCoroutine(load(0.2f));


        }
    }

    /// <summary>
    /// Shows a cash change such as '-2000'; turning the object off and on re-enables it on every
    /// call.
    /// </summary>
    private void GetEText(string s)
    {
        EText.SetActive(false);
        EText.GetComponent<Text>().text = s;
        EText.SetActive(true);
    }
    public void OnUnlock()
    {
        // Dialog children 0 and 1 hold the title and question; UE or UN closes it.
        dialog.SetActive(true);
        dialog.transform.GetChild(0).gameObject.GetComponent<Text>().text = cars[currentCar - 1].name;
        dialog.transform.GetChild(1).gameObject.GetComponent<Text>().text = "Unlock for " + cars[currentCar - 1].price.ToString() + "?";
    }
    public void Click()
    {
        click.Play();
    }
    public void UE()
    {
        // With too little cash nothing happens and the dialog stays open.
        if (PlayerPrefs.GetInt("Cash") >= cars[currentCar - 1].price)
        {
            char[] a = new char[cars.Length];
            a = PlayerPrefs.GetString("CarsUnlocked").ToCharArray();
            // Flips only this car's character in the unlock string.
            a[currentCar - 1] = '1';
            PlayerPrefs.SetString("CarsUnlocked", new string(a));
            PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") - cars[currentCar - 1].price);
            dialog.SetActive(false);

            // A newly unlocked car starts with all chosen levels at 0 in both CarsUpgradesSet and
            // the fields; CarsUpgrades is left as stored.
            setUS((currentCar - 1) * 3, 0);
            tspdup = 0;
            setUS((currentCar - 1) * 3 + 1, 0);
            ttrqup = 0;
            setUS((currentCar - 1) * 3 + 2, 0);
            thndup = 0;
            GetEText("-" + cars[currentCar-1].price.ToString());

        }
        else
        {
        }
    }
    public void UN()
    {
        dialog.SetActive(false);
    }

    public void plus1()
    {
        // No bounds check here; Update clamps currentCar to 1..cars.Length.
        customCN = true;
        currentCar++;
    }
    
    public void minus1()
    {
        customCN = true;
        currentCar--;
    }
    /// <summary>
    /// Runs from Update whenever currentCar differs from prevcar: saves the chosen levels of the
    /// car being left, then loads those of the new one, so each car keeps its own chosen levels.
    /// </summary>
    public void OnCarChange()
    {
    	// The call on the first frame plays no click.
    	if(occc>0)
    		Click();
    	
    	occc++;
        // prevcar is 0 on the first frame, and locked cars have no levels to save.
        if (prevcar != 0 && cars[prevcar - 1].unlocked)
        {
            setUS((prevcar - 1) * 3, tspdup);
            setUS((prevcar - 1) * 3 + 1, ttrqup);
            setUS((prevcar - 1) * 3 + 2, thndup);
        }
        if (currentCar != 0 && cars[currentCar - 1].unlocked)
        {
            tspdup = PlayerPrefs.GetString("CarsUpgradesSet")[(currentCar - 1) * 3] - 48;
            ttrqup = PlayerPrefs.GetString("CarsUpgradesSet")[(currentCar - 1) * 3 + 1] - 48;
            thndup = PlayerPrefs.GetString("CarsUpgradesSet")[(currentCar - 1) * 3 + 2] - 48;
        }
    }

    /// <summary>
    /// sw 1 to 3 raise speed, torque or handling, 4 to 6 lower them; any other value only plays the
    /// sound.
    /// </summary>
    public void OnUpgradeButton(int sw)
    {
        clickok.Play();
        switch (sw)
        {
            case 1:
                // Below the bought level a raise is free; at it, a purchase needs enough cash and
                // a level under the car's maximum, then raises both bought and chosen levels and
                // deducts spr.
                if (tspdup != spdup)
                {
                    tspdup += 1;
                }
                else
                {
                    if (PlayerPrefs.GetInt("Cash") >= spr && spdup != cars[currentCar - 1].maxUpgrades[0] - 48)
                    {
                        setU((currentCar - 1) * 3, spdup + 1);
                        tspdup += 1;
                        PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") - spr);
                        GetEText("-" + spr.ToString());
                    }
                }
                break;
            case 2:
                if (ttrqup != trqup)
                {
                    ttrqup += 1;
                }
                else
                {
                    if (PlayerPrefs.GetInt("Cash") >= tpr && trqup != cars[currentCar - 1].maxUpgrades[1] - 48)
                    {
                        setU((currentCar - 1) * 3 + 1, trqup + 1);
                        ttrqup += 1;
                        PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") - tpr);
                        GetEText("-" + tpr.ToString());
                    }
                }
                break;
            case 3:
                if (thndup != hndup)
                {
                    thndup += 1;
                }
                else
                {
                    if (PlayerPrefs.GetInt("Cash") >= hpr && hndup != cars[currentCar - 1].maxUpgrades[2] - 48)
                    {
                        setU((currentCar - 1) * 3 + 2, hndup + 1);
                        thndup += 1;
                        PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") - hpr);
                        GetEText("-" + hpr.ToString());
                    }
                }
                break;
            case 4:
                // Lowering stops at 0 and refunds nothing.
                if (tspdup > 0)
                {
                    tspdup -= 1;
                }
                break;
            case 5:
                if (ttrqup > 0)
                {
                    ttrqup -= 1;
                }
                break;
            case 6:
                if (thndup > 0)
                {
                    thndup -= 1;
                }
                break;
        }
    }

    /// <summary>
    /// Closing the panel saves the chosen levels at once.
    /// </summary>
    public void OnUpBack()
    {
        clickok.Play();
        startButton.SetActive(true);
        UpgradeButton.SetActive(true);
        Upgrades.SetActive(false);
        setUS((currentCar - 1) * 3, tspdup);
        setUS((currentCar - 1) * 3 + 1, ttrqup);
        setUS((currentCar - 1) * 3 + 2, thndup);
    }

    public void OnUpgrade()
    {
        clickok.Play();
        Upgrades.SetActive(true);
        UpgradeButton.SetActive(false);
        startButton.SetActive(false);
    }

    /// <summary>
    /// Overwrites one digit of CarsUpgradesSet; z must be 0 to 9 to stay one character and pos must
    /// lie within the string, e.g. car 3 torque is pos 7.
    /// </summary>
    void setUS(int pos,int z)
    {
        char[] a = new char[cars.Length*3];
        a = PlayerPrefs.GetString("CarsUpgradesSet").ToCharArray();
        a[pos] = (char)(z+48);
        PlayerPrefs.SetString("CarsUpgradesSet", new string(a));
    }

    /// <summary>
    /// Same digit write for the bought levels in CarsUpgrades.
    /// </summary>
    void setU(int pos, int z)
    {
        char[] a = new char[cars.Length * 3];
        a = PlayerPrefs.GetString("CarsUpgrades").ToCharArray();
        a[pos] = (char)(z + 48);
        PlayerPrefs.SetString("CarsUpgrades", new string(a));
    }
	/// <summary>
	/// Waits the given seconds, then loads scene 3.
	/// </summary>
	IEnumerator load(float time)
	{
		yield return new WaitForSeconds (time);
		Application.LoadLevel (3);
	}
}
