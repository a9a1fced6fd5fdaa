/*
 * Runs one race scene from start lights to results screen. Awake connects to the Soomla store and
 * reads the credit balance. Start loads the player's upgrade levels and lifetime stats from
 * EncryptedPlayerPrefs, picks the track, lap count, AI count, reward and time limit by trackID,
 * and spawns the track and AI cars. Update runs the countdown lights, the race clock and the
 * fuel/tyre penalty, and calls GameOver once the laps are done. FixedUpdate steers the car toward
 * the touch point, wears fuel and tyres, and spawns pickups. trackStep advances checkpoints and
 * lap times, and OnGUI draws the HUD and the end panel from the strings these methods format.
 */
using UnityEngine;

// Added by Soomla
using Soomla.Store;

/// <summary>
/// Holds all race state in fields shared by the Unity callbacks. Start must finish before the race
/// begins, because Update and FixedUpdate read the track array, AI array and derived stats it sets
/// up.
/// </summary>
public class gamelogic : MonoBehaviour {

    VirtualCurrency credit;
    int credits; // Felhasználó coinjai

    //stílusok
    public GUISkin gsk;
    GUIStyle myStyle;
    public Font fn;

    public GUISkin mySkin;
    GUIStyle customButton;

    /// <summary>
    /// Refreshed from Screen at the start of every OnGUI call; all GUI rectangles are fractions of
    /// these two values.
    /// </summary>
    int sW; //képernyő szélesség
    int sH; //képernyő magasság

    //segítség
    public bool nyom; //bal mouse gomb
    public float mousex; //mouse pozició x
    public float mousey; //mouse pozició y
    public Vector3 mouseposition; //mouse pozició vector3
    /// <summary>
    /// Degrees from +x to the tracker as seen from the car, plus 180, negated when the tracker is
    /// below the car; the car's target heading is this minus 90, since the car drives along its
    /// local up axis.
    /// </summary>
    public float angle; //a draggable objektum adott pozicióinál aktualis szog
    /// <summary>
    /// Absolute heading error between the car and the target, 0 to 180 degrees. It scales thrust
    /// linearly (full at 0, none at 180) and wears the tyres when above 30.
    /// </summary>
    public float angleCheck; //ellenőrzés maximálása
    /// <summary>
    /// Moved to the current touch or mouse point every physics step while input is held; the car
    /// always turns toward it.
    /// </summary>
    public GameObject tracker; //vezérlő term

    //car
    public GameObject car;
    public GameObject carRender;

    //ai
    public GameObject aiOriginal;
    private GameObject[] ai;

    //pálya
    public int trackID; //hanyadik páyalyon vagyunk
    public GameObject trackRoot;
    /// <summary>
    /// Copied from the track component's trackCh list in Start; its length sets how many trackStep
    /// calls make one lap.
    /// </summary>
    public GameObject[] track; //10 checkpoint a teljes pályán
    public Texture2D[] carTexture;

    //Lái idők
    public int lapActual; //hanyadik körben vagyunk
    private int lapFull; //összes kör amit teljesíteni kell
    private int aiCount; //ai autókszáma

    private System.TimeSpan timeSpan;
    private float timeStart;
    private string formattedTime;
    private string formattedTimeLimit;

    /// <summary>
    /// All three hold DateTime ticks (100 ns units). lapTimeElapsed is the summed duration of every
    /// lap before the current one, so lapTimeElapsed + lapTime is the total race time.
    /// </summary>
    public long lapTime;
    public long lapTimeElapsed;
    public long lapTimeOld;

    private string bestTimeStoreString;
    private int bestTime;
    private string formattedTimeBest;

    private string formattedLapTime;
    private string formattedLapTimeDiff;

    /// <summary>
    /// Reset when the last light turns on, so every race time is measured from the green light and
    /// not from scene load.
    /// </summary>
    public long ticksStart;
    public long ticks;
    public long lastLap;

    /// <summary>
    /// Scratch value shared by every time formatter here. Ticks / 100000 gives hundredths of a
    /// second, not milliseconds; raceMil then holds hundredths for race and lap times but tenths
    /// for the limit and best time.
    /// </summary>
    private int raceFullMil; //a teljes versenyidő millisec-ben kifejezve
    private int raceMin; //perc
    private int raceSec; //másodperc
    private int raceMil; //milisecindum

    //játékmenet állapot azonosítók
    public bool ingame; //játékban vagyunk-e éppen
    public bool gameIsOver; //játék vége otvan-e
    public GameObject sema; //semaforunk
    public Texture2D[] semaTx; //sematextúrájai

    //napló tömbök (nem szorg)
    public int trackActual;
    public int trackNext;
    bool showLastLap;

    //kurrens unlockok
    int creditValue; //kapagtzott creditek
    int carColor; //hanyadik textura követjkezik a 19-ből
    /// <summary>
    /// Count of car colours unlocked so far; GameOver stops raising it at 19.
    /// </summary>
    int carColorUnlocked; //kisebb szám 19-ben
    int carSpeedLevel; //lvl1-lvl5
    int carTurnLevel; //lvl1-lvl5
    int carBrakesLevel; //lvl1-lvl5
    int carFuelLevel; //lvl1-lvl5
    int carTyreLevel; //lvl1-lvl5
    int trackMax; //10
    /// <summary>
    /// Highest track number the player may race; 0 until the practice track is completed.
    /// </summary>
    int trackMaxUnlocked; //10

    //utolsó játék statisztikák
    int topSpeed; //100
    /// <summary>
    /// Incremented on every trackStep call and persisted, so it counts checkpoints passed across
    /// all runs.
    /// </summary>
    int distance;
    int runs;
    int collectedCredits;
    int collectedTyre;
    int collectedFuel;
    /// <summary>
    /// Per-race counters; GameOver adds both into the lifetime collectedTyre and collectedFuel
    /// totals.
    /// </summary>
    public int collectedTyreActual;  // ennyiszer léptek le a gumikról 1 versenyen belöl
    public int collectedFuelActual;  // ennyiszer ettek fel üzemanyagot 1 versenyen

