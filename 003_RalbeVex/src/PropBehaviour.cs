using UnityEngine;

/// <summary>
/// Only carries a Prop reference; Start and Update are empty.
/// </summary>
public class PropBehaviour : MonoBehaviour
{
    public Prop data;
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {

    }
}
