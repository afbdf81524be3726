/*
 * Cycles the light through random picks from Colors. Only the hue is interpolated, over Duration
 * divided by the number of colors, and then the light snaps to the target and picks another. An
 * empty array disables the component.
 */
using UnityEngine;
using Utils.Graphics;
using System.Collections;

[RequireComponent(typeof(Light))]
public class FlickerLight : MonoBehaviour 
{
	public Color[] Colors;
	public float Duration = 1.0f;

	IEnumerator Start()
	{
		if (Colors.Length == 0)
		{
			enabled = false;
			yield break;
		}
		var light = GetComponent<Light>();

		var startColor = HSBColor.FromColor(Colors[Random.Range(0, Colors.Length)]);
		var endColor = HSBColor.FromColor(Colors[Random.Range(0, Colors.Length)]);
		var curColor = startColor;

		// With Duration 1 and four colors, each segment lasts 0.25 seconds.
		var timeToChange = Duration / Colors.Length;
		var curTime = 0.0f;

		while (true)
		{
			light.color = curColor.ToColor();
			yield return null;

			curTime += Time.deltaTime;
			if (curTime >= timeToChange)
			{
				curTime = 0.0f;
				curColor = endColor;
				startColor = endColor;
				endColor = HSBColor.FromColor(Colors[Random.Range(0, Colors.Length)]);
			}
			else
			{
				curColor.h = Mathf.Lerp(startColor.h, endColor.h, curTime / timeToChange);
			}
		}
	}
}
