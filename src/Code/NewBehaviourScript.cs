using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
    public NewBehaviourScript() { }

    // Use this for initialization
    void Start() { }

    // Update is called once per frame
    void Update() { }
}
