/*
 * Follows target at a fixed offset built from two hard-coded positions, which works out to (-43.7,
 * 57.8, -46.33), and adds a further (-8.5, 15.2, -8.5) whenever the game is not running.
 */
using UnityEngine;
using UnityEngine.Events;

public class AudioTargetBoeing : MonoBehaviour
{
    public Transform target;
    Vector3 offset;
    gameScript gameScriptReference;

    void Start()
    {
        gameScriptReference = GameObject.Find("GameController").GetComponent<gameScript>();
        offset = new Vector3(-16, 110.4f, -56) - new Vector3(27.7f, 52.6f, -9.67f);
    }
    private void Update()
    {
        if (gameScriptReference.inGame())
        {
            transform.position = target.transform.position + offset;
        }
        else
        {
            transform.position = target.transform.position + offset + new Vector3(-8.5f, 15.2f, -8.5f);
        }
    }
}
