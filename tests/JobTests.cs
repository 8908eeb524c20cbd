/*
 * Drives the example Scene through the text commands a user would type. It captures what the stubs
 * print and reads the scene's objects and the static engine state to check camera moves, toggles,
 * masks, colours, timeline times and mesh colouring. xUnit builds a new JobTests, and so a new
 * Scene, for each test; the constructor resets Time.deltaTime, the screen size and the mouse
 * position, and the frame a command runs clears the input it set. Run passes commands to
 * Scene.Command one by one and returns all the console output they produced, and Near compares
 * vectors to within 0.001.
 */
using System;
using System.IO;
using System.Linq;
using CrossPlatformTriQuadWireframeShader;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

// The scene and the engine's state are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the viewer does, through the example's scene, then the rules and error
// paths that those rest on.
public class JobTests
{
    private readonly Scene scene = new Scene();
    private Transform Camera => scene.cameraController.transform;

    /// <summary>
    /// Console.Out is restored even when the action throws. Scene.Command catches nothing itself,
    /// so a failing command fails the test instead of printing.
    /// </summary>
    private static string Capture(Action action)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    private string Run(params string[] commands) => Capture(() => Array.ForEach(commands, scene.Command));

    private static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");

    [Fact]
    public void RightDragOrbitsAboutTheTarget()
    {
        Vector3 target = scene.cameraController.target.position, start = Camera.position, forward = Camera.forward;
        // Degrees of turn per unit of mouse axis in one frame; a horizontal drag of 10 yaws the
        // camera by ten times this about world up, around the target.
        float degrees = scene.cameraController.rotationSpeed * Time.deltaTime;
        Run("drag 1 10 0");
        Quaternion yaw = Quaternion.AngleAxis(degrees * 10, Vector3.up);
        Near(target + yaw * (start - target), Camera.position);
        Near(yaw * forward, Camera.forward);
        Vector3 right = Camera.right, afterYaw = Camera.position;
        // A vertical drag of 5 turns the camera about its right axis by −5 steps, and the orbit
        // must keep the distance to the target, checked to three decimals.
        Run("drag 1 0 5");
        Near(target + Quaternion.AngleAxis(degrees * -5, right) * (afterYaw - target), Camera.position);
        Assert.Equal(Vector3.Distance(start, target), Vector3.Distance(Camera.position, target), 3);
    }

    [Fact]
    public void MiddleDragPansAgainstTheDrag()
    {
        Vector3 start = Camera.position, right = Camera.right, up = Camera.rotation * Vector3.up;
        // Pan step per unit of drag in one frame; the camera is expected to move −10 steps along
        // its right and −5 along its up, against the drag.
        float step = scene.cameraController.panSpeed * Time.deltaTime;
        Run("drag 2 10 5");
        Near(start + right * (-10 * step) + up * (-5 * step), Camera.position);
    }

    [Fact]
    public void ScrollZoomsAlongTheView()
    {
        Vector3 start = Camera.position, forward = Camera.forward;
        Run("scroll 0.5");
        // No frame time enters the zoom: a scroll of 0.5 is expected to move 0.5 × zoomSpeed along
        // the view.
        Near(start + forward * (0.5f * scene.cameraController.zoomSpeed), Camera.position);
    }

    [Fact]
    public void PresetViewsStandCameraDistanceFromTheTargetAndLookAtIt()
    {
        Transform target = scene.cameraController.target;
        float distance = scene.cameraController.cameraDistance;
        // The camera is expected at the target plus the offset, facing the target; offset × (−1 /
        // distance) is the unit vector from camera to target, so Front expects the target's own
        // forward.
        foreach ((string view, Vector3 offset) in new[]
        {
            ("Front", target.forward * -distance), ("Back", target.forward * distance), ("Right", target.right * -distance),
            ("Left", target.right * distance), ("Up", Vector3.up * distance), ("Down", Vector3.down * distance)
        })
        {
            Run("press CameraController.MoveCamera" + view);
            Near(target.position + offset, Camera.position);
            Near(offset * (-1 / distance), Camera.forward);
        }
    }

    [Fact]
    public void TogglesFlipTheirObjectsAndASecondPressRestoresThem()
    {
        CameraController c = scene.cameraController;
        foreach ((string toggle, GameObject[] flipped) in new[]
        {
            ("Wireframe", c.wireframeGameObjects), ("Room", new[] { c.roomGameObject }), ("UI", c.uiGameObjects),
            ("ColorPicker", new[] { c.colorPickerGameObject }), ("HowTo", new[] { c.howToGameObject })
        })
        {
            Run("press CameraController.Toggle" + toggle);
            // Assert.Equal compares the sequences in order, so the flipped objects must appear in
            // toggled in the order given here.
            Assert.Equal(flipped, scene.toggled.Where(o => !o.activeSelf));
            Run("press CameraController.Toggle" + toggle);
            Assert.All(scene.toggled, o => Assert.True(o.activeSelf));
        }
    }

