using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Both Unity callbacks are empty, so attaching this component has no effect.
/// </summary>
public class NewBehaviourScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
