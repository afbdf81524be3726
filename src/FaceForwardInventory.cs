/*
 * Each LateUpdate aims this object along the head's forward once PlatformManager.IsReady has
 * supplied the head.
 */
using UnityEngine;

public class FaceForwardInventory : MonoBehaviour 
{
	Transform Track;
	
	void Awake()
	{
		PlatformSystem.PlatformManager.IsReady((mngr)=>{
			Track = mngr.Camera.Head;
		});
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		if (Track != null)
		{
			var forw = Track.forward;
			forw.Normalize();
			if (forw.y < 0.0f)
			{
				var xzForw = forw;
				xzForw.y = 0.0f;
				xzForw.Normalize();
				var angle = Mathf.Acos(Vector3.Dot(forw, xzForw)) * Mathf.Rad2Deg;
				var maxLift = 7.5f;
				var minAngle = 10.0f;
				var maxAngle = 30.0f;
				if (angle < minAngle)
				{
					angle = minAngle;
				}
				else if(angle > maxAngle)
				{
					angle = maxAngle;
				}
				// Pitch is clamped to 10–30 degrees and eased. Looking 20 degrees down gives val
				// 0.5, SmoothStep 0.5 and a 3.75 degree rotation about this object's right axis.
				// Ten degrees or less gives no rotation, and 30 or more gives the full 7.5.
				var val = (angle - minAngle) / (maxAngle - minAngle);

				forw = Quaternion.AngleAxis(-Mathf.SmoothStep(0.0f, 1.0f, val) * maxLift, transform.right) * forw;
			}
			transform.LookAt(forw * 100 + transform.position);
		}
	}
}
