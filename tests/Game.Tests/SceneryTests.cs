/*
 * Builds the scenery components by hand, each with an ease-in-out curve and the child objects it
 * drives. It then steps the engine frame by frame to check how each component moves, scales, fades
 * or bounces, first over 30 frames and then after a longer run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneryTests
{
	/// <summary>
	/// SetParent with false keeps local values; a null parent leaves the object at the root.
	/// </summary>
	static T Ui<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	[Fact]
	public void Scenery_MovesScalesAndFadesItsObjects()
	{
		TestGame.Fresh();
		AnimationCurve ease = AnimationCurve.EaseInOut(0, 0, 1, 1);

		BatAnimation bat = Ui<BatAnimation>("Bat");
		bat.moveCurve = ease;
		bat.BatOpen = new GameObject("Open");
		bat.BatClosed = new GameObject("Closed");

		PumpkinAnimator pumpkin = Ui<PumpkinAnimator>("Pumpkin");
		pumpkin.moveCurve = pumpkin.moveCurveBack = ease;
		pumpkin.LightOn = Color.yellow;
		pumpkin.LightOff = Color.black;
		pumpkin.PumpkinLight = Ui<Image>("Light", pumpkin.transform);
		Ui<PumpkinManager>("Pumpkins").Pumpkins = new[] { pumpkin };

		HelicopterAnimation helicopter = Ui<HelicopterAnimation>("Helicopter");
		helicopter.moveCurve = ease;

		FireAnimation fire = Ui<FireAnimation>("Fire");
		fire.moveCurve = ease;
		fire.Fire1 = Ui<Image>("Fire1", fire.transform);
		fire.Fire2 = Ui<Image>("Fire2", fire.transform);
		fire.Fire1.color = new Color(1f, 0f, 0f);

		GameObject cloud = new GameObject("Cloud");
		cloud.transform.position = new Vector3(0, 10, 0);
		BouncyTranslation bounce = cloud.AddComponent<BouncyTranslation>();
		bounce.translationAmount = new Vector3(0, 100, 0);
		bounce.speed = new Vector3(0, 100, 0);

		// The first step lets the components start, and the bat's position and facing are sampled
		// after it.
		Engine.Step();
		// The bat's direction is its negated x scale, so the movement times that direction is
		// positive when it flies toward where it faces.
		float batX = bat.transform.localPosition.x, batDirection = -bat.transform.localScale.x;
		bool batOpen = bat.BatOpen.activeSelf;
		float minFire1 = 1, maxFire2 = 0, maxCloud = 0;
		for (int i = 0; i < 30; i++)
		{
			Engine.Step();
			minFire1 = Mathf.Min(minFire1, fire.Fire1.color.a);
			maxFire2 = Mathf.Max(maxFire2, fire.Fire2.color.a);
			Assert.Equal(1f, fire.Fire1.color.a + fire.Fire2.color.a, 3); // a crossfade
			Assert.Equal((1f, 0f), (fire.Fire1.color.r, fire.Fire1.color.g)); // each fire keeps its own tint
			maxCloud = Mathf.Max(maxCloud, cloud.transform.position.y);
		}
		// The bat has moved the way it faces, and exactly one of its open and closed objects is
		// active.
		Assert.True((bat.transform.localPosition.x - batX) * batDirection > 0);
		Assert.NotEqual(bat.BatOpen.activeSelf, bat.BatClosed.activeSelf);
		Assert.InRange(helicopter.transform.localPosition.y, 40f, 50f);
		Assert.InRange(pumpkin.transform.localScale.x, 0.9f, 0.99f);
		Assert.Equal(Color.yellow, pumpkin.PumpkinLight.color);
		// The crossfade really swaps the two fires: Fire1 drops below half while Fire2 rises above
		// it.
		Assert.True(minFire1 < 0.5f && maxFire2 > 0.5f);
		Assert.InRange(maxCloud, 100f, 130f);

		for (int i = 0; i < 150; i++)
		{
			Engine.Step();
			maxCloud = Mathf.Max(maxCloud, cloud.transform.position.y);
		}
		Assert.InRange(maxCloud, 120f, 130f);
		// After the longer run the cloud has come to rest at 110.
		Assert.Equal(110f, cloud.transform.position.y, 3);
		// The pumpkin is back at full scale with its light off.
		Assert.Equal(Vector3.one, pumpkin.transform.localScale);
		Assert.Equal(Color.black, pumpkin.PumpkinLight.color);
	}
}
