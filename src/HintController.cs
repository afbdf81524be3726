/*
 * Drives a hint card that starts docked under its original parent. Launch flies it to a target and
 * keeps it facing the camera, and a click raises OnClicked. FlyTowards moves it toward a point,
 * and Use plays the use animation, after which UseHint runs the stored callback and destroys the
 * card. Dock flies it home. Movement runs in coroutines that ease position with SmoothStep over
 * 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Animator))]
public class HintController : MonoBehaviour, IPointerClickHandler {
    public Action<HintController> OnClicked;

    /// <summary>
    /// Captured in Start as the initial parent; Dock flies the card back here and reparents it.
    /// </summary>
    private Transform dockedLocation;

    /// <summary>
    /// Set by Use and run once by UseHint just before the card is destroyed.
    /// </summary>
    private Action OnUseHint = null;

    public bool Enabled {
        get {
            // Passing true includes inactive children, so the glow can be found while it is
            // switched off.
            var ce = GetComponentInChildren<ICanvasEnable>(true);
            return ce.Enabled;
        }
        set {
            var ce = GetComponentInChildren<ICanvasEnable>(true);
            ce.Enabled = value;
        }
    }

    /// <summary>
    /// The glow goes off before listeners are notified, so the card looks spent as soon as it is
    /// tapped.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        var ce = GetComponentInChildren<ICanvasEnable>();
        if (ce != null) {
            ce.Enabled = false;
        }

        if (OnClicked != null) {
            OnClicked(this);
        }
    }

    void Start() {
        dockedLocation = transform.parent;

        var anim = GetComponent<Animator>();
        anim.enabled = true;
        anim.Play("Hint Card Docked");
		
		// disable the hint glow
		var glow = GetComponentInChildren<ICanvasEnable>();
		if (glow != null) {
			glow.Enabled = false;
		}
    }

    public void UseHint() {
        if (OnUseHint != null) {
            OnUseHint();
        }
        Destroy(gameObject);
    }

    public void Use(Action done = null) {
        OnUseHint = done;
        GetComponent<Animator>().Play("Hint Card Use");
    }

    /// <summary>
    /// Never ends by itself. It stops only through StopAllCoroutines in Launch or Dock, or when the
    /// card is destroyed.
    /// </summary>
    IEnumerator FaceTowards(Vector3 viewPos) {
        while (true) {
            transform.LookAt(viewPos, transform.up);
            yield return null;
        }
    }

    public void FlyTowards(Vector3 destPos, Action<HintController> done = null) {
        var ce = GetComponentInChildren<ICanvasEnable>();
        if (ce != null) {
            ce.Enabled = true;
        }

        StartCoroutine(Fly(transform.position, destPos, 1.5f, () => {
            if (done != null) {
                done(this);
            }
        }));
    }

    public void Launch(Transform root, Vector3 viewPos, Transform dest, Action<HintController> done = null) {
        // Stopping coroutines first cancels any earlier flight or FaceTowards loop, so two
        // coroutines never write the transform at once.
        StopAllCoroutines();
        StartCoroutine(Fly(root, transform.position, transform.rotation, dest, 1.5f, () => {
            var ce = GetComponentInChildren<ICanvasEnable>();
            if (ce != null) {
                ce.Enabled = true;
            }
            StartCoroutine(FaceTowards(viewPos));
            if (done != null) {
                done(this);
            }
        }));
    }

    public void Dock(Transform parent, Action<HintController> done = null) {
        StopAllCoroutines();

        var ce = GetComponentInChildren<ICanvasEnable>();
        if (ce != null) {
            ce.Enabled = false;
        }

        // On arrival the particle emission rate is zeroed, and the card is reparented and snapped
        // to its docked location's origin. The docked animation then resumes.
        StartCoroutine(Fly(parent, transform.position, transform.rotation, dockedLocation, 1.5f, () => {
            var ps = GetComponent<ParticleSystem>();
            var emission = ps.emission;
            emission.rate = new ParticleSystem.MinMaxCurve(0);

            transform.SetParent(dockedLocation);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            GetComponent<Animator>().enabled = true;
            GetComponent<Animator>().Play("Hint Card Docked");
            if (done != null) {
                done(this);
            }
        }));
    }

    /// <summary>
    /// Reparents to root first and then moves the card every frame. dest.position is read each
    /// frame, so a moving destination is followed. Example: with time 1.5 and cur 0.75, cur/time is
    /// 0.5 and SmoothStep gives 0.5, placing the card halfway along.
    /// </summary>
    IEnumerator Fly(Transform root, Vector3 startPos, Quaternion startRot, Transform dest, float time, Action done) {
        transform.SetParent(root);
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().Play("Hint Card Idle");

        float cur = 0f;
        while (cur < time) {
            var dir = dest.position - startPos;
            var ratio = Mathf.SmoothStep(0f, 1f, cur / time);
            transform.position = startPos + ratio * dir;
            transform.rotation = Quaternion.Slerp(startRot, dest.rotation, ratio);
            cur += Time.deltaTime;
            yield return null;
        }

        if (done != null) {
            done();
        }
    }

    /// <summary>
    /// Unlike the other overload, the direction is fixed at the start, and the parent and rotation
    /// are left untouched.
    /// </summary>
    IEnumerator Fly(Vector3 startPos, Vector3 destPos, float time, Action done) {
        float cur = 0f;
        var dir = destPos - startPos;
        while (cur < time) {
            var ratio = Mathf.SmoothStep(0f, 1f, cur / time);
            transform.position = startPos + ratio * dir;
            cur += Time.deltaTime;
            yield return null;
        }

        if (done != null) {
            done();
        }
    }
}
