using System.Collections.Generic;
using UnityEngine;

public class BuffShaderChange : BuffBase
{
    public Material baseMaterialPC;
    public Material baseMaterialAI;
    Material material;

    public float activateDelay = 0.5f;

    MeshRenderer[] meshRenderers;
    Material[] originalMaterials;

    GameObject thrustersGO;
    float yOffset;
    int status; // 0 = Disabled / 1 = After Delay / 2 = Full Enabled

    float count;

    protected override void Setup()
    {
        base.Setup();

        // Fleet and Target's color schemes differ
        if (isTargetPlayer)
        {
            // The player and the player's fleet use the PC material. Every other ship uses the AI
            // one.
            material = baseMaterialPC;
        }
        else
        {
            AIControl aic = targetSS.GetComponent<AIControl>();
            if (aic != null && aic.isPlayerFleet)
            {
                material = baseMaterialPC;
            }
            else
            {
                material = baseMaterialAI;
            }
        }

        // Get the ship parts (Model, weapons and thrusters) for Material changing
        thrustersGO = targetSS.transform.Find("ShipModel").GetChild(0).Find("Thrusters").gameObject;

        // Assumes ShipModel's first child holds both "Thrusters" and "Model".
        MeshRenderer[] modelMesh = targetSS.transform.Find("ShipModel").GetChild(0).Find("Model").GetComponentsInChildren<MeshRenderer>();
        MeshRenderer[] weaponsMesh = targetSS.transform.Find("WeaponSlots").GetComponentsInChildren<MeshRenderer>();

        // Gather all MeshRendereer into a single array and a copy of its current materials
        meshRenderers = new MeshRenderer[modelMesh.Length + weaponsMesh.Length];
        // Model renderers come first, then weapons. originalMaterials uses the same indices.
        modelMesh.CopyTo(meshRenderers, 0);
        weaponsMesh.CopyTo(meshRenderers, modelMesh.Length);

        originalMaterials = new Material[meshRenderers.Length];
        for (int m = 0; m < meshRenderers.Length; m++)
        {
            // Reading .material gives this renderer's own instance. End puts that instance back.
            originalMaterials[m] = meshRenderers[m].material;
        }

        // Setup leaves the buff idle. Only Begin starts the delay.
        status = 0;
    }

    /// <summary>
    /// When Activated, sets a count to the activation delay. When it ends, sets the materials
    /// </summary>
    void Update()
    {
        // Prepare to set the buff to enabled
        if (status == 1)
        {
            count -= Time.deltaTime;

            if (count <= 0)
            {
                // Try to refresh the Setup in case there was a ship swap
                if (meshRenderers != null && meshRenderers[0] == null)
                {
                    // A destroyed first renderer means the arrays are stale. Setup rebuilds them
                    // and the original materials.
                    Setup();
                }

                status = 2;
                SetMaterials();
            }
        }

        // Special, looping scrolling texture (like a forcefield effect)
        if (status == 2)
        {
            // Safety check in case the Setup gets broken somehow
            if (meshRenderers[0] == null)
            {
                Setup();
                SetMaterials();
                status = 2;
            }

            // The offset grows by 1 per second and is never wrapped here.
            yOffset += Time.deltaTime * 1;
            // Every renderer set in SetMaterials uses this material, so they all scroll together.
            material.mainTextureOffset = new Vector2(0, yOffset);
        }
    }

    /// <summary>
    /// Called after the activation delay.
    /// Set the materials of each MeshRenderer of the ship (Model, Thrusters and Weapons)
    /// </summary>
    void SetMaterials()
    {
        foreach (MeshRenderer mr in meshRenderers)
        {
            mr.material = material;
        }

        // Desactivate Thrusters's VFX only (as they can't change the colors)
        if (thrustersGO != null)
        {
            thrustersGO.SetActive(false);
        }

        // Refresh ship bar's color, if applicable
        if (!isTargetPlayer)
        {
            targetSS.CallUpdateBar();
        }

        yOffset = 0;

        // Set only after the swap, so End restores materials only if they were replaced.
        needToResetTempValues = true;
    }

    protected override void Begin()
    {
        base.Begin();

        // Set a count to delay the colors application
        count = activateDelay;
        status = 1;
    }

    protected override void End()
    {
        // Do not change the materials if we are ending the game (maintain the materials for nice Main Menu background effect)
        if (!GameManager.instance.inGame)
        {
            // This return also skips the status reset and base.End.
            return;
        }

        // Prevent materials issues by checking if this should happen
        if (needToResetTempValues)
        {
            // Reset all Mesh Renderer's materials
            for (int m = 0; m < meshRenderers.Length; m++)
            {
                meshRenderers[m].material = originalMaterials[m];
            }

            // Reactivate Thrusters
            if (thrustersGO != null && !buffControl.beingDestroyed)
            {
                // Thrusters stay off while the buff object is being destroyed.
                thrustersGO.SetActive(true);
            }

            // Refresh Color
            if (!isTargetPlayer)
            {
                targetSS.CallUpdateBar();
            }

            // Also reset the offset
            material.mainTextureOffset = new Vector2(0, 0);

            needToResetTempValues = false;
        }

        // Status 0 stops both the delay and the scrolling in Update.
        status = 0;
        base.End();
    }
}
