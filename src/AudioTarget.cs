/*
 * Keeps this object at the offset from target that it had at Start, measured once there, and while
 * the game is not running shifts it by a further (-8.5, 15.2, -8.5).
 */
using UnityEngine;
using UnityEngine.Events;

public class AudioTarget: MonoBehaviour
{
    public Transform target;
    Vector3 offset;
    gameScript gameScriptReference;

    void Start()
    {
        gameScriptReference = GameObject.Find("GameController").GetComponent<gameScript>();
        offset = transform.position - target.transform.position;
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
