/*
 * Manages the new-game slot for an optional starting crew member. It opens the crew list through
 * PerkDB and asks NewGameSetupControl to accept the pick. It shows the accepted crew member in a
 * PerkControl it creates on first use. The slot starts locked when no crew members are unlocked.
 */
using UnityEngine;

public class StartingCrewControl : MonoBehaviour {
	public bool locked;
    public GameObject basePerkGO;
    public NewGameSetupControl newGameSC;

    private GameObject emptyPerkGO;
	private GameObject perkGO;
	private GameObject btnRemove;
	private GameObject imgLock;

	/// <summary>
	/// Runs its setup once; a non-null emptyPerkGO marks it as done.
	/// </summary>
	private void Validate()
	{
		if (emptyPerkGO != null) {
			return;
		}
		emptyPerkGO = transform.Find ("EmptyPerk").gameObject;
		btnRemove = transform.Find ("BtnRemove").gameObject;
		imgLock = transform.Find ("ImgLock").gameObject;

		newGameSC = GameObject.Find ("MainMenu").transform.Find ("NewGameSetup").GetComponent<NewGameSetupControl> ();
		btnRemove.SetActive (false);
		locked = GenData.GetUnlockedCrewMembers ().Count == 0;
		imgLock.SetActive (locked);
		emptyPerkGO.transform.Find ("TextAdd").gameObject.SetActive(!locked);

	}

	private void Start()
	{
        Validate();
    }

	public bool AddCrewman(int crewMemberID)
	{
		Validate ();
		// Ids of 1000 or more are refused before anything changes.
		if (crewMemberID >= 1000) {
			Debug.Log ("ERROR, crew member ID > 1000");
			return false;
		}
		CrewMember crewMember = CrewDB.GetPredefinedCrewMember (crewMemberID);


		// Nothing is shown unless the new game setup accepts the id.
		if(!newGameSC.SetStartingCrewman(crewMemberID)) {
			return false;
		}
		if (perkGO == null) {
			perkGO = GameObject.Instantiate (basePerkGO, transform);
			// Moved after the new slot so the remove button and lock image draw over it.
			btnRemove.transform.SetAsLastSibling ();
			imgLock.transform.SetAsLastSibling ();
		}
		// No panel is passed, so clicking the shown crewman does nothing.
		perkGO.GetComponent<PerkControl> ().SetupCrewman (crewMember, null);
		perkGO.gameObject.SetActive (true);
		btnRemove.SetActive (true);
		return true;
	}

    public void CallOpenCrewPanel()
    {
        Validate();
        if(!locked)
        PerkDB.OpenCrewMembers(this);
    }

    /// <summary>
    /// Locked slots ignore removal unless forced. Setting -1 clears the chosen crew member before
    /// the points are redrawn.
    /// </summary>
    public void RemoveCrewman(bool forced)
	{
		if (perkGO != null && (!locked || forced)) {
			newGameSC.newGameSetup.crewMemberID = -1;
			perkGO.gameObject.SetActive (false);
			newGameSC.ShowStartingPoints ();
			btnRemove.SetActive (false);
		}
	}

	public void SetLockMode(bool lockMode)
	{
		Validate ();
		locked = lockMode;
		if (lockMode) {
			imgLock.SetActive (true);
			btnRemove.SetActive (false);
		} else {
			imgLock.SetActive (false);
			btnRemove.SetActive (true);
		}
	}
}
