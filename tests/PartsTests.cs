using System;
using UnityEngine;
using Xunit;

public class PartsTests : Play
{
    [Fact]
    public void ItemsSitWhereTheirDataPutsThemOnTheCurvedBackdrop()
    {
        StartLevel("MagicShop");
        Assert.Equal(33 * 17, Find<MeshFilter>("Backdrop").sharedMesh.vertices.Length);
        // Lamp is at x 0.2 of a 120 degree backdrop: 36 degrees to the left of straight ahead.
        var lamp = Find<GazableSprite>("Lamp").Center;
        Assert.Equal(-36.0, Math.Atan2(lamp.x, lamp.z) * 180 / Math.PI, 0);
        Assert.InRange(lamp.magnitude, 990f, 1010f);
    }

    [Fact]
    public void MenusTurnWithTheHeadAndTheLampAndSmokeKeepChanging()
    {
        StartLevel("MagicShop");
        SkipDialogue();
        var head = PlatformSystem.PlatformManager.Instance.Platform.Camera.Head;
        Do("look Candle", "wait 0.1");
        var ground = Find("Ground Menu").transform.forward;
        Assert.Equal(0.0, ground.y, 3);
        Assert.Equal(head.forward.x / Math.Sqrt(1 - head.forward.y * head.forward.y), ground.x, 3);

        Do("look Slots", "wait 0.1");
        var inventory = Find("Inventory").transform.forward;
        var lift = Math.Acos(Vector3.Dot(inventory, head.forward)) * 180 / Math.PI;
        Assert.True(inventory.y > head.forward.y && lift <= 7.5 + 1e-3, "lift " + lift);

        var light = Find<Light>("Lamp Light");
        var smoke = Find<CurvedSprite>("Smoke");
        var before = (light.color, smoke.Color.a);
        Do("wait 0.3");
        Assert.NotEqual(before.Item1, light.color);
        Assert.NotEqual(before.Item2, smoke.Color.a);
        Assert.Equal(smoke.Color, smoke.GetComponent<MeshRenderer>().sharedMaterial.color);
    }
}
