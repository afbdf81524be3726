/*
 * Shows one map location whose unlock state is read from PlayerPrefs under the UnlockFlag name,
 * where nonzero means unlocked. A locked location shows the lock image and hides the button. An
 * unlocked one fades the button in on hover while the background shader's _Level eases toward 0,
 * and back toward 1 when the hover ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationController : MonoBehaviour {
    public enum eUnlockLeveltype {
        MagicShop,
        Bazaar,
        Penthouse,
        DylansOffice,
        MagicShopBack,
        Prison
    }

    public eUnlockLeveltype UnlockFlag;
    public Image LockImage;
    public Image Background;
    public Button Button;

    float Target;
    float Current;
    /// <summary>
    /// In units per second, so a full change from 1 to 0 takes half a second.
    /// </summary>
    float Rate = 2f;
    
    public void SetHovered(bool hovered) {
        var locked = PlayerPrefs.GetInt(UnlockFlag.ToString(), 0) == 0;
        Button.gameObject.SetActive(!locked);

        if (!locked) {
            if (hovered) {
                Target = 0f;
                Button.enabled = true;
                Button.GetComponent<CanvasFader>().Target = 1f;
            } else {
                Target = 1f;
                Button.GetComponent<CanvasFader>().Target = 0f;
                Button.enabled = false;
            }
        }
    }

    void Update() {
        var locked = PlayerPrefs.GetInt(UnlockFlag.ToString(), 0) == 0;
        if (!locked) { 
            if (Current < Target) {
                Current += Time.deltaTime * Rate;
                // Clamping stops the value at the target instead of overshooting it.
                if (Current > Target) {
                    Current = Target;
                }
                Background.material.SetFloat("_Level", Current);
            }
            else if (Current > Target) {
                Current -= Time.deltaTime * Rate;
                if (Current < Target) {
                    Current = Target;
                }
                Background.material.SetFloat("_Level", Current);
            }
        }
    }
    void Awake() {
        Current = 1f;
        Target = 1f;
        // Copies the material so that changing _Level affects only this location's background and
        // not others sharing the material.
        var material = Instantiate(Background.material);
        material.SetFloat("_Level", Current);
        Background.material = material;
        Button.GetComponent<CanvasFader>().Target = 0f;
        Button.gameObject.SetActive(false);
    }
    void Start() {
        var locked = PlayerPrefs.GetInt(UnlockFlag.ToString(), 0) == 0;
        // Unlock state is read once here for the lock image, while the button's visibility is
        // refreshed on every SetHovered call.
        LockImage.gameObject.SetActive(locked);
        Button.gameObject.SetActive(!locked);
    }
}
