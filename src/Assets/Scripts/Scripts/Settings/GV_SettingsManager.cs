/*
 * Holds user settings for player speed, sequence selection, model scale, movement type, background
 * colour and music volume, stored in PlayerPrefs. Awake fills the fields from the inspector
 * defaults. Initialize, called from elsewhere, waits one second, writes a few fixed preferences,
 * seeds the stored settings with defaults when none exist, reads them back into the fields and
 * applies colour and volume. The setters write straight to PlayerPrefs; only the colour setters
 * also update the fields and apply the result, while volume and model scale are applied directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GV_SettingsManager : MonoBehaviour
{


    [Header("Variable Settings")]
    public int playerSpeed;
    public int sequenceSelection;
    public int modelScale;
    public MovementType movementType;
    public int redRGB;
    public int greenRGB;
    public int blueRGB;
    public Color color;
    public int musicLevel;


    [Header("Default Variable Settings")]
    public MovementType MOVEMENT_TYPE = MovementType.Controller;
    public int DEFAULT_PLAYER_SPEED = 10;
    public int SEQUENCE_SELECTION = 50;
    public int MODEL_SCALE = 1;
    public int RED = 255;
    public int GREEN = 255;
    public int BLUE = 255;
    public Color DEFAULT_COLOR = new Color(255f,255f,255f,1);
    public int MUSIC_LEVEL = 50;

    [Header("Reference Variables")]
    public Material SkyBoxMaterial;
    public AudioSource music;



    // Doesn't load in prefs, needs to happen instantly
    void Awake()
    {
        InitializeDefaultValues();
    }

    // Run Initialize Coroutine with Delay
    public void Initialize()
    {
        StartCoroutine(Initialize_enum(1));
    }

    private void InitializeDefaultValues()
    {
        playerSpeed = DEFAULT_PLAYER_SPEED;
        sequenceSelection = SEQUENCE_SELECTION;
        modelScale = MODEL_SCALE;
        movementType = MOVEMENT_TYPE;
        redRGB = RED;
        greenRGB = GREEN;
        blueRGB = BLUE;
        // Replaced by the 0-to-1 value from getColorRGB when Initialize_enum loads the stored
        // channels.
        color = new Color(RED,GREEN,BLUE,1);
        musicLevel = MUSIC_LEVEL;
    }

    // Wait till models load (there is probably a better way to do this?)
    public IEnumerator Initialize_enum(float delay = 0)
    {
        yield return new WaitForSeconds(delay);


        InitializeSettings();

        // Runs after InitializeSettings, so on first run every key read here has already been
        // seeded.
        loadVariablesFromPrefs();
        setValuesToActions(); // Set all saved settings
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void loadVariablesFromPrefs()
    {
        // GetInt returns 0 for a missing key, which is what a field gets if its key is absent
        // while "Red" exists.
        playerSpeed = PlayerPrefs.GetInt("Player Speed");
        sequenceSelection = PlayerPrefs.GetInt("Sequence Selection");
        modelScale = PlayerPrefs.GetInt("Model Scale");
        redRGB = PlayerPrefs.GetInt("Red");
        greenRGB = PlayerPrefs.GetInt("Green");
        blueRGB = PlayerPrefs.GetInt("Blue");
        musicLevel = PlayerPrefs.GetInt("Music Level");

        color = getColorRGB(redRGB,greenRGB,blueRGB);


        // Stored as the enum's integer, with ViewArea as 0 and Controller as 1.
        movementType = (MovementType)PlayerPrefs.GetInt("Movement Type");
    }


    public void SetPlayerSpeed(int playerSpeed)
    {
        PlayerPrefs.SetInt("Player Speed", playerSpeed);
    }

    public void SetModelScale(int modelScale) {
        PlayerPrefs.SetInt("Model Scale", modelScale);
        GenomeManager.Instance.render.ScaleWorld();
    }

    public void SetSequenceSelection(int sequenceSelection) {
        PlayerPrefs.SetInt("Sequence Selection", sequenceSelection);
    }

    public void SetSoundVolume(int musicLevel) {
        PlayerPrefs.SetInt("Music Level", musicLevel);
        // The level is a percentage: 50 gives a volume of 0.5.
        music.volume = musicLevel/100f;
    }
    

    public void SetMovementType(MovementType  movementType) {
        PlayerPrefs.SetInt("Movement Type", (int)movementType);

    }

    public void SetColorRed(int c) {
        PlayerPrefs.SetInt("Red",c);
        redRGB = c;
        changeColor();
    }

    public void SetColorBlue(int c) {
        PlayerPrefs.SetInt("Blue",c);
        blueRGB = c;
        changeColor();
    }

    public void SetColorGreen(int c) {
        PlayerPrefs.SetInt("Green",c);
        greenRGB = c;
        changeColor();
    }


    private void InitializeSettings() {
        // Written on every Initialize, replacing any stored value for these three keys.
        PlayerPrefs.SetInt("MaxAnnotations",50000);
        PlayerPrefs.SetString("DoubleSidedAnnotation", "true");
        PlayerPrefs.SetFloat("HoverRadius", 1.0f);

        if (!IsPrefsInitialized())
        {
            setPrefsToDefault();
        }
    }

    public void setPrefsToDefault() {
        PlayerPrefs.SetInt("Player Speed", DEFAULT_PLAYER_SPEED);
        PlayerPrefs.SetInt("Sequence Selection", SEQUENCE_SELECTION);
        PlayerPrefs.SetInt("Model Scale", MODEL_SCALE);
        PlayerPrefs.SetInt("Movement Type", (int)MOVEMENT_TYPE);
        PlayerPrefs.SetInt("Red",RED);
        PlayerPrefs.SetInt("Green",GREEN);
        PlayerPrefs.SetInt("Blue",BLUE);
        PlayerPrefs.SetInt("Music Level",MUSIC_LEVEL);
        

    }
    public bool IsPrefsInitialized() {

        // "Red" is the only key checked as the marker that defaults were written.
        if (PlayerPrefs.HasKey("Red")) {
            return true;
        }

        return false;
    }

    public static Color getColorRGB(int red, int green, int blue)
    {
        // Channels run from 0 to 255 and are scaled to Unity's 0 to 1, so 255, 128, 0 gives (1,
        // about 0.502, 0).
        return new Color(red / 255f, green / 255f, blue / 255f, 1f);
    }
    public void SetColor(Color c)
    {
        //alter "Backround Colour" world
        GenomeManager.Instance.Player.playerCam.GetComponent<Camera>().backgroundColor = c;
    }
    
    private void setValuesToActions() {
        // Recomputes the colour from the loaded channels and pushes it to the player camera's
        // background.
        changeColor();
        music.volume = musicLevel/100f;
    }






    private void changeColor()
    {
        // Called after any single channel changes, so the other two stored channels are reused as
        // they are.
        color = getColorRGB(redRGB,greenRGB,blueRGB);
        SetColor(color);
    }
    
    public enum MovementType
    {
        ViewArea,
        Controller
    };



}
