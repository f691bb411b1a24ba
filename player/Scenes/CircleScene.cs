// The Circle scene: three towers of circling birds, each a step sequencer on the shared metronome; the camera
// controller with the main angle; the navigation controller that shows the circle canvas and, on a tower's focus, the
// tower canvas (raise, lower and change-bird hold buttons, Back). The prefabs: the two canvases and "Bird - Circle".
using System.Linq;
using Bird.Circle;
using UnityEngine;
using UnityEngine.UI;
using WELSAVAN.Stepp;
using WELSAVAN.UI;

namespace Bird.Player
{
	/// <summary>
	/// Builds the Circle scene and registers its prefabs under the names the scene's code loads
	/// them by.
	/// </summary>
	static class CircleScene
	{
		/// <summary>
		/// This is the flock's highest level. Each tower's bank holds kMaximumHeight + 1 notes,
		/// indices 0 through 4.
		/// </summary>
		const int kMaximumHeight = 4;
		/// <summary>
		/// The birds and the sound banks share this root, so a bird's note index and a bank's note
		/// index land on the same note.
		/// </summary>
		const NoteIdentifier kRootNote = NoteIdentifier.C4;

		public static void Register()
		{
			// The scene and prefab names must match the names the game code asks for, because the
			// engine finds them only through these registrations.
			Engine.RegisterScene("Circle", Build);
			Assets.Prefab("Bird - Circle", BirdPrefab);
			Assets.Prefab("UICircleCanvasController", () => Assets.Object<UICircleCanvasController>("UICircleCanvasController"));
			Assets.Prefab("UITowerCanvasController", TowerCanvasPrefab);
		}

		static void Build()
		{
			// The start position matches the offset that Angle gives each camera angle.
			Camera camera = Assets.MainCamera(new Vector3(0f, 6f, -10f), 5f);
			Assets.EventSystem();
			UINavigationController navigationController = Assets.Object<UINavigationController>("UI");

			// Each step list sums to 12, so each scale repeats every 12 notes.
			MusicalScale majorPentatonic = Assets.Scale(2, 2, 3, 2, 3);
			MusicalScale minorPentatonic = Assets.Scale(3, 2, 2, 3, 2);
			// The towers stand 6 apart on x. They have 8, 6 and 4 steps, and the third has 2 beats
			// per step.
			var towers = new[]
			{
				Tower("Tower1", -6f, 8, 1, majorPentatonic, navigationController),
				Tower("Tower2", 0f, 6, 1, minorPentatonic, navigationController),
				Tower("Tower3", 6f, 4, 2, majorPentatonic, navigationController)
			};

			CameraController cameraController = Assets.Object<CameraController>("Camera Controller");
			cameraController.m_Camera = camera;
			cameraController.m_MainCameraAngle = Angle("Main Camera Angle", cameraController.transform, 18f);

			CircleController controller = Assets.Object<CircleController>("Circle");
			controller.m_Towers = towers;
			controller.m_CameraController = cameraController;
			// The banks are in tower order, so bank i is the same object as tower i's sequencer
			// bank.
			controller.m_SoundBanks = new SoundBank[towers.Length];
			for (int i = 0; i < towers.Length; i++)
			{
				controller.m_SoundBanks[i] = towers[i].m_StepSequencer.SoundBank;
			}
			controller.m_NavigationController = navigationController;
		}

