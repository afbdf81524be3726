/*
 * Has empty Start and Update methods, so attaching it adds no behaviour.
 */
using UnityEngine;

public class ItemRoot : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
