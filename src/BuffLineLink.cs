using UnityEngine;

public class BuffLineLink : BuffBase
{
    public Gradient colorGradient;
    public Material material;
    public float width = 4;
    public float widthVariation = 0.5f;

    Transform targetTrans;
    LineRenderer lineRenderer;

    protected override void Setup()
    {
        base.Setup();

        // Link with caster and target
        targetTrans = targetEntity.transform;

        // Create the Component and cache it
        lineRenderer = GetComponent<LineRenderer>();
        if (lineRenderer == null)
        {
            // Material and gradient are set only when the renderer is created here. An existing
            // LineRenderer keeps its own.
            lineRenderer = gameObject.AddComponent<LineRenderer>();
            lineRenderer.material = material;
            lineRenderer.colorGradient = colorGradient;
        }
    }

    void SetLine()
    {
        // Refresh the line to the new objects' positions
        lineRenderer.SetPosition(0, ownerTrans.position);
        // Index 0 is the owner and index 1 the target. This needs the renderer to have two
        // positions.
        lineRenderer.SetPosition(1, targetTrans.position);

        // Width jitters every frame. Example: width 4 and variation 0.5 give 3.5 to 4.5.
        float w = width + Random.Range(-widthVariation, widthVariation);
        lineRenderer.startWidth = w;
        lineRenderer.endWidth = w;
    }

    void Update()
    {
        // The target objects can die, so ensure they still exists before retrieving their position
        if (targetTrans != null && ownerTrans != null)
        {
            // Skipped once either end is gone, so the line keeps its last positions.
            SetLine();
        }
    }

    protected override void Begin()
    {
        base.Begin();

        // Ensure the line will be set in the 1st update
        SetLine();
        // Positions are set before enabling, so the first drawn frame has no stale line.
        lineRenderer.enabled = true;
    }

    protected override void End()
    {
        // The component stays on the object, so a later Setup finds it through GetComponent.
        base.End();

        // Disable the Component instead of destroying it
        lineRenderer.enabled = false;
    }
}
