/*
 * Drives one weapon-mount button in a ship info panel: it shows the turret placed at this slot
 * index, its firing arc, an extra-barrel sprite and a special-stats star, plus the slot's tooltip
 * and click handling. Validate lazily finds the parent ShipInfo, the child images and the player's
 * matching WeaponTurret, and every entry point calls it or relies on Start having done so. Setup
 * redraws the slot from a given turret and ends by clearing any selection blink. Clicks and right
 * clicks are forwarded to ShipInfo by slot index, according to its gearMode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponPlaceSlot : MonoBehaviour
{
    /// <summary>
    /// Used both as the child index under the player's "WeaponSlots" transform and as the slot
    /// number passed to ShipInfo.
    /// </summary>
    public sbyte weaponPlaceSlotIndex;
    Tooltip tooltip;
    ShipInfo shipInfo;
    GameObject btnKnob;
    GameObject imgStar;
    WeaponTurret wt;
    Image imgButton;

    void Start()
    {
        Validate();
    }
    /// <summary>
    /// The first block runs only while shipInfo is null, so the hierarchy lookups happen once. The
    /// turret lookup is retried on each call until a player exists and the index is within the
    /// child count.
    /// </summary>
    void Validate()
    {
        if (shipInfo == null)
        {
            shipInfo = transform.parent.parent.parent.parent.GetComponent<ShipInfo>();
            imgButton = transform.GetChild(0).GetComponent<Image>();
            btnKnob = transform.GetChild(0).Find("ImageKnob").gameObject;
            imgStar = transform.GetChild(0).Find("ImageStar").gameObject;

            if (GameObject.FindGameObjectWithTag("MainCanvas"))
            {
                tooltip = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").GetComponent<Tooltip>();
            }
        }
        if (wt == null && GameManager.instance.Player != null)
        {
            Transform weaponSlots = GameManager.instance.Player.transform.Find("WeaponSlots");
            if (weaponSlots && weaponPlaceSlotIndex < weaponSlots.childCount)
            {
                wt = weaponSlots.GetChild(weaponPlaceSlotIndex).GetComponent<WeaponTurret>();
            }
        }
    }
    /// <summary>
    /// Validate may fill wt from the player, but newWT then overwrites it, so passing null shows an
    /// empty slot.
    /// </summary>
    public void Setup(WeaponTurret newWT)//call on refresh data
    {
        Validate();
        wt = newWT;
        Image imgArch = transform.GetChild(0).Find("ImageArch").GetComponent<Image>();
        imgArch.gameObject.SetActive(wt != null);
        btnKnob.SetActive(false);
        if (wt)
        {
            imgArch.gameObject.SetActive(true);
            if (wt.type == WeaponTurretType.limitedArch)
            {
                if (wt.degreesLimit > 0)
                {
                    float archSize = wt.degreesLimit;
                    // Very narrow arcs are drawn at least 21 degrees wide. For example, a limit of
                    // 90 rotates the image by 45 degrees with fillAmount 0.25.
                    if (archSize < 21)
                    {
                        archSize = 21;
                    }
                    imgArch.transform.localEulerAngles = new Vector3(0, 0, archSize / 2);
                    imgArch.fillAmount = archSize / 360;
                }
                else
                {
                    imgArch.gameObject.SetActive(false);
                }
            }
            else
            {
                imgArch.fillAmount = 1;
            }
            imgStar.SetActive(wt.hasSpecialStats);
            // Smaller arcs get a larger image: fill 1 gives 28 units, and fill 0.25 gives 28 + 11
            // × 0.75 = 36.25.
            float archImageSize = Mathf.Lerp(28, 39, 1 - imgArch.fillAmount);
            imgArch.rectTransform.sizeDelta = new Vector2(archImageSize, archImageSize);
            transform.Find("Button").gameObject.SetActive(true);
            transform.Find("Capacity").gameObject.SetActive(true);
            if (shipInfo != null && shipInfo.gearMode == 2)
            {
                transform.Find("Capacity").gameObject.SetActive(false);
            }
            if (wt.extraBarrels != null && wt.extraBarrels.Length > 0)
            {
                // The sprite suffix is the barrel count plus one and is capped at 4. One extra
                // barrel gives cannon_slot_2, and three or more give cannon_slot_4.
                if (wt.extraBarrels.Length < 4)
                {
                    imgButton.sprite = ObjManager.GetSprite("Sprites/cannon_slot_" + (wt.extraBarrels.Length + 1));
                }
                else
                {
                    imgButton.sprite = ObjManager.GetSprite("Sprites/cannon_slot_4");
                }
            }
            else
            {
                imgButton.sprite = ObjManager.GetSprite("Sprites/cannon_slot");
            }
        }
        else
        {
            imgStar.SetActive(false);
            // An empty slot stays clickable only in gearMode 0 or when there is no ShipInfo. In
            // other modes it is hidden.
            if (shipInfo == null || shipInfo.gearMode == 0)
            {
                transform.Find("Button").gameObject.SetActive(true);
                transform.Find("Capacity").gameObject.SetActive(true);
                imgButton.sprite = ObjManager.GetSprite("Sprites/cannon_slot");
            }
            else
            {
                transform.Find("Button").gameObject.SetActive(false);
                transform.Find("Capacity").gameObject.SetActive(false);
            }
        }
        // A redraw always ends with the selection knob off and any blink stopped.
        StopBlink();
    }
    public void MouseEnter()
    {
        if (tooltip != null)
        {
            // Validate runs here again so a turret placed since the last refresh is still found.
            // The tooltip text comes from ShipInfo, which must already be resolved.
            Validate();
            tooltip.sprite = null;
            if (wt && wt.spriteName != "")
            {
                tooltip.sprite = ObjManager.GetSprite("Sprites/" + wt.spriteName);
            }
            tooltip.showExtras = false;
            tooltip.showImageText = false;
            tooltip.ShowItem(shipInfo.GetTurretSlotString(weaponPlaceSlotIndex, wt), false, false);
        }
    }
    public void MouseExit()
    {
        if (tooltip != null)
        {
            tooltip.gameObject.SetActive(false);
        }
    }
    public void MouseDown()
    {
        // Only a right-button press on an occupied slot toggles alternate fire. ShipInfo is then
        // told which slot changed.
        if (Input.GetMouseButtonDown(1) && wt != null)
        {
            wt.alternateFire = !wt.alternateFire;
            shipInfo.ChangeAlternateExtraFireOnSlot(weaponPlaceSlotIndex);
            SoundSys.PlaySound(SoundSys.Sound.Morph, false);
        }
    }
    public void SlotClick()
    {
        if (shipInfo.gearMode == 0)
        {
            shipInfo.ChangeWeaponSlot(weaponPlaceSlotIndex);
            // The short delay lets the slot change take effect before the tooltip is rebuilt.
            Invoke("MouseEnter", 0.05f);

        }
        if (shipInfo.gearMode == 2)
        {
            shipInfo.ChangeGunnerSlot(weaponPlaceSlotIndex);
            Invoke("MouseEnter", 0.05f);
        }
    }
    public void ShowSelectedButton(bool blink)
    {
        if (btnKnob == null)
        {
            // If Validate has not run yet, the knob is taken as the first child of the button
            // image.
            btnKnob = transform.GetChild(0).GetChild(0).gameObject;
        }
        if (blink)
        {
            // Starting the coroutine by name lets StopBlink cancel it through StopAllCoroutines.
            StartCoroutine("BlinkSelectedButton");
        }
        else
        {
            btnKnob.SetActive(true);
        }
    }
    public void StopBlink()
    {
        StopAllCoroutines();
        if (btnKnob != null) this.btnKnob.SetActive(false);
    }
    /// <summary>
    /// The knob flashes black and white for about a quarter second, then stays visible and black.
    /// </summary>
    IEnumerator BlinkSelectedButton()
    {
        btnKnob.SetActive(true);
        btnKnob.GetComponent<Image>().color = Color.black;
        yield return new WaitForSeconds(0.04f);
        btnKnob.GetComponent<Image>().color = Color.white;
        yield return new WaitForSeconds(0.07f);
        btnKnob.GetComponent<Image>().color = Color.black;
        yield return new WaitForSeconds(0.07f);
        btnKnob.GetComponent<Image>().color = Color.white;
        yield return new WaitForSeconds(0.07f);
        btnKnob.SetActive(true);
        btnKnob.GetComponent<Image>().color = Color.black;
    }
}
