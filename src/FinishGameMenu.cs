/*
 * Show fades the panel in through CanvasFader to Target 1 and disables the fader when the fade is
 * done. Exit re-enables the fader toward Target 0, then deactivates the panel and calls exit.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasFader))]
public class FinishGameMenu : MonoBehaviour {
	public Button Exit;
	
	public void Show(GameBase.Level level, System.Action exit)
	{
		var fader = GetComponent<CanvasFader>();
		Exit.onClick.RemoveAllListeners();
		Exit.onClick.AddListener(()=>{
			fader.Rate = 2.0f;
			fader.Target = 0;
			fader.enabled = true;
			fader.OnFadeDone = ()=>{
				gameObject.SetActive(false);
				exit();
			};
		});
		
		gameObject.SetActive(true);
		fader.Rate = 2.0f;
		fader.Target = 1;
		fader.OnFadeDone = ()=>{
			fader.enabled = false;
		};
		fader.enabled = true;
	}
}
