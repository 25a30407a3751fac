/*
 * Drives the player's ship each frame by reading Rewired and Unity input, then turning it into UI
 * panel toggles, energy changes, weapon fire, targeting, fleet orders and editor-only debug
 * actions. Update handles discrete input and timed checks: sector-edge detection and scanning once
 * per second, and nearby-object scans every half second. FixedUpdate applies thrust, strafing and
 * turning toward the aim point. That aim point is stored in mousePosition and reused by the
 * aim-centred target search. blockControls, blockKeyboard and allowSteeringWhenControlsBlocked
 * gate which of these paths run. Warping, ship recalculation, camera shake and mercenary
 * bookkeeping are exposed as public calls for other systems.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;


public class PlayerControl : MonoBehaviour
{
	#region VARIABLES	

	/// <summary>
	/// Singleton reference set in Awake; a second instance logs an error and then replaces it.
	/// </summary>
	public static PlayerControl inst;
    public Transform target;
    public GameObject AimObj;

    [HideInInspector]
    public float cameraY;

	/// <summary>
	/// While true, Update skips weapons and targeting and FixedUpdate skips movement unless
	/// allowSteeringWhenControlsBlocked is set; Full Stop braking still runs.
	/// </summary>
	[HideInInspector] public bool blockControls { get; private set; }
	[HideInInspector] public bool inStationRange;
	/// <summary>
	/// Request flag; Update runs CalculateShip(true) once and clears it, so several requests in one
	/// frame cause one recalculation.
	/// </summary>
	[HideInInspector] public bool calculateShipASAP;
	public bool blockKeyboard;
	public bool allowSteeringWhenControlsBlocked;

	public DebrisFieldControl shipGraveyardControl;
	public bool inDeadZone;
	/// <summary>
	/// Transforms of escorting ships; entries can become destroyed objects, which CheckMercenaries
	/// removes.
	/// </summary>
	public List<Transform> mercenaries;
	public bool alive = true;

    /// <summary>
    /// Counts down in Update; when it reaches zero the cursor colour lock set by SetCursor(5) is
    /// released.
    /// </summary>
    public float lockCursorTime;
    public float lastSensorPower;
    
    [Tooltip("0 == mouse steering, 1 == Keyboard steering, 3 == Gamepad control")]
    public int steerMode;
    [Tooltip("Aiming mode: 0 == mouse, 1 == Joystick Right Stick")]
    public int aimMode;

    public DockingUI dockingUI;
    public ScanSystem objectsScan;

    private Player player;
    private GameObject scannerRadiusGO;
    private GameObject lootRadiusGO;
    private Material scannerRadiusMat;
    private Material lootRadiusMat;
    /// <summary>
    /// Seconds between the slower checks in Update, using timeCount as the countdown.
    /// </summary>
    private float updateTime = 1f;
    /// <summary>
    /// Half-second countdown for ScanNearbyObjects; reset to 0.5 after each scan.
    /// </summary>
    private float countScan = 0.5f;
    
    private Vector3 mousePosition;
    private float turnAngle;
    private Camera currCamera;
    private CameraControl cameraControl;
    private Rigidbody rb;
    private Transform weaponsTransform;
    private Transform tf;
    private PlayerUIControl puc;
    private AimControl aimControl;
    private ShipInfo	shipInfo;
    /// <summary>
    /// Projectile speed of the last equipped WeaponObject weapon, or -1 when none, so the aim lead
    /// marker stays hidden.
    /// </summary>
    private float	mainWeaponSpeed;
    private SpaceShip ss;
    private InfoPanelControl ipc;
    private MinimapControl mmc;
    private GalaxyMap galaxyMap;
    private Weapon currWeapon;
    private WeaponCrafting wc;
    private CharacterScreen charScreen;
    private NPCDialog npcDialog;

    private float timeCount;
    private float strafeDoubleClickL;
    private float strafeDoubleClickR;
    /// <summary>
    /// Index into the last overlap result where FindTarget resumes, so repeated presses cycle
    /// through candidates.
    /// </summary>
    private int	cycleTarget;
    private Transform cycleTargetTf;
    
	/// <summary>
	/// Index 0 is the plain arrow with a top-left hotspot; indexes 1 to 5 are the aim cursors with
	/// a centred hotspot.
	/// </summary>
	private Texture2D[] mouseCursor;
	/// <summary>
	/// 1 keeps speed boost on while thrusting forward without holding the button; persisted in
	/// PlayerPrefs.
	/// </summary>
	private int boostToggle;
	/// <summary>
	/// Set by SetCursor(5) so later cursor changes are ignored until lockCursorTime runs out.
	/// </summary>
	private bool lockCursorColor;

	#endregion
    
    /// <summary>
    /// Runs before Start, so the UI references, saved steering and aim modes, cursor textures and
    /// the Rewired player exist before any other component calls into this one.
    /// </summary>
    void Awake()
    {
	    if( inst != null )
	    {
		    Debug.Log( "ERROR: Another Player instance?" );
	    }
		inst = this;
		
        mercenaries	= new List<Transform>();
        puc	= GameObject.FindGameObjectWithTag( "PlayerUI" ).GetComponent<PlayerUIControl>();
		dockingUI	= puc.transform.parent.Find( "StationDocking" ).GetComponent<DockingUI>();
        charScreen	= puc.transform.parent.Find( "Character" ).GetComponent<CharacterScreen>();
		aimControl 	= puc.transform.parent.Find( "AimControl" ).GetComponent<AimControl>();

        steerMode = PlayerPrefs.GetInt( "SteerMode", 0 );
		aimMode = PlayerPrefs.GetInt( "AimMode", 0 );
		
		boostToggle = PlayerPrefs.GetInt( "BoostToggle", 0 );

		mouseCursor	= new Texture2D[6];
		mouseCursor[ 0 ] = ObjManager.GetTexture( "Texture/mouseArrow" );
		// Loads aim cursors 1 through 5 into the slots after the arrow.
		for( int i = 1; i < 6; i++ )
		{
			mouseCursor[ i ] = ObjManager.GetTexture( "Texture/mouseAim"+ i );
		}
		
		player = ReInput.players.GetPlayer( 0 );
		// Shows the on-screen crosshair only when the saved aim mode is joystick.
		aimControl.Set( aimMode == 1 );
        objectsScan	= new ScanSystem( transform );
	}

    /// <summary>
    /// Caches the ship, rigidbody and camera components and looks up the UI by tag, so those tagged
    /// objects must exist when the scene starts. InstallWeapons calls this directly when
    /// weaponsTransform is still null.
    /// </summary>
    void Start()
    {
        if( !currCamera ) currCamera = Camera.main;
        rb = GetComponent<Rigidbody>();
        tf = transform;
        ss = GetComponent<SpaceShip>();
        weaponsTransform = transform.GetChild( 0 ).transform; //Get Weapons List
        cameraControl = currCamera.transform.GetComponent<CameraControl>();
        cameraY = Camera.main.transform.position.y;
        galaxyMap = GameObject.FindGameObjectWithTag( "GalaxyMap" ).GetComponent<GalaxyMap>();
        ipc = GameObject.FindGameObjectWithTag( "InfoPanel" ).GetComponent<InfoPanelControl>();
        mmc = GameObject.FindGameObjectWithTag( "SecondaryCamera" ).GetComponent<MinimapControl>();
        puc = GameObject.FindGameObjectWithTag( "PlayerUI" ).GetComponent<PlayerUIControl>();
        dockingUI = puc.transform.parent.Find( "StationDocking" ).GetComponent<DockingUI>();
        shipInfo	= puc.transform.parent.Find( "Inventory" ).GetComponent<ShipInfo>();
        npcDialog	= puc.transform.parent.Find( "Dialog" ).GetComponent<NPCDialog>();
        charScreen	= puc.transform.parent.Find( "Character" ).GetComponent<CharacterScreen>();

		// Replaces the prefab reference with a scene instance, which ShowAimObject then moves and
		// toggles.
		if( AimObj != null ) AimObj = Instantiate( AimObj ) as GameObject;
        GetMainWeaponSpeed();
    }

	public SpaceShip GetSpaceShip { get{ return ss; } }

	public CargoSystem GetCargoSystem { get{ return ss.cs; } }

    /// <summary>
    /// Scans every equipped weapon and keeps the speed of the last one whose component type is
    /// WeaponObject, so that weapon drives the lead marker; with no such weapon the speed stays -1.
    /// </summary>
    public void GetMainWeaponSpeed()
	{
        float	speed = -1f;
		TWeapon	weap;
		
		for( int i = 0; i < GameData.data.spaceShipData.weapons.Count; i++ )
		{
            weap = GameData.data.weaponList[ GameData.data.spaceShipData.weapons[ i ].weaponIndex ];
            if (weap.compType == WeaponCompType.WeaponObject) speed = weap.speed;
		}
		mainWeaponSpeed = speed;
	}

    /// <summary>
    /// Does nothing before Start has cached the rigidbody. Otherwise it caps the speed at max speed
    /// times the thruster energy modifier, idles thrusters and shows the arrow cursor. Steering
    /// stays allowed only if asked for and no menu panel is open.
    /// </summary>
    public void BlockControls(bool allowSteering = false)
    {
		if( rb == null )
		{
			return;
		}
        blockControls = true;
        rb.velocity = Vector3.ClampMagnitude( rb.velocity, ss.stats.maxSpeed * ss.energyMmt.valueMod( 2 ) );
        ss.SetThrusters( 0 );
        SetCursor( 0 );
		aimControl.Set( false );
		allowSteeringWhenControlsBlocked = allowSteering && !MenuControl.IsAnyPanelOpen();
    }

    /// <summary>
    /// Refuses to unblock while any menu panel is open, so closing panels must come first. With
    /// releaseTime it also resets a slowed or paused time scale.
    /// </summary>
    public void ReleaseControls(bool releaseTime = true)
    {
		if( MenuControl.IsAnyPanelOpen() )
		{
			return;
		}
		blockControls = false;

		if( releaseTime ) Time.timeScale = 1f;
		SetCursor( 1 );
		aimControl.Set( aimMode == 1 );
		allowSteeringWhenControlsBlocked = true;
    }

    /// <summary>
    /// Builds the minimap scan and loot range rings on first use, then scales them to the given
    /// scanner power and the character's loot scanner range.
    /// </summary>
    public void AdjustScannerRadius(int scannerPower)
    {
		if( scannerRadiusGO == null )
		{
			scannerRadiusGO = Instantiate( ObjManager.GetObj( "Icons/MinimapRadius" ), transform );	// Main scan radius object visual
			scannerRadiusGO.transform.localPosition = Vector3.zero;
			scannerRadiusMat = scannerRadiusGO.transform.GetChild( 0 ).GetComponent<MeshRenderer>().material;
			
			lootRadiusGO = Instantiate( ObjManager.GetObj( "Icons/MinimapRadiusLoot" ), transform );	// Loot scan range object visual
			lootRadiusGO.transform.localPosition = Vector3.zero;
		}
		int lootPower = (int)PChar.LootScannerRange();
		bool displayLootBig = lootPower > scannerPower;
	    // Dividing by the ship's own scale cancels the parent scale, so ring size depends only on
	    // the power value.
	    scannerRadiusGO.transform.localScale = Vector3.one / transform.localScale.x * 2f;
	    scannerRadiusGO.transform.GetChild( 0 ).localScale = new Vector3( scannerPower, scannerPower, 1f );
	    Color	col = scannerRadiusMat.color;
	    // Alpha fades as power grows, clamped to 0.4 to 1. For example, power 500 gives 0.2 + 0.5
	    // = 0.7, and power 1000 gives 0.2, clamped up to 0.4.
	    col.a = 0.2f + (1f - scannerPower * 0.001f);
	    col.a = Mathf.Clamp( col.a, 0.4f, 1f );
	    scannerRadiusMat.color = col;

		// Child 1 is the style used when the loot range exceeds the scan range; the other child is
		// hidden so only one loot ring shows.
		int loot = displayLootBig ? 1 : 0;
		lootRadiusGO.transform.GetChild( loot == 1 ? 0 : 1 ).gameObject.SetActive( false );
		lootRadiusGO.transform.GetChild( loot ).gameObject.SetActive( true );
		lootRadiusMat = lootRadiusGO.transform.GetChild( loot ).GetComponent<MeshRenderer>().material;
	    lootRadiusGO.transform.localScale = Vector3.one / transform.localScale.x * 2f;
	    lootRadiusGO.transform.GetChild( loot ).localScale = new Vector3( lootPower, lootPower, 1f );
	    col = lootRadiusMat.color;
	    // When the loot ring is larger, the 0 alpha is clamped up to 0.5. Otherwise loot power 300
	    // gives 0.2 + 0.7 = 0.9.
	    col.a = displayLootBig ? 0f : 0.2f + (1f - lootPower * 0.001f);
	    col.a = Mathf.Clamp( col.a, 0.5f, displayLootBig ? 0.8f : 1f );
	    lootRadiusMat.color = col;
    }
    
	/// <summary>
	/// Index 0 always applies, even while controls are blocked, so BlockControls can force the
	/// arrow. Other indexes apply only while unblocked and not colour-locked; index 5 then locks
	/// further changes.
	/// </summary>
	public void SetCursor( int index )
	{
		if( index == 0 )
		{
			Cursor.SetCursor( mouseCursor[ index ], Vector2.zero, CursorMode.Auto );
			return;
		}
		if( blockControls )
		{
			return;
		}
		if( !lockCursorColor )
		{
			Cursor.SetCursor( mouseCursor[ index ], new Vector2( 16, 16 ), CursorMode.Auto );
		}
		if( index == 5 )
		{
			lockCursorColor = true;
		}
   	}

	void Update()
	{
		////////////// Behavioral Events ////////////////
		
        timeCount -= Time.deltaTime;
        // Once per updateTime, checks sector edges, distant targets, AI scan visibility and
        // location quests.
        if (timeCount <= 0)
        {
	        TSector	sect = GameData.data.GetCurrentSector();
	        
	        // Determines if player is near zone out
			Vector2 sectorOffset	= sect.PosChange( tf.position, 50 );
			// A non-zero offset from PosChange with margin 50 is treated as being in the dead
			// zone; the warning and tutorial fire once on entry.
			if( sectorOffset != Vector2.zero )
			{
				if( !inDeadZone )
				{
					inDeadZone = true;
					ipc.ShowWarning( Lang.Get( 6, 43 ), 2, true );
					PChar.ShowTutorial( 33 );
				}
                float dist = Vector3.Distance(transform.position, Vector3.zero);
                float threshold = 750f;
                if (sectorOffset.x == 0) threshold = 500f;
				// Distance from the world origin must exceed size times threshold plus 600. For
				// example, size 2 with a non-zero x offset needs 2100, and with x offset 0 it
				// needs 1600. This applies only in PitchBlack sectors.
				if( dist > sect.size * threshold + 600f && sect.type == SectorType.PitchBlack )
				{
					GameManager.instance.SpawnTheExile();
				}
			}
			else
			{
				inDeadZone = false;
			}
			
			// Lose target that is too far away
			if( target != null && Vector3.Distance( tf.position, target.transform.position ) > 400 )
			{
				ForgetTarget();
			}

			objectsScan.UpdateSystem();	// Update AI targets and visibility

            // If quests target this location visit 
            QuestControl.instance.VerifyLocationQuests(transform);
            timeCount = updateTime;
        }

        // Scan for nearby objects
        countScan -= Time.deltaTime;
        if (countScan <= 0)
        {
            ScanNearbyObjects();
            countScan = 0.5f;
        }

        // Show trails while speed boosting
        if (ss.speedBoosting)
        {
	        // Trails are spawned only while boosting above a forward speed of 20.
	        if (ss.ForwardVelocity().magnitude > 20 ) ss.InstantiateTrails();
        }


		////////////// Keyboard Input control ////////////
		
		if( !blockKeyboard )
		{
			if( player.GetButtonDown( "Speed Boost Toggle" ) )
			{
				boostToggle = boostToggle == 0 ?  1 : 0;
				SoundSys.PlaySound( 6, true );
				PlayerPrefs.SetInt( "BoostToggle", boostToggle );
			}
			if( player.GetButtonDown( "Steering" ) )
			{
				SwapSteeringMode();
			}
			// Menu hotkeys are ignored while the escape menu is open; Fleet Control and energy
			// keys below still work.
			if( !MenuControl.inEscMenu )
			{
				//////////// Open / Close Menus ////////////
				if( player.GetButtonDown( "Inventory" ) )
				{
					CallOpenInventory();
				}
				if( player.GetButtonDown( "Skills" ) )
				{
					CallOpenCharacter();
				}
				if( player.GetButtonDown( "Knowledge" ) )
				{
					// If another Character tab is showing, this switches tab. Otherwise other
					// panels are closed, and when ClosePanels returns 3 nothing is toggled, so
					// that press only closes.
					if( charScreen.skillsPanel.activeSelf || charScreen.statsPanel.activeSelf || charScreen.perksPanel.activeSelf )
					{
						charScreen.Open( 2 );
					}
					else if( MenuControl.ClosePanels( false ) != 3 )
					{
						charScreen.OpenClose( 2 );
					}
				}
				if( player.GetButtonDown( "Perks" ) )
				{
					if( charScreen.skillsPanel.activeSelf || charScreen.statsPanel.activeSelf || charScreen.knowledgePanel.activeSelf )
					{
						charScreen.Open( 3 );
					}
					else if( MenuControl.ClosePanels( false ) != 3 )
					{
						charScreen.OpenClose( 3 );
					}
				}
				if( player.GetButtonDown( "Stats" ) )
				{
					if( charScreen.skillsPanel.activeSelf || charScreen.knowledgePanel.activeSelf || charScreen.perksPanel.activeSelf )
					{
						charScreen.Open( 4 );
					}
					else if( MenuControl.ClosePanels( false ) != 3 )
					{
						charScreen.OpenClose( 4 );
					}
				}
				if( player.GetButtonDown( "Quest Log" ) )
				{
					CallOpenQuestLog();
				}
				if( player.GetButtonDown( "Galaxy Map" ) )
				{
					CallOpenGalaxyMap();
				}
				if( player.GetButtonDown( "Sector Map" ) && !Input.GetKey( KeyCode.LeftAlt ) )
				{
					CallOpenSectorMap();
				}
			}
			if( player.GetButtonDown( "Fleet Control" ) )
			{
				FleetControl.instance.OpenClose();
			}
			
			//////////// Energy Controls ////////////
			if( player.GetButtonDown( "Weapon E C" ) )
			{
				// Shift reverses the step: without Shift the level is raised, with Shift it is
				// lowered.
				ChangeEnergyFocus( 0, !player.GetButton( "Shift" ) );
			}
			if( player.GetButtonDown( "Shield E C" ) )
			{
				ChangeEnergyFocus( 1, !player.GetButton( "Shift" ) );
			}
			if( player.GetButtonDown( "Thruster E C" ) )
			{
				ChangeEnergyFocus( 2, !player.GetButton( "Shift" ) );
			}
			
			//////////// Movement Controls ////////////
			if( strafeDoubleClickL > 0 )
			{
				strafeDoubleClickL -= Time.deltaTime;
			}
			if( strafeDoubleClickR > 0 )
			{
				strafeDoubleClickR -= Time.deltaTime;
			}
			// Releasing Full Stop, or releasing the negative thruster direction without Full Stop
			// held, ends braking through Break(0); FixedUpdate applies Break(1) while Full Stop is
			// held.
			if( player.GetButtonUp( "Full Stop" ) )
			{
				ss.Break( 0 );
			}
			if( player.GetNegativeButtonUp( "Thruster Horizontal" ) && !player.GetButton( "Full Stop" ) )
			{
				ss.Break( 0 );
			}
		}   // ENDOF Keyboard Control check
		
		
		////////////// Weapons Control ////////////
		
		if( !blockControls && !blockKeyboard )
		{
			// A mouse click switches to mouse aiming and moving the aim stick switches to joystick
			// aiming; each switch is saved and toggles the crosshair.
			if( aimMode == 1 && Input.GetMouseButtonDown( 0 ) )
			{
				aimMode = 0;
				aimControl.Set( false );
				PlayerPrefs.SetInt( "AimMode", aimMode );
			}
			if( aimMode == 0 )
			{
				if( player.GetAxisRaw( "Aim Vertical" ) != 0 || player.GetAxisRaw( "Aim Horizontal" ) != 0 )
				{
					aimMode = 1;
					aimControl.Set( true );
					PlayerPrefs.SetInt( "AimMode", aimMode );
				}
			}
			
			//////////// Active Equipment ////////////
			for( int i = 0; i < ss.activeEquips.Count; i++ )
			{
				if( Input.GetKeyDown( ss.activeEquips[ i ].key ) )
				{
					// Shift is forwarded to the equipment, and its saved state then follows
					// whether it ended up active.
					ss.activeEquips[ i ].ActivateDeactivate( player.GetButton( "Shift" ), target );
					if( ss.activeEquips[ i ].active )
					{
						ss.activeEquips[ i ].SaveState();
					}
					else
					{
						ss.activeEquips[ i ].RemoveSaveState();
					}
				}
			}
			
			//////////// Self Actions ////////////
			if( player.GetButtonDown( "Roll" ) )
			{
				// The Roll button rolls opposite to the held horizontal thrust direction; in mouse
				// steering, double-tapping a strafe direction also rolls.
				ss.Roll( player.GetAxis( "Thruster Horizontal" ) < 0 ? 1 : -1 );
			}
			else if( steerMode == 0 )
			{
				if( player.GetButtonDoublePressDown( "Thruster Horizontal" ) ) ss.Roll( -1 );
				if( player.GetNegativeButtonDoublePressDown( "Thruster Horizontal" ) ) ss.Roll( 1 );
			}
			if( player.GetButtonDown( "Scavenge" ) && shipGraveyardControl != null )
			{
				shipGraveyardControl.StartScavenging();
			}
			
			//////////// Firing input ////////////
			bool	fire = false;
			// Every unmanned weapon child whose key is held fires at the current target; the
			// second argument is true only on the frame the key went down.
			for( int i = 0; i < weaponsTransform.childCount; i++ )
			{
				currWeapon = weaponsTransform.GetChild( i ).GetComponent<Weapon>();	
				if( currWeapon != null && !currWeapon.manned && Input.GetKey( currWeapon.key ) )
				{
					currWeapon.Fire( target, Input.GetKeyDown( currWeapon.key ) );
					fire = true;
					continue;
				}
			}
			// Any shot refreshes the UI, warns when the weapon energy modifier is zero and drops
			// the ship's cloak.
			if( fire )
			{
				puc.UpdateUI();
				if( ss.energyMmt.valueMod( 0 ) == 0 )
				{
					ipc.ShowWarning( Lang.Get( 6, 86 ), 1 );
				}
				ss.RemoveCloak();
			}
			
			//////////// Target control ////////////
			if( player.GetButtonDown( "Target Enemy" ) )
			{
				// Mouse aiming picks the closest target to the cursor; joystick aiming cycles
				// around the ship and clears the target when FindTarget fails.
				if( aimMode == 0 )
				{
					FindTargetNew( true );
				}
				else if( !FindTarget( true ) )
				{
					ForgetTarget();
				}
			}
			if( player.GetButtonDown( "Target Any" ) )
			{
				if( aimMode == 0 )
				{
					FindTargetNew( false );
				}
				else if( !FindTarget( false ) )
				{
					ForgetTarget();
				}
			}
			if( player.GetButtonDown( "Clear Target" ) )
			{
				ForgetTarget();
			}
			
			//////////// Order Fleet ////////////
			if( player.GetButtonDown( "Order Fire" ) )
			{
				OrderFire();
			}
			if( player.GetButtonDown( "Order Hold Fire" ) )
			{
				OrderHoldFire( true, player.GetButton( "Shift" ) );
			}
			FleetControl.instance.CheckFleetOrders();

			//////////// Hail Target ////////////
			if( player.GetButtonDown( "Hail Target" ) )
			{
				if( npcDialog.mainPanel.activeSelf )
				{
					npcDialog.Close();
				}
				else
				{
					HailTarget();
				}
			}
		}   // ENDOF Weapons Control

		////////////// Additional Actions ////////////

		if( lockCursorTime > 0f )
		{
			lockCursorTime -= Time.deltaTime;
			if( lockCursorTime <= 0f )
			{
				lockCursorColor = false;
			}
		}
		
		// Runs outside the block check, so a weapon stops on key release even when controls were
		// blocked while firing.
		for( int i = 0; i < weaponsTransform.childCount; i++ )
		{
			currWeapon = weaponsTransform.GetChild( i ).GetComponent<Weapon>();	
			if( currWeapon != null && Input.GetKeyUp( currWeapon.key ) )
			{
				currWeapon.HoldFire();
				continue;
			}			
		}
		
		if( AimObj != null )
		{
			ShowAimObject();
		}
		
		// Check for calculation request
		if( calculateShipASAP )
		{
			CalculateShip( true );
			calculateShipASAP = false;
		}
		
		/// Debug Events ///
		if( Application.isEditor && !blockControls )
		{
            // Editor-only debug keys: time scale toggles, skill level-ups, loot drops, stat boosts
            // and map reveals, each applied directly to game data.
            if (Input.GetKeyDown(KeyCode.F2))
            {
	            if( Time.timeScale != 0.33f )
	            {
	            	Time.timeScale = 0.33f;
	            }
	            else
	            {
	            	Time.timeScale = 1f;
	            }
            }
			if( Input.GetKeyDown( KeyCode.F3 ) )
			{
				if( Time.timeScale != 0.5f )
				{
					Time.timeScale = 0.5f;
				}
				else
				{
					Time.timeScale = 1f;
				}
			}
			if( Input.GetKeyDown( KeyCode.F4 ) )
			{
				PChar.TechLevelUp( 0, PChar.Char.techLevelCount );
			}

			if( Input.GetKeyDown( KeyCode.F6 ) )
			{
				// Drop Loot
				
				GameManager.instance.GetComponent<LootSystem>().InstantiateDrop( 5, 20, 1, transform.position );
				int pos = -1;
				// A held digit key from 0 to 9 picks the drop argument; with Shift a second drop
				// uses that value plus 9, and with no digit five drops use -1.
				for( int i = 0; i <= 9; i++ )
				{
					if( Input.GetKey( KeyCode.Alpha0 + i ) ) pos = i;
				}
				if( pos >= 0 )
				{
					LootSystem.instance.InstantiateDrop( 5, pos, 1, transform.position );
					if( Input.GetKey( KeyCode.LeftShift ) )
					{
						LootSystem.instance.InstantiateDrop( 5, pos + 9, 1, transform.position );
					}
				}
				else
				{
					for( int i = 0; i < 5; i++ )
					{
						LootSystem.instance.InstantiateDrop( 5, -1, 1, transform.position );
					}
				}
				if( Input.GetKey( KeyCode.LeftControl ) )
				{
					LootSystem.instance.InstantiateDrop( 5, 22, 1, transform.position );
					LootSystem.instance.InstantiateDrop( 5, 23, 1, transform.position );
					LootSystem.instance.InstantiateDrop( 5, 24, 1, transform.position );
					LootSystem.instance.InstantiateDrop( 5, 25, 1, transform.position );
					LootSystem.instance.InstantiateDrop( 5, 26, 1, transform.position );
					LootSystem.instance.InstantiateDrop( 5, 27, 1, transform.position );
				}
				PChar.SpacePilotUp( PChar.Char.fighterPilotCount );
			}
			if( Input.GetKeyDown( KeyCode.F7 ) )
			{
				PChar.FleetCommanderUp( PChar.Char.fleetCommanderCount );
                if (Input.GetKey(KeyCode.LeftShift))
                {
	                // With Shift, a fixed quest from QuestDB has its first objective parameter set
	                // and its dialog opened.
	                var q	= QuestDB.GetQuestRef(1606);
	                q.objectives[0].par1	= 1;
	                QuestControl.instance.OpenQuestDialog( q, 0 );
                }
			}
            if (Input.GetKeyDown(KeyCode.F8))
            {
				PChar.GeologyUp();
				CI_Data_Blueprint	cibp = new CI_Data_Blueprint( 4, Random.Range( 0, 84 ) );
				LootSystem.instance.InstantiateDrop( 3, 54, 1, transform.position, 1, 0, 0, 0, cibp );
            }
			if( Input.GetKeyDown( KeyCode.F10 ) )
			{
				PChar.ExplorerUp( 0, PChar.Char.explorerCount );
				CI_Data_Blueprint	cibp		= new CI_Data_Blueprint( 4, Random.Range( 0, 84 ) );
				LootSystem.instance.InstantiateDrop( 3, 54, 1, transform.position, 1, 0, 0, 0, cibp );
			}
            if (Input.GetKeyDown(KeyCode.O))
            {
                // Level Up
                PChar.EarnXP((PChar.Char.GetlevelEXP(PChar.Char.level + 1) - PChar.Char.GetlevelEXP(PChar.Char.level)) * 2, 1, PChar.Char.level);

	            // Discover Ship Graveyards
	            for( int i = 0; i < GameData.data.sectors.Count; i++ )
	            {
	            	if( GameData.data.sectors[ i ].type == SectorType.ShipGraveyard )
	            	{
	            		GameData.data.sectors[ i ].discovered = true;
	            		GameData.data.sectors[ i ].spotted = true;
	            	}
	            }
            }
			if( Input.GetKeyDown( KeyCode.U ) )
			{
				ss.currHP = 99999f;
				ss.baseHP = 99999f;
				ss.stats.acceleration = 60f;
				ss.stats.maxSpeed = 120f;
				ss.stats.turnSpeed = 60f;
				ss.stats.currEnergy = 5000f;
				ss.stats.baseEnergy = 5000f;
                if (Input.GetKey(KeyCode.LeftShift)) ss.dmgBonus = 500;
			}
			if( Input.GetKeyDown( KeyCode.I ) )
			{
				ss.stats.scannerPower	= 2000;

				// A digit key from 0 to 6 picks a faction; with none held, factionIndex stays -1
				// and only sectors whose factionControl is -1 get revealed.
				int	factionIndex = -1;
				for( int i = 0; i < 7; i++ )
				{
					if( Input.GetKey( KeyCode.Alpha0 + i ) ) factionIndex = i;
				}
				for( int i = 0; i < GameData.data.sectors.Count; i++ )
				{
					if( GameData.data.sectors[ i ].factionControl == factionIndex )
					{
						GameData.data.sectors[ i ].discovered = true;
						GameData.data.sectors[ i ].spotted = true;
					}
				}
				GalaxyMap.instance.ApplyCharacterChanges();
			}
            if (Input.GetKeyDown(KeyCode.L))
            {
                ss.stats.warpDistance	= 99f;
                ss.stats.warpCostPerSector	= 0;
                ss.warpCooldown	= 0;
				ss.towWarpCooldown = 0;
				
                LootSystem.instance.InstantiateDrop( 3, 18, 1, transform.position, 10, 0f, 0f, -1 );
            }
            if (Input.GetKeyDown(KeyCode.K))
            {
				PChar.ExplorerUp( 0, PChar.Char.explorerCount );
                if (Input.GetKey(KeyCode.LeftShift)) PChar.AddRep( 5, 1000 );
                if (Input.GetKey(KeyCode.LeftControl)) PChar.AddRep( 4, 1000 );
            }
		}   // ENDOF Debug stuff
	}   // ENDOF Update
	
    /// <summary>
    /// Recreates the scanner if it is missing, because Update can call this on any half-second
    /// tick.
    /// </summary>
    void ScanNearbyObjects()
    {
	    if( objectsScan == null )
	    {
		    objectsScan	= new ScanSystem( transform );
	    }
	    objectsScan.UpdateNearbyObjects();
	}

    /// <summary>
    /// Cycles between 0 and 1 and saves the result.
    /// </summary>
    public void SwapSteeringMode()
    {
        steerMode++;
        if (steerMode > 1) steerMode = 0;
        SoundSys.PlaySound(6, true);
        PlayerPrefs.SetInt("SteerMode", steerMode);
    }
    
	/// <summary>
	/// Braking runs first so Full Stop works even while controls are blocked; below a speed of 3
	/// the ship is stopped outright.
	/// </summary>
	void FixedUpdate()
	{
		////////////// Movement Control ///////////
		
		if( player.GetButton( "Full Stop" ) )
		{
			ss.Break( 1 );
			if( rb.velocity.magnitude < 3 )
			{
				rb.velocity = Vector3.zero;
			}
		}
		if( blockControls && !allowSteeringWhenControlsBlocked ) return;
		
		float	ver = player.GetAxisRaw( "Thruster Vertical" );
		// The move stick is a world-space direction projected onto the ship's axes. A ship facing
		// +x has right along -z, so pushing the stick up gives s = -1 (strafe) and ver = 0.
		Vector3 moveDirection = new Vector3( player.GetAxisRaw( "Move Horizontal" ), 0f, player.GetAxisRaw( "Move Vertical" ) );
		float 	s = 0;
		if( moveDirection != Vector3.zero )
		{
			s = Vector3.Dot( moveDirection, transform.right );
			if( ver == 0 )
			{
				ver = Vector3.Dot( moveDirection, transform.forward );	// Move on Vertical joystick movement
			}
		}
		if( ver > 0 )
		{
			// When thrusting with the thruster energy at its -3 minimum, the level is set to -1
			// and then stepped up to 0 by ChangeEnergyFocus, which can still lower it if energy
			// balance fails.
			if( ss.energyMmt.level[ 2 ] == -3 && ss.stats.acceleration > 2 && ss.stats.currEnergy > 1f )
			{
				ss.energyMmt.level[ 2 ] = -1;
				ChangeEnergyFocus( 2, true );
			}
			ss.Accelerate( ver );
			// Boosting needs a positive speedBoost stat plus either the toggle or the held button;
			// thruster mode 2 shows boost, mode 1 normal thrust.
			if( ss.stats.speedBoost > 0 && ( boostToggle == 1 || player.GetButton( "Speed Boost" ) ) )
			{
				ss.speedBoosting = true;
				ss.SetThrusters( 2 );
			}
			else
			{
				ss.speedBoosting = false;
				ss.SetThrusters( 1 );
			}
		}
		else if( ver < 0 )
		{
			ss.Accelerate( ver );
			ss.SetThrusters( 0 );
		}
		else
		{
			ss.speedBoosting = false;
			ss.SetThrusters( 0 );
		}
		
		if( s != 0 )
		{
			ss.Strafe( s );
			if( s > 0 && player.GetButtonDown( "Shift" ) ) ss.Roll( -1 );
			if( s < 0 && player.GetButtonDown( "Shift" ) ) ss.Roll( 1 );
		}
		// The stabilizer is allowed only for near-full forward thrust with little strafe.
		if( ver > 0.9f && -0.9f < s && s < 0.9f )
		{
			ss.allowStabilizer = true;
		}
		else
		{
			ss.allowStabilizer = false;
		}

		//////////////// Steering Control /////////////////
		
		
		if( aimMode == 0 )
		{
			// The aim point is stored in a field, so FindTargetNew uses the one from the last
			// physics step.
			mousePosition = Input.mousePosition;
		}
		else
		{
			mousePosition = aimControl.crosshair.position;
		}
		mousePosition.z = cameraY;
		mousePosition = currCamera.ScreenToWorldPoint( mousePosition );
		
		// Mouse steering or joystick aiming turns the ship toward the aim point, and horizontal
		// thrust becomes a full strafe.
		if( steerMode == 0 || aimMode == 1 )
		{
			Quaternion point = Quaternion.LookRotation( mousePosition - tf.position );
			turnAngle = Quaternion.Angle( tf.rotation, point );
			if( turnAngle != 0 )
			{
				ss.Turn( point );
			}
			if( player.GetAxis( "Thruster Horizontal" ) < 0 )
			{
				ss.Strafe( -1 );
			}
			if( player.GetAxis( "Thruster Horizontal" ) > 0 )
			{
				ss.Strafe( 1 );
			}
		}
		else
		{
			if( player.GetAxis( "Thruster Horizontal" ) != 0 )
			{
				float axis = player.GetAxis( "Thruster Horizontal" );
				Quaternion newRot = tf.rotation;
				if( axis < 0 )
				{
					// Keyboard steering turns toward a rotation 45 degrees to either side about
					// the vertical axis, so holding the key keeps the ship turning.
					newRot = Quaternion.Euler( 0, -45, 0 ) * newRot;
				}
				if( axis > 0 )
				{
					newRot = Quaternion.Euler( 0, 45, 0 ) * newRot;
				}
				ss.Turn( newRot );
			}
		}
	}

	/// <summary>
	/// Always uses the mouse position, even in joystick aim mode.
	/// </summary>
	public Vector3 GetAimPoint()
	{
		Vector3 aimPoint = Input.mousePosition;
		aimPoint.z = cameraY;
		return currCamera.ScreenToWorldPoint( aimPoint );
	}
	
	/// <summary>
	/// ClosePanels returning 1 or 2 means the press only closes panels. Otherwise, a nearby intact
	/// station is docked with the fleet; elsewhere the inventory toggles.
	/// </summary>
	public void CallOpenInventory()
	{
		int	closed = MenuControl.ClosePanels( false );
		if( closed != 1 && closed != 2 )
		{
			if( inStationRange && !dockingUI.station.destroyed )
			{
				dockingUI.StartDockingStation();
				FleetControl.instance.DockFleet( false );
			}
			else
			{
				shipInfo.OpenClose();
			}
		}
	}
	
	public void CallOpenCharacter()
	{
		if( charScreen.statsPanel.activeSelf || charScreen.knowledgePanel.activeSelf || charScreen.perksPanel.activeSelf )
		{
			charScreen.Open( 1 );
		}
		else if( MenuControl.ClosePanels( false ) != 3 )
		{
			charScreen.OpenClose( 1 );
		}
	}

    /// <summary>
    /// Disabled in gameMode 1. The map status steps 0 to 1, 1 to 2, and 2 back to 1; entering
    /// status 2 closes other panels first.
    /// </summary>
    public void CallOpenSectorMap()
    {
		if( GameData.data.gameMode == 1 )
		{
			return;
		}
        int status = 0;
        status = mmc.status + 1;
        if( status == 3 ) status = 1;
        if( status == 2 ) MenuControl.ClosePanels( false );
        mmc.status = status;
        mmc.UpdateMap( false );
  		puc.SetShortCutPanel( -1 );
	}

	public void CallOpenGalaxyMap()
	{
		if( GameData.data.gameMode == 1 )
		{
			return;
		}
		if( MenuControl.ClosePanels( false ) != 4 )
		{
			galaxyMap.ShowHideGalaxyMap();
		}
	}
	
	public void CallOpenQuestLog()
	{
		if( MenuControl.ClosePanels( false ) != 8 )
		{
			QuestControl.instance.OpenCloseQuestList();
		}
	}
	
	/// <summary>
	/// Moves one energy channel's level within -3 to 2, then re-checks shield cap, shield
	/// availability and energy balance before saving levels to ship data.
	/// </summary>
	public void ChangeEnergyFocus( int type, bool isPositive )
	{
		bool	ok = false;
		if( isPositive )
		{
			if( ss.energyMmt.level[ type ] < 2 )
			{
				ss.energyMmt.level[ type ]++;
				ok = true;
			}
		}
		else
		{
			if( ss.energyMmt.level[ type ] > -3 )
			{
				ss.energyMmt.level[ type ]--;
				ok = true;
			}
		}
		
		if( type == 0 )
		{
			// Weapon sound pitch follows the level, from 0.94 at -3 to 1.04 at 2. At -3 the manned
			// turrets hold fire, but mercenaries are not ordered.
			transform.Find( "Weapons" ).GetComponent<AudioSource>().pitch	= 1.0f + ss.energyMmt.level[ 0 ] * 0.02f;
			if( ss.energyMmt.level[ 0 ] == -3 ) OrderHoldFire( false, false );
		}
		
		if( ok )
		{
			SoundSys.PlaySound( 6, false );
			// The current shield is cut down to the new maximum the shield level allows.
			if( ss.stats.currShield > ss.stats.baseShield * ss.energyMmt.valueMod( 1 ) )
			{
				ss.stats.currShield	= ss.stats.baseShield * ss.energyMmt.valueMod( 1 );
			}

			if( ss.stats.baseShield <= 0 )
			{
				if( type == 1 )
				{
					ipc.ShowWarning( Lang.Get( 6, 44 ), 1, true );
				}
				// A ship with no base shield always has its shield level forced to -3.
				ss.energyMmt.level[ 1 ] = -3;
			}
			// If the new levels leave a balance below 1, the changed channel is lowered one step,
			// but not below -3.
			if( ss.EnergyBalance() < 1 )
			{
				ipc.ShowWarning( Lang.Get( 6, 45 ), 1, true );
			    ss.energyMmt.level[ type ]--;
    		    if( ss.energyMmt.level[ type ] < -3 )
				{
					ss.energyMmt.level[ type ] = -3;
				}
			}

	        ss.SetThrusters( 0 );
			puc.UpdateEnergyPanel();
			puc.UpdateUI();
			ss.CallUpdateBar();
			GameObject.FindGameObjectWithTag( "MainCanvas" ).transform.Find( "Inventory" ).GetComponent<ShipInfo>().ShowShipInfo( false );
			
			ss.shipData.energyLevels	= ss.energyMmt.level;
		}
	}

	public void ForgetTarget ()
	{
		target = null;
	}
    
    /// <summary>
    /// Stops for a missing target or one sharing the player's friend-foe system. Other ships with
    /// that system are flagged hostile before manned turrets and the fleet are given the target.
    /// </summary>
    public void OrderFire()
    {
	    if( target == null )
	    {
			return;
	    }
        SpaceShip   s = target.GetComponent<SpaceShip>();
	    if( s && s.ffSys != null )
	    {
		    if( s.ffSys == ss.ffSys )
		    {
                return;
		    }
			s.ffSys.FlagHostileToPlayer( true );
	    }
        	    
		Transform weaponSlots = tf.Find( "WeaponSlots" );
        for (int i = 0; i < weaponSlots.childCount; i++)
        {
            WeaponTurret ws = weaponSlots.GetChild(i).GetComponent<WeaponTurret>();
            if (ws && ws.manned)
            {
                ws.NotAttackingTime = 0;
                ws.SetTargetIfAble( target );
                ws.SetFocusTarget( target );
            }
        }
		FleetControl.instance.OrderFire( target );
    }

    /// <summary>
    /// Manned turrets get HoldFire(10); the fleet is ordered only when mercenariesToo is set.
    /// </summary>
    public void OrderHoldFire(bool mercenariesToo, bool permanent)
    {
	    Transform weaponSlots	= tf.Find( "WeaponSlots" );
        WeaponTurret ws = null;
        for (int i = 0; i < weaponSlots.childCount; i++)
        {
            ws = weaponSlots.GetChild(i).GetComponent<WeaponTurret>();
            if ( ws && ws.manned )
            {
			    ws.HoldFire( 10 );
            }
        }
        if( mercenariesToo )
	    {
	    	FleetControl.instance.OrderHoldFire();
	    }
    }
	
	/// <summary>
	/// Picks the valid entity closest to the stored aim point within 160 plus 40 per ship class, so
	/// class 2 searches 240. Colliders tagged Collider resolve to their owner entity.
	/// </summary>
	void FindTargetNew( bool enemiesOnly )
	{
		int			layerMask = 8704;
	    Entity 		ent = null;
	    Entity 		entClosest = null;
		Collider[] 	objects = Physics.OverlapSphere( mousePosition, 160f + ss.shipClass * 40, layerMask );
		
		////// Keep Current Target, given
		bool	keepCurrTarget = false;
		if( target != null )
		{
			// A current target of the requested kind, enemy or not, is kept when nothing new is
			// found.
			keepCurrTarget = enemiesOnly == ss.ffSys.TargetIsEnemy( target.GetComponent<Entity>().ffSys );
		}
		
		////// Find nearest enemy / ally target without currTarget;
		if( objects.Length > 0 )
		{
			float	dist;
			float	distClosest = 9999;
			for( int i = 0; i < objects.Length; i++ )
			{
				if( objects[ i ].CompareTag( "Collider" ) )
				{
					ent = objects[ i ].GetComponent<ColliderControl>().ownerEntity;
				}
				else
				{
					ent = objects[ i ].GetComponent<Entity>();
				}
				
				if( ent != ss && enemiesOnly == ss.ffSys.TargetIsEnemy( ent.ffSys ) )
				{
					bool	pass = true;
					
					///// Don't target own escorts, if not ordering to hold fire
					if( !enemiesOnly )
					{
						AIMercenary	merc = ent.GetComponent<AIMercenary>();
						if( merc != null && merc.guardTarget == transform )
						{
							pass = false;
						}
					}
					
					if( pass )
					{
						dist = Vector3.Distance( mousePosition, ent.transform.position );
						if( dist < distClosest )
						{
							entClosest = ent;
							distClosest = dist;
						}
					}
				}
			}
		}
		
		if( entClosest != null )
		{
			SetTarget( entClosest.transform );
			if( mainWeaponSpeed <= 0f )
			{
				GetMainWeaponSpeed();
			}
		}
        else if( !keepCurrTarget )  // If not keeping target, reset it
        {
        	ForgetTarget();
        }
	}
	
    /// <summary>
    /// Searches around the ship and cycles from cycleTarget, wrapping around and skipping self, the
    /// current target and the wrong kind. After one full pass without a match it returns
    /// keepCurrTarget, and the caller clears the target on false.
    /// </summary>
    bool FindTarget( bool enemiesOnly )
    {
		int			layerMask	= 8704;
		Transform 	candidate;
		Transform 	transClose;
        Collider[]	objects		= Physics.OverlapSphere( tf.position, 160f + ss.shipClass * 40, layerMask );

		////// Keep Current Target, given
		bool keepCurrTarget = false;
		if( target != null )
		{
			keepCurrTarget = enemiesOnly == ss.ffSys.TargetIsEnemy( target.GetComponent<Entity>().ffSys );
		}

		////// Avoid own target, and other type of target requested ( Enemy or Ally )
        if( objects.Length > 1 )
        {
            transClose = null;
            if( cycleTarget >= objects.Length ) cycleTarget = objects.Length - 1;
            int i = cycleTarget;
            for( int j = 0; transClose == null; j++ )
            {
                if( j >= objects.Length )
                {
                    return keepCurrTarget;
                }
                candidate = objects[ i ].transform;
				if( candidate.CompareTag( "Collider" ) )
				{
					candidate = ( candidate.GetComponent<ColliderControl>().ownerEntity ).transform;
				}
				if( candidate != tf )
                {
					if( candidate != target && enemiesOnly == ss.ffSys.TargetIsEnemy( candidate.GetComponent<Entity>().ffSys ) )
					{
	                    transClose = candidate;
					}
                }
                i++;
                if (i >= objects.Length) i = 0;
            }

            // Saves the index after the chosen candidate, so the next press continues from there.
            cycleTarget = i;
            SetTarget( transClose );
			if( mainWeaponSpeed <= 0 ) GetMainWeaponSpeed();
        }
        return true;
    }
	
	public void HailTarget()
	{
		if( target == null )
		{
			return;
		}
		AIControl	AIC	= target.GetComponent<AIControl>();
		// Requires an AI ship not already in the open dialog; the message and sound play only if
		// the AI accepts.
		if( AIC == null || AIC == NPCDialog.aic )
		{
			return;
		}
		if( AIC.RequestDialog( transform ) )
		{
			ipc.ShowText( Lang.Get( 6, 46, target.name ), 2f );
			SoundSys.PlaySound( 8, true );
		}
	}

    /// <summary>
    /// Same-target calls return early, skipping the UI refresh and sound. The tutorial shows only
    /// when mercenaries or a gunner can act on the target.
    /// </summary>
    public void SetTarget(Transform trans)
    {
        if (target == trans) return;
        target = trans;
	    puc.UpdateTargetInfo();

	    if( mercenaries.Count > 0 || ss.crew.HasSeatOccupied( CrewPosition.Gunner ) )
	    {
		    PChar.ShowTutorial( 49 );
	    }
	    SoundSys.PlaySound( 6, false );
	}

	public void CheckMercenaries()
	{
		for( int i = 0; i < mercenaries.Count; i++ )
		{
			if( mercenaries[ i ] == null )
			{
				// Stepping i back re-checks the entry that shifted into the removed slot.
				mercenaries.RemoveAt( i );
				i--;
			}
		}
	}
	
	/// <summary>
	/// Releases the guard target of the first mercenary whose character matches.
	/// </summary>
	public void RemoveMercenaryGO( AIMercenaryCharacter aiMercChar )
	{
		AIMercenary		merc;
		for( int i = 0; i < mercenaries.Count; i++ )
		{
			merc	= mercenaries[ i ].GetComponent<AIMercenary>();
			if( merc.aiMercChar == aiMercChar )
			{
				merc.RemoveGuardTarget( -1f );
				break;
			}
		}
	}
	
	/// <summary>
	/// Without includeMercs, only mercenaries whose character is a PlayerFleetMember are returned.
	/// </summary>
	public List<AIMercenary> GetCurrentFleet( bool includeMercs )
	{
		List<AIMercenary>	fleet	= new List<AIMercenary>();
		AIMercenary			merc;
		for( int i = 0; i < mercenaries.Count; i++ )
		{
			merc	= mercenaries[ i ].GetComponent<AIMercenary>();
			if( includeMercs || merc.aiMercChar is PlayerFleetMember )
			{
				fleet.Add( merc );
			}
		}
		return fleet;
	}
	
	public AIMercenary GetMercenary( AIMercenaryCharacter aiMercChar )
	{
		AIMercenary		merc;
		for( int i = 0; i < mercenaries.Count; i++ )
		{
			merc	= mercenaries[ i ].GetComponent<AIMercenary>();
			if( merc.aiMercChar == aiMercChar )
			{
				return merc;
			}
		}
		return null;
	}

    public void ScreenShake( float damage )
    {
	    // Intensity is damage over base HP, floored at 0.1, plus 0.3 below 30 percent HP. For
	    // example, 50 damage on 1000 HP gives 0.1, or 0.4 when HP is low. Shield is the fraction
	    // of the energy-adjusted shield maximum.
	    float	intensity	= damage / ss.stats.baseHP;
	    float	shield		= 0;
	    if( intensity < 0.1f ) intensity = 0.1f;
	    if( (ss.currHP / ss.stats.baseHP) < 0.3f ) intensity += 0.3f;
	    if( ss.stats.baseShield > 0f )
	    {
		    shield = ss.stats.currShield / (ss.stats.baseShield * ss.energyMmt.valueMod( 1 ));
	    }
        cameraControl.Shake( intensity, shield );
    }

    public void ScreenShakeBig( float intensity, bool isContinuous = false )
    {
	    // Only one-off shakes get the 0.1 floor.
	    if( intensity < 0.1f && !isContinuous ) intensity = 0.1f;
	    cameraControl.ShakeBig( intensity );
    }
    
    public void StopShake()
    {
	    cameraControl.StopShake();
    }

    /// <summary>
    /// Clears alive, shakes hard and closes panels before GameManager prepares the death and the
    /// fleet window closes.
    /// </summary>
    public void Die()
    {
	    alive	= false;
        ScreenShakeBig( 50, false );

        MenuControl.ClosePanels( false );
        GameManager.instance.PreparePlayerDeath();
        FleetControl.instance.Close( true );
    }

    /// <summary>
    /// Saved ship data is validated before the model, weapons and turrets are rebuilt from it;
    /// docked drones are recalled first. Mercenary ships then refresh their AI.
    /// </summary>
    public void CalculateShip( bool changeWeapon = false )
    {
	    // Update player ship data for save
	    if( dockingUI.playerDocked ) ss.ForceRecallDrones();
	    ss.ValidateSpaceShipData( 1 );
	    
	    // Update in game Player ship
	    ss.GetShipModel();
	    if( changeWeapon ) ss.LoadAllWeapons();
	    ss.UpdateWeaponTurretStats();
	    puc.UpdateUI();
        GameObject.FindGameObjectWithTag( "SecondaryCamera" ).GetComponent<MinimapControl>().UpdateMap( true, true );
        GetComponent<SpaceShip>().CallUpdateBar();
        
        for( int i = 0; i < mercenaries.Count; i++ )
        {
	        mercenaries[ i ].GetComponent<SpaceShip>().UpdateShipForAI();
        }
    }

    /// <summary>
    /// Returns -1 without a warp drive, 0 when out of range, otherwise a cost of at least 1. For
    /// example, distance 3 at 0.2 per sector gives 0.6, raised to 1.
    /// </summary>
    public float CheckWarpTo( float x, float y )
    {
        if( ss.stats.warpDistance == 0 )
        {
	        return -1;
        }
        Vector2 sectorXY 	= new Vector2( GameData.data.GetCurrentSector().realX, GameData.data.GetCurrentSector().realY );
        Vector2 xy       	= new Vector2( x, y );
        float dist          = Vector2.Distance( sectorXY, xy );

        if( dist > ss.stats.warpDistance ) return 0;

        float cost = dist * ss.stats.warpCostPerSector;
        if( cost < 1 ) cost = 1;

        return cost;
    }

    /// <summary>
    /// Places the lead marker where the target will be when a shot arrives. At distance 200 and
    /// weapon speed 100 the flight time is 2 s, so a relative velocity of 10 shifts it by 20. The
    /// target needs a Rigidbody.
    /// </summary>
    void ShowAimObject()
    {
        if( target == null || mainWeaponSpeed <= 0 || !ss.stats.hasAimObj )
        {
            AimObj.SetActive( false );
        }
        else
        {
            if( !AimObj.activeSelf ) AimObj.SetActive( true );
            AimObj.transform.position = target.position;
            float time = Vector3.Distance( target.position, tf.position ) / mainWeaponSpeed;
            Vector3 dist = target.GetComponent<Rigidbody>().velocity - rb.velocity;
            AimObj.transform.Translate( dist * time );
        }
    }

    public void InstallWeapons()
    {
	    if( weaponsTransform == null )
	    {
		    Start();
	    }

        // Destroy is deferred to the end of the frame, so each child is also unparented to make
        // GetChild(0) return the next one.
        int count = weaponsTransform.childCount;
        for (int i = 0; i < count; i++)
        {
            Destroy(weaponsTransform.GetChild(0).gameObject);
            weaponsTransform.GetChild(0).SetParent(null);
        }

        List<EquipedWeapon> playerWeapons   = GameData.data.spaceShipData.weapons;

        for (int i = 0; i < playerWeapons.Count; i++)
        {
            TWeapon thisWeapon	= GameData.data.weaponList[ playerWeapons[ i ].weaponIndex ];
            // A slot index beyond the ship's slots is lowered to the last slot, changing the saved
            // data. For example, 5 slots and index 7 become 4.
            while( playerWeapons[ i ].slotIndex >= ss.weaponSlotHeat.Length && playerWeapons[ i ].slotIndex > 0 )
            {
                playerWeapons[ i ].slotIndex--;
            }

	        WeaponCrafting.AddWeaponToShip( thisWeapon, playerWeapons[ i ].slotIndex, playerWeapons[ i ].rarity, playerWeapons[ i ].key, transform, playerWeapons.IndexOf( playerWeapons[ i ] ), true, playerWeapons[ i ].delayTime, ss );
        }
		ss.CacheWeaponObjects();
    }

    /// <summary>
    /// Coroutine that hides and blocks the ship and saves each mercenary with the destination
    /// sector before it warps out after a random delay. It then plays the effect and fade over
    /// scaled-time waits and loads the sector.
    /// </summary>
    public IEnumerator WarpToSector(TSector sector, bool usingJumpGate)
    {
	    GetComponent<Collider>().enabled = false;
	    tf.Find( "ShipModel" ).gameObject.SetActive( false );
	    tf.Find( "WeaponSlots" ).gameObject.SetActive( false );
	    ss.ForceRecallDrones();
	    
        // Jump gates skip the warp cooldown.
        if(!usingJumpGate) ss.warpCooldown = ss.stats.warpCooldownTime;
		
	    ipc.ShowWarning( Lang.Get( 6, 47, sector.x +", "+ sector.y ), 2 );
        BlockControls( false );
        rb.velocity = Vector3.zero;

        for (int i = 0; i < mercenaries.Count; i++ )
        {
            AIMercenary merc = mercenaries[i].GetComponent<AIMercenary>();
            merc.ResetCharPositions();
	        merc.aiMercChar.sectorIndex = GameData.data.sectors.IndexOf( sector );
	        merc.SaveCharData();
            merc.WarpDisappearInvoked( Random.Range( 0.01f, 0.89f ) );
        }
        mercenaries.Clear();
        ShowWarpEffect();
        yield return new WaitForSeconds(0.4f);
        InterfaceFade.inst.FadeOut(0.4f);
        yield return new WaitForSeconds(0.5f);

        float x = 0f;
        float y = 0f;

		// Arriving by gate places the ship beside the destination's gate that links back here,
		// offset by 30 plus 6 per ship class on both axes, so class 3 gives 48. Otherwise it
		// arrives at 0,0.
		if(usingJumpGate)
		{	
			for(int i = 0; i < sector.jumpGates.Count; i++)
			{
				if(sector.jumpGates[i].connectedSector == GameData.data.currentSectorIndex)
				{
					JumpGate j = sector.jumpGates[i];

					x = j.x + 30 + ss.shipClass * 6;
                    y = j.y + 30 + ss.shipClass * 6;
                }
			}
		}
        GameManager.instance.GetComponent<GameData>().GoToSector(sector.x, sector.y, x, y);
    }

    void ShowWarpEffect()
    {
        GameObject warp = (GameObject)Instantiate(ObjManager.GetObj("Effects/WarpEffect"), tf.position, tf.rotation);
        warp.GetComponent<AudioSource>().volume = SoundSys.SFXvolume;
    }
}   // END of PlayerControl Class
