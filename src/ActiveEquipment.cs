using System.Collections.Generic;
using UnityEngine;

//An activated equipment installed on a ship (SpaceShip.activeEquips). This base class runs drone equipment:
//its drones are made when installed and launched or recalled through the ship. AE_BuffBased runs the buffs.
public class ActiveEquipment
{
    public int id;                          // Equipment id (PassiveBuff: buff id)
    public Equipment equipment;
    public SpaceShip ss;
    public bool isPlayer;
    public KeyCode key;
    public int rarity = 1;
    public int qnt = 1;
    public bool active;
    public int saveCooldownID = -1;         // >= 0: cooldown kept in SpaceShipData (ship updates, saves)
    public bool saveState;                  // Active state kept in SpaceShipData, restored when the ship loads

    public static void AddActivatedEquipment(Equipment equipment, SpaceShip ss, KeyCode key, int rarity, int qnt)
    {
        ActiveEquipment ae = new ActiveEquipment();
        if (!equipment.IsDrone)
        {
            GameObject buffGO = ObjManager.GetObj("Buffs/" + equipment.refName);
            BuffStatusChange status = buffGO.GetComponent<BuffStatusChange>();
            AE_BuffBased buff = status != null && status.beginStatusName == ShipStatusName.Cloaked ? new AE_CloakingDevice() : new AE_BuffBased();
            buff.targetIsSelf = buffGO.GetComponent<BuffDistanceLimit>() == null;     // Buffs kept within reach of their owner go on a target
            buff.saveState = true;
            buff.saveCooldownID = equipment.activeEquipmentIndex;
            ae = buff;
        }
        ae.id = equipment.id;
        ae.equipment = equipment;
        ae.ss = ss;
        ae.isPlayer = ss.CompareTag("Player");
        ae.key = key;
        ae.rarity = rarity;
        ae.qnt = qnt;
        ss.activeEquips.Add(ae);
        ae.AfterConstructor();
    }

    int droneType
    {
        get { return equipment.effects[0].type == (int)EquipType.RepairDrone ? DroneType.Repair : DroneType.Attack; }
    }

    List<Drone> GetDrones()
    {
        return (droneType == DroneType.Repair ? ss.repairDrones : ss.attackDrones).FindAll(d => d.ae == this);
    }

    public virtual void AfterConstructor()
    {
        ss.InstantiateDrones(droneType, qnt, (int)equipment.effects[0].value, equipment.EnergyCost(ss.shipClass, rarity), key, this);
    }

    // Launches the drones (shift: repair drones work on the own ship), or recalls them
    public virtual void ActivateDeactivate(bool shift, Transform target = null)
    {
        ss.DeployRecallDrones(droneType, shift, this);
        active = ss.GetDroneStatus(droneType, this);
    }

    // The drones keep copies of the key and energy cost
    public virtual void AfterShipUpdate()
    {
        foreach (Drone d in GetDrones())
        {
            d.key = key;
            d.energyCost = equipment.EnergyCost(ss.shipClass, rarity);
        }
    }

    public virtual void AfterDeactivate()
    {
        RemoveSaveState();
    }

    // The ship destroys the drones after this
    public virtual void Uninstall()
    {
        active = false;
    }

    // The AI launches and recalls drones itself (AIControl.repairDronesAE/attackDronesAE): keep their state
    public virtual bool ShouldBeActivated(AIControl aic)
    {
        return active;
    }

    public void SaveState()
    {
        if (saveState && equipment != null)
            ss.shipData.SaveAEState(equipment.activeEquipmentIndex);
    }

    public void RemoveSaveState()
    {
        if (saveState && equipment != null)
            ss.shipData.RemoveAEState(equipment.activeEquipmentIndex);
    }
}
