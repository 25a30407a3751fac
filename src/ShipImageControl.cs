/*
 * Shows a preview of one ship model. Setup replaces the child under "Model" with a fresh copy of
 * the requested ship prefab and strips its gameplay parts so only the visible model remains. It
 * then fits the camera height, light range and spin speed to the ship's size and class. A call
 * with the model ID already shown does nothing, so Setup can run every time the preview opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipImageControl : MonoBehaviour
{
    public int currModelID = -1;
    public Vector3 cameraPos = new Vector3(0f, 2.5f, -5.5f);

    private Transform modelTrans, cameraBaseTrans, cameraGO;
    private Light lightObj;
    private ModelRotator rotator;

    /// <summary>
    /// Looks up the same children by fixed names and indexes on each call: the camera is the first
    /// child of "CameraBase", and the light is the first child of the camera.
    /// </summary>
    private void Validate()
    {
        modelTrans = transform.Find("Model");
        rotator = modelTrans.GetComponent<ModelRotator>();
        cameraBaseTrans = transform.Find("CameraBase");
        cameraGO = cameraBaseTrans.GetChild(0);
        lightObj = cameraGO.GetChild(0).GetComponent<Light>();
    }

    public void Setup(int modelID)
    {
        Validate();
        if (modelID != currModelID)
        {
            if (modelTrans.childCount > 0)
            {
                // Destroy only takes effect at the end of the frame, so the old model is also
                // detached at once, leaving the new instance as the only child.
                Destroy(modelTrans.GetChild(0).gameObject);
                modelTrans.GetChild(0).SetParent(null);
            }

            // The ID is written with two digits, so 7 gives "ShipModel07".
            GameObject newModel = Instantiate(ObjManager.GetShip("Ship Models/ShipModel" + modelID.ToString("D2")), modelTrans);
            Transform modelTransform = newModel.transform;

            ShipModelData sModelData = modelTransform.GetComponent<ShipModel>().data;

            Vector3 modelScale = new Vector3(sModelData.sizeScale, sModelData.sizeScale, sModelData.sizeScale);

            // Class 0 to 2 puts the camera at height 4, and higher classes put it at 3.
            if ((int)sModelData.shipClass <= 2)
            {
                cameraPos.y = 4f;
            }
            else
            {
                cameraPos.y = 3f;
            }

            cameraGO.localPosition = cameraPos;

            // The light reaches further for bigger ships: a sizeScale of 1 gives a range of 45.
            lightObj.range = 10f + 35f * sModelData.sizeScale;

            // Higher classes spin more slowly: class 0 turns at 50 and class 5 at 20 degrees per
            // second.
            rotator.rotationVelocity.y = 50 - (int)sModelData.shipClass * 6;

            // Removes the thrusters, ship behaviour, collider, turret scripts and muzzle flashes,
            // so the copy only displays.
            Destroy(modelTransform.Find("Thrusters").gameObject);

            Destroy(modelTransform.GetComponent<SpaceShip>());

            Destroy(modelTransform.GetComponent<Collider>());

            Transform wSlot = modelTransform.Find("WeaponSlots");

            for (int i = 0; i < wSlot.childCount; i++)
            {
                WeaponTurret wTurret = wSlot.GetChild(i).GetComponent<WeaponTurret>();
                if (wTurret != null)
                {
                    Destroy(wTurret);
                }

                if (wSlot.GetChild(i).Find("MuzzleFlash"))
                {
                    Destroy(wSlot.GetChild(i).Find("MuzzleFlash").gameObject);
                }
            }

            modelTransform.localScale = modelScale;
            modelTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
            // The camera base gets the same scale, so the fixed cameraPos offset grows with the
            // ship and keeps it framed.
            cameraBaseTrans.localScale = modelScale;

            // The ID is recorded last, so a repeat call with the same ID skips all of this.
            currModelID = modelID;
        }
    }
}
