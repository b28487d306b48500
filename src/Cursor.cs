/*
 * Moves this object by 5 local units per frame for each held arrow key, so its speed depends on
 * frame rate; Left and Up together move it (-5, 5) per frame.
 */
using UnityEngine;

public class Cursor : MonoBehaviour
{
    private float speed = 5.0f;
	
	void Start()
	{
	}
	
	void Update()
	{
        if (InputManager.GetKey(KeyCode.LeftArrow)) {
            transform.localPosition += Vector3.left*speed;
        }
        if (InputManager.GetKey(KeyCode.RightArrow)) {
            transform.localPosition += Vector3.right*speed;
        }
        if (InputManager.GetKey(KeyCode.UpArrow)) {
            transform.localPosition += Vector3.up*speed;
        }
        if (InputManager.GetKey(KeyCode.DownArrow)) {
            transform.localPosition += Vector3.down*speed;
        }
	}
}
