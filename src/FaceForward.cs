/*
 * When tracking is on and the head Transform has arrived through PlatformManager.IsReady, each
 * LateUpdate turns this object to face the head's forward flattened to horizontal, so it follows
 * yaw only.
 */
using UnityEngine;

public class FaceForward : MonoBehaviour 
{
	Transform Track;
	public bool tracking = false;

	public void SetTracking(bool track)
	{
		tracking = track;
	}

	void Awake()
	{
		PlatformSystem.PlatformManager.IsReady((mngr)=>{
			Track = mngr.Camera.Head;
		});
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		if (tracking && Track)
		{
			var forw = Track.forward;
			forw.y = 0;
			forw.Normalize();
			transform.LookAt(forw * 100 + transform.position);
		}
	}
}
