// The engine's part: builds the viewer's scene in code, wired as the Inspector would wire it, runs
// its frames and turns the user's typed commands into the input and calls the engine would make.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CrossPlatformTriQuadWireframeShader;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class Scene
{
    /// <summary>
    /// Every GameObject made through Make, in creation order; the Start pass, Frame, PrintState and
    /// Find walk only this list, so an object made with new GameObject directly gets no Start,
    /// Update or gizmo call.
    /// </summary>
    public readonly List<GameObject> objects = new List<GameObject>();
    public readonly Camera camera;
    public readonly CameraController cameraController;
    public readonly TimelineManager timeline;
    private readonly MotionController motion;
    public readonly Animation legacyAnimation;
    public readonly ColorChangeEvent colorChangeEvent = new ColorChangeEvent();
    /// <summary>
    /// The objects whose on or off state PrintState prints as "shown": room, colour picker and
    /// how-to, then the UI objects and the wireframes, in that order.
    /// </summary>
    public readonly List<GameObject> toggled = new List<GameObject>();
    private readonly RectTransform image;

    public Scene()
    {
        // A fixed step, so each frame moves time by the same amount: a director playing at speed 2
        // gains 0.02 × 2 = 0.04 s per frame.
        Time.deltaTime = 0.02f;
        Screen.SetResolution(1024, 768, false);
        Input.mousePosition = Vector3.zero;

        GameObject cameraObject = Make("MainCamera");
        camera = cameraObject.AddComponent<Camera>();
        // Ten low bits set, layers 0 to 9, so both model layer bits given below (1 << 8 and 1 <<
        // 9) start inside the mask.
        camera.cullingMask = 0b1111111111;
        cameraObject.AddComponent<FixedAspectRatio>();
        cameraController = cameraObject.AddComponent<CameraController>();
        cameraController.mainCamera = camera;
        cameraController.target = Make("ModelPivot").transform;
        cameraController.target.position = new Vector3(0, 1, 0);
        cameraController.roomGameObject = Make("Room");
        // MotionButtons later receives the MotionControllerWithPlayables component through Find,
        // so hiding or showing the UI objects also disables and re-enables that controller.
        cameraController.uiGameObjects = new[] { Make("Menu"), Make("MotionButtons") };
        cameraController.colorPickerGameObject = Make("ColorPicker");
        cameraController.howToGameObject = Make("HowTo");
        cameraController.wireframeGameObjects = new[]
        {
            Wireframe("WireQuad", new Vector3(2, 0, 0), MeshColoring.MeshType.Mesh, Quad()),
            Wireframe("WireBody", new Vector3(-2, 0, 0), MeshColoring.MeshType.SkinnedMesh, Body())
        };
        cameraController.wireframeGameObjects[1].transform.rotation = Quaternion.AngleAxis(90, Vector3.up);
        cameraController.wireframeGameObjects[1].transform.localScale = new Vector3(2, 2, 2);
        cameraController.layerGroupMale = 1 << 8;
        cameraController.layerGroupFemale = 1 << 9;
        cameraObject.transform.position = new Vector3(0, 2, -10);
        // Must follow both position assignments: LookAt takes the direction from the camera's
        // current position, here (0, 1, 0) − (0, 2, −10) = (0, −1, 10).
        cameraObject.transform.LookAt(cameraController.target.position);
        colorChangeEvent.AddListener(cameraController.OnChangeColor);
        toggled.AddRange(new[] { cameraController.roomGameObject, cameraController.colorPickerGameObject, cameraController.howToGameObject });
        toggled.AddRange(cameraController.uiGameObjects.Concat(cameraController.wireframeGameObjects));

        // The RectTransform is a second component beside the object's Transform, and the values
        // below make a centred box: width (0.5 − 0.5) × 1024 + 50 − (−50) = 100, and likewise 100
        // high. The Background test expects anchors 0 to 1 and zero offsets after Start, and of
        // this object's components only FullscreenRawImage can bring that about.
        GameObject background = Make("Background");
        image = background.AddComponent<RectTransform>();
        image.anchorMin = image.anchorMax = new Vector2(0.5f, 0.5f);
        image.offsetMin = new Vector2(-50, -50);
        image.offsetMax = new Vector2(50, 50);
        background.AddComponent<RawImage>();
        background.AddComponent<FullscreenRawImage>();

        timeline = Make("Timeline").AddComponent<TimelineManager>();
        timeline.directors = new List<PlayableDirector>();
        timeline.views = new List<GameObject>();
        // Category 0 holds Idle 0–2, Walk 2–5 and Run 5–7; category 1 holds Jump 0–1.5 and Land
        // 1.5–3; clip indexes follow the order given.
        timeline.clips = new List<TimelineClipData>
        {
            ClipData(("Idle", 0, 2), ("Walk", 2, 5), ("Run", 5, 7)),
            ClipData(("Jump", 0, 1.5f), ("Land", 1.5f, 3))
        };
        // directors[i], views[i] and clips[i] belong together by index, with one director and one
        // view made per clip data.
        for (int i = 0; i < timeline.clips.Count; i++)
        {
            timeline.directors.Add(Make("Director" + i).AddComponent<PlayableDirector>());
            timeline.views.Add(Make("View" + i));
        }
        DynamicTimelineClipLooper looper = Make("ClipLooper").AddComponent<DynamicTimelineClipLooper>();
        looper.playableDirector = timeline.directors[0];
        looper.clipData = timeline.clips[0];
        looper.speedSlider = Make("TimelineSpeed").AddComponent<Slider>();
        timeline.clipLooper = looper;
        // Buttons are made only for category 0's clips and are named after them, so "press Run"
        // still asks for clip index 2 after a switch to category 1, which has only indexes 0 and
        // 1.
        foreach (TimelineClipInfo info in timeline.clips[0].clipInfos)
        {
            GameObject button = Make(info.clipName);
            ButtonClipSupport support = button.AddComponent<ButtonClipSupport>();
            support.SetClipInfo(info);
            support.clipLooper = looper;
            button.AddComponent<Button>().onClick.AddListener(support.OnClick);
        }

        motion = Make("Motion").AddComponent<MotionController>();
        motion.animationComponent = legacyAnimation = Make("LegacyModel").AddComponent<Animation>();
        motion.animationClips = Clips("Wave", "Bow");
        motion.actionButtons = motion.animationClips.Select(c => Make(c.name).AddComponent<Button>()).ToArray();

        MotionControllerWithPlayables playables = Find("MotionButtons").AddComponent<MotionControllerWithPlayables>();
        playables.targetAnimator = Make("Model").AddComponent<Animator>();
        playables.animationClips = Clips("Dance", "Kick");
        playables.actionButtons = playables.animationClips.Select(c => Make(c.name).AddComponent<Button>()).ToArray();
        playables.speedSlider = Make("ActionSpeed").AddComponent<Slider>();
        // Set before the Start pass, so when Start runs the slider already reads 1 rather than the
        // 0 a new slider holds.
        playables.speedSlider.value = 1;

        // Start reaches every registered object in creation order; inside an object, components
        // run in the order they were added.
        foreach (GameObject o in objects) o.SendMessage("Start");
        foreach (GameObject o in cameraController.wireframeGameObjects)
        {
            // A MeshFilter's mesh wins when both are present. The mesh is read after the Start
            // pass, so it shows the colours MeshColoring left on it.
            Mesh mesh = o.GetComponent<MeshFilter>()?.mesh ?? o.GetComponent<SkinnedMeshRenderer>().sharedMesh;
            Console.WriteLine($"{o.name} vertex colours: {string.Join(" ", mesh.colors)}");
        }
        PrintState();
    }

    public static void Main()
    {
        Scene scene = new Scene();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // A failing command is reported and the loop goes on: "frame" with no count gives an
            // index error and "frame x" a format error.
            try { scene.Command(line); }
            catch (Exception e) { Console.WriteLine($"cannot do \"{line}\": {e.Message}"); }
        }
    }

    public void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "frame":
                for (int i = int.Parse(words[1]); i > 0; i--) Frame();
                break;
            case "drag":
                // A drag lasts one frame: Frame clears the button and axes set here, while the
                // mouse position keeps the sum of all drags.
                Input.mouseButtonsHeld.Add(int.Parse(words[1]));
                Input.axes["Mouse X"] = Number(words[2]);
                Input.axes["Mouse Y"] = Number(words[3]);
                Input.mousePosition += new Vector3(Number(words[2]), Number(words[3]), 0);
                Frame();
                break;
            case "scroll":
                Input.axes["Mouse ScrollWheel"] = Number(words[1]);
                Frame();
                break;
            case "press":
                Press(words[1], words.Length > 2 ? words[2] : null);
                break;
            case "slide":
                Slider slider = Find(words[1])?.GetComponent<Slider>();
                // An unknown slider returns before PrintState; the stub slider fires
                // onValueChanged only when the value really changes.
                if (slider == null) { Console.WriteLine($"no slider named {words[1]}"); return; }
                slider.value = Number(words[2]);
                break;
            case "color":
                colorChangeEvent.Invoke(new Color(Number(words[1]), Number(words[2]), Number(words[3])));
                break;
            case "resize":
                // The size is written directly and one frame follows, so components that react to
                // it in Update see it; the resize test expects 1600 by 1200 to end as 1600 by 900.
                Screen.width = int.Parse(words[1]);
                Screen.height = int.Parse(words[2]);
                Frame();
                break;
            default:
                Console.WriteLine($"no such command: {words[0]} (frame, drag, scroll, press, slide, color, resize)");
                return;
        }
        PrintState();
    }

    public GameObject Find(string name) => objects.Find(o => o.name == name);

    private void Frame()
    {
        // Because Where is lazy, each object's activity is checked when it is reached, so an
        // Update that hides a later object skips that object's Update in the same frame. Clearing
        // input afterwards makes held buttons and axes last exactly one frame.
        foreach (GameObject o in objects.Where(o => o.activeSelf)) o.SendMessage("Update");
        Input.mouseButtonsHeld.Clear();
        Input.axes.Clear();
    }

    // A button of the scene by name, or Component.Method [number], as a button's call in the scene.
    private void Press(string name, string argument)
    {
        Button button = Find(name)?.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.Invoke();
            return;
        }
        // Otherwise the name is read as Component.Method. A name with no dot or with more than one
        // finds no component and is reported.
        string[] parts = name.Split('.');
        Component component = parts.Length == 2 ? objects.Select(o => o.GetComponent(parts[0])).FirstOrDefault(c => c != null) : null;
        // The component is the first of its short type name among the registered objects.
        // GetMethod sees public methods only and throws AmbiguousMatchException for an overloaded
        // name.
        System.Reflection.MethodInfo method = component?.GetType().GetMethod(parts[1]);
        if (method == null)
        {
            Console.WriteLine($"no button or method named {name}");
            return;
        }
        // With no argument the method gets none, so a method that takes one fails and Main reports
        // it. An argument is converted to the first parameter's type, for example "0" to an int
        // for an int parameter.
        method.Invoke(component, argument == null ? null
            : new[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
    }

    private void PrintState()
    {
        Transform view = cameraController.transform;
        Console.WriteLine($"camera: position {view.position}, forward {view.forward}, culling mask {Convert.ToString(camera.cullingMask, 2)}, background {camera.backgroundColor}");
        Console.WriteLine("shown: " + string.Join(", ", toggled.Select(o => $"{o.name} {(o.activeSelf ? "on" : "off")}")));
        // The first active director names the category, so the indexing below needs at least one
        // director to be active.
        int category = timeline.directors.FindIndex(d => d.gameObject.activeSelf);
        PlayableDirector director = timeline.directors[category];
        Console.WriteLine($"timeline: category {category}, {director.state}, time {director.time:F2}, speed {director.playableGraph.GetRootPlayable(0).GetSpeed():F2}");
        Console.WriteLine($"animation: {motion.animationClips.Select(c => c.name).FirstOrDefault(legacyAnimation.IsPlaying) ?? "none"}");
        Console.WriteLine($"screen: {Screen.width}x{Screen.height}; image anchors {image.anchorMin}-{image.anchorMax}, offsets {image.offsetMin}-{image.offsetMax}, rect {image.rect.width}x{image.rect.height}");
        // Gizmos are drawn with each state print and only for active objects, which is where the
        // wireframe lines in the output come from.
        foreach (GameObject o in objects.Where(o => o.activeSelf)) o.SendMessage("OnDrawGizmos");
    }

    private GameObject Make(string name)
    {
        GameObject o = new GameObject(name);
        objects.Add(o);
        return o;
    }

    private GameObject Wireframe(string name, Vector3 position, MeshColoring.MeshType type, Mesh mesh)
    {
        GameObject o = Make(name);
        o.transform.position = position;
        // A Mesh type gets a MeshFilter and is treated as a quad; any other type gets a
        // SkinnedMeshRenderer.
        if (type == MeshColoring.MeshType.Mesh) o.AddComponent<MeshFilter>().mesh = mesh;
        else o.AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
        MeshColoring coloring = o.AddComponent<MeshColoring>();
        coloring.meshType = type;
        coloring.isQuad = type == MeshColoring.MeshType.Mesh;
        o.AddComponent<WireframeRenderer>();
        return o;
    }

    /// <summary>
    /// Two triangles, (0, 2, 1) and (2, 3, 1), share the diagonal from vertex 1 at (1, 0, 0) to
    /// vertex 2 at (0, 1, 0), of length √2.
    /// </summary>
    private static Mesh Quad() => new Mesh
    {
        vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) },
        uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
        triangles = new[] { 0, 2, 1, 2, 3, 1 }
    };

    // Four triangles on four vertices, each vertex bound to one of two bones.
    public static Mesh Body() => new Mesh
    {
        vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) },
        triangles = new[] { 0, 2, 1, 0, 3, 2, 0, 1, 3, 1, 2, 3 },
        boneWeights = Enumerable.Range(0, 4).Select(i => new BoneWeight { boneIndex0 = i % 2, weight0 = 1 }).ToArray(),
        bindposes = new Matrix4x4[2]
    };

    private static TimelineClipData ClipData(params (string name, float start, float end)[] clips)
    {
        TimelineClipData data = ScriptableObject.CreateInstance<TimelineClipData>();
        data.clipInfos = clips.Select((c, i) => new TimelineClipInfo { clipIndex = i, clipName = c.name, startTime = c.start, endTime = c.end }).ToArray();
        return data;
    }

    private static AnimationClip[] Clips(params string[] names) => names.Select(n => new AnimationClip { name = n }).ToArray();

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
