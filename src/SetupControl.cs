/*
 * Runs a settings menu: Awake finds the general, video and audio panels, loads stored preferences
 * through LoadConfig and hides itself until Open is called. UI callbacks then change audio,
 * interface, post-processing and quality settings live, and most of them call ShowData to rewrite
 * every label, slider and toggle from the current state. Close writes part of that state to
 * PlayerPrefs; antialiasing, projectile lights and video quality are instead written the moment
 * they change. menuMode 2 is the only mode that looks up the player ship and player UI, and in
 * mode 1 SFX volume stays at zero except while this menu is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;

public class SetupControl : MonoBehaviour {
  /// <summary>
  /// Fractions shown as percentages by ShowData, so 0.7 is displayed as "70%".
  /// </summary>
  public static float musicVolume;
  public static float sfxVolume;
  public static float uiTransparency;

  public static float uiScale = 1.0f;
  public static float nameLabelScale = 1.0f;
  /// <summary>
  /// Starts with an empty delegate so raising the event with no subscribers does not throw a
  /// NullReferenceException.
  /// </summary>
  public static event Action OnUpdateNameLabel = delegate {};

  /// <summary>
  /// Read in Awake before LoadConfig runs, so it must already be assigned when the object wakes.
  /// </summary>
  public PostProcessingProfile ppp;

  GameObject menuPanel;
  MenuControl menuControl;
  SpaceShip playerSS;

  Dropdown langDropdown;
  Dropdown resDropdown;

  PlayerUIControl puc;

  /// <summary>
  /// Read from ppp in Awake; each change edits these and then assigns them back to ppp.
  /// </summary>
  BloomModel.Settings bloomSettings;
  AntialiasingModel.Settings antialiasingSettings;

  Transform generalPanel, videoPanel, audioPanel;

  List<Resolution> resolutions;

  /// <summary>
  /// Stays false until Start has filled resolutions. SetResolution and SetGraphicsQuality return
  /// early until then, so they never index an empty list, and dropdown changes made inside Start
  /// are ignored.
  /// </summary>
  bool ready;
  CameraControl cameraControl;

  /// <summary>
  /// Finds children and scene objects by name and tag, so renaming any of them breaks this lookup.
  /// It deactivates itself at the end, which means Start only runs the first time Open activates
  /// the object.
  /// </summary>
  void Awake() {
    menuPanel = transform.parent.Find("Panel").gameObject;
    menuControl = transform.parent.GetComponent<MenuControl>();

    generalPanel = transform.Find("GeneralPanel");
    videoPanel = transform.Find("VideoPanel");
    audioPanel = transform.Find("AudioPanel");

    langDropdown = generalPanel.Find("Dropdown").GetComponent<Dropdown>();

    antialiasingSettings = ppp.antialiasing.settings;
    bloomSettings = ppp.bloom.settings;

    // playerSS and puc are only looked up in menu mode 2. LoadConfig relies on this, and the other
    // setters null-check them.
    if (menuControl.menuMode == 2) {
      playerSS = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
      puc = GameObject.FindGameObjectWithTag("PlayerUI").GetComponent<PlayerUIControl>();
    }

    resDropdown = videoPanel.Find("ResolutionDropdown").GetComponent<Dropdown>();

    cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>();

    LoadConfig();
    gameObject.SetActive(false);
  }

  void Start() {
    // Screen.resolutions can list the same size several times at different refresh rates, so the
    // list keeps the first entry for each width and height. For example, 1920x1080 at 60 Hz and at
    // 144 Hz become one option.
    Resolution[] allResolutions = Screen.resolutions;

    //load the supported resolutions
    resolutions = new List<Resolution>();
    bool already;
    for (int i = 0; i < allResolutions.Length; i++) {
      // The flag is true when the size is not yet in the list.
      already = true;
      for (int j = 0; j < resolutions.Count; j++) {
        if (allResolutions[i].width == resolutions[j].width &&
            allResolutions[i].height == resolutions[j].height) {
          already = false;
        }
      }
      if (already) {
        resolutions.Add(allResolutions[i]);
      }
    }

    // Falls back to the first option when no entry matches the current screen size.
    int resIndex = 0;

    List<string> options = new List<string>();

    resDropdown.ClearOptions();
    for (int i = 0; i < resolutions.Count; i++) {
      string option = resolutions[i].width + " x " + resolutions[i].height;
      options.Add(option);

      if (resolutions[i].width == Screen.currentResolution.width) {
        if (resolutions[i].height == Screen.currentResolution.height) {
          resIndex = i;
        }
      }
    }
    resDropdown.AddOptions(options);
    resDropdown.value = resIndex;
    resDropdown.RefreshShownValue();

    ready = true;
  }

  /// <summary>
  /// Static entry point so code without an instance can make name labels refresh.
  /// </summary>
  public static void UpdateNameLabels() {
    OnUpdateNameLabel();
  }

  //---AUDIO---
  public void SetMusicVolume(float volume) {
    musicVolume = volume;
    Music.ChangeVolume(volume);
    ShowData();
  }
  public void SetSFXVolume(float volume) {
    sfxVolume = volume;
    SoundSys.SetSFXVolume(volume);

    // Null outside menu mode 2, where no player ship is looked up.
    if (playerSS != null) {
      playerSS.AdjustSounds();
    }
    ShowData();
  }
  public void SetAlarmSounds(bool mode) {
    GameOptions.SetAlarmSound(mode);
    ShowData();
  }
  public void SetSafeMusic(bool mode) {
    GameOptions.SetSafeMusic(mode);
    ShowData();
  }

  //---GENERAL---
  public void SetUIAlpha(float transparency) {
    uiTransparency = transparency;
    // The cast uses UnityEngine.Object's bool conversion, which is false for both null and
    // destroyed objects.
    if ((bool)puc) {
      puc.SetUIAlpha(uiTransparency);
    }

    if ((bool)FleetControl.instance) {
      FleetControl.instance.SetBGTransparency(transparency);
    }

    ShowData();
  }

  public void SetUIScale(float scale) {
    // The stored value is limited to 0.5–1.2, so 1.5 is saved as 1.2.
    uiScale = Mathf.Clamp(scale, 0.5f, 1.2f);
    if ((bool)puc) {
      puc.SetUIScale(scale);
    }

    if ((bool)FleetControl.instance) {
      FleetControl.instance.SetUIScale(scale);
    }

    ShowData();
  }

  public void SetNameLabelScale(float scale) {
    // Limited to 0.5–1.5. Subscribers to the event then re-read nameLabelScale.
    nameLabelScale = Mathf.Clamp(scale, 0.5f, 1.5f);
    ShowData();
    OnUpdateNameLabel();
  }

  //---VIDEO---
  public void SetResolution(int resolutionIndex) {
    if (!ready) {
      return;
    }

    Resolution resolution = resolutions[resolutionIndex];
    // Keeps the current fullscreen flag. The resolution change is not applied immediately, so the
    // background adjustment is deferred by 0.1 s.
    Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    PlayClickSound();
    // Invoke looks the method up by its string name, so renaming CallAdjustBackgroundToResolution
    // silently breaks this call.
    Invoke("CallAdjustBackgroundToResolution", 0.1f);
  }
  void CallAdjustBackgroundToResolution() {
    cameraControl.AdjustBackgroundToResolution();
  }

  public void SetGraphicsQuality(int index) {
    if (!ready) {
      return;
    }
    QualitySettings.SetQualityLevel(index);
    // Saved immediately; LoadConfig reads this key, with a default of 4.
    PlayerPrefs.SetInt("VideoQuality", index);
    PlayClickSound();
  }
  public void SetFullscreen(bool isFullscreen) {
    Screen.fullScreen = isFullscreen;
    PlayClickSound();
    Invoke("CallAdjustBackgroundToResolution", 0.1f);
  }
  public void SetAntialiasing(bool antialiasing) {
    // The "antialiasing" key is encoded as 0 for off, 1 for FXAA and 2 for TAA. Turning
    // antialiasing on always resets it to FXAA (1).
    if (antialiasing) {
      PlayerPrefs.SetInt("antialiasing", 1);
      antialiasingSettings.method = AntialiasingModel.Method.Fxaa;
      ppp.antialiasing.settings = antialiasingSettings;
    } else {
      PlayerPrefs.SetInt("antialiasing", 0);
    }

    ppp.antialiasing.enabled = antialiasing;
    PlayClickSound();
  }
  public void SetAntialiasingMethod(int method) {
    Debug.Log("Foi");

    // method 0 stores 1 (FXAA) and method 1 stores 2 (TAA). This does not change
    // ppp.antialiasing.enabled.
    PlayerPrefs.SetInt("antialiasing", 1 + method);
    if (method == 0) {
      antialiasingSettings.method = AntialiasingModel.Method.Fxaa;
    } else {
      antialiasingSettings.method = AntialiasingModel.Method.Taa;
    }
    ppp.antialiasing.settings = antialiasingSettings;
    PlayClickSound();
  }
  public void SetProjectileLights(bool projectileLights) {
    GameManager.AdjustProjectileLights(projectileLights);

    if (projectileLights) {
      PlayerPrefs.SetInt("projectileLights", 1);
    } else {
      PlayerPrefs.SetInt("projectileLights", 0);
    }
    PlayClickSound();
  }
  public void SetBloom(float newIntensity) {
    // Not limited here, but SaveConfig stores the value as a truncated percentage and LoadConfig
    // limits it to 0.15–0.75. For example, 0.456 is saved as 45 and reloaded as 0.45.
    bloomSettings.bloom.intensity = newIntensity;
    ppp.bloom.settings = bloomSettings;
    ShowData();
  }
  public void SetTargetFramerate(float newFramerate) {
    // The cast truncates, so a slider value of 59.9 becomes 59.
    Application.targetFrameRate = (int)newFramerate;
    ShowData();
  }

  //---MISC---
  public void SetTutorialMode(bool mode) {
    PChar.Char.showTutorial = mode;
    PlayClickSound();
  }
  public void SetFloatingNumbersMode(bool mode) {
    GameOptions.SetFloatingNumbers(mode);
    PlayClickSound();
  }
  public void SetRunInBackground(bool mode) {
    Application.runInBackground = mode;
    PlayClickSound();
    ShowData();
  }
  public void SetVSyncMode(bool mode) {
    // Not saved here; SaveConfig writes vSyncCount to the "VSync" key.
    if (mode) {
      QualitySettings.vSyncCount = 1;
    } else {
      QualitySettings.vSyncCount = 0;
    }
  }
  public void SetAutoSaveMode(bool mode) {
    GameOptions.SetAutoSave(mode);
    PlayClickSound();
    if (!mode) {
      menuControl.DeleteAutoSaveGame();
    }
  }
  public void SetAutoSaveTime(string str) {
    int time;
    // When parsing fails, time stays 0.
    _ = int.TryParse(str, out time);
    GameOptions.SetAutoSaveTime(time);
    PlayClickSound();
    // For values below 1, the field is rewritten from GameOptions.AutoSaveTime(), so it shows
    // whatever GameOptions kept.
    if (time < 1) {
      ShowData();
    }
    // Undoes the keyboard block set by EnterInputLabel when editing the field ends.
    ExitInputLabel();
  }
  public void EnterInputLabel() {
    PlayerControl.inst.blockKeyboard = true;
  }
  public void ExitInputLabel() {
    PlayerControl.inst.blockKeyboard = false;
  }
  public void SetFriendlyFireMode(bool mode) {
    GameOptions.SetFriendlyFire(mode);
    PlayClickSound();
  }
  public void SetColorblindMode(bool mode) {
    GameOptions.SetColorblind(mode);
    PlayClickSound();
  }
  public void SetScreenFade(bool mode) {
    GameOptions.SetScreenFade(mode);
    PlayClickSound();
  }
  public void SetShowFriendlyNames(bool mode) {
    GameOptions.SetShowFriendlyNames(mode);
    // Raised directly so name labels re-read the new visibility options.
    OnUpdateNameLabel();
  }
  public void SetShowNeutralNames(bool mode) {
    GameOptions.SetShowNeutralNames(mode);
    OnUpdateNameLabel();
  }
  public void SetShowHostileNames(bool mode) {
    GameOptions.SetShowHostileNames(mode);
    OnUpdateNameLabel();
  }
  //language
  public void SetLanguageTo(int languageID) {
    PlayClickSound();
    Lang.SetLanguageTo(languageID);
    ShowData();
  }

  public void PlayClickSound() {
    SoundSys.PlaySound(SoundSys.Sound.Click, false);
  }

  public void OpenControls() {
    menuControl.OpenControlBinding();
  }

  /// <summary>
  /// Pushes the current state into every control, looked up by child name. It runs after each
  /// setter and before opening, so the labels match the stored values.
  /// </summary>
  void ShowData() {
    //audio panel
    audioPanel.Find("MusicVolume").GetComponent<Text>().text = Lang.Get(0,9) + ": <b>" + (musicVolume * 100).ToString("0") + "%</b>";
    audioPanel.Find("MusicSlider").GetComponent<Slider>().value = musicVolume;

    audioPanel.Find("SFXVolume").GetComponent<Text>().text = Lang.Get(0,10) + ": <b>" + (sfxVolume * 100).ToString("0") + "%</b>";
    audioPanel.Find("SFXSlider").GetComponent<Slider>().value = sfxVolume;

    audioPanel.Find("AlarmSounds").GetComponent<Toggle>().isOn = GameOptions.GetAlarmSound();
    audioPanel.Find("SafeMusic").GetComponent<Toggle>().isOn = GameOptions.safeMusic;

    //video panel
    videoPanel.Find("GraphicsDropdown").GetComponent<Dropdown>().value = QualitySettings.GetQualityLevel();
    videoPanel.Find("Fullscreen").GetComponent<Toggle>().isOn = Screen.fullScreen;

    int antialiasing = PlayerPrefs.GetInt("antialiasing", 1);
    // The toggle only shows on/off; both 1 (FXAA) and 2 (TAA) appear as on.
    videoPanel.Find("Antialiasing").GetComponent<Toggle>().isOn = antialiasing > 0;
    videoPanel.Find("ProjectileLights").GetComponent<Toggle>().isOn = PlayerPrefs.GetInt("projectileLights", 1) == 1;

    videoPanel.Find("VSyncMode").GetComponent<Toggle>().isOn = QualitySettings.vSyncCount == 1;

    float bloomIntensity = bloomSettings.bloom.intensity * 100f;
    videoPanel.Find("Bloom").GetComponent<Text>().text = "Bloom: <b>" + bloomIntensity.ToString("0") + "%</b>";
    videoPanel.Find("BloomSlider").GetComponent<Slider>().value = bloomSettings.bloom.intensity;

    videoPanel.Find("TargetFPS").GetComponent<Text>().text = Lang.Get(5,258,"<b>" + (Application.targetFrameRate) + "</b>");
    videoPanel.Find("TargetFPSSlider").GetComponent<Slider>().value = Application.targetFrameRate;

    videoPanel.Find("ScreenFade").GetComponent<Toggle>().isOn = GameOptions.screenFade;

    //general panel
    generalPanel.Find("UIAlpha").GetComponent<Text>().text = Lang.Get(0, 274) + ": <b>" + (uiTransparency * 100).ToString("0") + "%</b>";
    generalPanel.Find("UIAlphaSlider").GetComponent<Slider>().value = uiTransparency;

    generalPanel.Find("UIScale").GetComponent<Text>().text = Lang.Get(0, 412) + ": <b>" + (uiScale * 100).ToString("0") + "%</b>";
    generalPanel.Find("UIScaleSlider").GetComponent<Slider>().value = uiScale;

    generalPanel.Find("NameLabelScale").GetComponent<Text>().text = Lang.Get(0, 413) + ": <b>" + (nameLabelScale * 100).ToString("0") + "%</b>";
    generalPanel.Find("NameLabelScaleSlider").GetComponent<Slider>().value = nameLabelScale;

    // PChar.Char is only read in menu mode 2.
    if (menuControl.menuMode == 2) {
      generalPanel.Find("TutorialMode").GetComponent<Toggle>().isOn = PChar.Char.showTutorial;
    }
    generalPanel.Find("FloatingNumbersMode").GetComponent<Toggle>().isOn = GameOptions.GetFloatingNumbers();
    generalPanel.Find("RunInBackgroundMode").GetComponent<Toggle>().isOn = Application.runInBackground;
    generalPanel.Find("AutoSaveMode").GetComponent<Toggle>().isOn = GameOptions.AutoSave();
    generalPanel.Find("AutoSaveMode").Find("AutoSaveTime").GetComponent<InputField>().text = GameOptions.AutoSaveTime().ToString("0");
    
    generalPanel.Find("FriendlyFireMode").GetComponent<Toggle>().isOn = GameOptions.friendlyFire == 1;
    generalPanel.Find("ColorblindMode").GetComponent<Toggle>().isOn = GameOptions.colorblindMode;
    generalPanel.Find("ShowFriendly").GetComponent<Toggle>().isOn = GameOptions.ShowShipName(0);
    generalPanel.Find("ShowNeutral").GetComponent<Toggle>().isOn = GameOptions.ShowShipName(1);
    generalPanel.Find("ShowHostile").GetComponent<Toggle>().isOn = GameOptions.ShowShipName(2);

    //language
    langDropdown.value = Lang.current;
  }

  public void LoadConfig() {
    // Defaults used when no key is stored: music 0.7, SFX 1, quality level 4, vSync 1, bloom 30%,
    // antialiasing FXAA, 120 fps, run in background off, UI transparency 0, and both scales 1.
    musicVolume = PlayerPrefs.GetFloat("musicVolume", 0.7f);
    sfxVolume = PlayerPrefs.GetFloat("sfxVolume", 1f);
    Music.ChangeVolume(musicVolume);

    int videoQuality = PlayerPrefs.GetInt("VideoQuality", 4);
    // Changes the quality level only when it differs from the stored one.
    if (QualitySettings.GetQualityLevel() != videoQuality) {
      QualitySettings.SetQualityLevel(videoQuality);
    }
    QualitySettings.vSyncCount = PlayerPrefs.GetInt("VSync", 1);

    // The stored integer is a percentage. A stored 10 becomes 0.10, is raised to 0.15 and is saved
    // back as 15, so the stored key stays inside 15–75.
    bloomSettings.bloom.intensity = (PlayerPrefs.GetInt("bloom", 30) / 100f);
    if (bloomSettings.bloom.intensity < 0.15f) {
      bloomSettings.bloom.intensity = 0.15f;
      PlayerPrefs.SetInt("bloom", 15);
    }
    if (bloomSettings.bloom.intensity > 0.75f) {
      bloomSettings.bloom.intensity = 0.75f;
      PlayerPrefs.SetInt("bloom", 75);
    }
    // These bloom parameters are not user settings and are reset on every load.
    bloomSettings.bloom.threshold = 0.7f;
    bloomSettings.bloom.softKnee = 0f;
    bloomSettings.bloom.radius = 4.5f;
    bloomSettings.bloom.antiFlicker = true;
    ppp.bloom.settings = bloomSettings;

    int antialiasing = PlayerPrefs.GetInt("antialiasing", 1);
    ppp.antialiasing.enabled = antialiasing > 0;
    // Values above 1 select TAA; 0 and 1 select FXAA, with 0 also disabling antialiasing.
    antialiasingSettings.method = antialiasing > 1 ? AntialiasingModel.Method.Taa : AntialiasingModel.Method.Fxaa;
    ppp.antialiasing.settings = antialiasingSettings;

    GameManager.AdjustProjectileLights(PlayerPrefs.GetInt("projectileLights", 1) == 1);

    Application.targetFrameRate = PlayerPrefs.GetInt("targetFramerate", 120);
    Application.runInBackground = PlayerPrefs.GetInt("RunInBackground", 0) == 1;

    uiTransparency = PlayerPrefs.GetFloat("uiTransparency", 0f);
    uiScale = PlayerPrefs.GetFloat("uiScale", 1f);
    nameLabelScale = PlayerPrefs.GetFloat("nameLabelScale", 1f);

    GameManager.timeBetweenAutoSave = GameOptions.AutoSaveTimeInSeconds();

    // Needs playerSS and puc from Awake. In the other modes SFX is muted, and Open in mode 1
    // restores it.
    if (menuControl.menuMode == 2) {
      SoundSys.SetSFXVolume(sfxVolume);
      playerSS.AdjustSounds();

      puc.SetUIAlpha(uiTransparency);
      puc.SetUIScale(uiScale);
    } else {
      SoundSys.SetSFXVolume(0f);
    }
  }
  /// <summary>
  /// Writes only these keys. Settings whose setters persist them, or pass them to GameOptions, are
  /// not saved here.
  /// </summary>
  private void SaveConfig() {
    PlayerPrefs.SetFloat("musicVolume", musicVolume);
    PlayerPrefs.SetFloat("sfxVolume", sfxVolume);
    PlayerPrefs.SetInt("VSync", QualitySettings.vSyncCount);
    // Truncates, so 0.456 is saved as 45.
    PlayerPrefs.SetInt("bloom", (int)(bloomSettings.bloom.intensity * 100));
    PlayerPrefs.SetInt("targetFramerate", Application.targetFrameRate);
    PlayerPrefs.SetFloat("uiTransparency", uiTransparency);
    PlayerPrefs.SetFloat("uiScale", uiScale);
    PlayerPrefs.SetFloat("nameLabelScale", nameLabelScale);
    PlayerPrefs.SetInt("RunInBackground", Application.runInBackground ? 1 : 0);
  }

  public void Open() {
    // Fills the controls before activation. The first activation also runs Start and builds the
    // resolution list.
    ShowData();
    gameObject.SetActive(true);

    generalPanel.gameObject.SetActive(true);
    videoPanel.gameObject.SetActive(false);
    audioPanel.gameObject.SetActive(false);

    // In mode 1 the main menu panel is hidden, and sfxVolume is applied so changes are heard while
    // the menu is open.
    if (menuControl.menuMode == 1) {
      menuPanel.SetActive(false);
      SoundSys.SetSFXVolume(sfxVolume);
    }
  }
  public void Close(bool affectMenuPanel = true) {
    // Saves before hiding. Mode 1 then mutes SFX again, matching LoadConfig's zero volume outside
    // mode 2.
    SaveConfig();
    gameObject.SetActive(false);

    if (menuControl.menuMode == 1) {
      SoundSys.SetSFXVolume(0);
    }

    // Passing false leaves the main menu panel hidden.
    if (affectMenuPanel) {
      menuPanel.SetActive(true);
    }
  }
}
