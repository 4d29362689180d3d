using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : EngineTest
{
    static Gradient BlackToWhite()
    {
        Gradient gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) },
                         new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) });
        return gradient;
    }

    [Fact]
    public void X3_GradientTweensSweepTheirGradientAndStop()
    {
        // One pass, then the start goes back to 0 for one more, then Stop restores the colour.
        SpriteRenderer sprite = Spawn<SpriteRenderer>("Sprite", s => s.gameObject.AddComponent<ColorGradientTween>());
        ColorGradientTween spriteTween = sprite.GetComponent<ColorGradientTween>();
        spriteTween.gradient = BlackToWhite(); spriteTween.randomStart = false; spriteTween.duration = 1f; spriteTween.loops = 1; spriteTween.easeType = Ease.Linear; spriteTween.ignoreGradientAlpha = true;
        Text text = Spawn<Text>("Text", t => t.gameObject.AddComponent<TextColorGradientTween>());
        TextColorGradientTween textTween = text.GetComponent<TextColorGradientTween>();
        textTween.gradient = BlackToWhite(); textTween.randomStart = false; textTween.duration = 1f; textTween.loops = 1; textTween.easeType = Ease.Linear;
        TextMesh mesh = Spawn<TextMesh>("Mesh", m => { m.color = Color.red; m.gameObject.AddComponent<TextMeshColorGradientTween>(); });
        TextMeshColorGradientTween meshTween = mesh.GetComponent<TextMeshColorGradientTween>();
        meshTween.gradient = BlackToWhite(); meshTween.randomStart = false; meshTween.duration = 1f; meshTween.loopType = LoopType.Yoyo; meshTween.mixGradientWithOriginalColor = true; meshTween.ignoreGradientAlpha = true; meshTween.easeType = Ease.Linear;
        TextMesh faded = Spawn<TextMesh>("Faded", m => m.gameObject.AddComponent<TextMeshFadeGradientTween>());
        TextMeshFadeGradientTween fadeTween = faded.GetComponent<TextMeshFadeGradientTween>();
        int fadeCompleted = 0;
        fadeTween.fadeGradient = BlackToWhite(); fadeTween.duration = 1f; fadeTween.loops = 0; fadeTween.easeType = Ease.Linear; fadeTween.onComplete.AddListener(() => fadeCompleted++);
        Outline outline = Spawn<Outline>("Outline", o => o.gameObject.AddComponent<TextOutlineColorGradientTween>());
        TextOutlineColorGradientTween outlineTween = outline.GetComponent<TextOutlineColorGradientTween>();
        outlineTween.gradient = BlackToWhite(); outlineTween.randomStart = false; outlineTween.duration = 1f; outlineTween.loops = 1; outlineTween.easeType = Ease.Linear; outlineTween.returnBackToInitalColor = false;

        Host.Run(0.5f);
        Assert.Equal(0.5f, sprite.color.r, 1);
        Assert.Equal(1f, sprite.color.a, 3);
        Assert.Equal(0.5f, text.color.g, 1);
        Assert.Equal(0.5f, text.color.a, 1);
        Assert.Equal(0.5f, faded.color.a, 1);
        Host.Run(1f);
        Assert.Equal(0.5f, sprite.color.r, 1);
        Assert.Equal(new Color(0.5f, 0f, 0f, 1f).r, mesh.color.r, 1);
        Assert.Equal(0f, mesh.color.g, 3);
        Assert.Equal(1, fadeCompleted);
        Assert.Equal(0f, faded.color.a, 3);
        Host.Run(0.6f);
        Assert.Equal(Color.white, sprite.color);
        Assert.Equal(Color.white, text.color);
        Assert.Equal(new Color(1, 1, 1, 0), outline.effectColor);
        Host.Run(0.65f);
        Assert.InRange(mesh.color.r, 0.24f, 0.3f);
        NoExceptions();
    }

    [Fact]
    public void X3_ValueAndTransformTweensReachTheirEnds()
    {
        Kick fieldOwner = Spawn<Kick>("FieldOwner");
        int variableEvents = 0;
        VariableTween variable = Spawn<VariableTween>("Variable", v =>
        {
            v.referenceGameObject = fieldOwner.gameObject; v.referenceComponentName = "Kick"; v.variableName = "impulsiveStartingVelocity";
            v.endValue = 10f; v.loops = 1; v.easeType = Ease.Linear;
            v.onStart.AddListener(() => variableEvents++); v.onComplete.AddListener(() => variableEvents += 10);
        });
        Material material = new Material();
        material.SetFloat("_Alpha", 0.25f);
        MaterialPropertyTween materialTween = Spawn<MaterialPropertyTween>("MaterialTween", m =>
        {
            m.referenceMaterial = material; m.referencePropertyName = "_Alpha"; m.loops = 2; m.loopType = LoopType.Yoyo; m.easeType = Ease.Linear;
        });
        ParticleSystem particles = Spawn<ParticleSystem>("Particles", p => p.gameObject.AddComponent<ParticleSystemColorTween>().endValue = Color.black);
        particles.GetComponent<ParticleSystemColorTween>().loops = 1;
        TrailRenderer trail = Spawn<TrailRenderer>("Trail", t => t.gameObject.AddComponent<TrailSizeTween>());
        TrailSizeTween trailTween = trail.GetComponent<TrailSizeTween>();
        trailTween.loops = 2; trailTween.target_startWidth = 3f; trailTween.easeType = Ease.Linear; trailTween.returnBackToInitalSize = true;
        GameObject goal = new GameObject("Goal");
        goal.transform.position = new Vector3(10, 0, 0);
        TweenToTargetPosition chaser = Spawn<TweenToTargetPosition>("Chaser", c => { c.targetName = "Goal"; c.speed = 4f; c.easeType = Ease.Linear; });
        JumpByOffset jumper = Spawn<JumpByOffset>("Jumper", j => { j.onStart = true; j.jump_offset = new Vector2(0, 2); j.jump_duration = 0.5f; });
        RotateToRandomAngle rotator = Spawn<RotateToRandomAngle>("Rotator", r => { r.minRotationAngle = r.maxRotationAngle = 270f; r.rotation_duration = 1f; r.rotation_easeType = Ease.InOutQuad; r.rotation_mode = RotateMode.FastBeyond360; });
        rotator.transform.eulerAngles = new Vector3(0, 0, 45);

        Host.Run(0.5f);
        Assert.Equal(1, variableEvents);
        Assert.Equal(5f, fieldOwner.impulsiveStartingVelocity, 0);
        Assert.Equal(0.625f, material.GetFloat("_Alpha"), 1);
        Assert.InRange(particles.startColor.r, 0.74f, 0.78f);
        Assert.Equal(2f, trail.startWidth, 1);
        Assert.Equal(2f, chaser.transform.position.x, 1);
        Assert.Equal(new Vector3(0, 2, 0), jumper.transform.localPosition);
        Assert.Equal(180f, rotator.transform.eulerAngles.z, 0);
        Host.Run(0.6f);
        Assert.Equal(11, variableEvents);
        Assert.Equal(10f, fieldOwner.impulsiveStartingVelocity);
        Assert.Equal(Color.black, particles.startColor);
        Assert.Equal(2.8f, trail.startWidth, 1);
        Assert.Equal(315f, rotator.transform.eulerAngles.z, 2);
        Host.Run(1f);
        Assert.Equal(0.25f, material.GetFloat("_Alpha"), 2);
        Assert.Equal(1f, trail.startWidth);
        Assert.Equal(8.4f, chaser.transform.position.x, 1);
        Host.Run(1f);
        Assert.Equal(10f, chaser.transform.position.x, 2);
        jumper.JumpDelayed(0.5f);
        Host.Run(1.1f);
        Assert.Equal(new Vector3(0, 4, 0), jumper.transform.localPosition);
        material.SetFloat("_Alpha", 0.9f);
        Object.Destroy(materialTween.gameObject);
        Host.Frame();
        Assert.Equal(0.25f, material.GetFloat("_Alpha"));
        NoExceptions();
    }
}