    //kurrens alapstatisztikák
    float carSpeed; //1 - 2
    float turnSpeed; // 1 - 2
    float brakes; //2 - 4
    /// <summary>
    /// Magnitude of the car's rigidbody velocity, refreshed every physics step; it drives engine
    /// pitch, fuel use and the needle.
    /// </summary>
    public float speed; //jármű aktuális sebessége (kütli)

    public GameObject speedIndicator;
    public GameObject fuelIndicator;
    public GameObject tyreIndicator;

    public GameObject collectableFuelOriginal;
    public GameObject collectableTyreOriginal;
    /// <summary>
    /// Current fuel pickup instance; a new one is spawned only once this reference is null or
    /// destroyed.
    /// </summary>
    public GameObject collectableFuel;
    /// <summary>
    /// Countdowns in physics steps, started at 500–1499. They are not reset after a spawn, so after
    /// reaching 0 a new pickup appears as soon as the previous one is gone.
    /// </summary>
    public int collectableFuelGenTime;
    public int collectableTyreGenTime;
    public GameObject collectableTyre;

    /// <summary>
    /// Starts at fuelMax and falls by speed * fuelDecreaseStep per physics step while input is
    /// held; below 0.1 the car drops to level-1 stats.
    /// </summary>
    public float fuel;
    public int fuelMax;
    public float fuelDecreaseStep;
    /// <summary>
    /// Starts at tyreMax and falls by tyreDecreaseStep per physics step whenever the heading error
    /// exceeds 30 degrees.
    /// </summary>
    public float tyre;
    public int tyreMax;
    /// <summary>
    /// Set every Update to tyreDecreaseStepDef + turnSpeed / 4, so better steering also wears tyres
    /// faster.
    /// </summary>
    public float tyreDecreaseStep;
    public float tyreDecreaseStepDef;

    /// <summary>
    /// AI index used for the previous pickup spawn; FuelGen rerolls once when it would repeat.
    /// </summary>
    private int collectableLast;

    /// <summary>
    /// Set on the first input of the run and used only to switch the practice hint texts.
    /// </summary>
    bool tapped; //első köre megtörtént-e

    public GameObject fuelDepleted;     // Üresen lévő üzemanyag textura
    public GameObject tyreDepleted;     // Üresen lévő gumi textura
    
    // warning felülethez kell
    int unlock;
    /// <summary>
    /// In tenths of a second, the same unit as the best time built in GameOver.
    /// </summary>
    int unlockTimelimit; // az időlimit amit teljesítenie kell
    //  hang effektekhez
    public AudioClip[] audios; // 0: 321, 1: finish, 2: car, 3: car_idle , tárolom
    /// <summary>
    /// Plays the engine, idle and finish clips on this object.
    /// </summary>
    AudioSource aSource; // futásban, car hangokhoz
    public AudioSource aSourceCam; // futásban, 321 clip-hez

    /// <summary>
    /// Store initialization runs only when no object named CoreEvents is in the scene; the credits
    /// currency is then looked up and its balance read once.
    /// </summary>
    void Awake()
    {
        GameObject soomlaGameObj = GameObject.Find("CoreEvents");
        if(soomlaGameObj==null){
            SoomlaStore.Initialize(new FormulaAssets());
        }
        credit = (VirtualCurrency)StoreInfo.GetItemByItemId ("credits");
        credits = credit.GetBalance ();
        aSource = GetComponent<AudioSource>(); // audiosource lekérése, évezt ingame szeretnénk hogy lejátsszunk
        aSourceCam = Camera.main.GetComponent<AudioSource>();
    }

