/*
 * Adds one visual component to a bare GameObject and advances the test frame loop (Step for one
 * frame, Run for several). It then checks transforms, colours, text and pooling against values
 * computed from the same frame counts. The constructor resets the loop so elapsed time counts from
 * the reset, which the 15 * FrameStep formula relies on. Several tests keep an object inactive
 * while fields are set and activate it afterwards, so Unity's wake-up calls run with those values
 * in place.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The visual helpers move, fade, scale, count or follow as their Update says, under the frame loop.</summary>
public class VisualHelperTests
{
    public VisualHelperTests()
    {
        EngineLoop.Reset();
    }

    static T Create<T>() where T : Component
    {
        // The object is named after the component type.
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    [Fact]
    public void PulsersFollowTheSineOfTime()
    {
        AlphaChanger alpha = Create<AlphaChanger>();
        alpha.alphaMin = 0.2f;
        alpha.alphaDiff = 0.5f;
        AutoScaler scaler = Create<AutoScaler>();
        scaler.scaleMin = 1f;
        scaler.scaleDiff = 1f;
        Image shared = new GameObject("image").AddComponent<Image>();
        // The image's material is saved before the changer attaches, so the test can later check
        // it was replaced rather than edited.
        Material sharedMaterial = shared.material;
        GameObject strengthObject = new GameObject("strength");
        // The object stays inactive until target is set, so the component sees its target when it
        // wakes on activation.
        strengthObject.SetActive(false);
        ColorStrengthChanger strength = strengthObject.AddComponent<ColorStrengthChanger>();
        strength.target = shared;
        strengthObject.SetActive(true);

        EngineLoop.Run(15);

        // Both helpers follow |sin t| of elapsed time. After 15 frames, alpha is 0.2 + 0.5·|sin t|
        // and the x scale is 1 + |sin t|, each compared to three decimals.
        float t = 15 * EngineLoop.FrameStep;
        Assert.Equal(0.2f + Mathf.Abs(Mathf.Sin(t)) * 0.5f, alpha.target.color.a, 3);
        Assert.Equal(1f + Mathf.Abs(Mathf.Sin(t)), scaler.transform.localScale.x, 3);
        // The pulse works on its own copy of the material.
        Assert.NotSame(sharedMaterial, shared.material);
    }

    [Fact]
    public void ScalePingGrowsThenReturnsToBase()
    {
        ScalePing ping = Create<ScalePing>();
        // After one frame the scale is already above 1.5. Ten frames later it is exactly back at
        // one.
        ping.Ping(0.25f, 2f);
        EngineLoop.Step();
        Assert.True(ping.transform.localScale.x > 1.5f);
        EngineLoop.Run(10);
        Assert.Equal(Vector3.one, ping.transform.localScale);
    }

    [Fact]
    public void AnimatedTextCountsUpToTheTargetThenCallsBack()
    {
        AnimatedTextIncrease counter = Create<AnimatedTextIncrease>();
        bool done = false;
        // The format "x{0}" puts an x before the number. Substring(1) strips that x so the shown
        // value can be parsed.
        counter.SetPrefix("x{0}", false);
        counter.SetValue(10, () => done = true);
        // The target becomes 10 + 90 = 100. One frame later the shown value lies strictly between
        // start and target. Ten frames later it reads x100 and the callback has run.
        counter.AddValue(90);
        EngineLoop.Step();
        int shown = int.Parse(counter.text.text.Substring(1));
        Assert.InRange(shown, 11, 99);
        EngineLoop.Run(10);
        Assert.Equal("x100", counter.text.text);
        Assert.True(done);
    }

    [Fact]
    public void FollowerAndPointerTrackTheirTarget()
    {
        GameObject target = new GameObject("target");
        target.transform.position = new Vector3(0, 1000, 0);
        ObjectFollower follower = Create<ObjectFollower>();
        follower.Init(target);
        ObjectivePointer pointer = Create<ObjectivePointer>();
        pointer.Init(target, false, 1f);

        EngineLoop.Step();
        // The follower copies the target's position within one frame.
        Assert.Equal(target.transform.position, follower.transform.position);
        // With the target at y 1000 the pointer is at full scale and unrotated. Once the target
        // moves to y 150 the pointer shrinks to zero and its return hint is off.
        Assert.Equal(1f, pointer.transform.localScale.x, 3);
        Assert.Equal(0f, pointer.transform.rotation.z, 3);

        target.transform.position = new Vector3(0, 150, 0);
        EngineLoop.Step();
        Assert.Equal(0f, pointer.transform.localScale.x, 3);
        Assert.False(pointer.returnHint.activeSelf);
    }

    [Fact]
    public void SelectorPlacesArrowsOutsideTheWidth()
    {
        Selector selector = Create<Selector>();
        selector.Adjust(200, new GameObject("element"));
        // Width 200 puts the arrows at -148 and 148, mirrored around the selector's centre.
        Assert.Equal(-148f, selector.leftArrow.localPosition.x);
        Assert.Equal(148f, selector.rightArrow.localPosition.x);
    }

    [Fact]
    public void CloudDriftsLeft()
    {
        SlowMovingCloud cloud = Create<SlowMovingCloud>();
        cloud.speed = 30;
        // Speed 30 over 30 frames is expected to leave the cloud at x -30, to two decimals.
        EngineLoop.Run(30);
        Assert.Equal(-30f, cloud.transform.position.x, 2);
    }

    [Fact]
    public void SpiralMovesAlongACurveAndCompletes()
    {
        Transform target = new GameObject("spiral").transform;
        bool completed = false;
        // The DOTween spiral runs for one second. Its position is sampled after 5, 10 and 15
        // frames to get three points.
        target.DOSpiral(1f, null, SpiralMode.Expand, 1, 10).OnComplete(() => completed = true);

        EngineLoop.Run(5);
        Vector3 a = target.localPosition;
        EngineLoop.Run(5);
        Vector3 b = target.localPosition;
        EngineLoop.Run(5);
        Vector3 c = target.localPosition;
        EngineLoop.Run(30);

        Assert.NotEqual(Vector3.zero, a);
        // Three points of a spiral are not on one line.
        Vector3 ab = b - a;
        Vector3 bc = c - b;
        // The z component of ab × bc is nonzero only if the path turns between the samples. The
        // final 30 frames run past the tween's end, so OnComplete has fired.
        Assert.True(Mathf.Abs(ab.x * bc.y - ab.y * bc.x) > 1e-6f);
        Assert.True(completed);
    }

    [Fact]
    public void PooledParticleFliesFadesAndGoesBackToThePool()
    {
        GameObject prefab = new GameObject("particle");
        prefab.AddComponent<BurstParticle>();
        BurstParticle particle = IxnenexPoolManager.Create(prefab, Vector3.zero, Quaternion.identity).GetComponent<BurstParticle>();
        particle.Init(new BurstParticle.ParticleSettings { dx = 30, lifetime = 0.5f, fadeStartTime = 0.25f, scale = 1 });

        EngineLoop.Run(10);
        // After 10 frames the particle has moved 10 along x and is past fadeStartTime, so alpha is
        // partly faded. After 10 more frames it is past its lifetime, inactive, and the pool
        // returns the same object on the next Create.
        Assert.Equal(10f, particle.transform.position.x, 2);
        Assert.InRange(particle.image.color.a, 0.5f, 0.9f);

        EngineLoop.Run(10);
        Assert.False(particle.gameObject.activeSelf);
        Assert.Same(particle.gameObject, IxnenexPoolManager.Create(prefab, Vector3.zero, Quaternion.identity));

        // A pool turned off hands out nothing, for a component's prefab as well.
        IxnenexPoolManager.TurnOff();
        Assert.Null(IxnenexPoolManager.Create(particle, Vector3.zero, Quaternion.identity));
    }

    [Fact]
    public void AnimationLoopsItsFrames()
    {
        GameObject holder = new GameObject("animation");
        // The object stays inactive while the frames and animTime are assigned, so activation
        // shows frame 0 at once.
        holder.SetActive(false);
        Image image = holder.AddComponent<Image>();
        BasicAnimation animation = holder.AddComponent<BasicAnimation>();
        animation.animationParts = new Sprite[] { Resources.Load("a", typeof(Sprite)) as Sprite, Resources.Load("b", typeof(Sprite)) as Sprite };
        animation.animTime = 0.1f;
        animation.returnOnFinish = false;
        holder.SetActive(true);
        Assert.Same(animation.animationParts[0], image.sprite);

        // Four frames pass one animTime step and show frame 1. Four more loop back to frame 0.
        EngineLoop.Run(4);
        Assert.Same(animation.animationParts[1], image.sprite);
        EngineLoop.Run(4);
        Assert.Same(animation.animationParts[0], image.sprite);
    }

    [Fact]
    public void ParallaxFillsItsSpanAndFollowsTheCamera()
    {
        GameObject piece = new GameObject("piece");
        piece.AddComponent<SpriteRenderer>();
        piece.AddComponent<FloatingElement>().width = 50;
        ParallaxBackground background = Create<ParallaxBackground>();
        background.backgroundPrefabs = new GameObject[] { piece };
        background.relativeToCameraMovementX = 0.5f;
        // The span from -100 to 100, filled with 50-wide pieces, holds four pieces. A camera at x
        // 40 moves the background by 0.5 · 40 = 20.
        background.Init(new Vector2(-100, 100), new Vector2(100, -100), false, Color.white);

        Assert.Equal(4, background.GetComponentsInChildren<FloatingElement>().Length);
        Camera.main.transform.position = new Vector3(40, 0, 0);
        EngineLoop.Step();
        Assert.Equal(20f, background.transform.position.x, 3);
    }
}
