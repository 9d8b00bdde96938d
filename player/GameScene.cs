// The Game scene, built in code: the level's grid with its slot and tile prefabs, the effects, the referee and the
// parts of GameUI that the play loop reads. Names and child paths are the ones the scripts look up; art is blank.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class GameScene
{
	const string FX = "Prefabs/Game Elements/Effects/", SLOT = "Prefabs/Game Elements/Slot", TILE = "Prefabs/Game Elements/Tile",
		XPLODER = "Prefabs/Game Elements/LineExploder", BONUS = "Prefabs/Game Elements/FinalBonusCreator_fx";

	public static void Build()
	{
		RegisterPrefabs();
		Scenes.Common();
		// With an orthographic camera this is half the view's height, so the view is 16 world
		// units tall.
		Camera.main.orthographicSize = 8f;
		Scenes.Persistent();
		new GameObject("SceneInitializer").AddComponent<sc_SceneInitializer>();
		GameObject background = Sprited("Background", "background");
		background.AddComponent<sc_BackgroundColorInitializer>();
		// Attached before any root below is made, so the background exists by the time the grid's
		// root wakes.
		background.AddComponent<sc_SpriteToScreenSize>(); // the tiles' explosions take its colour

		// Roots are filled while inactive, then woken in the order their Awakes need.
		GameObject effects = Root("EffectCanvas", typeof(RectTransform), typeof(Canvas));
		// Both pools live under the effect canvas, which is still inactive, so the instances made
		// below do not run Awake until that root is woken.
		Transform xPool = Child(effects.transform, "LineExploder_Pool"), sPool = Child(effects.transform, "ScoreFX_Pool");
		for (int i = 0; i < 4; i++)
		{
			// Four line exploders and four score effects are made up front, each inactive and set
			// to the Hide finishing action.
			Pooled(XPLODER, xPool).GetComponent<SpecialTiles_lineXploder_fx_new>().whenFinished = SpecialTiles_lineXploder_fx_new.FinishedAction.Hide;
			Pooled(FX + "Score_fx", sPool).GetComponent<Score_fx>().whenFinished = Score_fx.FinishedAction.Hide;
		}

		GameObject gridGo = Root("Grid");
		gridGo.tag = "Grid";
		sc_Grid grid = gridGo.AddComponent<sc_Grid>();
		// The registered Slot and Tile builders add sc_Slot and sc_Tile, so these GetComponent
		// calls depend on RegisterPrefabs having run first.
		grid.prefab_Slot = Resources.Load<GameObject>(SLOT).GetComponent<sc_Slot>();
		grid.prefab_Tile = Resources.Load<GameObject>(TILE).GetComponent<sc_Tile>();
		grid.effectCanvas = effects.GetComponent<Canvas>();
		grid.LineExploder = Resources.Load<GameObject>(XPLODER);
		grid.LineExploder_Pool = xPool.gameObject;
		grid.ScoreFX_Pool = sPool.gameObject;
		// The level files are loaded in order until the first missing one. If level_1 to level_40
		// exist and level_41 is missing, the array holds 40 levels even when level_50 exists.
		gridGo.AddComponent<sc_GridLevelLoader>().levels = Enumerable.Range(1, 135).Select(i => Resources.Load<TextAsset>("Level Data/level_" + i)).TakeWhile(t => t != null).ToArray();

		GameObject refGo = Root("GameReferee");
		sc_GameReferee referee = refGo.AddComponent<sc_GameReferee>();
		referee.gameGrid = grid;
		referee.FinalBounusCreatorFX_prefab = Resources.Load<GameObject>(BONUS);

		GameObject uiGo = Root("GameUI", typeof(RectTransform), typeof(Canvas));
		GameUI ui = uiGo.AddComponent<GameUI>();
		Transform t = uiGo.transform, header = Child(t, "Header");
		ui.gameReferee = referee;
		ui.moves = Child(header, "Moves", typeof(Image));
		Child(ui.moves, "Dark/Light/Text", typeof(Text));
		ui.bonus = Child(header, "Bonus", typeof(Image));
		Child(ui.bonus, "Dark/Light/Icon/Inside", typeof(Image));
		ui.objectives = Child(header, "Objectives");
		Child(ui.objectives, "0/Title", typeof(Text));
		Child(ui.objectives, "1/Title", typeof(Text));
		Transform tiles = Child(ui.objectives, "2/Tiles", typeof(GridLayoutGroup));
		for (int l = 0; l < 2; l++)
		{
			Transform line = Child(tiles, "Line " + (l + 1), typeof(GridLayoutGroup));
			for (int i = 0; i < 14; i++)
			{
				Transform letter = Child(line, (l * 14 + i).ToString(), typeof(Image));
				Child(letter, "Letter", typeof(Image));
				Child(letter, "Locked", typeof(Image));
			}
		}
		Child(ui.objectives, "3/Arrow/Char", typeof(Image));
		Transform word = Child(t, "Word");
		// Makes twelve slots, 0 to 11, each with a Letter child. It is the numbered slot, not its
		// Letter, that is made inactive.
		for (int i = 0; i < 12; i++) Child(word, i + "/Letter", typeof(Image)).parent.gameObject.SetActive(false); // shown as a word is dragged
		foreach (string n in new[] { "B", "O1", "O2", "M", "Flare1", "Flare2" }) Child(t, "Boom/" + n, typeof(Image));
		Button(t, "Share", ui.Share);
		Button(t, "Help", ui.OpenLevelHelpPopup);
		ui.overlay = Child(t, "Overlay", typeof(Image)).GetComponent<Image>();
		ui.tutorialUI = Child(t, "Tutorial").gameObject.AddComponent<TutorialUI>();
		ui.reshuffle = Child(t, "Reshuffle").gameObject.AddComponent<ZoomEntrance>();
		// Both are hidden after their scripts are added, so they stay hidden when GameUI's root
		// wakes.
		ui.tutorialUI.gameObject.SetActive(false);
		ui.reshuffle.gameObject.SetActive(false);
		ui.finalAvatarAnimation = Child(t, "FinalAvatar");
		// There is no trigger, so the two-second Play state starts on its own once the avatar is
		// shown.
		Anim(ui.finalAvatarAnimation.gameObject, null, 2f);
		ui.finalAvatarAnimation.gameObject.SetActive(false);

		// Index 0 holds letter_a and index 25 holds letter_z. The nine token sprites are token_0
		// to token_8.
		ui.letterSprites = "abcdefghijklmnopqrstuvwxyz".Select(c => Resources.Load<Sprite>("letter_" + c)).ToArray();
		ui.tokenSprites = Enumerable.Range(0, 9).Select(i => Resources.Load<Sprite>("token_" + i)).ToArray();
		// AnimationCurve is a class, so both fields share one curve, and editing one changes the
		// other.
		ui.boomFallCurve = ui.boolScaleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		ui.wordLetterColorNormal = Color.white;
		ui.wordLetterColorOK = Color.green;
		GameObject[] screens = GameScreens.Build(ui, t, grid, referee);

		// Runs after GameScreens.Build, so the BuyPopupUI and sc_DeviceHardwareControls it links
		// to the panels already exist.
		CoinsPanel.Build(t);
		ShareParts.Build(grid);
		// Wakes the roots in this order: effects, grid, referee, GameUI, then the settings, the
		// end screen and the back key.
		foreach (GameObject root in new[] { effects, gridGo, refGo, uiGo }.Concat(screens)) root.SetActive(true);
	}

	static void RegisterPrefabs()
	{
		// Each prefab path gets a builder here. Build calls this before any Resources.Load of the
		// same paths.
		Resources.RegisterPrefab(SLOT, () =>
		{
			GameObject s = Sprited("Slot", "grid");
			s.AddComponent<CircleCollider2D>();
			s.AddComponent<AudioSource>();
			sc_Slot slot = s.AddComponent<sc_Slot>();
			slot.flareEffectAlpha = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			s.AddComponent<sc_SlotInput>().slot = slot;
			// The Child calls add the slot's children in this order, and the order fixes their
			// sibling indices: the two particle systems come first, then the renderers in list
			// order. Moving a name shifts the indices of the ones after it.
			Child(s.transform, "Particle System", typeof(ParticleSystem));
			Child(s.transform, "Particle_TileDestroy", typeof(ParticleSystem));
			foreach (string n in new[] { "OverlayEffect", "BackgroundEffect", "AnglesRenderer", "SideRenderer_North", "SideRenderer_East", "SideRenderer_South", "LinkRenderer/Sprite", "SideRenderer_West" }) // the link renderer is child 8 (VerboomScreenshot)
				Child(s.transform, n, typeof(SpriteRenderer));
			return s;
		});
		Resources.RegisterPrefab(TILE, () =>
		{
			GameObject tile = Sprited("Tile", sc_Tile.SPRITENAME_TILEBACKGROUND_NORMAL);
			tile.tag = "Tile";
			tile.AddComponent<sc_Tile>();
			// The tile's lerper starts disabled.
			tile.AddComponent<sc_Lerper>().enabled = false;
			tile.AddComponent<BouncyScale>();
			tile.AddComponent<BouncyRotation>();
			foreach (string n in new[] { "Letter", "OverlayEffect", "TileEffect" }) Child(tile.transform, n, typeof(SpriteRenderer));
			return tile;
		});
		Resources.RegisterPrefab(XPLODER, () =>
		{
			GameObject x = new GameObject("LineExploder", typeof(RectTransform));
			var fx = x.AddComponent<SpecialTiles_lineXploder_fx_new>();
			// Each spark gets a child Animator that waits for its own trigger; Flare waits on
			// "Flare".
			fx.animator_Flare = Anim(x.transform, "Flare", "Flare");
			fx.animator_Right_Inner = Anim(x.transform, "Right/Inner", "InnerSpark");
			fx.animator_Right_Outer = Anim(x.transform, "Right/Outer", "OuterSpark");
			fx.animator_Left_Inner = Anim(x.transform, "Left/Inner", "InnerSpark");
			fx.animator_Left_Outer = Anim(x.transform, "Left/Outer", "OuterSpark");
			return x;
		});
		Resources.RegisterPrefab(BONUS, () =>
		{
			GameObject b = new GameObject("FinalBonusCreator_fx");
			var lerper = b.AddComponent<sc_Lerper>();
			lerper.speed = 1f;
			b.AddComponent<FinalBonusCreator_fx>().lerper = lerper;
			Child(b.transform, "Particles", typeof(ParticleSystem), typeof(Renderer));
			return b;
		});
		Resources.RegisterPrefab(FX + "Score_fx", () =>
		{
			GameObject s = new GameObject("Score_fx", typeof(RectTransform), typeof(Text), typeof(Outline), typeof(BouncyScale));
			s.AddComponent<Score_fx>();
			return s;
		});
		Resources.RegisterPrefab(FX + "Jelly_destroy_fx", () => Shards(typeof(Jelly_destroy_fx)));
		Resources.RegisterPrefab(FX + "Rock_destroy_fx", () => Shards(typeof(Rock_destroy_fx)));
		Resources.RegisterPrefab(FX + "Rock_Smoke_fx", () => new GameObject("Rock_Smoke_fx", typeof(ParticleSystem)));
		Resources.RegisterPrefab(FX + "Particles_RockDust", () =>
		{
			GameObject d = new GameObject("Particles_RockDust");
			Transform dust = Child(d.transform, "Dust", typeof(ParticleSystem), typeof(Renderer), typeof(Particles_RockDust));
			// The dust script is linked to the ParticleSystem on the same child.
			dust.GetComponent<Particles_RockDust>().ps = dust.GetComponent<ParticleSystem>();
			return d;
		});
		Resources.RegisterPrefab(FX + "Powerup_hammer_fx", () =>
		{
			GameObject h = new GameObject("Powerup_hammer_fx");
			var fx = h.AddComponent<Powerup_hammer_fx>();
			fx.speed = 1f;
			fx.rotation = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			// The hammer's rotation goes from 0 to 1 while its alpha goes from 1 to 0, so it fades
			// as it turns.
			fx.alpha = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
			fx.pivotToRotate = Child(h.transform, "Pivot");
			fx.sprite = Child(fx.pivotToRotate, "Hammer", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			return h;
		});
		Resources.RegisterPrefab(FX + "Powerup_bomb_fx", () =>
		{
			GameObject b = new GameObject("Powerup_bomb_fx", typeof(RectTransform));
			var fx = b.AddComponent<Powerup_bomb_fx>();
			fx.animator_Flare = Anim(b.transform, "Flare", "Flare");
			fx.innerSparks = new[] { Anim(b.transform, "Inner", "InnerSpark") };
			fx.outerSparks = new[] { Anim(b.transform, "Outer", "OuterSpark") };
			return b;
		});
	}

	// The four pieces of a jelly or rock that fly apart and fade out.
	static GameObject Shards(Type script)
	{
		// The object takes the script's name, for example Jelly_destroy_fx.
		GameObject go = new GameObject(script.Name);
		Component fx = go.AddComponent(script);
		Scenes.Set(fx, "alpha", AnimationCurve.EaseInOut(0f, 1f, 1f, 0f));
		foreach (string n in new[] { "TL", "TR", "BL", "BR" })
		{
			Transform piece = Child(go.transform, n, typeof(Rigidbody2D), typeof(SpriteRenderer));
			// Each piece is passed under its own name and under that name plus _Sprite, for
			// example TL and TL_Sprite.
			Scenes.Set(fx, n, piece.GetComponent<Rigidbody2D>());
			Scenes.Set(fx, n + "_Sprite", piece.GetComponent<SpriteRenderer>());
		}
		return go;
	}

	/// <summary>
	/// The components are given to the constructor, and the object is then made inactive. The
	/// caller can add more scripts, and none of their Awakes run until SetActive(true).
	/// </summary>
	public static GameObject Root(string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.SetActive(false);
		return go;
	}

	public static Text Label(Transform parent, string path, string text = "")
	{
		Text label = Child(parent, path, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	static GameObject Sprited(string name, string sprite)
	{
		var go = new GameObject(name);
		go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(sprite);
		return go;
	}

	static GameObject Pooled(string prefab, Transform pool)
	{
		// The instance is made under the pool and then deactivated, so it waits there until it is
		// used.
		var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab), pool);
		go.SetActive(false);
		return go;
	}

	// The object at a child path (made where missing), with the components given on its last part.
	public static Transform Child(Transform parent, string path, params Type[] components)
	{
		foreach (string part in path.Split('/'))
		{
			// Transform.Find is given one name at a time, so each missing part of the path can be
			// created.
			Transform next = parent.Find(part);
			if (next == null)
			{
				// Under a RectTransform, new parts get a RectTransform too. SetParent with false
				// keeps the new object's local position, rotation and scale. For example, Child(t,
				// "Boom/B", Image) makes Boom and B, but only B gets the Image.
				next = new GameObject(part, parent is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]).transform;
				next.SetParent(parent, false);
			}
			parent = next;
		}
		// A component is added only when the object lacks one. Calling again with the same path
		// returns the same object and adds nothing twice.
		foreach (Type c in components) if (parent.GetComponent(c) == null) parent.gameObject.AddComponent(c);
		return parent;
	}

	public static Transform Button(Transform parent, string path, UnityAction onClick)
	{
		Transform b = Child(parent, path, typeof(Image), typeof(Button));
		// Listeners accumulate: a second Button call on the same path adds a second handler to the
		// same button.
		b.GetComponent<Button>().onClick.AddListener(onClick);
		return b;
	}

	// An Animator whose graph plays once on the trigger (or at once when none) and then rests in "Finished".
	public static Animator Anim(GameObject go, string trigger, float length = 0.5f)
	{
		var g = new AnimatorGraph();
		if (trigger != null) g.AddState("Idle");
		// length is the Play state's duration: 0.5 seconds by default, 2 for the final avatar.
		g.AddState("Play", length);
		g.AddState("Finished");
		if (trigger != null) g.AddTransition("Idle", "Play").OnTrigger(trigger);
		g.AddTransition("Play", "Finished").AtExit();
		var a = go.AddComponent<Animator>();
		a.runtimeAnimatorController = g;
		return a;
	}

	/// <summary>
	/// Creates the child at path and gives it an Animator with the default length that plays on
	/// trigger.
	/// </summary>
	static Animator Anim(Transform parent, string path, string trigger) { return Anim(Child(parent, path).gameObject, trigger); }
}