    //kezdeti változó értékek deklarálása
    // mivel ez egyetlen jelenet egy játékban, ugyanannak a jelenetnek kell
    // visszarakodnia a jelenet betőltésekor a játekos fejlődésével.
    // kezdeti statok -> achievementek lekérdezése -> pálya létrehozása 
    void Start() {
        // Defaults used when no stored value exists. Each block below reads a stored key or, if
        // missing, writes the current value so the key exists next time. Fields with no default
        // here keep their field or inspector value, so a stored trackID overrides the inspector
        // one.
        carColor = 0;
        carSpeedLevel = 1;
        carTurnLevel = 1;
        carBrakesLevel = 1;
        carFuelLevel = 1;
        carTyreLevel = 1;
        trackMax = 10;
        fuelDepleted.renderer.enabled = false;
        tyreDepleted.renderer.enabled = false;

        bestTime = 0;

        EncryptedPlayerPrefs.keys = new string[5] {
		"KEY_PLACEHOLDER_1", "KEY_PLACEHOLDER_2", "KEY_PLACEHOLDER_3", "KEY_PLACEHOLDER_4", "KEY_PLACEHOLDER_5"	//Insert your own keys for security
        };

        //kurrens szintek lekérdezései

        if (EncryptedPlayerPrefs.HasKey("carSpeedLevel")) {
            carSpeedLevel = EncryptedPlayerPrefs.GetInt("carSpeedLevel");
        }

        else {
            EncryptedPlayerPrefs.SetInt("carSpeedLevel", carSpeedLevel);
        }

        if (EncryptedPlayerPrefs.HasKey("carTurnLevel")) {
            carTurnLevel = EncryptedPlayerPrefs.GetInt("carTurnLevel");
        }

        else {
            EncryptedPlayerPrefs.SetInt("carTurnLevel", carTurnLevel);
        }

        if (EncryptedPlayerPrefs.HasKey("carBrakesLevel")) {
            carBrakesLevel = EncryptedPlayerPrefs.GetInt("carBrakesLevel");
        }

        else {
            EncryptedPlayerPrefs.SetInt("carBrakesLevel", carBrakesLevel);
        }

        if (EncryptedPlayerPrefs.HasKey("carFuelLevel")) {
            carFuelLevel = EncryptedPlayerPrefs.GetInt("carFuelLevel");
        }

        else {
            EncryptedPlayerPrefs.SetInt("carFuelLevel", carFuelLevel);
        }

        if (EncryptedPlayerPrefs.HasKey("carTyreLevel")) {
            carTyreLevel = EncryptedPlayerPrefs.GetInt("carTyreLevel");
        }

        else {
            EncryptedPlayerPrefs.SetInt("carTyreLevel", carTyreLevel);
        }

        if (EncryptedPlayerPrefs.HasKey("carColor")) {
            carColor = EncryptedPlayerPrefs.GetInt("carColor");
        }

        else {
            EncryptedPlayerPrefs.SetInt("carColor", carColor);
        }

        if (EncryptedPlayerPrefs.HasKey("carColorUnlocked")) {
            carColorUnlocked = EncryptedPlayerPrefs.GetInt("carColorUnlocked");
        }
        else {
            EncryptedPlayerPrefs.SetInt("carColorUnlocked", carColorUnlocked);
        }

        if (EncryptedPlayerPrefs.HasKey("trackID")) {
            trackID = EncryptedPlayerPrefs.GetInt("trackID");
        }

        else {
            EncryptedPlayerPrefs.SetInt("trackID", trackID);
        }

        if (EncryptedPlayerPrefs.HasKey("trackMax")) {
            trackMax = EncryptedPlayerPrefs.GetInt("trackMax");
        }

        else {
            EncryptedPlayerPrefs.SetInt("trackMax", trackMax);
        }

        if (EncryptedPlayerPrefs.HasKey("trackMaxUnlocked")) {
            trackMaxUnlocked = EncryptedPlayerPrefs.GetInt("trackMaxUnlocked");
        }

        else {
            EncryptedPlayerPrefs.SetInt("trackMaxUnlocked", trackMaxUnlocked);
        }

        if (EncryptedPlayerPrefs.HasKey("topSpeed")) {
            topSpeed = EncryptedPlayerPrefs.GetInt("topSpeed");
        }

        else {
            EncryptedPlayerPrefs.SetInt("topSpeed", topSpeed);
        }

        if (EncryptedPlayerPrefs.HasKey("distance")) {
            distance = EncryptedPlayerPrefs.GetInt("distance");
        }

        else {
            EncryptedPlayerPrefs.SetInt("distance", distance);
        }

        if (EncryptedPlayerPrefs.HasKey("runs")) {
            runs = EncryptedPlayerPrefs.GetInt("runs");
        }

        else {
            EncryptedPlayerPrefs.SetInt("runs", runs);
        }

        if (EncryptedPlayerPrefs.HasKey("collectedCredits")) {
            collectedCredits = EncryptedPlayerPrefs.GetInt("collectedCredits");
        }

        else {
            EncryptedPlayerPrefs.SetInt("collectedCredits", collectedCredits);
        }

        if (EncryptedPlayerPrefs.HasKey("collectedTyre")) {
            collectedTyre = EncryptedPlayerPrefs.GetInt("collectedTyre");
        }

        else {
            EncryptedPlayerPrefs.SetInt("collectedTyre", collectedTyre);
        }

        if (EncryptedPlayerPrefs.HasKey("collectedFuel")) {
            collectedFuel = EncryptedPlayerPrefs.GetInt("collectedFuel");
        }

        else {
            EncryptedPlayerPrefs.SetInt("collectedFuel", collectedFuel);
        }

        // One best-time key per track, for example "bestTime3" for track 3; a stored 0 means no
        // record yet.
        bestTimeStoreString = "bestTime" + trackID.ToString();

        if (EncryptedPlayerPrefs.HasKey(bestTimeStoreString)) {
            bestTime = EncryptedPlayerPrefs.GetInt(bestTimeStoreString);
        }

        else {
            EncryptedPlayerPrefs.SetInt(bestTimeStoreString, bestTime);
        }

        //pálya választás

        switch (trackID) {
            // Each case sets laps, AI cars, base reward and a time limit in tenths of a second
            // (400 is 40 s), then loads the "trackNdeco" and "trackN" prefabs. Only the track
            // instance is kept, because its track component lists the checkpoints.
            case 1:
                lapFull = 3;
                aiCount = 1;
                creditValue = 1;
                unlockTimelimit = 400;
                Instantiate(Resources.Load("track1deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track1"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            case 2:
                lapFull = 3;
                aiCount = 2;
                creditValue = 2;
                unlockTimelimit = 390;
                Instantiate(Resources.Load("track2deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track2"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            case 3:
                lapFull = 4;
                aiCount = 2;
                creditValue = 4;
                unlockTimelimit = 650;
                Instantiate(Resources.Load("track3deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track3"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            case 4:
                lapFull = 4;
                aiCount = 2;
                creditValue = 4;
                unlockTimelimit = 580;
                Instantiate(Resources.Load("track4deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track4"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            case 5:
                lapFull = 3;
                aiCount = 3;
                creditValue = 5;
                unlockTimelimit = 490;
                Instantiate(Resources.Load("track5deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track5"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            case 6:
                lapFull = 3;
                aiCount = 3;
                creditValue = 6;
                unlockTimelimit = 550;
                Instantiate(Resources.Load("track6deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track6"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            case 7:
                lapFull = 5;
                aiCount = 4;
                creditValue = 7;
                unlockTimelimit = 600;
                Instantiate(Resources.Load("track7deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track7"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            case 8:
                lapFull = 3;
                aiCount = 4;
                creditValue = 8;
                unlockTimelimit = 600;
                Instantiate(Resources.Load("track8deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track8"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            case 9:
                lapFull = 3;
                aiCount = 5;
                creditValue = 9;
                unlockTimelimit = 650;
                Instantiate(Resources.Load("track9deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track9"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            case 10:
                lapFull = 3;
                aiCount = 5;
                creditValue = 10;
                unlockTimelimit = 690;
                Instantiate(Resources.Load("track10deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track10"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
            // Any trackID outside 1–10 loads practice track 0 with no AI, no reward and a limit of
            // 0. A race time can never be under 0, so the time-limit rewards in GameOver never
            // apply here.
            default:
                lapFull = 3;
                aiCount = 0;
                creditValue = 0;
                unlockTimelimit = 0;
                Instantiate(Resources.Load("track0deco"), new Vector3(0, 0, 0), Quaternion.identity);
                trackRoot = Instantiate(Resources.Load("track0"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                break;
        }

        // The loaded track prefab must carry a track component; its checkpoint list is copied so
        // trackStep can use its length.
        int chCount = trackRoot.GetComponent<track>().trackCh.Length;
        track = new GameObject[chCount];

        for(int i=0; i<chCount; i++){
            track[i] = trackRoot.GetComponent<track>().trackCh[i];
        }

        //timelimit
        raceMil = unlockTimelimit%10;
        raceSec = unlockTimelimit/10%60;
        raceMin = unlockTimelimit/600;

        formattedTimeLimit = string.Format("{0:D2}:{1:D2}:{2:00}", raceMin, raceSec, raceMil);

        //szintek lekérdezése alapján változó értékek módosítása

        fuelMax = 100 + carFuelLevel*5;
        fuelDecreaseStep = 0.015f; // ez ezzel a multiplierral 43 boxon lesz 0 a fuel, ha csak így rohnagszik aki, nem kóorrizál
        tyreMax = 100 + carTyreLevel*5;
        tyreDecreaseStepDef = 0.05f;
        tyre = tyreMax;
        fuel = fuelMax;
        // Starting values at 0.1 per speed level; Update replaces carSpeed with the
        // 0.075-per-level formula each frame.
        carSpeed = 1f + 0.1f * carSpeedLevel;
        turnSpeed = 0.4f + 0.1f * carTurnLevel;
        // The starting drag; Update recomputes brakes each frame with the same formula and applies it.
        brakes = 1f + 0.05f * carBrakesLevel + 0.05f * carSpeedLevel;

        //jármű drag beállítása
        car.rigidbody2D.drag = brakes;

        //jármű színének állítása

        carRender.renderer.material.SetTexture("_MainTex", carTexture[carColor]);

        //dátumok rendezése
        ticksStart = System.DateTime.Now.Ticks;
        // Shown in the HUD until the lights finish; ticksStart set just above is replaced when the
        // race actually starts.
        formattedTime = "00:00:00";

        //ai példányosítása
        if (aiCount > 0){
            // Cars are placed on a fixed grid, slot i going to ai[i]; the grid has seven
            // positions, and the switch above asks for at most five.
            ai = new GameObject[aiCount];
            if(aiCount>0){
                ai[0] = Instantiate (aiOriginal, new Vector3 (.2f, 1f, 0), Quaternion.identity) as GameObject;
            }
            if(aiCount>1){
                ai[1] = Instantiate (aiOriginal, new Vector3 (-.3f,-.3f, 0), Quaternion.identity) as GameObject;
            }
            if(aiCount>2){
                ai[2] = Instantiate (aiOriginal, new Vector3 (.7f,-.3f, 0), Quaternion.identity) as GameObject;
            }
            if(aiCount>3){
                ai[3] = Instantiate (aiOriginal, new Vector3 (-.8f,-1.6f, 0), Quaternion.identity) as GameObject;
            }
            if(aiCount>4){
                ai[4] = Instantiate (aiOriginal, new Vector3 (.2f,-1.6f, 0), Quaternion.identity) as GameObject;
            }
            if(aiCount>5){
                ai[5] = Instantiate (aiOriginal, new Vector3 (-.3f,-2.9f, 0), Quaternion.identity) as GameObject;
            }
            if(aiCount>6){
                ai[6] = Instantiate (aiOriginal, new Vector3 (.7f,-2.9f, 0), Quaternion.identity) as GameObject;
            }
        }

        // Integer Random.Range excludes the upper bound, so each first spawn waits 500 to 1499
        // physics steps.
        collectableFuelGenTime = Random.Range(500, 1500);
        collectableTyreGenTime = Random.Range(500, 1500);
    }

    //checkpoint
    public void trackStep()
    {
        // The light object is hidden at the first checkpoint reached during the race.
        if (ingame) {
            sema.SetActive(false);
        }

        // A lap is counted on the call made while the cycle index is 0, so the very first call of
        // a race (index 0 at start) takes lapActual from 0 to 1.
        if (trackActual == 0) {
            lapActual++;
            // ticks is the total since the green light, so subtracting the previous laps gives the
            // current one. With earlier laps summing to 400,000,000 ticks and a total of
            // 820,000,000, lapTime is 420,000,000, 4200 hundredths, shown as "00:42:00".
            ticks = System.DateTime.Now.Ticks - ticksStart;
            lapTimeElapsed = lapTimeElapsed + lapTime;
            lapTimeOld = lapTime;
            lapTime = ticks - lapTimeElapsed;

            // let be lekérjük mennyi idő telt el a kör teljesítése alatt, ezeket fomráloni kell, ezért transforamljuk milisecekhé
            raceFullMil = Mathf.Abs((int)(lapTime / 100000));
            //ki kell szedni a num szer%100
            raceMil = raceFullMil % 100;
            //ki kell szedni a szer/100%60
            raceSec = raceFullMil / 100 % 60;
            //ki kell szedni a szer/6000
            raceMin = raceFullMil / 6000;

            formattedLapTime = string.Format("{0:D2}:{1:D2}:{2:00}", raceMin, raceSec, raceMil);

            // Only the size of the change between the last two laps is kept; OnGUI picks the sign
            // and colour. Old 42.00 s and new 40.50 s give 150 hundredths, "00:01:50".
            raceFullMil = Mathf.Abs((int)((lapTimeOld - lapTime) / 100000));

            raceMil = raceFullMil % 100;

            raceSec = raceFullMil / 100 % 60;

            raceMin = raceFullMil / 6000;

            formattedLapTimeDiff = string.Format("{0:D2}:{1:D2}:{2:00}", raceMin, raceSec, raceMil);

        }

        // With 10 checkpoints the index goes 1 … 8, then 9 > 8 wraps it to -1, and the next call
        // gives 0, so one lap is 10 calls.
        trackActual++;
        if(trackActual > track.Length-2){
            trackActual = -1;
        }
        trackNext = trackActual + 1;

        distance++;
    }

    /// <summary>
    /// Called from Update when lapActual passes lapFull. Setting ingame false stops Update from
    /// calling it again, since the countdown branch only runs in the first 5 seconds after load.
    /// </summary>
    void GameOver() {
        // hang march!
        aSource.pitch = 1.0f; aSource.Stop(); aSource.clip = audios[1]; aSource.Play();

        // Total race ticks / 1,000,000 gives tenths of a second, so 412,345,678 ticks becomes 412,
        // i.e. 41.2 s; the same unit as unlockTimelimit.
        int bestTimeInt = (int)((lapTimeElapsed + lapTime) / 1000000);
        ingame = false;
        gameIsOver = true;

        // jött létre a 0es pálya, nincs ezen felől achievement, csak 1 alkalommal unlock track
        if (trackID == 0 && trackMaxUnlocked == 0) {
            unlock = 101; // 101es kód azt jelenti hogy legyen látha a warn felületen az **unlock track** szöveg
            // Only the stored value changes; the trackMaxUnlocked field stays 0 until Start reads
            // it on the next scene load, so the practice hints stay on until then.
            EncryptedPlayerPrefs.SetInt("trackMaxUnlocked", 1);
        }

        // Lower is better; 0 counts as no record, so the first finish is always stored.
        if (bestTime > bestTimeInt || bestTime == 0) {
            bestTime = bestTimeInt;
            EncryptedPlayerPrefs.SetInt(bestTimeStoreString, bestTime);
        }

        // Best time is in tenths, so it is split like the time limit: 412 gives 2, 41 % 60 = 41
        // and 0, "00:41:02".
        raceMil = bestTime % 10;

        raceSec = bestTime / 10 % 60;

        raceMin = bestTime / 600;

        formattedTimeBest = string.Format("{0:D2}:{1:D2}:{2:00}", raceMin, raceSec, raceMil);

        // Beating the limit grants one prize: the next track if this is the highest unlocked track
        // and more remain; otherwise Random.Range(0,100) > 50 (49 in 100) gives a new colour while
        // fewer than 19 are unlocked; otherwise the reward is tripled, e.g. track 2 pays 6 instead
        // of 2.
        if ((lapTimeElapsed + lapTime) / 1000000 < unlockTimelimit) {
            if (trackMaxUnlocked == trackID && trackMaxUnlocked < trackMax) {
                unlock = 102;
                trackMaxUnlocked++;
                EncryptedPlayerPrefs.SetInt("trackMaxUnlocked", trackMaxUnlocked);
            }
            else if (Random.Range(0,100) > 50) {
                if (carColorUnlocked < 19) {
                        unlock = 1;
                        carColorUnlocked++;
                        EncryptedPlayerPrefs.SetInt("carColorUnlocked", carColorUnlocked);
                }

                else {
                        creditValue = creditValue * 3;
                }
            }
            else {
                creditValue = creditValue * 3;
            }
        }   
        
        // Lifetime stats are saved after every race, whether or not the limit was beaten.
        EncryptedPlayerPrefs.SetInt("topSpeed", topSpeed);

        EncryptedPlayerPrefs.SetInt("distance", distance);
        runs++;
        EncryptedPlayerPrefs.SetInt("runs", runs);
        //credit kiosztása
        StoreInventory.GiveItem("credits", creditValue);

        // Adds the credits actually paid, including any tripling.
        collectedCredits = collectedCredits + creditValue;
        EncryptedPlayerPrefs.SetInt("collectedCredits", collectedCredits);
        // Per-race pickup counts are added into the lifetime totals before saving.
        collectedTyre = collectedTyre + collectedTyreActual;
        collectedFuel = collectedFuel + collectedFuelActual;
        EncryptedPlayerPrefs.SetInt("collectedTyre", collectedTyre);
        EncryptedPlayerPrefs.SetInt("collectedFuel", collectedFuel);

       // Achievements

            if (Social.localUser.authenticated) {
                // Achievements are reported at 100% after each race once their thresholds are met;
                // every callback ignores the result.
                if (trackMaxUnlocked >= 5) {
                        Social.ReportProgress("ACHIEVEMENT_ID_1", 100.0f, (bool success) => {
                        });
                }

                if (carColorUnlocked >= 5) {
                        Social.ReportProgress("ACHIEVEMENT_ID_2", 100.0f, (bool success) => {
                        });
                }

                if (runs >= 10) {
                    Social.ReportProgress("ACHIEVEMENT_ID_3", 100.0f, (bool success) => {
                    });

                }

                // Lifetime totals go to their leaderboards after every race.
                Social.ReportScore(runs, "LEADERBOARD_ID_RUNS", (bool success) => {
                });

                Social.ReportScore(topSpeed, "LEADERBOARD_ID_TOP_SPEED", (bool success) => {
                });

                Social.ReportScore(distance, "LEADERBOARD_ID_DISTANCE", (bool success) => {
                });

                Social.ReportScore(collectedCredits, "LEADERBOARD_ID_CREDITS", (bool success) => {
                });

                switch (trackID) {
                    // Reports this race's time in tenths, not the stored best, to the leaderboard
                    // of the current track; practice track 0 reports nothing.
                    case 1:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_1", (bool success) => {
                        });
                        break;
                    case 2:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_2", (bool success) => {
                        });
                        break;
                    case 3:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_3", (bool success) => {
                        });
                        break;
                    case 4:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_4", (bool success) => {
                        });
                        break;
                    case 5:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_5", (bool success) => {
                        });
                        break;
                    case 6:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_6", (bool success) => {
                        });
                        break;
                    case 7:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_7", (bool success) => {
                        });
                        break;
                    case 8:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_8", (bool success) => {
                        });
                        break;
                    case 9:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_9", (bool success) => {
                        });
                        break;
                    case 10:
                        Social.ReportScore(bestTimeInt, "LEADERBOARD_ID_TRACK_10", (bool success) => {
                        });
                        break;
                    default:
                        break;
                }
            }
    }

    /// <summary>
    /// Spawns a fuel or tyre pickup at a random AI car's position. The single reroll makes repeats
    /// less likely but still possible; with one AI car it is always ai[0], and with none nothing
    /// spawns.
    /// </summary>
    public void FuelGen(bool isFuel)
    {
        if(aiCount>0){
            int getActual = Random.Range(0, aiCount);
            if(collectableLast == getActual){
                getActual = Random.Range(0, aiCount);
            }
            collectableLast = getActual;
            if(isFuel){
                collectableFuel = Instantiate (collectableFuelOriginal, ai[getActual].transform.position, Quaternion.identity) as GameObject;
            }else{
                collectableTyre = Instantiate (collectableTyreOriginal, ai[getActual].transform.position, Quaternion.identity) as GameObject;
            }
        }
    }


    /// <summary>
    /// Handles exit, the start lights, the race clock, the end of the race and the handling values,
    /// every frame.
    /// </summary>
    void Update()
    {
        //exit
        if (Input.GetKeyDown("escape")) {
            Application.LoadLevel("menu");
        }

        // Same factor as the speed needle: speed 2.5 records 100.
        if (topSpeed < speed * 40) {
            topSpeed = (int)(speed*40);
        }

        if (ingame) {
            // While laps remain, the clock is rebuilt from ticksStart: 754,300,000 ticks is 7543
            // hundredths, shown "01:15:43".
            if (lapActual <= lapFull) {
                ticks = System.DateTime.Now.Ticks - ticksStart;
                // Calculating race time

                raceFullMil = (int)(ticks / 100000);
                raceMil = raceFullMil % 100;
                raceSec = raceFullMil / 100 % 60;
                raceMin = raceFullMil / 6000;

                formattedTime = string.Format("{0:D2}:{1:D2}:{2:00}", raceMin, raceSec, raceMil);
            }

            else {
                GameOver();
            }
        }

        else {
            // The lights step through semaTx[0] to [3] at 1, 2, 3 and 4 seconds after load. Past 4
            // seconds the race starts and ticksStart is reset, after which this branch no longer
            // runs because ingame is true.
            if (Time.timeSinceLevelLoad > 1 && Time.timeSinceLevelLoad < 5) {
                sema.renderer.material.SetTexture("_MainTex", semaTx[0]);
                if (Time.timeSinceLevelLoad > 2) {
                    sema.renderer.material.SetTexture("_MainTex", semaTx[1]);
                    if (Time.timeSinceLevelLoad > 3) {
                        sema.renderer.material.SetTexture("_MainTex", semaTx[2]);
                        if (Time.timeSinceLevelLoad > 4) {
                            sema.renderer.material.SetTexture("_MainTex", semaTx[3]);
                            ticksStart = System.DateTime.Now.Ticks;
                            ingame = true;
                        }
                    }
                }
            }
        }

        // Either gauge below 0.1 drops speed, steering and drag to their level-1 values until it
        // is refilled.
        if (fuel < 0.1f | tyre < 0.1f) {
            if (fuel< 0.1f)
            {
                if (!fuelDepleted.renderer.enabled)
                {
                    // this.enabled is true whenever Update runs, so this turns the warning sprite
                    // on.
                    fuelDepleted.renderer.enabled = (this.enabled);
                }
                // Red tint whose alpha pulses with |sin(5t)|, one pulse about every 0.63 s.
                fuelDepleted.renderer.material.SetColor("_TintColor", new Vector4(1.0f, 0.0f, 0.0f, 1.0f) * (Mathf.Abs(Mathf.Sin(Time.time * 5))));
            }

            if (tyre < 0.1f)
            {
                if (!tyreDepleted.renderer.enabled)
                {
                    tyreDepleted.renderer.enabled = (this.enabled);
                }

                tyreDepleted.renderer.material.SetColor("_TintColor", new Vector4(1.0f, 0.0f, 0.0f, 1.0f) * (Mathf.Abs(Mathf.Sin(Time.time * 5))));
            }
            carSpeed = 1 + 0.075f*1;
            turnSpeed = 0.4f + 0.1f*1;
            brakes = 1f + 0.05f * 1 + 0.05f * 1;
        }

        else {
            carSpeed = 1f + 0.075f * carSpeedLevel;
            turnSpeed = 0.4f + 0.1f * carTurnLevel;
            brakes = 1f + 0.05f * carBrakesLevel + 0.05f * carSpeedLevel; 
        }
        // Drag is applied every frame, so it follows the level or penalty values chosen above.
        car.rigidbody2D.drag = brakes;

        // Turn level 1 gives turnSpeed 0.5 and a step of 0.05 + 0.125 = 0.175 per physics step.
        tyreDecreaseStep = tyreDecreaseStepDef + turnSpeed/4;

    }

    /// <summary>
    /// Runs steering, thrust, pickup timers and gauges at the physics rate; the camera, speed and
    /// needles update even before the race starts.
    /// </summary>
    void FixedUpdate()
    {
        if (ingame) {
            if(trackID == 0){
                // The practice marker pulses between 1 and 2 times scale.
                tracker.transform.localScale = new Vector3(2,2,2) * (Mathf.Abs(Mathf.Sin(Time.time * 3)) / 2 + 0.5f);
            }

            // Each timer counts down once per step during the race, then spawns only when no
            // pickup of that kind exists.
            if(collectableFuelGenTime>0){
                collectableFuelGenTime--;
            }else{
                if(!collectableFuel){
                    FuelGen(true);
                }
            }

            if(collectableTyreGenTime>0){
                collectableTyreGenTime--;
            }else{
                if(!collectableTyre){
                    FuelGen(false);
                }
            }

            // Mouse input is read first and touches after, so with several touches the last one
            // listed sets the target.
            nyom = false;
            if (Input.GetMouseButton(0)){
                nyom = true;
                mousex = Input.mousePosition.x;
                mousey = Input.mousePosition.y;
                // The point is taken 10 units from the camera, which is held at z = -10 at the end
                // of this method.
                mouseposition = Camera.main.ScreenToWorldPoint(new Vector3(mousex,mousey,10.0f));
            }

            if (Input.touchCount > 0){
                foreach (Touch touch in Input.touches){
                    nyom = true;
                    mousex = touch.position.x;
                    mousey = touch.position.y;
                    mouseposition = Camera.main.ScreenToWorldPoint(new Vector3(mousex, mousey, 10.0f));
                }
            }

            if(nyom == true){
                // Engine pitch rises with speed: speed 2 gives 0.95.
                aSource.pitch = 0.45f + (speed/4);
                aSource.clip = audios[2];
                if (!aSource.isPlaying) aSource.Play();
                tapped = true;
                tracker.transform.position = mouseposition;
                // Thrust along the car's up axis, 5 * carSpeed when aimed straight at the target
                // and half that at 90 degrees off; angleCheck here is from the previous step, as
                // it is recomputed below.
                car.rigidbody2D.AddForce(car.transform.up * (5.0f - 5 * angleCheck / 180) * carSpeed);

                if (fuel > 0) {
                    // Fuel only burns while input is held and can end slightly below 0.
                    fuel = fuel - speed * fuelDecreaseStep;
                }
            }else{
                aSource.pitch = 1;
                aSource.clip = audios[3];
                if (!aSource.isPlaying) aSource.Play();
            }

            // Vector3.Angle gives 0 to 180, so the sign is restored below from whether the target
            // is above or below the car.
            angle = Vector3.Angle(tracker.transform.position - car.transform.position, Vector3.right) + 180;

            if (tracker.transform.position.y < car.transform.position.y){
                angle = -angle;
            }

            // DeltaAngle wraps the difference into -180..180, so its absolute value is the
            // shortest turn needed.
            angleCheck = Mathf.Abs(Mathf.DeltaAngle(car.transform.eulerAngles.z, angle - 90));
            
            if (angleCheck > 30 && tyre > 0) {
                tyre = tyre - tyreDecreaseStep;
            }

            //a target positiola es kurrens pos. teljesen másképp kezeöli, min mouseControl mobilra

            car.transform.eulerAngles = new Vector3(0,0,Mathf.LerpAngle(car.transform.eulerAngles.z, angle - 90, Time.deltaTime * 3 * turnSpeed));
        }

        // The camera follows the car at z = -10 every step, including the countdown.
        Camera.main.transform.position = new Vector3(car.transform.position.x, car.transform.position.y, -10.0f);

        speed = car.rigidbody2D.velocity.magnitude;
        speedIndicator.transform.eulerAngles = new Vector3(0, 0, speed*-40 + 50); // 50 - forgáskps (kiinduló pont. -40 a keretben marad), -20 pedig pont a 180 fok // 7: 230
        // Full gauge gives 100 * -2.65 + 40 = -225 degrees, empty gives 40; the tyre needle uses
        // the same scale.
        fuelIndicator.transform.eulerAngles = new Vector3(0, 0, fuel* 100 / fuelMax *-2.65f + 40);
        tyreIndicator.transform.eulerAngles = new Vector3(0, 0, tyre* 100 / tyreMax *-2.65f + 40);
    }

    /// <summary>
    /// Immediate-mode GUI, run several times per frame; styles are rebuilt on each call, so colours
    /// set on warningStyle do not carry into the next call.
    /// </summary>
    void OnGUI()
    {
        GUI.skin = gsk; // default GUISkin
        GUIStyle warningStyle = new GUIStyle();
        customButton = new GUIStyle("button");

        warningStyle.fontSize = (int)(sH * 0.04f);

        sW = Screen.width; //nézzük meg mekkaora a képernyő szél
        sH = Screen.height; //nézzük meg mekkaora a képernyő szél

        // End panel. For practice, formattedTime holds the final total, because Update stops
        // refreshing it once the laps are done.
        if (gameIsOver) {
            GUI.Box(new Rect((sW / 6), (sH / 4), (sW / 6 * 4), (sH / 2)), string.Empty);
            warningStyle.fontSize = (int)(sH * 0.03f);
            warningStyle.alignment = TextAnchor.UpperCenter;
            if (unlock > 0) {
                if (trackID == 0) {
                    GUI.Label(new Rect(((sW / 6)), (sH / 32 * 9), (sW / 6 * 4), (sH / 2)), "Practice Finished!\n\nTime:" + formattedTime + "\n\nRace track unlocked!", warningStyle);
                } else {
                    // Both 101 and 102 reach the "New track unlocked!" text; only 1 means a
                    // colour.
                    if (unlock == 1) {
                        GUI.Label(new Rect((sW / 6), (sH / 32 * 9), (sW / 6 * 4), (sH / 2)), "Race Finished!" + "\nRace Time:" + formattedTime + "\nLevel Time: " + formattedTimeLimit + "\nYour best Time: " + formattedTimeBest + "\nNew car unlocked!", warningStyle);
                    }
                    else {
                        GUI.Label(new Rect((sW / 6), (sH / 32 * 9), (sW / 6 * 4), (sH / 2)), "Race Finished!" + "\nRace Time:" + formattedTime + "\nLevel Time: " + formattedTimeLimit + "\nYour best Time: " + formattedTimeBest + "\nNew track unlocked!", warningStyle);
                    }
                }
            }
            else {
                if (trackID == 0) {
                    GUI.Label(new Rect(((sW / 6)), (sH / 32 * 9), (sW / 6 * 4), (sH / 2)), "Practice Finished!\n\nTime:" + formattedTime, warningStyle);
                }
                else {
                    // creditValue already includes any tripling done in GameOver.
                    GUI.Label(new Rect((sW / 6), (sH / 32 * 9), (sW / 6 * 4), (sH / 2)), "Race Finished!" + "\nRace Time:" + formattedTime + "\nLevel Time: " + formattedTimeLimit + "\nYour best Time: " + formattedTimeBest + "\nWon " + creditValue.ToString() + " credits!", warningStyle);
                }
            }

            customButton.fontSize = (int)(sH * 0.04f);
            // Reloading the scene runs Awake and Start again, which re-read everything saved in
            // GameOver.
            if (GUI.Button(new Rect(sW / 4, (sH / 32 * 15), (sW / 2), (sH / 32 * 2)), "Restart", customButton)) {
                Application.LoadLevel("ingame");
            }

            if (GUI.Button(new Rect(sW / 4, (sH / 32 * 18), (sW / 2), (sH / 32 * 2)), "Menu", customButton)) {
                Application.LoadLevel("menu");
            }

            if (trackID > 0) {
                if (GUI.Button(new Rect(sW / 4, (sH / 32 * 21), (sW / 2), (sH / 32 * 2)), "Leaderboard", customButton)) {
                    // GameCenter componens leaderboard egyedi szekvenciajának betőltése
                    Social.ShowLeaderboardUI();
                }
            }
        }

        // Hint texts fade in and out with |sin(3t)|; the colour is reset to opaque before the HUD
        // is drawn.
        GUI.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Abs(Mathf.Sin(Time.time * 3)));

        // Practice hints show only while no track is unlocked and the race is running.
        if (ingame && trackMaxUnlocked == 0) {
            warningStyle.alignment = TextAnchor.MiddleRight;
            if (trackID == 0 && !tapped) {
                GUI.Label(new Rect((sW / 2), sH / 2, (sW / 3), (sH / 5)), "TAP\nbehind the car\nto control", warningStyle);
            }
            
            warningStyle.alignment = TextAnchor.UpperRight;
            if (trackID == 0 && tapped && lapActual < 2) {
                GUI.Label(new Rect(0, (sH / 16), sW, sH), "Complete\n3 laps", warningStyle);
            }

            warningStyle.alignment = TextAnchor.LowerCenter;
            if (trackID == 0 && tapped && lapActual > 1) {
                GUI.Label(new Rect(0, (sH / 16 * 10), sW, sH / 16), "The FUEL and TYRE\nenables the Upgrade bonus", warningStyle);
            }
        }


        

        GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        GUI.Box(new Rect(0, 0, (sW / 3), ((sH / 32) * 1.5f)), string.Empty);
        GUI.Box(new Rect((sW / 3 * 2), 0, (sW / 3), ((sH / 32) * 1.5f)), string.Empty);

        warningStyle.fontSize = (int)(sH * 0.03f);
       
        warningStyle.alignment = TextAnchor.MiddleLeft;
        GUI.Label(new Rect((0 + sW / 32), 0, (sW / 3), ((sH / 32) * 1.5f)), formattedTime, warningStyle);

        // lapActual 2 is the first moment a full lap time exists, and two full laps are needed for
        // a difference.
        if (lapActual>1) {
            GUI.Label(new Rect((0 + sW / 32), ((sH / 32) * 1.8f), (sW / 3), ((sH / 32) * 1.5f)), "Lap time:\n" + formattedLapTime, warningStyle);

            if (lapActual>2){
                // A faster lap shows "+" in green, a slower or equal one "-" in red.
                if(lapTime<lapTimeOld){
                    warningStyle.normal.textColor = Color.green;
                    GUI.Label(new Rect((0 + sW / 32), ((sH / 32) * 3.5f), (sW / 3), ((sH / 32) * 1.5f)), "+" + formattedLapTimeDiff, warningStyle);
                }else{
                    warningStyle.normal.textColor = Color.red;
                    GUI.Label(new Rect((0 + sW / 32), ((sH / 32) * 3.5f), (sW / 3), ((sH / 32) * 1.5f)), "-" + formattedLapTimeDiff, warningStyle);
                }
            }
        } 

        // Text colour is set back to black so the lap counter is not drawn in the last diff
        // colour.
        warningStyle.normal.textColor=Color.black;
        warningStyle.alignment = TextAnchor.MiddleRight;
        // After the finish lapActual is lapFull + 1, so the counter is held at "lapFull/lapFull".
        if (lapActual > lapFull) {
            GUI.Label(new Rect((sW / 3 * 2 - sW / 32), 0, (sW / 3), ((sH / 32) * 1.5f)), "LAP " + lapFull.ToString() + "/" + lapFull.ToString(), warningStyle);
        } else {
            GUI.Label(new Rect((sW / 3 * 2 - sW / 32), 0, (sW / 3), ((sH / 32) * 1.5f)), "LAP " + lapActual.ToString() + "/" + lapFull.ToString(), warningStyle);
        }

        customButton.fontSize = (int)(sH*0.03f);
        if (GUI.Button(new Rect(sW/2.6f, 0, sW/4.4f, (sH/32*2)), "Menu", customButton)) {
            Application.LoadLevel("menu");
        }
    }
}