		static TowerController Tower(string name, float x, int steps, int beatsPerStep, MusicalScale scale, UINavigationController navigationController)
		{
			TowerController tower = Assets.Object<TowerController>(name, null, new Vector3(x, 0f, 0f));

			CirclingFlock flock = Assets.Object<CirclingFlock>("Flock", tower.transform);
			// The flock's bounds have the same center and size as the button's box below, so the
			// clickable box covers the space the birds circle in.
			flock.m_WorldBounds = new Bounds(new Vector3(0f, 1.5f, 0f), new Vector3(3f, 3f, 3f));
			flock.m_MaximumHeight = kMaximumHeight;
			flock.m_BirdsContainer = Assets.Object("Birds", flock.transform).transform;
			tower.m_Flock = flock;
			tower.m_CameraAngle = Angle("Camera Angle", tower.transform, 6f);

			// Player.Raycast tests this BoxCollider, so a pointer aimed at a tower hits only
			// inside this 3-unit box.
			BoxCollider collider = Assets.Object<BoxCollider>("Button", tower.transform);
			collider.center = new Vector3(0f, 1.5f, 0f);
			collider.size = new Vector3(3f, 3f, 3f);
			ScalingWorldButton button = collider.gameObject.AddComponent<ScalingWorldButton>();
			MeshRenderer pillar = Assets.Object<MeshRenderer>("Pillar", button.transform);
			pillar.sharedMaterial = Assets.Material("Tower");
			// The button's target transform is the pillar, a child of the button, not the collider
			// object itself.
			button.m_TargetTransform = pillar.transform;
			button.m_AnimationData = Assets.Animation(0.2f);
			tower.m_WorldButton = button;

			StepSequencer sequencer = Assets.Object<StepSequencer>("Sequencer", tower.transform);
			sequencer.NumberOfSteps = steps;
			sequencer.NumberOfBeatsPerStep = beatsPerStep;
			sequencer.SoundBank = Sounds(name + " Sounds", scale);
			tower.m_StepSequencer = sequencer;
			tower.m_MusicalScale = scale;
			tower.m_NavigationController = navigationController;
			return tower;
		}

		// The camera sees the towers from the front and above.
		static CameraAngle Angle(string name, Transform parent, float worldUnitWidth)
		{
			// Each angle sits at the main camera's starting offset, relative to its parent. A
			// tower's angle therefore follows its tower on x, and its width of 6 frames one tower
			// against the 18 of the main angle.
			CameraAngle angle = Assets.Object<CameraAngle>(name, parent, new Vector3(0f, 6f, -10f));
			angle.transform.localRotation = Quaternion.AngleAxis(25f, Vector3.right);
			angle.m_WorldUnitWidth = worldUnitWidth;
			return angle;
		}

		// A tone for each note the tower's birds can reach.
		static SoundBank Sounds(string name, MusicalScale scale)
		{
			// The bank holds five tones of 0.4 s, for scale indices 0 through kMaximumHeight from
			// the root.
			return Assets.SoundBank(name, 0.4f, Enumerable.Range(0, kMaximumHeight + 1).Select(i => scale.NoteAtIndex(i, kRootNote)).ToArray());
		}

		static Component BirdPrefab()
		{
			// The type is written as Circle.Bird because Bird alone also names the enclosing
			// namespace.
			Circle.Bird bird = Assets.Object<Circle.Bird>("Bird - Circle");
			bird.m_RootNote = kRootNote;
			bird.m_TargetTransform = Assets.Object("Target", bird.transform).transform;
			MeshRenderer body = Assets.Object<MeshRenderer>("Body", bird.transform);
			body.sharedMaterial = Assets.Material("Bird");
			// The integrator sits on the body and steers toward the Target child. It is capped at
			// 5 units a second and stops within 0.5.
			bird.m_Integrator = body.gameObject.AddComponent<BirdIntegrator>();
			bird.m_Integrator.m_Target = bird.m_TargetTransform;
			bird.m_Integrator.m_MaximumVelocity = 5f;
			bird.m_Integrator.m_StoppingDistance = 0.5f;
			MeshRenderer selected = Assets.Object<MeshRenderer>("Selected", body.transform);
			selected.sharedMaterial = Assets.Material("Selected Bird");
			// The selection marker is a child of the body, so it moves with the body.
			bird.m_SelectedContent = selected.gameObject;
			return bird;
		}

		static Component TowerCanvasPrefab()
		{
			UITowerCanvasController canvas = Assets.Object<UITowerCanvasController>("UITowerCanvasController");
			canvas.m_RaiseButton = HoldButton("Raise", canvas);
			canvas.m_LowerButton = HoldButton("Lower", canvas);
			canvas.m_ChangeBirdButton = HoldButton("ChangeBird", canvas);
			// Back is a plain button that calls the canvas directly. Unlike the hold buttons, it
			// is not stored on the canvas.
			Assets.Button("Back", canvas.transform, canvas.OnBackButtonPressed);
			return canvas;
		}

		static UIHoldButton HoldButton(string name, UITowerCanvasController canvas)
		{
			UIHoldButton button = Assets.Object<UIHoldButton>(name, canvas.transform);
			button.gameObject.AddComponent<Image>().sprite = Assets.Sprite(name);
			// Each hold button reports to the canvas's own object.
			button.m_ResponderObject = canvas.gameObject;
			return button;
		}
	}
}
