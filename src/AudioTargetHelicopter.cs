/*
 * Follows target at a fixed offset built from two hard-coded positions, which works out to (-40.1,
 * 47.83, -40.48), and adds a further (-7.2, 2.2, -7.2) whenever the game is not running.
 */
using UnityEngine;
using UnityEngine.Events;

public class AudioTargetHelicopter : MonoBehaviour
{
    public Transform target;
    Vector3 offset;
    gameScript gameScriptReference;

    void Start()
    {
        gameScriptReference = GameObject.Find("GameController").GetComponent<gameScript>();
        offset = new Vector3(-20.3f, 57.4f, -70.9f) - new Vector3(19.8f, 9.57f, -30.42f);
    }
    private void Update()
    {
        if (gameScriptReference.inGame())
        {
            transform.position = target.transform.position + offset;
        } else
        {
            transform.position = target.transform.position + offset + new Vector3(-7.2f, 2.2f, -7.2f);
        }
    }
}
