/*
 * Turns this object to face the player transform each frame, when one is assigned.
 */
using UnityEngine;

public class LookToPlayer : MonoBehaviour {
    public Transform player;

	void Start () {
		
	}
	
	void Update () {
		if(player != null)
        {
            transform.LookAt(player);    
        }
	}
}
