/*
 * Applies arrow-key torque about the wheel's local X axis each frame and feeds the resulting spin,
 * scaled and clamped, to the motion-vector material.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    private static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Unity's default cap of 7 rad/s would keep amount below 0.07.
        m_Rigidbody.maxAngularVelocity = 100.0f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1.0f * acceleration, 0.0f, 0.0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1.0f * acceleration, 0.0f, 0.0f), ForceMode.Acceleration);
        }

        // The X spin is negated and divided by 100, so -30 rad/s gives 0.3, which the clamp below
        // cuts to 0.25.
        float amount = -m_Rigidbody.angularVelocity.x / 100.0f;

        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(amount, -0.25f, 0.25f));
        }
    }
}
