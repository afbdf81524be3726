/*
 * Fills and shows the level-complete panel. Old images are cleared first. The found-item graphic
 * is added only when ItemGfx is set, and its header is hidden otherwise. The location title is
 * loaded by level name. Each button fades the panel through CanvasFader toward Target 0, then
 * deactivates the panel and runs its callback. Show ends by activating the panel and playing the
 * Complete state.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class CompleteMenu : MonoBehaviour 
{
	public Transform TitleRoot;
	public Transform ItemHeader;
	public Transform ItemRoot;
	public Button Continue;
	public Button Exit;

	/// <summary>
	/// Each call re-binds both buttons and replaces the title and item images under their roots.
	/// </summary>
	public void Show(GameBase.Level level, System.Action cont, System.Action exit)
	{
		// Counting up while destroying works because Destroy removes objects at the end of the
		// frame, so childCount stays fixed inside the loop.
		for (int i = 0; i < TitleRoot.childCount; i++)
			Destroy(TitleRoot.GetChild(i).gameObject);
		for (int i = 0; i < ItemRoot.childCount; i++)
			Destroy(ItemRoot.GetChild(i).gameObject);
		Continue.enabled = true;
		Exit.enabled = true;

		if (!string.IsNullOrEmpty(level.Complete.ItemGfx))
		{
			ItemHeader.gameObject.SetActive(true);
			var item = Instantiate(Resources.Load<Image>("Found Items/" + level.Complete.ItemGfx));
			item.transform.SetParent(ItemRoot, false);
		}
		else
		{
			ItemHeader.gameObject.SetActive(false);
		}

		var titleGfx = Resources.Load<Image>("Locations/" + level.Name);
		if (titleGfx != null)
		{
			var title = Instantiate(titleGfx);
			title.transform.SetParent(TitleRoot, false);
		}

		Continue.onClick.RemoveAllListeners();
		Continue.onClick.AddListener(()=>{
			var fader = GetComponent<CanvasFader>();
			fader.Rate = 2.0f;
			fader.Target = 0;
			fader.enabled = true;
			fader.OnFadeDone = ()=>{
				gameObject.SetActive(false);
				cont();
			};
			// Disabling both buttons after the first click stops a second click from overwriting
			// OnFadeDone with the other callback.
			Continue.enabled = false;
			Exit.enabled = false;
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
			Continue.enabled = false;
			Exit.enabled = false;
		});

		gameObject.SetActive(true);
		GetComponent<Animator>().Play("Complete");
	}
}
