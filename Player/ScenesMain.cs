// The Main scene, world part: camera, background and its effects, the stock's reuse slot, the arrow
// that brings the bottom bar back, the GameController (LevelController) with its sounds, particles and
// world prefabs, and the world-space canvas of the score effects. World units: 100 screen pixels each,
// the camera at the centre of the screen. The screen-space canvas is in ScenesMainUI.cs.
using UnityEngine;

namespace Player
{
	static partial class MainScene
	{
		/// <summary>
		/// The LevelController of the scene being built. Build sets it before calling BuildAudio,
		/// BuildWorldPrefabs and BuildCanvas, and every one of them writes its fields through this
		/// reference.
		/// </summary>
		static LevelController level;
		/// <summary>
		/// The Magic component on the screen canvas. BuildBoard and BuildMagicStore fill its
		/// fields, so it has to exist before BuildCanvas runs.
		/// </summary>
		static Magic magic;
		/// <summary>
		/// The screen-space canvas. Every UI builder in ScenesMainUI.cs uses it as the parent.
		/// </summary>
		static Transform canvas;

		/// <summary>
		/// The builder registered for "Main". The order matters: BeginScene comes first so
		/// Kit.Prefab has this scene's inactive root, and level, magic and canvas are all set
		/// before the builders that read them.
		/// </summary>
		public static void Build()
		{
			// This makes a fresh "Prefabs" root. Without it, Kit.Prefab would put this scene's
			// prefabs under the root of the scene built before it.
			Kit.BeginScene();
			GameObject camera = Kit.Obj("Main Camera", null, 0, 0, typeof(Camera));
			// At z -10 the camera stands in front of the sprites, which all sit at z 0. At x 0, y
			// 0 it faces the world origin, which is the centre of the screen.
			camera.transform.localPosition = new Vector3(0, 0, -10);
			camera.tag = "MainCamera";
			// Start order follows creation: Magic, then the background effects, then the level, which
			// reaches both in its Start.
			canvas = Kit.UI("Canvas", null, 540, 960, 1080, 1920, typeof(Canvas));
			// Magic lives on the canvas object.
			magic = canvas.gameObject.AddComponent<Magic>();
			// The background sprite object that BuildBackground returns is the one the level gets
			// as backgroundObject.
			GameObject background = BuildBackground();
			var controller = new GameObject("GameController", typeof(LevelController));
			controller.tag = "GameController";
			level = controller.GetComponent<LevelController>();
			level.backgroundObject = background;
			BuildAudio(controller.transform);
			BuildWorldPrefabs();
			BuildCanvas();
		}

		static GameObject BuildBackground()
		{
			// At 100 pixels a unit, the 1080 by 1920 image is 10.8 by 19.2 units, the whole
			// screen. Its order of -100 is the lowest set in this scene, so it draws under every
			// other sprite.
			SpriteRenderer background = Kit.SpriteObj("Background", null, 0, 0, 1080, 1920, -100);
			background.gameObject.AddComponent<AspectFillScreen>();

			var effects = Kit.Obj("BackgroundEffects", null, 0, 0, typeof(BackgroundEffects)).GetComponent<BackgroundEffects>();
			// The sea bubbles start hidden, 9 units (900 pixels) below the centre.
			effects.SeaButtle = Kit.Hidden(Kit.Particles("SeaBubbles", effects.transform, 0, -9));
			for (int i = 0; i < 3; i++)
			{
				// The fish alternate sides. For i 0, 1, 2 the position is x -9, 9, -9 and y -5,
				// -3, -1. The rect is 1.6 by 0.9 units, which matches the 160 by 90 pixel sprite
				// at 100 a unit.
				var fish = Kit.UI("Fish" + (i + 1), effects.transform, -9 + 18 * (i % 2), -5 + 2 * i, 1.6f, 0.9f, typeof(SpriteRenderer));
				var renderer = fish.GetComponent<SpriteRenderer>();
				renderer.sprite = Kit.Sprite(fish.name, 160, 90);
				// Orders -9 to -7 keep the fish above the background (-100) and the girl (-99).
				renderer.sortingOrder = -9 + i;
				fish.gameObject.SetActive(false);
				effects.fishList.Add(fish.gameObject);
			}
			// Order -99 draws this full-screen sprite just above the background. It starts hidden,
			// and BackgroundEffects reaches it as background_6.
			SpriteRenderer girl = Kit.SpriteObj("GirlShake", effects.transform, 0, 0.05f, 1080, 1920, -99);
			girl.gameObject.AddComponent<AspectFillScreen>();
			girl.gameObject.SetActive(false);
			effects.background_6 = girl.gameObject;

			effects.ClickButtlePrefab = Kit.Prefab("ClickBubbles", typeof(ParticleSystem));
			// The rect is 1.2 by 1.2 units, the size of its 120 pixel sprite.
			var gift = Kit.PrefabUI("GiftBubble", 1.2f, 1.2f, typeof(SpriteRenderer), typeof(AnimBubble));
			gift.GetComponent<SpriteRenderer>().sprite = Kit.Sprite("GiftBubble", 120, 120);
			Kit.SpriteObj("Light", gift, 0, 0, 120, 120);
			effects.giftImage = gift.gameObject;
			// Order 200 is above every other sprite order set in this scene.
			effects.wowPrefab = Kit.SpriteObj("Wow", Kit.Prefabs, 0, 0, 200, 120, 200).gameObject;
			return background.gameObject;
		}

