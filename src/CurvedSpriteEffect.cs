/*
 * Runs each GameBase.BaseEffect in array order against this object's CurvedSprite: Start once,
 * then Update every frame. Awake caches the sprite before either runs.
 */
using UnityEngine;

[RequireComponent(typeof(CurvedSprite))]
public class CurvedSpriteEffect : MonoBehaviour 
{
	public GameBase.BaseEffect[] Effects;
	CurvedSprite sprite;

	void Awake()
	{
		sprite = GetComponent<CurvedSprite>();
	}

	void Start()
	{
		foreach (var eff in Effects)
		{
			eff.Start(sprite);
		}
	}
	
	// Update is called once per frame
	void Update () {
		foreach (var eff in Effects)
		{
			eff.Update(sprite);
		}
	}
}