    [Fact]
    public void ModelTogglesFlipTheirLayerBitsAndTwiceRestoresTheMask()
    {
        int mask = scene.camera.cullingMask, male = scene.cameraController.layerGroupMale, female = scene.cameraController.layerGroupFemale;
        Run("press CameraController.ToggleShowMale");
        Assert.Equal(mask ^ male, scene.camera.cullingMask);
        Run("press CameraController.ToggleShowFemale");
        Assert.Equal(mask ^ male ^ female, scene.camera.cullingMask);
        // A second press of each toggle flips its bit back, since two XORs with the same bits give
        // back the starting mask.
        Run("press CameraController.ToggleShowMale", "press CameraController.ToggleShowFemale");
        Assert.Equal(mask, scene.camera.cullingMask);
    }

    [Fact]
    public void TheColourPickerSetsTheBackground()
    {
        Run("color 0.2 0.4 0.6");
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f), scene.camera.backgroundColor);
    }

    [Fact]
    public void ACategoryActivatesOnlyItsDirectorAndViewAndLoopsItsFirstClip()
    {
        TimelineManager timeline = scene.timeline;
        Run("press TimelineManager.SetIndex1");
        Assert.Equal(new[] { false, true }, timeline.directors.Select(d => d.gameObject.activeSelf));
        Assert.Equal(new[] { false, true }, timeline.views.Select(v => v.activeSelf));
        Assert.Same(timeline.directors[1], timeline.clipLooper.playableDirector);
        Assert.Same(timeline.clips[1], timeline.clipLooper.clipData);
        // 80 frames of 0.02 s are 1.6 s at speed 1, past Jump's end at 1.5 s, so the time is
        // expected back within 0.2 s of its start.
        Run("frame 80");
        Assert.Equal(PlayState.Playing, timeline.directors[1].state);
        Assert.InRange(timeline.directors[1].time, timeline.clips[1].clipInfos[0].startTime, 0.2);
        Run("press TimelineManager.SetCategory 0");
        Assert.Equal(new[] { true, false }, timeline.directors.Select(d => d.gameObject.activeSelf));
    }

    [Fact]
    public void AnIndexOutOfRangeOrTheCurrentOneChangesNothing()
    {
        PlayableDirector director = scene.timeline.directors[0];
        Run("frame 5");
        double time = director.time;
        // Neither press may touch the director, and no frame runs between the reads, so its time
        // must be unchanged.
        Assert.Contains("invalid index: 5", Run("press TimelineManager.SetIndex5"));
        Assert.Contains("current index: 0", Run("press TimelineManager.SetIndex0"));
        Assert.True(director.gameObject.activeSelf);
        Assert.Equal(time, director.time);
    }

    [Fact]
    public void AClipButtonLoopsItsClip()
    {
        PlayableDirector director = scene.timeline.directors[0];
        TimelineClipInfo walk = scene.timeline.clips[0].clipInfos[1];
        Run("press Walk");
        Assert.Equal(walk.startTime, director.time);
        // Walk runs from 2 to 5. After the press, 140 frames add 2.8 s and reach 4.8; 20 more add
        // 0.4 s and pass the end, so the time is expected near 2 again.
        Run("frame 140");
        Assert.InRange(director.time, walk.endTime - 0.3, walk.endTime);
        Run("frame 20");
        Assert.InRange(director.time, walk.startTime, walk.startTime + 0.3);
    }

    [Fact]
    public void AClipPastTheCategoryOrAButtonWithNoClipPlaysNothing()
    {
        Run("press TimelineManager.SetIndex1", "frame 5");
        PlayableDirector director = scene.timeline.directors[1];
        double time = director.time;
        // Run has clip index 2, but category 1 has only clips 0 and 1.
        Assert.Contains("Invalid clip index", Run("press Run"));
        scene.Find("Walk").GetComponent<ButtonClipSupport>().SetClipInfo(null);
        Assert.DoesNotContain("OnClick2", Run("press Walk"));
        Assert.Equal(time, director.time);
    }

    [Fact]
    public void TheTimelineRunsAtTheSlidersSpeed()
    {
        PlayableDirector director = scene.timeline.directors[0];
        // The time is read one frame after the slide, so all ten measured frames run at speed 2
        // and add 10 × 0.02 × 2 = 0.4 s, compared to four decimals.
        Run("slide TimelineSpeed 2", "frame 1");
        double time = director.time;
        Run("frame 10");
        Assert.Equal(2, director.playableGraph.GetRootPlayable(0).GetSpeed());
        Assert.Equal(time + 10 * Time.deltaTime * 2, director.time, 4);
    }

    [Fact]
    public void LegacyActionButtonsPlayTheirClipAndARepeatPressDoesNothing()
    {
        Assert.Contains("plays Wave", Run("press Wave"));
        Assert.True(scene.legacyAnimation.IsPlaying("Wave"));
        Assert.DoesNotContain("plays", Run("press Wave"));
        Run("press Bow");
        Assert.True(scene.legacyAnimation.IsPlaying("Bow"));
    }

    [Fact]
    public void PlayablesActionButtonsPlayAtTheSlidersSpeed()
    {
        // Before any press the root playable has no clip, and the stub graph reports only a
        // playing root with a clip, so a slide alone prints no graph line.
        Assert.DoesNotContain("PlayableGraph", Run("slide ActionSpeed 0.5"));
        Assert.Contains("PlayableGraph AnimationGraph: plays Dance at speed 0.5", Run("press Dance"));
        Assert.Contains("plays Dance at speed 2", Run("slide ActionSpeed 2"));
        // A press of the clip already playing is expected to print nothing, while Kick is expected
        // to play at the speed already set.
        Assert.DoesNotContain("PlayableGraph", Run("press Dance"));
        Assert.Contains("plays Kick at speed 2", Run("press Kick"));
        // Hiding and showing the UI that holds the controller leaves its graph usable.
        Run("press CameraController.ToggleUI", "press CameraController.ToggleUI");
        Assert.Contains("plays Dance at speed 2", Run("press Dance"));
    }

    [Fact]
    public void MeshColoringGivesEachTriangleRedGreenBlueAndMarksTheQuadDiagonal()
    {
        Mesh quad = scene.Find("WireQuad").GetComponent<MeshFilter>().mesh;
        Color r = Color.red, g = Color.green, b = Color.blue;
        // The first triangle's long edge lies opposite its red corner, the second's opposite its green one.
        Assert.Equal(new[] { r + r, g + r, b + r, r + g, g + g, b + g }, quad.colors);
        // More triangles than 16-bit indices can give three vertices each.
        MeshFilter filter = scene.Find("WireQuad").GetComponent<MeshFilter>();
        // 21846 triangles × 3 = 65538 corners, three more than 16-bit indices reach; one colour is
        // expected per corner.
        filter.mesh = new Mesh { vertices = quad.vertices, triangles = Enumerable.Repeat(new[] { 0, 1, 2 }, 21846).SelectMany(t => t).ToArray() };
        filter.gameObject.SendMessage("Start");
        Assert.Equal(3 * 21846, filter.mesh.colors.Length);
    }

    [Fact]
    public void ASkinnedMeshKeepsItsBonesAndAMissingMeshIsReported()
    {
        Mesh original = Scene.Body(), mesh = scene.Find("WireBody").GetComponent<SkinnedMeshRenderer>().sharedMesh;
        // Four triangles give 12 unshared corners, and each triangle is coloured red, green, blue.
        Assert.Equal(Enumerable.Repeat(new[] { Color.red, Color.green, Color.blue }, 4).SelectMany(c => c), mesh.colors);
        // Each corner keeps the bone weight of the vertex it came from.
        Assert.Equal(original.triangles.Select(i => original.boneWeights[i]), mesh.boneWeights);
        Assert.Equal(original.bindposes, mesh.bindposes);
        GameObject quad = scene.Find("WireQuad");
        // The quad has no SkinnedMeshRenderer, so after this switch its Start finds no mesh.
        quad.GetComponent<MeshColoring>().meshType = MeshColoring.MeshType.SkinnedMesh;
        Assert.Contains("No mesh found on the object!", Capture(() => quad.SendMessage("Start")));
        // A skinned mesh with no bones, whose bone weights are empty, is coloured too.
        SkinnedMeshRenderer boneless = quad.AddComponent<SkinnedMeshRenderer>();
        boneless.sharedMesh = Scene.Body();
        boneless.sharedMesh.boneWeights = new BoneWeight[0];
        quad.SendMessage("Start");
        Assert.Equal(12, boneless.sharedMesh.colors.Length);
    }

    [Fact]
    public void GizmosDrawTheWireMeshWhereItsObjectStandsAndAMeshFilterWins()
    {
        GameObject body = scene.Find("WireBody");
        Transform t = body.transform;
        // The wire mesh line comes from PrintState's OnDrawGizmos pass after the frame, which is
        // why a one-frame command shows it.
        Assert.Contains($"wire mesh of 12 vertices at {t.position}, rotation {t.rotation}, scale {t.localScale}, in {body.GetComponent<WireframeRenderer>().wireColor}",
            Run("frame 1"));
        // With a MeshFilter present, its mesh is drawn instead: the quad's coloured mesh of 6
        // vertices.
        body.AddComponent<MeshFilter>().mesh = scene.Find("WireQuad").GetComponent<MeshFilter>().mesh;
        Assert.Contains($"wire mesh of 6 vertices at {t.position}", Run("frame 1"));
    }

    [Fact]
    public void AResizedWindowKeepsItsWidthAndTakesA16To9Height()
    {
        // The width is kept and the height becomes 1600 × 9 / 16 = 900.
        Run("resize 1600 1200");
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
    }

    [Fact]
    public void TheRawImageIsStretchedToItsParent()
    {
        RectTransform rect = scene.Find("Background").GetComponent<RectTransform>();
        // The constructor set a centred 100 by 100 box, and Start is expected to have stretched it
        // over the whole parent.
        Assert.Equal((Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero), (rect.anchorMin, rect.anchorMax, rect.offsetMin, rect.offsetMax));
    }
}
