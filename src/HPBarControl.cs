/*
 * Drives a health panel that follows its owner in screen space. Awake caches the child bars and
 * name label, and LateUpdate repositions the panel each frame. The bars are hidden when the owner
 * is more than 300 units from the player, and the panel destroys itself once either is gone. Bars
 * show only after TurnOn(true), because Show does nothing while isOn is false. Damage numbers come
 * as one-shot texts, stacked relative to the previous text, or as per-dealer persistent texts that
 * sum values and expire after about 1.6 seconds without a new hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPBarControl : MonoBehaviour {

    /// <summary>
    /// Screen pixels added to the owner's projected y so the panel sits above it.
    /// </summary>
    [HideInInspector]
    public float verticalSpace = 40;
    public Transform owner;

    /// <summary>
    /// Column cursor for one-shot texts: offsets are cursor times 22 and the cursor cycles 1, -1,
    /// 0, giving x of 22, -22, 0 and then 22 again.
    /// </summary>
    private int floatingTextXPos = 1;

    /// <summary>
    /// Gate set by TurnOn; the distance check in LateUpdate calls Show, which can only re-enable
    /// bars while this is true.
    /// </summary>
    private bool isOn = false;
    private GameObject prevFloatingText;
    private GameObject HPBg;
    private GameObject HPBar;
    private GameObject SPBar;
    private Image SPBarImage;
    private GameObject Player;
    private GameObject panelGO;
    private Camera mainCamera;
    private Text textName;
    private List<PersistFloatingTextBuffer> floatingTextBuffer = new List<PersistFloatingTextBuffer>();
    /// <summary>
    /// Countdown to the next 0.1-second tick that ages the persistent texts.
    /// </summary>
    private float timeCount = 0.1f;

    void Awake() {
        // The event subscription is paired with the removal in OnDestroy.
        if (HPBar == null) {
            Setup();
            SetupControl.OnUpdateNameLabel += UpdateNameLabelScale;
        }
    }

    /// <summary>
    /// Bars are optional children, but Panel and TextName must exist, because their lookups are
    /// dereferenced directly.
    /// </summary>
    void Setup() {
        Player = GameObject.FindGameObjectWithTag("Player");

        panelGO = transform.Find("Panel").gameObject;

        if (panelGO.transform.Find("HPBg")) {
            HPBg = panelGO.transform.Find("HPBg").gameObject;
        }
        if (panelGO.transform.Find("HPBar")) {
            HPBar = panelGO.transform.Find("HPBar").gameObject;
        }
        if (panelGO.transform.Find("SPBar")) {
            SPBar = panelGO.transform.Find("SPBar").gameObject;
            SPBarImage = SPBar.GetComponent<Image>();
        }
        textName = panelGO.transform.Find("TextName").GetComponent<Text>();

        mainCamera = Camera.main;

        textName.transform.localScale = Vector3.one * SetupControl.nameLabelScale;
    }

    void Update() {
        timeCount -= Time.deltaTime;

        // Every 0.1 s each persistent text loses 0.1 from its count; at zero its text object is
        // destroyed and the entry is removed from the list.
        if (timeCount <= 0) {
            for (int i = 0; i < floatingTextBuffer.Count; i++) {
                floatingTextBuffer[i].count -= 0.1f;
                if (floatingTextBuffer[i].count <= 0) {
                    floatingTextBuffer[i].dealer = null;
                    Destroy(floatingTextBuffer[i].floatingText.gameObject);
                    floatingTextBuffer.RemoveAt(i);
                }
            }
            timeCount = 0.1f;
        }
    }


    // # after AI updates ship
    void LateUpdate() {
        // Without an owner or player, the first child is hidden at once and the whole object is
        // destroyed 0.8 s later.
        if ( owner != null && Player != null) {

            // Camera.main is fetched again whenever the cached camera reference is null or
            // destroyed.
            if (mainCamera == null) { mainCamera = Camera.main; }

            PositionBar();

            // optimization
            if (Vector3.Distance(owner.position, Player.transform.position) > 300) {
                // Beyond 300 units the bars are hidden; within range they reappear only if
                // TurnOn(true) was called.
                Hide();
            } else {
                Show();
            }
        }
        else {
            transform.GetChild(0).gameObject.SetActive(false);
            Destroy(gameObject, 0.8f);
        }
    }


    /// <summary>
    /// Handler for SetupControl.OnUpdateNameLabel: it applies the global label scale and rebuilds
    /// the name only while an owner exists.
    /// </summary>
    public void UpdateNameLabelScale() {
        textName.transform.localScale = Vector3.one * SetupControl.nameLabelScale;
        if (owner != null) {
            SetName();
        }
    }

    /// <summary>
    /// With AIControl the label reads the name plus level in brackets, such as "Name [5]", and the
    /// owner's GameObject is renamed to match. Color and visibility follow the relation value, and
    /// a cloaked ship outside the player's fleet hides the whole panel. An owner without AIControl
    /// gets an empty label.
    /// </summary>
    public void SetName() {

        if (textName == null) {
            Setup();
        }

        string newName = "NO NAME";
        textName.color = Color.yellow;

        AIControl ai = owner.GetComponent<AIControl>();
        if (ai) {

            bool isCloaked = ai.GetSS().IsCloaked;
            bool isPlayerFleet = ai.isPlayerFleet;

            newName = ai.Char.Name() + " [" + ai.Char.level + "]";
            owner.transform.name = newName;

            int relation = 0;
            textName.color = ai.GetRelationColor(out relation);

            textName.enabled = GameOptions.ShowShipName(relation);

            if (isCloaked && !isPlayerFleet) {
                HideAll();
            } else {
                ShowAll();
            }
        }
        else {
            newName = "";
        }

        textName.text = newName;
    }

    public void PositionBar () {
        if (mainCamera != null) {
            // Needs a non-null owner; the result is in screen pixels, matching the overlay that
            // this transform is placed in.
            Vector3 position = mainCamera.WorldToScreenPoint (owner.position);
            position.y += verticalSpace;
            transform.position = position;
        }
    }

    /// <summary>
    /// Rank 1 shows a silver star and rank 2 a gold one; any other rank still activates the image,
    /// keeping its current sprite.
    /// </summary>
    public void ShowRank( int rank ) {
        Image img = transform.GetChild(0).Find("ImageRank").GetComponent<Image>();
        if (rank == 1) {
            img.sprite = ObjManager.GetSprite("Sprites/star_silver");
        }
        if (rank == 2) {
            img.sprite = ObjManager.GetSprite("Sprites/star_gold");
        }

        img.gameObject.SetActive(true);
    }

    /// <summary>
    /// Values scale the bars along x, where 1 is full width, so 0.5 draws half. Negative hp is
    /// clamped to 0, and sp at or below 0 hides the SP image rather than scaling it. Both HPBar and
    /// SPBar children are needed here.
    /// </summary>
    public void UpdateBar (float hpValue , float spValue = 0) {

        if (HPBar == null) {
            Setup();
        }

        if (hpValue < 0) {
            hpValue = 0;
        }

        HPBar.transform.localScale = new Vector3 (hpValue, 1, 1);

        if (spValue <= 0) {
            SPBarImage.enabled = false;
        }
        else {
            SPBarImage.enabled = true;
            SPBar.transform.localScale = new Vector3(spValue, 1, 1);
        }
    }

    /// <summary>
    /// Toggles the entire panel, name included, whereas Hide and Show touch only the three bars.
    /// </summary>
    public void HideAll() {
        if (panelGO) {
            panelGO.SetActive(false);
        }
    }

    public void ShowAll() {
        if (panelGO) {
            panelGO.SetActive(true);
        }
    }

    public void Hide() {

        if (HPBg) {
            HPBg.SetActive(false);
        }

        if (HPBar) {
            HPBar.SetActive(false);
        }

        if (SPBar) {
            SPBar.SetActive(false);
        }
    }

    public void Show() {

        if (isOn) {

            if (HPBg) {
                HPBg.SetActive(true);
            }

            if (HPBar) {
                HPBar.SetActive(true);
            }

            if (SPBar) {
                SPBar.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Stores the gate and applies it immediately; later distance checks keep to it.
    /// </summary>
    public void TurnOn(bool condition) {

        isOn = condition;
        if (!condition) {
            Hide();
        }
        else {
            Show();
        }
    }

    /// <summary>
    /// Matches the dealer by reference or creates an entry, instantiating a persistent text under
    /// this panel and offsetting it by 20 per list index, so a third entry gets SetY(40).
    /// </summary>
    PersistFloatingTextBuffer GetPersistTextBuffer(Transform dealer) {

        for (int i = 0; i < floatingTextBuffer.Count; i++) {
            if (floatingTextBuffer[i].dealer == dealer) {
                return floatingTextBuffer[i];
            }
        }

        // create new
        PersistFloatingTextBuffer buffer = new PersistFloatingTextBuffer();
        buffer.dealer = dealer;
        GameObject newFloatingText = (GameObject)Instantiate(ObjManager.GetObj("UI/PersistFloatingText"), transform);
        buffer.floatingText = newFloatingText.GetComponent<PersistFloatingText>();
        floatingTextBuffer.Add(buffer);

        // set Y
        buffer.floatingText.SetY(floatingTextBuffer.IndexOf(buffer) * 20);

        return buffer;
    }

    /// <summary>
    /// Adds the value to the dealer's running text and resets its life to 1.6, so steady hits from
    /// one dealer keep a single text alive.
    /// </summary>
    public void ShowPersistFloatingText(float value, int colorType, Transform dealer, int textSize) {

        if (!GameOptions.GetFloatingNumbers()) {
            return;
        }

        PersistFloatingTextBuffer buffer = GetPersistTextBuffer(dealer);

        buffer.floatingText.AddValor(value, GetTextColor(colorType), textSize);
        buffer.count = 1.6f;
    }

    /// <summary>
    /// Honors the floating-numbers option; only the four-argument overload with forceShow true
    /// bypasses it.
    /// </summary>
    public void ShowFloatingText(string info, int colorType, float displayTime = 0) {
        ShowFloatingText(info, colorType, displayTime, false);
    }

    public void ShowFloatingText(string info, int colorType, float displayTime, bool forceShow) {

        if (!forceShow && !GameOptions.GetFloatingNumbers()) {
            return;
        }

        GameObject obj;
        obj = (GameObject)Instantiate(ObjManager.GetObj("UI/FloatingText"), transform);

        // Zero or negative keeps the prefab's own lifetime.
        if (displayTime > 0) {
            obj.GetComponent<FloatingText>().lifetime = displayTime;
        }

        obj.GetComponent<Text>().color = GetTextColor(colorType);
        obj.GetComponent<Text>().text = info;

        // A new text is positioned from the previous one only while that text's local y is below
        // 15; otherwise it keeps the prefab position. Types 3, 5 and 6 go 14 lower at the same x.
        // Other types go 7 lower, to no less than -100, at the next column, so a previous text at
        // (0,0) with the cursor at 1 puts the new text at (22,-7).
        if (prevFloatingText != null) {
            Vector3 pos = prevFloatingText.transform.localPosition;
            if (pos.y < 15) {

                if (pos.x == floatingTextXPos) {
                    floatingTextXPos = 1;
                }

                if (colorType == 3 || colorType == 5 || colorType == 6) {
                    pos.y -= 14;
                } else {
                    pos.y -= 7;
                    if (pos.y < -100) {
                        pos.y = -100;
                    }

                    pos.x = floatingTextXPos * 22;
                    floatingTextXPos++;
                    if (floatingTextXPos >= 2) {
                        floatingTextXPos = -1;
                    }
                }

                obj.transform.localPosition = pos;
            }
        }

        prevFloatingText = obj;
    }

    /// <summary>
    /// Codes 1 to 9 select colors; code 3, code 0 and any unknown code give white.
    /// </summary>
    Color GetTextColor(int colorType) {

        // white
        Color color = Color.white;

        // red
        if (colorType == 1) {
            color = Color.red;
        }
            
        // cyan
        if (colorType == 2) {
            color = new Color(0f, 0.7f, 0.85f);
        }
            
        // white
        if (colorType == 3) {
            color = Color.white;
        }
            
        // green
        if (colorType == 4) {
            color = Color.green;
        }
            
        // yellow
        if (colorType == 5) {
            color = Color.yellow;
        }

        // purple
        if (colorType == 6) {
            color = new Color(0.9f, 0.35f, 0.95f);
        }

        // dark
        if (colorType == 7) {
            color = new Color(0.15f, 0.15f, 0.15f);
        }

        // blue
        if (colorType == 8) {
            color = new Color(0f, 0.4f, 1f);
        }

        // orange
        if (colorType == 9) {
            color = new Color(1f, 0.7f, 0.15f);
        }

        return color;
    }

    public void ShowFloatingText(int dmg, int colorType) {

        if (!GameOptions.GetFloatingNumbers()) {
            return;
        }

        ShowFloatingText(dmg.ToString(), colorType, 0);
    }

    /// <summary>
    /// Removes this handler from the static event, which otherwise keeps a reference to this
    /// component.
    /// </summary>
    void OnDestroy() {
        SetupControl.OnUpdateNameLabel -= UpdateNameLabelScale;
    }
}



/// <summary>
/// One entry per damage dealer: its text object and its remaining life, counted down by the 0.1
/// ticks; the 1.5 default is replaced by 1.6 on every hit.
/// </summary>
public class PersistFloatingTextBuffer {
    public Transform dealer;
    public float count = 1.5f;
    public PersistFloatingText floatingText;
}
