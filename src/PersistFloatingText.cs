/*
 * Shows a floating number that keeps a running total. Each AddValor adds to it, redraws it and
 * snaps the label back to its start position, while Update drifts the label upward at 50 units per
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

public class PersistFloatingText : MonoBehaviour
{
    float valor;
    Text label;
    Vector3 initialPos = new Vector3(50f, 0f, 0f);

    private void Awake()
    {
        Setup();
    }

    void Setup()
    {
        label = GetComponent<Text>();
    }

    void Update()
    {
        transform.Translate(new Vector3(0f, 50f, 0f) * Time.deltaTime);
    }

    public void AddValor(float amount, Color color, int textSize)
    {
        // AddValor can run before Awake, so the Text is fetched on demand.
        if (label == null) Setup();
        valor += amount;
        label.color = color;
        label.fontSize = textSize + 2;
        label.text = valor.ToString("0");
        transform.localPosition = initialPos;
    }

    public void SetY(float newY)
    {
        // Only y changes; x stays 50, which AddValor's reset also uses.
        initialPos.y = newY;
        transform.localPosition = initialPos;
    }

}