		static void BuildAudio(Transform parent)
		{
			// The six tagged sources below get no level field; only their tags name them. The
			// background music is the only source that loops.
			var audio = Kit.Obj("Audio", parent, 0, 0).transform;
			Kit.Audio("ErrorAudio", audio, "AudioError");
			Kit.Audio("ShuffleAudio", audio, "AudioShuffle");
			Kit.Audio("MoveAudio", audio, "AudioMove");
			Kit.Audio("UndoAudio", audio, "AudioUndo");
			Kit.Audio("VictoryAudio", audio, "AudioVictory");
			Kit.Audio("BackgroundMusic", audio, "AudioBg", true);
			// Ten blank clips named score_0 to score_9 for the level's score sound.
			level.scoreAudioClips = new AudioClip[10];
			for (int i = 0; i < 10; i++) level.scoreAudioClips[i] = new AudioClip { name = "score_" + i };
			level.scoreAudio = Kit.Audio("ScoreAudio", audio);
			level.collectAudio = Kit.Audio("CollectAudio", audio);
			level.crownEarnedAudio = Kit.Audio("CrownEarnedAudio", audio);
			level.popAudio = Kit.Audio("PopAudio", audio);
			level.closeAudio = Kit.Audio("CloseAudio", audio);
			level.switchAudio = Kit.Audio("SwitchAudio", audio);
			level.dingAudio = Kit.Audio("DingAudio", audio);
			level.dateSelAudio = Kit.Audio("DateSelectAudio", audio);
			level.hintAudio = Kit.Audio("HintAudio", audio);
			level.stockclickAudio = Kit.Audio("StockClickAudio", audio);
			level.magicShuffleAudio = Kit.Audio("MagicShuffleAudio", audio);
			level.magicStarShuffleAudio = Kit.Audio("MagicStarShuffleAudio", audio);
		}

		/// <summary>The table: reuse slot under the stock, the arrow, particles, cards and what moves over them.</summary>
		static void BuildWorldPrefabs()
		{
			// 4.56, 7.09 units puts the slot 456 pixels right of and 709 pixels above the centre,
			// that is at screen pixel (996, 1669) on the 1080 by 1920 screen.
			var reuse = Kit.Obj("ReuseSlot", null, 4.56f, 7.09f, typeof(CardReuseSetEnabled)).GetComponent<CardReuseSetEnabled>();
			// Both icons are card-sized (144 by 218) at order -1, under sprites left at the
			// default order 0.
			reuse.enabledIcon = Kit.SpriteObj("EnabledIcon", reuse.transform, 0, 0, 144, 218, -1).gameObject;
			reuse.disabledIcon = Kit.SpriteObj("DisabledIcon", reuse.transform, 0, 0, 144, 218, -1).gameObject;
			level.reuseSlot = reuse.gameObject;
			// At y -10.26 with a height of 0.68 units, the arrow spans -10.6 to -9.92. That is
			// entirely below the screen's bottom edge at -9.6.
			SpriteRenderer arrow = Kit.SpriteObj("ArrowUp", null, 0, -10.26f, 1080, 68, 50);
			arrow.gameObject.AddComponent<FillWidth>();
			level.arrowUp = arrow.gameObject;

			// Only the boom system gets a Renderer, for the sorting layer a script sets.
			level.boomParticleSystem = Kit.Particles("BoomParticleSystem", null, 0, 0, true);
			level.autoParticleSystem = Kit.Particles("AutoParticleSystem", null, 0, -6);
			level.starsParticleSystem = Kit.Particles("StarsParticleSystem", null, 0, -3.2f);

			// The card prefab gets no sprite here.
			GameObject card = Kit.Prefab("Card", typeof(SpriteRenderer), typeof(ChangeCardValue), typeof(CardFlip));
			level.cardPrefab = card;
			GameObject highlight = Kit.Prefab("Highlight", typeof(SpriteRenderer), typeof(Highlight));
			// The 160 by 248 highlight is 16 pixels wider and 30 taller than a 144 by 218 card.
			// Runner.Screen reports each active Highlight.
			highlight.GetComponent<SpriteRenderer>().sprite = Kit.Sprite("Highlight", 160, 248);
			level.highlightPrefab = highlight;
			GameObject wand = Kit.Prefab("MagicWand");
			// The wand image sits half a unit up and right of the prefab's origin, at order 120.
			Kit.SpriteObj("Wand", wand.transform, 0.5f, 0.5f, 60, 200, 120);
			level.magicWandPrefab = wand;
			GameObject shuffleWand = Kit.Prefab("ShuffleWand", typeof(SpriteRenderer));
			Kit.Particles("ParticleSystem", shuffleWand.transform, 0, 0, true);
			level.shuffleWandPrefab = shuffleWand;

			// Score effects are placed at world positions, so their canvas is in world space.
			var effects = Kit.UI("ScoreEffectCanvas", null, 0, 0, 10.8f, 19.2f, typeof(Canvas), typeof(ScoreEffectShow));
			// 1.5 by 0.6 world units is 150 by 60 screen pixels. The canvas above, at 10.8 by 19.2
			// units, covers the whole screen.
			RectTransform effect = Kit.PrefabUI("ScoreEffect", 1.5f, 0.6f, typeof(CanvasGroup));
			Kit.Text("Text", effect, 0, 0, "", 1.5f, 0.6f);
			var score = effects.GetComponent<ScoreEffectShow>();
			score.effectPrefab = effect.gameObject;
			// Clones are meant to go under the world-space canvas, so their positions are in world
			// units.
			score.effectParent = effects;
		}
	}
}
