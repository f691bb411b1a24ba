// The Dive scene: a grid of nests over the water, the dive simulation that plays on its audio source, the input that
// makes and removes nests, the birds, the splash, the canvas (Back, Clear All) and the instruction pointer; and the
// prefabs the code loads by name: the bird, the pointer, the nest, the ripple and the canvas.
using System.Linq;
using Bird.Dive;
using UnityEngine;
using UnityEngine.UI;
using WELSAVAN.Stepp;
using WELSAVAN.UI;
using DiveBird = Bird.Dive.Bird;

namespace Bird.Player
{
	/// <summary>
	/// Builds the Dive scene on top of the shared environment parts and registers the prefabs the
	/// Dive code loads by name.
	/// </summary>
	static class DiveScene
	{
		/// <summary>
		/// One glow color is shared by the beat indicators, the nest glow and the ripple glow.
		/// </summary>
		static readonly Color kGlowColor = new Color(1f, 0.9f, 0.5f, 1f);

		public static void Register()
		{
			Engine.RegisterScene("Dive", Build);
			Assets.Prefab("Bird - Dive", BirdPrefab);
			Assets.Prefab("Pointer - Dive", PointerPrefab);
			Assets.Prefab("Nest - Dive", NestPrefab);
			Assets.Prefab("Ripple Effect - Dive", RipplePrefab);
			Assets.Prefab("UIDiveCanvasController", CanvasPrefab);
		}

		static void Build()
		{
			Camera camera = Assets.MainCamera(new Vector3(0f, 0f, -10f), 5f);
			Assets.EventSystem();
			EnvironmentScene.Build("Dive");

			// The grid fills the upper half of the screen (world y 0 to 4), its rows 1 apart in depth; the water lies
			// below it (world y -4 to -2), where birds diving at 5 units a second arrive within 1.1 seconds.
			DiveSimulation simulation = Assets.Object<DiveSimulation>("Dive Simulation");
			DiveSimulationGridInput gridInput = Assets.Object<DiveSimulationGridInput>("Grid Input");
			gridInput.m_NumberOfColumns = 6;
			gridInput.m_NumberOfRows = 3;
			gridInput.m_Camera = camera;
			// The viewport rect spans x 0.1 to 0.9 and y 0.5 to 0.9. Each of the 6 columns is
			// therefore 0.8 / 6, about 0.133 of the screen wide.
			gridInput.m_ViewportRect = new Rect(0.1f, 0.5f, 0.8f, 0.4f);
			gridInput.m_DepthProjectionSpan = 3f;
			gridInput.m_InputDurationConverter.m_InputSecondsPerBeatDivision = 0.5f;
			gridInput.m_InputDurationConverter.m_AvailableBeatDivisions = new[] { 4, 3, 2, 1 };

			ActorCollider water = Assets.Object<ActorCollider>("Water");
			// The box is centered at y −3 with height 2, so it spans y −4 to −2, x −10 to 10 and z
			// −2 to 2.
			water.m_Bounds = new Bounds(new Vector3(0f, -3f, 0f), new Vector3(20f, 2f, 4f));

			MusicalScale scale = Assets.Scale(2, 2, 3, 2, 3);
			// There are 18 one-second tones, one for each of the 6 × 3 grid cells. This matches
			// the spawner limit below.
			SoundBank soundBank = Assets.SoundBank("Dive", 1f, Enumerable.Range(0, 18).Select(i => scale.NoteAtIndex(i, NoteIdentifier.C3)).ToArray());

			simulation.m_MaximumNumberOfSpawners = 18;
			// Birds spawn moving straight down at the same 5 units a second as their velocity cap.
			simulation.m_SpawnVelocity = new Vector3(0f, -5f, 0f);
			simulation.m_MaximumNumberOfActors = 32;
			// A squared radius of 0.25 is a radius of 0.5.
			simulation.m_ActorPrototype.m_RadiusSquared = 0.25f;
			simulation.m_ActorPrototype.m_MaximumVelocity = 5f;
			simulation.m_Collider = water;
			simulation.m_SoundBank = soundBank;
			simulation.m_MusicalScale = scale;
			simulation.m_OriginNote = NoteIdentifier.C3;
			simulation.m_GridInput = gridInput;
			simulation.m_Camera = camera;

			DiveInputRenderer inputRenderer = Assets.Object<DiveInputRenderer>("Input Renderer");
			inputRenderer.m_Simulation = simulation;
			// The grid input sends its responses to the simulation's object and its pointer events
			// to the renderer's object.
			gridInput.m_ResponderObject = simulation.gameObject;
			gridInput.m_PointerHandlerObject = inputRenderer.gameObject;

			SplashEffect splash = Assets.Object<SplashEffect>("Splash");
			splash.m_ParticleSystem = splash.gameObject.AddComponent<ParticleSystem>();
			splash.m_SplashParticleCount = 12;

			InstructionPointer instruction = Assets.Object<InstructionPointer>("Instruction Pointer");
			instruction.m_Camera = camera;
			instruction.m_SpriteRenderer = instruction.gameObject.AddComponent<SpriteRenderer>();
			instruction.m_SpriteRenderer.sprite = Assets.Sprite("Instruction Pointer");
			instruction.m_SpriteColor = Color.white;
			instruction.m_ViewportPosition = new Vector3(0.5f, 0.7f, 0f);
			instruction.m_toScale = new Vector3(0.8f, 0.8f, 1f);
			instruction.m_AnimationData = Assets.Animation(1.5f);
			// The instruction pointer starts inactive; it is left to the controller to show it.
			instruction.gameObject.SetActive(false);

			DiveController controller = Assets.Object<DiveController>("Dive Controller");
			controller.m_Simulation = simulation;
			// The bird and nest managers are new empty objects with only their scripts.
			controller.m_BirdManager = Assets.Object<BirdManager>("Birds");
			controller.m_NestManager = Assets.Object<NestManager>("Nests");
			controller.m_SplashEffect = splash;
			controller.m_NavigationController = Assets.Object<UINavigationController>("Navigation");
			controller.m_InstructionPointer = instruction;
		}

