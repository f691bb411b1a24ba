// The Flow prototype: draw a path with the mouse; a bird follows it over a grid of note colliders, and each collider
// it enters sounds its note. A button per actor chooses the actor the next path is for.
using System.Linq;
using Bird.Flow;
using UnityEngine;

namespace Bird.Player
{
	static class FlowScene
	{
		public static void Register()
		{
			Engine.RegisterScene("Flow", Build);
		}

		static void Build()
		{
			Camera camera = Assets.MainCamera(new Vector3(0f, 0f, -10f), 5f);
			Assets.EventSystem();

			PathDrawer pathDrawer = Assets.Object<PathDrawer>("Path Drawer");
			pathDrawer.m_WorldCamera = camera;
			pathDrawer.m_PathRendererPrefab = Engine.BuildAsset(() =>
			{
				LineRenderer line = Assets.Object<LineRenderer>("Path");
				line.sharedMaterial = Assets.Material("Path");
				return line;
			});

			FlowSimulation simulation = Assets.Object<FlowSimulation>("Flow Simulation");
			simulation.m_ActorCount = 4;
			simulation.m_ActorMaximumVelocity = 4f;
			simulation.m_GridColumnCount = 6;
			simulation.m_GridRowCount = 4;
			simulation.m_GridViewportOrigin = new Vector2(0.1f, 0.15f);
			simulation.m_GridViewportSize = new Vector2(0.8f, 0.7f);
			simulation.m_Camera = camera;
			simulation.m_ColliderPrefab = Engine.BuildAsset(() =>
			{
				ActorCollider collider = Assets.Object<ActorCollider>("Collider");
				collider.m_RadiusSquared = 0.25f;
				collider.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Sprite("Note");
				return collider;
			});
			simulation.m_ColliderContainer = Assets.Object("Colliders", simulation.transform).transform;
			simulation.m_MusicalScale = Assets.Scale(2, 2, 3, 2, 3);
			simulation.m_OriginNote = NoteIdentifier.C3;
			int noteCount = simulation.m_GridColumnCount * simulation.m_GridRowCount;
			simulation.m_SoundBank = Assets.SoundBank("Flow", 0.5f, Enumerable.Range(0, noteCount).Select(i => simulation.m_MusicalScale.NoteAtIndex(i, simulation.m_OriginNote)).ToArray());
			simulation.m_PathDrawer = pathDrawer;

			// A button per actor, along the top: the next path drawn is for its actor.
			Transform canvas = Assets.Object("Canvas").transform;
			for (int i = 0; i < simulation.m_ActorCount; i++)
			{
				int index = i;
				Assets.Button("Actor " + (index + 1), canvas, () => simulation.MakeActorAtIndexEditable(index)).transform.localPosition = new Vector3(-450f + 300f * index, 320f, 0f);
			}

			BirdManager birdManager = Assets.Object<BirdManager>("Birds");
			birdManager.m_Simulation = simulation;
			birdManager.m_BirdPrefab = Engine.BuildAsset(() =>
			{
				Flow.Bird bird = Assets.Object<Flow.Bird>("Bird");
				bird.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Sprite("Bird");
				return bird;
			});
		}
	}
}
