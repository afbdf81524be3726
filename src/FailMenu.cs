/*
 * Fills and shows the fail panel. Old title images are destroyed and the location title is loaded
 * by level name. Replay and Exit are rebound so that each click fades out through CanvasFader,
 * deactivates the panel and runs its callback. Show ends by playing the Fail state.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class FailMenu : MonoBehaviour 
{
	public Transform TitleRoot;
	public Button Replay;
	public Button Exit;

	/// <summary>
	/// Replaces the title image on each call; the buttons stay enabled during the fade.
	/// </summary>
	public void Show(GameBase.Level level, System.Action replay, System.Action exit)
	{
		for (int i = 0; i < TitleRoot.childCount; i++)
			Destroy(TitleRoot.GetChild(i).gameObject);
		var titleGfx = Resources.Load<Image>("Locations/" + level.Name);
		if (titleGfx != null)
		{
			var title = Instantiate(titleGfx);
			title.transform.SetParent(TitleRoot, false);
		}
		
		// Removing listeners first stops repeated Show calls from stacking callbacks. A later
		// click still overwrites OnFadeDone, so the last button pressed decides the outcome.
		Replay.onClick.RemoveAllListeners();
		Replay.onClick.AddListener(()=>{
			var fader = GetComponent<CanvasFader>();
			fader.Rate = 2.0f;
			fader.Target = 0;
			fader.enabled = true;
			fader.OnFadeDone = ()=>{
				gameObject.SetActive(false);
				replay();
			};
		});
		
		Exit.onClick.RemoveAllListeners();
		Exit.onClick.AddListener(()=>{
			var fader = GetComponent<CanvasFader>();
			fader.Rate = 2.0f;
			fader.Target = 0;
			fader.enabled = true;
			fader.OnFadeDone = ()=>{
				gameObject.SetActive(false);
				exit();
			};
		});
		
		gameObject.SetActive(true);
		GetComponent<Animator>().Play("Fail");
	}
}
