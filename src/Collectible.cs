/*
 * Runs a loose pickup floating in space, which can be credits, weapons, equipment, goods, crew
 * members or a whole ship hull. Awake hides its collider and minimap icon. Start then works out
 * what the pickup is, names it, spawns its screen label and scanner waypoint, rebuilds ship
 * pickups into a damageable body, and schedules self-destruction unless timeToDestroy is -1.
 * Update throttles a distance check against the player's loot scanner range to show or hide the
 * icon and label, arms the collider after a short delay, and pushes the pickup away while a
 * downward raycast at its position hits blocking layers. Ship pickups are stored at a station by
 * touching its docking trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class Collectible : MonoBehaviour{
[TooltipAttribute("1 = weapons, 2 = equipment, 3 = item (goods), 4 == ship, 5 == crew member")]
public int itemType = 3;
public int itemID;
public int rarity = 1;
public int qnt = 1;
public float pricePaid;
public bool collectEnabled;
/// <summary>
/// Passed to CargoSystem.StoreItem when a ship pickup is docked at a station.
/// </summary>
public int shipLoadoutID = -1;
[TooltipAttribute("-1 == don't destroy (loot/derelict).")]
public float timeToDestroy = 120f;
/// <summary>
/// When 0 or more, Collect reports crystalID to GameManager for this field, and no detection
/// warning is ever raised.
/// </summary>
public int asteroidFieldIndex = -1;
public int crystalID = -1;
/// <summary>
/// Overwritten in Start from the cargo definition, or set to 1 for crew.
/// </summary>
public float spaceRequired = 1f;
/// <summary>
/// While true, Update skips the range check, so the icon and label keep their last state.
/// </summary>
public bool beingTowed = false;
public CI_Data extraData = null;
public bool detected = false;
/// <summary>
/// Copied from the drifting object; a hidden pickup gets no waypoint, but only if the copy happens
/// before Start runs.
/// </summary>
public bool hidden = false;

/// <summary>
/// Seconds until the collider is armed. DisableCollider reuses it with 0.05 to re-arm after each
/// pulse.
/// </summary>
private float timeToEnable = 0.2f;
private Transform Player;
private GameObject minimapIcon;
private GameObject labelBar;
/// <summary>
/// Range-check timer. Awake randomises the first value to 0.01–0.1s so pickups spawned together
/// stagger their checks; later it resets to 0.1s.
/// </summary>
private float count = 0.1f;
private string itemName = string.Empty;
/// <summary>
/// Only AdjustSpaceshipType sets this, so only ship pickups can react in OnTriggerEnter.
/// </summary>
private bool stationCollectEnabled = false;
/// <summary>
/// Velocity used to push the pickup away in VerifyPosition.
/// </summary>
private Vector3 startingVector;
//EMPTY SPACE TEST
private float countVerify = 0.5f;
//waypoint
private WaypointMasterControl waypointMC;
private WaypointArrowControl waypointAC;

private DriftingObjectControl driftingObjectControl;
private Collider col;
private Rigidbody rb;
/// <summary>
/// Null for anything but goods (type 3), so callers must check before use.
/// </summary>
public Item asItem{
    get{
        if(itemType == 3){
            return ItemDB.GetItem(itemID);
        }else{
            return null;
        }
    }
}

/// <summary>
/// Non-goods always return false, which avoids calling asItem when it would be null.
/// </summary>
public bool isAmmo{
    get{
        if(itemType == 3){
            return asItem.type == ItemType.Ammunition;
        }else{
            return false;
        }
    }
}

/// <summary>
/// The collider starts disabled and is armed later by Update. The prefab must have a "MinimapIcon"
/// child, or the Find here throws.
/// </summary>
void Awake(){
    col = GetComponent<Collider>();
    col.enabled = false;

    rb = GetComponent<Rigidbody>();
    count = Random.Range(0.01f, 0.1f);
    minimapIcon = transform.Find("MinimapIcon").gameObject;
    HideMinimapIcon();
}

void Start(){
    int waypointType = -1;
    //PEGA INFOR DA GAMEOBJECT
    startingVector = rb.velocity;
    if(startingVector.magnitude < 40f)
        startingVector = new Vector3(40f, 0, 0);

    //se tiver ganhado dinheiro, adiciona diretamente aos pilotCredits
    if(itemType == 3 && itemID == 0 && GameObject.FindGameObjectWithTag("Player")){//Credits == 0
        collectEnabled = true;
        GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>().CollectItem(gameObject);
        collectEnabled = false;
        return;
    }

    //se for crew, cria o membro da tripula??o
    if(itemType == 5 && itemID == -1){
        int level = 1;
        // Next(1, 11) yields 1–10, so levels above 1 have a 5-in-10 chance. Next's upper bound is
        // exclusive, so in a level 4 sector the rolled level is 1–4.
        if(CrewDB.Rand.Next(1, 11) <= 5){
          level = CrewDB.Rand.Next(1, GameData.data.GetCurrentSector().level + 1);
        }
        itemID = CrewDB.CreateCrewMember(level, rarity, 5, -1, true).id;
    }

    // Types 1–3 share waypoint type 1. Goods 2, 3 and 4 use type 2 and goods 24 use type 3. Ships
    // (4) and crew (5) keep their own number.
    waypointType = itemType;
    if(itemType == 5){
        itemName = Lang.Get(23, 80);
        transform.name = itemName;
        spaceRequired = 1f;
    }else{
        GenericCargoItem temp = new GenericCargoItem(itemType, itemID, rarity, null, null, null, extraData);
        itemName = temp.name;
        transform.name = temp.rawName;
        spaceRequired = temp.space;
        if(itemType <= 3){
            waypointType = 1;
        }

        if(itemType == 3){
            if(itemID == 2 || itemID == 3 || itemID == 4){
                waypointType = 2;
            }
            if(itemID == 24){
                waypointType = 3;
            }
        }

    }

    //LABEL DOS NOMES E INSTANTE LABELBAR
    var MainCanvas = GameObject.FindGameObjectWithTag("MainCanvas").transform.GetChild(0);
    // The label is parented under the first child of the canvas tagged "MainCanvas" and positioned
    // 20 units above this transform.
    labelBar = Instantiate(ObjManager.GetObj("LabelBar"), MainCanvas);
    
    if(labelBar != null){
        HPBarControl barControl = labelBar.GetComponent<HPBarControl>();
        barControl.verticalSpace = 20f;
        barControl.owner = this.transform;
        barControl.PositionBar();
        AdjustName();
    }

    // Player stays null when there is no tagged player, and Update then skips all range checks.
    if(GameObject.FindGameObjectWithTag("Player"))
        Player = GameObject.FindGameObjectWithTag("Player").transform;

    if(itemType == 4){
        AdjustSpaceshipType();
    }else{
        // Only pickups without a MovingObject get a random spin.
        if(GetComponent<MovingObject>() == null)
            rb.angularVelocity = Random.rotation.eulerAngles;
    }

    // Persistent, visible pickups get a scanner waypoint.
    if(!hidden && timeToDestroy == -1 && waypointType != -1)
        AddScannerWaypointIcon(waypointType);

    if(timeToDestroy != -1){
        // Expiring pickups are destroyed after timeToDestroy seconds.
        Invoke("DestroyItemByTime", timeToDestroy);
    }
}

/// <summary>
/// Links the pickup to its drifting-object record so collection, docking and detection can update
/// it.
/// </summary>
public void SetDriftingObjectControl(DriftingObjectControl driftObjC){
    driftingObjectControl = driftObjC;
    hidden = driftObjC.driftObj.hidden;
}

void AddScannerWaypointIcon(int waypointType){
    waypointMC = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp").GetComponent<WaypointMasterControl>();
    waypointAC = waypointMC.AddCollectibleIcon(this.transform, waypointType);
}

/// <summary>
/// Turns the placeholder pickup into a physical ship hull. It spins only for ship classes below 3.
/// It swaps the placeholder mesh and collider for the ship model's, scales to the model's
/// sizeScale, adds an Entity with the model's hull points, and enables station docking.
/// </summary>
void AdjustSpaceshipType(){
//pega o ship data
        var ShipData = ShipDB.GetModel(itemID);  
        Transform GraphicsParent = transform.GetChild(0);
          
        if((int)ShipData.shipClass >= 3){// fighter          
            rb.angularVelocity = Vector3.zero;
            GraphicsParent.localEulerAngles = new Vector3(0f, 0f, 0f);
            }else{
            rb.angularVelocity = Random.rotation.eulerAngles;
        }
        // RESET mesh e mesh render, pra ficar mais facil de colocar a a nova mesh;
        Destroy(GraphicsParent.GetComponent<MeshRenderer>());
        Destroy(GraphicsParent.GetComponent<MeshFilter>());
        
        // pega o collider antigo para destruilo
        var OldCollider = transform.GetComponent<Collider>();
        if(OldCollider != null)
            Destroy(OldCollider);

        //pega o prefab do ship
        GameObject ShipModel = Instantiate((ObjManager.GetShip("Ship Models/ShipModel"+ itemID.ToString("D2"))), GraphicsParent);
        
        //Destroi todas as propriedades exceto mesh e collider
        Destroy(ShipModel.transform.Find("Thrusters").gameObject);
        Destroy(ShipModel.transform.Find("WeaponSlots").gameObject);

        //adiciona o colllider correspondente na transform
        object ModelCollider = ShipModel.GetComponent<Collider>();
        if(ModelCollider.GetType() == typeof(MeshCollider)){             
            MeshCollider collider = gameObject.AddComponent<MeshCollider>();
             MeshCollider tempCollider = ShipModel.GetComponent<MeshCollider>();
             collider.convex = tempCollider.convex;
             collider.sharedMesh = tempCollider.sharedMesh; 
             Destroy(tempCollider);
        }

        if(ModelCollider.GetType() == typeof(CapsuleCollider)){             
            CapsuleCollider collider = gameObject.AddComponent<CapsuleCollider>();
             CapsuleCollider tempCollider = ShipModel.GetComponent<CapsuleCollider>();
             collider.center = tempCollider.center;
             collider.radius = tempCollider.radius; 
             collider.height = tempCollider.height;
             collider.direction = tempCollider.direction; 
             Destroy(tempCollider);
        }

        if(ModelCollider.GetType() == typeof(BoxCollider)){             
            BoxCollider collider = gameObject.AddComponent<BoxCollider>();
             BoxCollider tempCollider = ShipModel.GetComponent<BoxCollider>(); 
             collider.center = tempCollider.center;
             collider.size = tempCollider.size;  
             Destroy(tempCollider);
        }

        // aumenta o tamnho da parent do modelo do navio
        transform.localScale = new Vector3(ShipData.sizeScale, ShipData.sizeScale, ShipData.sizeScale);
        GraphicsParent.localScale = new Vector3(1f, 1f, 1f);
   
   //cria a propriedade entity na transform parente do navio;
        gameObject.AddComponent<Entity>();
        Entity entity = GetComponent<Entity>();

        entity.singleHitFX = ObjManager.GetObj("Effects/HitFX_1");
        entity.bigHitFX = entity.singleHitFX;
        entity.beamHitFX = ObjManager.GetObj("Effects/HitFX_1_muted");
        entity.currHP = ShipData.hullPoints;
        entity.baseHP = ShipData.hullPoints;
        entity.ffSys = new FriendlyFireSystem();

        this.gameObject.tag = "Object";
        this.gameObject.layer = 9; //SA_Object

        // For example, a model mass of 500 gives a rigidbody mass of 5.
        rb.mass = ShipData.mass / 100f;
        rb.drag = 0.5f;
        rb.angularDrag = 2f;

        minimapIcon.transform.localScale = new Vector3(15f, 15f, 1f);
        // col is looked up again after the collider swap, so Update's enable logic targets a
        // current collider.
        col = GetComponent<Collider>();
        stationCollectEnabled = true;
    }

    /// <summary>
    /// Before destroying an expiring crew pickup whose id is below 1000, its id is removed from
    /// GameData.data.specialCrewUsed.
    /// </summary>
    void DestroyItemByTime(){
    if(timeToDestroy != -1){
          if(itemType == 5 && itemID < 1000){
             if(GameData.data.specialCrewUsed.Contains(itemID)){
                  GameData.data.specialCrewUsed.Remove(itemID);
             }
          }    
          GameObject.Destroy(this.gameObject);
    }    
    }

    /// <summary>
    /// Prefixes the stack size when above 1, e.g. qnt 3 of "Ore" reads "(3) Ore".
    /// </summary>
    public void AdjustName(){
        if(labelBar != null){
            if(qnt > 1){
                labelBar.transform.GetChild(0).Find("TextName").GetComponent<UnityEngine.UI.Text>().text = "("+qnt+") " + itemName;
            }else{
                labelBar.transform.GetChild(0).Find("TextName").GetComponent<UnityEngine.UI.Text>().text = itemName;
            }
        }
    }

    /// <summary>
    /// Runs three independent timers each frame: the throttled range check, collider arming, and
    /// the position check.
    /// </summary>
    void Update(){
    count -= Time.deltaTime;
    if(count <= 0){
        if((Player != null) && !beingTowed){
            float distance = Vector3.Distance(Player.position, transform.position);
            // The range depends on whether the pickup is a ship. Only persistent pickups have
            // their label toggled here, and showing it can raise the one-time detection warning.
            if(distance > PChar.LootScannerRange(itemType == 4)){
                HideMinimapIcon();
                    if(timeToDestroy == -1){
                        HideLabel();
                  }
            }else{
                ShowMinimapIcon();
                    if(timeToDestroy == -1){
                        ShowLabel();
                    }
            }
        }
        count = 0.1f;
    }

    // Once the delay runs out, collection is enabled and the collider is switched on. Non-ship
    // colliders then cycle between on for 0.25s and off for about 0.05s through DisableCollider;
    // ship colliders stay on.
    if(timeToEnable > 0){
        timeToEnable -= Time.deltaTime;
        if(timeToEnable <= 0){
            collectEnabled = true;
            if(col == null){
                col = GetComponent<Collider>();
            }
            col.enabled = true;
            if(itemType != 4)
                Invoke("DisableCollider", 0.25f);
        }
    }

    if(countVerify > 0){
        countVerify -= Time.deltaTime;
        if(countVerify <= 0){
            VerifyPosition();
        }
    }
    }

    /// <summary>
    /// Casts a ray straight down from height 200 at the pickup's x and z position. A hit on layers
    /// 8 or 13 sets the velocity to the reverse of the starting velocity and rechecks in 0.5s. A
    /// miss ends the checks.
    /// </summary>
    void VerifyPosition(){
        Vector3 FuturePosition = transform.position;
        LayerMask layerMask = 1 << 13 | 1 << 8;

        FuturePosition.y = 200f;
        RaycastHit hit;
        if (Physics.Raycast(FuturePosition, Vector3.down * 300f, out hit, 300f, layerMask, QueryTriggerInteraction.Ignore)){
            rb.velocity = -startingVector;
            countVerify = 0.5f;
        }else{
            countVerify = 0f;
        }
    }

    /// <summary>
    /// Turning the collider off and setting a 0.05s timer makes Update switch it back on shortly
    /// after.
    /// </summary>
    void DisableCollider(){
        col.enabled = false;
        timeToEnable = 0.05f;
    }

    /// <summary>
    /// Bookkeeping when the pickup is taken: the crystal is reported to its asteroid field, and the
    /// drifting object is forgotten. It does not destroy this object.
    /// </summary>
    public void Collect(){
        if(asteroidFieldIndex >= 0){
            GameManager.instance.CollectCrystal(asteroidFieldIndex, crystalID);
        }
        if(driftingObjectControl){
            driftingObjectControl.RemoveFromMemory();
        }
    }

    /// <summary>
    /// Only an armed ship pickup touching a "Communication" trigger that has a DockingControl can
    /// dock.
    /// </summary>
    void OnTriggerEnter(Collider other){
    if(!stationCollectEnabled)
        return;
    if(!collectEnabled)
        return;

    if(other.tag == "Communication" && collectEnabled){
        DockingControl stationdocking = other.GetComponent<DockingControl>();

        if(stationdocking != null){
           // Docking needs a reputation rank of at least 0 with the station's faction. The ship is
           // then stored at that station at price 0 with its loadout, and the pickup is removed.
           if(PChar.GetRepRank(stationdocking.station.factionIndex) >= 0){
            Player.GetComponent<CargoSystem>().StoreItem(itemType, itemID, rarity, qnt, 0, stationdocking.station.id, shipLoadoutID);
            SoundSys.PlaySound(11);
            SideInfo.AddMsg(Lang.Get(6, 9, ShipDB.GetModel(itemID).modelName));
            if(driftingObjectControl){
                driftingObjectControl.RemoveFromMemory();
            }
            Destroy(gameObject);
            collectEnabled = false;
           }
        } 
    } 
    }

    public void HideLabel(){
        if(labelBar != null){
            if(labelBar.activeSelf){
                labelBar.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The first time the label appears, the detection warning is also raised.
    /// </summary>
    public void ShowLabel(){
        if(labelBar != null){
            if(!labelBar.activeSelf){
                labelBar.SetActive(true);
            }
        }

        if(!detected){
            ShowDetectionWarning();
        }
    }

    /// <summary>
    /// Fires once per pickup, since detected is set here. It plays an optional sound depending on
    /// game options, logs a message and marks the drifting object as detected.
    /// </summary>
    void ShowDetectionWarning(){
        if(detected || asteroidFieldIndex >= 0)
            return;

        //sound warn
        if(GameOptions.PlayLootWarningSound(itemType, itemID)){
            SoundSys.PlaySound(27);
        }

        //log
        SideInfo.AddMsg(Lang.Get(6, 102, itemName));

        detected = true;
        if(driftingObjectControl){
            driftingObjectControl.SetAsDetected();
        }
    }

    void HideMinimapIcon(){
        minimapIcon.SetActive(false);
    }

    void ShowMinimapIcon(){
        minimapIcon.SetActive(true);
    }
}