		static SpriteRenderer Sprite(string name, Transform parent, Vector3 localPosition, Color color)
		{
			SpriteRenderer renderer = Assets.Object<SpriteRenderer>(name, parent, localPosition);
			renderer.sprite = Assets.Sprite(name);
			renderer.color = color;
			return renderer;
		}

		// Four beat indicators in a row under a nest or a pointer, shown highlighted.
		static NestBeatIndicator[] BeatIndicators(Transform parent)
		{
			return Enumerable.Range(0, 4).Select(i =>
			{
				// The indicators sit at x −0.3, −0.1, 0.1 and 0.3, centered under the parent and
				// 0.5 below it.
				NestBeatIndicator indicator = Sprite("Beat " + i, parent, new Vector3(-0.3f + i * 0.2f, -0.5f, 0f), kGlowColor).gameObject.AddComponent<NestBeatIndicator>();
				// The glow sprite is the renderer the indicator itself sits on, so the highlight
				// recolors the indicator's own sprite.
				indicator.m_GlowSprite = indicator.GetComponent<SpriteRenderer>();
				indicator.m_GlowColor = kGlowColor;
				indicator.m_HighlightAnimationData = Assets.Animation(0.15f);
				return indicator;
			}).ToArray();
		}

		static Component BirdPrefab()
		{
			DiveBird bird = Assets.Object<DiveBird>("Bird - Dive");
			bird.m_DestroyAnimationData = Assets.Animation(0.3f);
			Sprite("Body", bird.transform, Vector3.zero, Color.white);
			return bird;
		}

		static Component PointerPrefab()
		{
			DivePointer pointer = Assets.Object<DivePointer>("Pointer - Dive");
			// The pointer has two containers: Create holds the fill and beat indicators, and
			// Delete holds the cross.
			pointer.m_CreateUIContainer = Assets.Object("Create", pointer.transform);
			pointer.m_FillImage = Assets.Object<Image>("Fill", pointer.m_CreateUIContainer.transform);
			pointer.m_FillImage.sprite = Assets.Sprite("Fill");
			pointer.m_BeatIndicators = BeatIndicators(pointer.m_CreateUIContainer.transform);
			pointer.m_DeleteUIContainer = Assets.Object("Delete", pointer.transform);
			pointer.m_DeleteImage = Assets.Object<Image>("Cross", pointer.m_DeleteUIContainer.transform);
			pointer.m_DeleteImage.sprite = Assets.Sprite("Cross");
			pointer.m_TemporaryMoveSpeed = 20f;
			return pointer;
		}

