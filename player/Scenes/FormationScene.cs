// The Formation prototype: a grid of diamond cells whose columns are the steps of a step sequencer and whose rows
// are notes of a scale; a Record button captures the loop into a cascade that repeats it, quieter each pass.
using System.Linq;
using Bird.Formation;
using Bird.Trails;
using UnityEngine;
using WELSAVAN.Stepp;
using Grid = Bird.Formation.Grid;

namespace Bird.Player
{
	static class FormationScene
	{
		public static void Register()
		{
			Engine.RegisterScene("Formation", Build);
		}

		static void Build()
		{
			Camera camera = Assets.MainCamera(new Vector3(0f, 0f, -10f), 5f);
			Assets.EventSystem();

			AudioController audioController = Assets.Object<AudioController>("Audio Controller");
			audioController.m_MusicalScale = Assets.Scale(2, 2, 3, 2, 3);
			audioController.m_MusicalScaleRoot = NoteIdentifier.C4;

			StepSequencer stepSequencer = Assets.Object<StepSequencer>("Step Sequencer");
			// The sound bank holds indices 0 to 6 of the scale, resolved to notes by the audio
			// controller after its scale and C4 root are set just above.
			NoteIdentifier[] notes = Enumerable.Range(0, 7).Select(audioController.ResolveIndexToNote).ToArray();
			stepSequencer.SoundBank = Assets.SoundBank("Formation", 0.4f, notes);
			// The cascade sits on the sequencer's object; Record captures a loop of 4 and each
			// repeat is scaled by a multiplier of 0.5, which is what makes every pass quieter.
			AudioLoopCascade cascade = stepSequencer.gameObject.AddComponent<AudioLoopCascade>();
			cascade.m_LoopDuration = 4f;
			cascade.m_CascadeMultiplier = 0.5f;

			FormationSequenceController controller = Assets.Object<FormationSequenceController>("Formation");
			Grid grid = Assets.Object<Grid>("Grid");
			GridInput input = Assets.Object<GridInput>("Input", grid.transform);
			// GetComponent only finds a BoxCollider already on the Input object, so the field
			// depends on that object carrying one when it is created.
			input.m_Collider = input.GetComponent<BoxCollider>();
			// Input events go to the grid, and the grid's events go to the controller (set below),
			// forming a two-step responder chain.
			input.m_ResponderObject = grid.gameObject;
			grid.m_Input = input;
			grid.m_NumberOfRows = 8;
			grid.m_Height = 8f;
			// Cells are parented directly under the grid's own transform.
			grid.m_CellContainer = grid.transform;
			grid.m_ResponderObject = controller.gameObject;
			grid.m_CellPrefab = Engine.BuildAsset(() =>
			{
				DiamondGridCell cell = Assets.Object<DiamondGridCell>("Diamond Grid Cell");
				cell.m_SpriteRenderer = cell.gameObject.AddComponent<SpriteRenderer>();
				cell.m_SpriteRenderer.sprite = Assets.Sprite("Diamond");
				// Unselected cells are faint white at alpha 0.2; selected ones turn opaque amber.
				cell.m_DefaultColor = new Color(1f, 1f, 1f, 0.2f);
				cell.m_SelectedColor = new Color(1f, 0.8f, 0.2f, 1f);
				return cell;
			});

			controller.m_Grid = grid;
			controller.m_Camera = camera;
			controller.m_StepSequencer = stepSequencer;
			controller.m_AudioController = audioController;

			Transform canvas = Assets.Object("Canvas").transform;
			Assets.Button("Record", canvas, cascade.RecordLoop);
		}
	}
}
