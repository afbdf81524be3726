/*
 * Shows one item image scaled to its aspect ratio. When selected, the slot turns green and spawns
 * a particle effect, and each frame it destroys particle instances that have finished.
 * Insert(null) and Clear both leave it empty and white.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour, Inventory.ISlot {
    public RawImage ObjectImage;
    public ParticleSystem Effect;

    public Inventory.IItem Item {
        get; private set;
    }

    public void Insert(Inventory.IItem item) {
        Item = item;
        var image = GetComponent<Image>();
        image.color = Color.white;
        if (item == null) {
            ObjectImage.gameObject.SetActive(false);
            ObjectImage.transform.localScale = Vector3.one;
        } else {
            ObjectImage.gameObject.SetActive(true);
            
            ObjectImage.texture = item.Image;
            var size = item.Size;

            // The longer side stays at 1 and the shorter is scaled by the ratio; for example, a
            // 200 by 100 item gives scale (1, 0.5, 1).
            var scale = Vector3.one;
            if (size.x > size.y) {
                scale.x = 1f;
                scale.y = size.y / size.x;
            } else {
                scale.x = size.x / size.y;
                scale.y = 1f;
            }
            ObjectImage.transform.localScale = scale;
        }
    }

    public void Select() {
        var image = GetComponent<Image>();
        image.color = Color.green;

        ParticleSystem particles = Instantiate(Effect);
        particles.transform.SetParent(transform, false);
    }

    void Update() {
        // Spawned effects are parented to the slot, so finished ones are found here and destroyed.
        var particles = GetComponentsInChildren<ParticleSystem>();
        if (particles.Length > 0) {
            var removeList = new List<ParticleSystem>();
            foreach (var particle in particles) {
                if (!particle.IsAlive()) {
                    removeList.Add(particle);
                }
            }

            foreach (var destroy in removeList) {
                Destroy(destroy.gameObject);
            }
        }
    }

    public void Clear() {
        Insert(null);
        var image = GetComponent<Image>();
        image.color = Color.white;
    }
}