		static Component NestPrefab()
		{
			Nest nest = Assets.Object<Nest>("Nest - Dive");
			nest.m_BeatIndicators = BeatIndicators(nest.transform);
			nest.m_RotationTransform = Assets.Object("Rotation", nest.transform).transform;
			// Both cubes are children of the rotation transform, so they turn together by 90°
			// about the up axis. The inactive cube is half-transparent gray and the active cube is
			// opaque orange.
			nest.m_InactiveNest = NestCube("Inactive", nest.m_RotationTransform, new Color(0.5f, 0.5f, 0.5f, 0.5f));
			nest.m_ActiveNest = NestCube("Active", nest.m_RotationTransform, new Color(0.9f, 0.6f, 0.3f, 1f));
			nest.m_RotationAnimationData = Assets.Animation(0.3f);
			nest.m_RotationAxis = Vector3.up;
			nest.m_RotationDegrees = 90f;
			nest.m_SpawnGlowAnimationTarget = Sprite("Glow", nest.transform, Vector3.zero, kGlowColor).transform;
			// The glow starts at zero scale, so it stays unseen until its spawn animation scales
			// it.
			nest.m_SpawnGlowAnimationTarget.localScale = Vector3.zero;
			nest.m_SpawnGlowAnimationData = Assets.Animation(0.4f);
			return nest;
		}

		static NestCube NestCube(string name, Transform parent, Color color)
		{
			NestCube cube = Assets.Object<NestCube>(name, parent);
			cube.m_Renderer = cube.gameObject.AddComponent<MeshRenderer>();
			// Each cube gets a new Material instance, all named "Nest", while its tint is kept in
			// m_Color.
			cube.m_Renderer.sharedMaterial = Assets.Material("Nest");
			cube.m_Color = color;
			cube.m_VisibilityAnimationData = Assets.Animation(0.2f);
			return cube;
		}

		static Component RipplePrefab()
		{
			RippleEffect ripple = Assets.Object<RippleEffect>("Ripple Effect - Dive");
			ripple.m_Ripple = Sprite("Ripple", ripple.transform, Vector3.zero, Color.white);
			ripple.m_RippleAnimationData = Assets.Animation(0.8f);
			// Over 0.8 s the ripple grows from 0.2 to 2 in x and y and fades from white to fully
			// transparent.
			ripple.m_RippleStartScale = new Vector3(0.2f, 0.2f, 1f);
			ripple.m_RippleEndScale = new Vector3(2f, 2f, 1f);
			ripple.m_RippleStartColor = Color.white;
			ripple.m_RippleEndColor = new Color(1f, 1f, 1f, 0f);
			ripple.m_Glow = Sprite("Glow", ripple.transform, Vector3.zero, kGlowColor);
			ripple.m_GlowStartColor = kGlowColor;
			// The glow ends as the same color with alpha 0.
			ripple.m_GlowEndColor = new Color(kGlowColor.r, kGlowColor.g, kGlowColor.b, 0f);
			return ripple;
		}

		static Component CanvasPrefab()
		{
			UIDiveCanvasController canvas = Assets.Object<UIDiveCanvasController>("UIDiveCanvasController");
			Assets.Button("Back", canvas.transform, canvas.OnBackButtonPressed);
			// Only ClearAll is kept on the canvas, along with its icon and icon color.
			canvas.m_ClearButton = Assets.Button("ClearAll", canvas.transform, canvas.OnClearAllButtonPressed);
			canvas.m_ClearButtonIcon = Assets.Object<Image>("Icon", canvas.m_ClearButton.transform);
			canvas.m_ClearButtonIcon.sprite = Assets.Sprite("Clear All");
			canvas.m_ClearButtonIconColor = Color.white;
			return canvas;
		}
	}
}
