/*
 * Exercises scene components in an engine host that advances frame by frame. Each test builds
 * objects inside Host.Build, sets private fields by name through With, then advances with
 * Host.Frame or Press. It then checks poses, flags, events or written files. Handler, Player and
 * Aim build shared setups and run one frame, so Start-time state is recorded before a test changes
 * anything. The expected numbers assume each frame advances time by 0.02 seconds, as the worked
 * comments show.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Cinemachine;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

/// <summary>
/// Derives from World, so every test gets a fresh engine and its own data folder. Poll, WriteMenu
/// and the CommaChanger test read and write files under that folder.
/// </summary>
public class SceneHelperTests : World
{
	static GameObject Go(string name, Transform parent = null, string tag = "Untagged") => Scenes.Go(name, parent, tag);

	/// <summary>
	/// With a parent, the position given is still world space, so the resulting local position is
	/// its offset from the parent.
	/// </summary>
	static GameObject At(string name, Vector3 position, Transform parent = null)
	{
		var g = Go(name, parent);
		g.transform.position = position;
		return g;
	}

	/// <summary>
	/// Makes a throwaway object named Pose only to carry a world rotation, used as a target, start
	/// or center pose by components that read a Transform.
	/// </summary>
	static Transform Rot(float x, float y, float z)
	{
		var t = Go("Pose").transform;
		t.rotation = Quaternion.Euler(x, y, z);
		return t;
	}

	/// <summary>
	/// Sets members in order from alternating name and value pairs. The array must have even length
	/// with a string at each even index, or the cast or the index throws.
	/// </summary>
	static T With<T>(T target, params object[] pairs)
	{
		for (int i = 0; i < pairs.Length; i += 2) Scenes.Set(target, (string)pairs[i], pairs[i + 1]);
		return target;
	}

	/// <summary>
	/// Float comparison with a default tolerance of 0.05; the vector overload below uses a tighter
	/// 0.001 distance.
	/// </summary>
	static void Near(float expected, float actual, float tolerance = 0.05f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);
	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
	static float Angle(Transform t, Quaternion q) => Quaternion.Angle(t.rotation, q);
	static float Angle(Transform t, Transform u) => Quaternion.Angle(t.rotation, u.rotation);
	/// <summary>
	/// Changes every listed key together, so several inputs are seen in the same frames.
	/// </summary>
	static void Keys(bool down, params KeyCode[] keys) { foreach (var k in keys) Input.SetKey(k, down); }

	// ---- J19 reset

	[Fact]
	public void SaverResetObjectsRestoresWhatStartSaved()
	{
		// Saver is added after its children exist, and the frame below lets it record the
		// hierarchy before the test disturbs it. The reset must bring the moved root back to its
		// start and return the Lid to its starting inactive state.
		Saver saver = null;
		GameObject box = null, lid = null;
		Host.Build(() =>
		{
			var root = At("Props", new Vector3(1, 2, 3));
			box = At("Box", new Vector3(1, 3, 3), root.transform);
			box.transform.localScale = new Vector3(2, 2, 2);
			lid = Scenes.Go("Lid", box.transform, active: false);
			saver = root.AddComponent<Saver>();
		});
		Host.Frame();
		int resets = 0;
		saver.onResetted.AddListener(() => resets++);
		saver.transform.position = new Vector3(9, 9, 9);
		saver.transform.rotation = Quaternion.Euler(0, 45, 0);
		box.transform.localScale = Vector3.one;
		box.SetActive(false);
		lid.SetActive(true);

		saver.ResetObjects();

		Near(new Vector3(1, 2, 3), saver.transform.position);
		Near(new Vector3(1, 3, 3), box.transform.position);
		Near(new Vector3(2, 2, 2), box.transform.localScale);
		Assert.True(Angle(saver.transform, Quaternion.identity) < 0.1f);
		Assert.True(box.activeSelf && !lid.activeSelf);
		Assert.Equal(1, resets);
	}

	/// <summary>
	/// Set by Player so tests can inspect the pause menu, the camera pivot and the camera whose
	/// field of view FOVSetter drives.
	/// </summary>
	GameObject pause, eyes;
	Camera fovCamera;

	/// <summary>
	/// Builds a player at (1, 0, 2) with a rigidbody, a pitched Eyes pivot carrying a
	/// CinemachineBrain, and a ResetTransform wired to FOVSetter and that pivot. The frame
	/// afterwards lets Start record the start pose.
	/// </summary>
	ResetTransform Player()
	{
		ResetTransform reset = null;
		Host.Build(() =>
		{
			// The GameManager gets the pause menu so ResetPos can close it.
			With(Go("GameManager").AddComponent<GameManager>(), "pauseMenu", pause = Go("PauseMenu"));
			fovCamera = Go("MainCamera").AddComponent<Camera>();
			var fov = With(Go("Fov").AddComponent<FOVSetter>(), "cameras", new[] { fovCamera }, "slider", Go("Slider").AddComponent<Slider>());
			var player = At("Player", new Vector3(1, 0, 2));
			player.AddComponent<Rigidbody>();
			eyes = Go("Eyes", player.transform);
			eyes.transform.localRotation = Quaternion.Euler(10, 0, 0);
			eyes.AddComponent<CinemachineBrain>();
			reset = With(player.AddComponent<ResetTransform>(), "fovSetter", fov, "cameraTransform", eyes.transform);
		});
		Host.Frame();
		return reset;
	}

	/// <summary>
	/// A time scale of 0 stands for a paused game. ResetPos must restore the pose, zero the
	/// velocity, hide the menu and set the time scale back to 1.
	/// </summary>
	[Fact]
	public void ResetPosPutsPlayerBackStopsItAndClosesPauseMenu()
	{
		var reset = Player();
		reset.transform.position = new Vector3(5, 1, 5);
		reset.transform.rotation = Quaternion.Euler(0, 90, 0);
		reset.GetComponent<Rigidbody>().velocity = new Vector3(1, 2, 3);
		Time.timeScale = 0f;

		reset.ResetPos();

		Near(new Vector3(1, 0, 2), reset.transform.position);
		Assert.True(Angle(reset.transform, Quaternion.identity) < 0.1f);
		Near(Vector3.zero, reset.GetComponent<Rigidbody>().velocity);
		Assert.False(pause.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ChangePositionCameraAngleAndSwitchCam()
	{
		// Stored before Player runs, so 55 is the saved field of view that SwitchCam is expected
		// to restore.
		PlayerPrefs.SetFloat("FOV", 55f);
		var reset = Player();
		var place = Rot(0, 90, 0);
		place.position = new Vector3(4, 0, -2);
		reset.ChangePosition(place);
		reset.ChangeCameraAngle(Rot(30, 0, 0));
		Near(place.position, reset.transform.position);
		Assert.True(Angle(reset.transform, place) < 0.1f);
		Assert.True(Angle(eyes.transform, Quaternion.Euler(30, 0, 0)) < 0.1f);

		// Disturbs the pivot and the field of view so that SwitchCam(true) is seen restoring the
		// local position (0, 0.8, 0), the 10 degree start pitch and the saved 55.
		eyes.transform.localPosition = new Vector3(3, 3, 3);
		fovCamera.fieldOfView = 90f;
		reset.SwitchCam(true);
		Assert.False(eyes.GetComponent<CinemachineBrain>().enabled);
		Near(new Vector3(0, 0.8f, 0), eyes.transform.localPosition);
		Assert.True(Quaternion.Angle(eyes.transform.localRotation, Quaternion.Euler(10, 0, 0)) < 0.1f);
		Assert.Equal(55f, fovCamera.fieldOfView);
		reset.SwitchCam(false);
		Assert.True(eyes.GetComponent<CinemachineBrain>().enabled);
	}

	// ---- J20 scripted motion: an ActionHandler under the first step of the course scene's lesson 0

	ActionHandler Handler(params object[] fields)
	{
		// Loads scene 1 and lesson 0 of its course, then adds the handler under the first step, so
		// completing that step moves progress from 0 to 1.
		Host.Load(1);
		Host.Frame();
		Scenes.ui.gm.LoadCourseSceneBased(1, 0);
		Host.Frame();
		ActionHandler h = null;
		Host.Build(() => h = With(Go("Arm", Scenes.course.steps[0].transform).AddComponent<ActionHandler>(), fields));
		Host.Frame();
		Assert.Equal(0, Scenes.course.ts.progress);
		return h;
	}

	[Fact]
	public void TowardsMoveSetsTheNextStageOnArrival()
	{
		// Speed 1 at 0.02 seconds a frame moves 0.02 per call. Two calls reach 0.04 of the 0.05
		// distance, and the third reaches the end and advances progress.
		var h = Handler("speed", 1f);
		Vector3 start = h.transform.position, end = start + new Vector3(0.05f, 0, 0);
		With(h, "endVector", end);
		for (int i = 0; i < 2; i++) { Host.Frame(); h.TowardsMove(); }
		Near(start + new Vector3(0.04f, 0, 0), h.transform.position);
		Assert.Equal(0, Scenes.course.ts.progress);
		Host.Frame();
		h.TowardsMove();
		Near(end, h.transform.position);
		Assert.Equal(1, Scenes.course.ts.progress);
	}

	[Fact]
	public void RotationsAndMovementsStepBySpeedTimesDeltaTime()
	{
		// Each rotation call turns 5 times 18 times 0.02 = 1.8 degrees, and each movement call
		// moves 5 times 0.02 = 0.1 units. One turn then two inverse turns leave -1.8 degrees; up,
		// right, down, down, left leave (0, -0.1, 0).
		var h = Handler("speed", 5f, "heldRotationVector", new Vector3(0, 18, 0));
		Vector3 start = h.transform.position;
		Host.Frame();
		h.Rotation();
		Assert.True(Quaternion.Angle(h.transform.localRotation, Quaternion.Euler(0, 1.8f, 0)) < 0.05f);
		h.InverseRotation();
		h.InverseRotation();
		Assert.True(Quaternion.Angle(h.transform.localRotation, Quaternion.Euler(0, -1.8f, 0)) < 0.05f);
		h.UpMovement();
		h.RightMovement();
		Near(start + new Vector3(0.1f, 0.1f, 0), h.transform.position);
		h.DownMovement();
		h.DownMovement();
		h.LeftMovement();
		Near(start + new Vector3(0, -0.1f, 0), h.transform.position);
	}

	[Fact]
	public void SetSubCompletesTheParentStep()
	{
		// Calling SetSub on a handler under a step completes that step.
		Handler().SetSub();
		Assert.Equal(1, Scenes.course.ts.progress);
	}

	[Fact]
	public void SetChildTransformAsyncWritesEachDescendantsPose()
	{
		// Hook sits at local (1, 2, 3) under the arm, and Tip has scale 2. Each descendant's pose
		// goes to a file named child name plus parent name plus pos.zxc, holding position,
		// rotation and scale lines.
		var h = Handler();
		var hook = At("Hook", h.transform.position + new Vector3(1, 2, 3), h.transform);
		Go("Tip", hook.transform).transform.localScale = new Vector3(2, 2, 2);
		var context = SynchronizationContext.Current;     // continuations on the pool
		// The runner's context is put back in finally, so later tests keep it.
		SynchronizationContext.SetSynchronizationContext(null);
		try { h.SetChildTransformAsync(h.transform); }
		finally { SynchronizationContext.SetSynchronizationContext(context); }

		// The writes finish asynchronously, so the files are polled instead of read at once.
		string[] hookLines = Poll("HookArmpos.zxc"), tipLines = Poll("TipHookpos.zxc");
		Near(new Vector3(1, 2, 3), JsonUtility.FromJson<Vector3>(hookLines[0]));
		Assert.True(JsonUtility.FromJson<Quaternion>(hookLines[1]) == Quaternion.identity);
		Near(new Vector3(2, 2, 2), JsonUtility.FromJson<Vector3>(tipLines[2]));
	}

	string[] Poll(string name)
	{
		// Tries every 10 ms for up to 200 tries, about 2 seconds, until the file has exactly three
		// lines. An IOException from a file still being written is ignored and retried.
		string file = Path.Combine(data, "TrashData", name);
		for (int i = 0; i < 200; i++, Thread.Sleep(10))
			try { if (File.Exists(file) && File.ReadAllLines(file) is { Length: 3 } lines) return lines; }
			catch (IOException) { }
		throw new Xunit.Sdk.XunitException("not written in 2 s: " + file);
	}

	// ---- J21 cabin

	[Fact]
	public void CabineKeysTurnEachPartFiveDegreesAFrameAndRSetsArrow()
	{
		Animator animator = null;
		Transform[] part = null, to = null;     // pedal, wheel, tower, cylinder; top, left, right, left, right, top, back
		Host.Build(() =>
		{
			// Each part starts at identity, each of the seven targets is 30 degrees away, and each
			// center pose is identity.
			part = new[] { "Pedal", "Wheel", "Tower", "Cyl" }.Select(n => Go(n).transform).ToArray();
			to = new[] { Rot(30, 0, 0), Rot(0, 0, 30), Rot(0, 0, -30), Rot(0, -30, 0), Rot(0, 30, 0), Rot(30, 0, 0), Rot(-30, 0, 0) };
			With((animator = Go("Cabin").AddComponent<Animator>()).gameObject.AddComponent<CabineScript>(),
				"pedal", part[0].gameObject, "pedalTop", to[0], "pedalCenter", Rot(0, 0, 0),
				"Wheel", part[1].gameObject, "wheelLeft", to[1], "wheelRight", to[2], "wheelCenter", Rot(0, 0, 0),
				"tower", part[2].gameObject, "towerLeft", to[3], "towerRight", to[4], "towerCenter", Rot(0, 0, 0),
				"cylinderJoystick", part[3].gameObject, "cylTop", to[5], "cylBack", to[6], "cylCenter", Rot(0, 0, 0));
		});
		// Compares each of the four parts with the target chosen by index. For example, Turned(20,
		// 0, 1, 3, 5) checks the pedal against pedalTop, the wheel against wheelLeft, the tower
		// against towerLeft and the cylinder against cylTop.
		void Turned(float angle, params int[] targets) { for (int i = 0; i < 4; i++) Near(angle, Angle(part[i], to[targets[i]])); }
		KeyCode[] first = { KeyCode.W, KeyCode.A, KeyCode.F, KeyCode.T }, second = { KeyCode.S, KeyCode.D, KeyCode.H, KeyCode.G };
		Keys(true, first);
		// Two frames at 5 degrees close 10 of the 30 degrees, leaving 20 to each target.
		Host.Frames(2);
		Turned(20f, 0, 1, 3, 5);
		Keys(false, first);
		// With the keys released, the parts turn back to center at the same rate, 10 degrees in
		// two frames.
		Host.Frames(2);
		foreach (var p in part) Near(0f, Angle(p, Quaternion.identity));
		Keys(true, second);
		// One frame toward the opposite targets leaves 25 of the 30 degrees.
		Host.Frame();
		Turned(25f, 0, 2, 4, 6);
		Keys(false, second);
		// Holding R for three frames must set the Arrow trigger once, not once a frame.
		Press(KeyCode.R, 3);
		Assert.Equal(new[] { "Arrow" }, animator.triggers);
	}

	[Fact]
	public void MoverRSetsHookTriggerOncePerPress()
	{
		Animator animator = null;
		// Mover must set the Hook trigger once for a three frame press.
		Host.Build(() => (animator = Go("Crane").AddComponent<Animator>()).gameObject.AddComponent<Mover>());
		Press(KeyCode.R, 3);
		Assert.Equal(new[] { "Hook" }, animator.triggers);
	}

	/// <summary>
	/// Maps localEulerAngles.y from 0 to 360 into -180 to 180 so turns below zero read as negative;
	/// for example, 350 becomes -10.
	/// </summary>
	static float SignedY(Transform t) => t.localEulerAngles.y > 180f ? t.localEulerAngles.y - 360f : t.localEulerAngles.y;

	/// <summary>
	/// Builds a Rotator that turns the Turret about Y by 10 degrees a step within Y limits. The
	/// test comments show the limit is checked before each step, so the turret can pass it by one
	/// step.
	/// </summary>
	Transform Turret(float yMin, float yMax)
	{
		Transform target = null;
		Host.Build(() => With(Go("Rotator").AddComponent<Rotator>(), "speed", 10f, "target", (target = Go("Turret").transform).gameObject,
			"y", true, "restrictY", true, "yMin", yMin, "yMax", yMax));
		return target;
	}

	[Fact]
	public void RotatorHAndFTurnAroundUpUntilTheLimitIsPassed()
	{
		var target = Turret(15f, 25f);
		Press(KeyCode.H, 6);
		Near(30f, SignedY(target));     // 0, 10, 20 are under 25: three steps, then it stops
		Press(KeyCode.F, 6);
		Near(10f, SignedY(target));     // 30, 20 are over 15: two steps back
	}

	[Fact]
	public void RestrictedRotatorGTurnsToEndAndTBackToStart()
	{
		Transform target = null, start = null;
		// Speed 100 at 0.02 seconds a frame gives 2 degrees a frame. Three frames of G reach 6
		// degrees toward the 90 degree end, and two frames of T come back to 2.
		Host.Build(() => With(Go("Rotator").AddComponent<RestrictedRotator>(), "speed", 100f, "target", (target = Go("Arm").transform).gameObject,
			"startRotation", start = Rot(0, 0, 0), "endTransform", Rot(0, 90, 0)));
		Press(KeyCode.G, 3);
		Near(6f, Angle(target, start));
		Press(KeyCode.T, 2);
		Near(2f, Angle(target, start));
	}

	// ---- J22 world

	[Fact]
	public void SunRotatorSwingsBetweenStartAndEnd()
	{
		Transform sun = null;
		// Speed 90 at 0.02 seconds over a 9 degree range. Five frames reach the end, two more come
		// back to 5.4, three more reach the start, and two more head out again to 3.6.
		Host.Build(() => With((sun = Go("Sun").transform).gameObject.AddComponent<SunRotator>(), "speed", 90f, "startRotation", Rot(0, 0, 0), "endTransform", Rot(0, 9, 0)));
		Host.Frames(5);     // 1.8 degrees a frame
		Near(0f, Angle(sun, Quaternion.Euler(0, 9, 0)));
		Host.Frames(2);
		Near(5.4f, Angle(sun, Quaternion.identity));
		Host.Frames(3);
		Near(0f, Angle(sun, Quaternion.identity));
		Host.Frames(2);
		Near(3.6f, Angle(sun, Quaternion.identity));
	}

	[Fact]
	public void LightsScriptSwitchesLightsAndLampEmission()
	{
		LightsScript lights = null;
		Light light = null;
		// The test keeps this material to check the emission keyword and global illumination flags
		// after each switch call.
		var material = new Material();
		Host.Build(() =>
		{
			var lamp = Go("Lamp");
			(light = lamp.AddComponent<Light>()).enabled = false;
			lamp.AddComponent<MeshRenderer>().material = material;
			lights = With(Go("Switch").AddComponent<LightsScript>(), "lights", new[] { light }, "lamps", new[] { lamp });
		});
		lights.EnableLights();
		Assert.True(light.enabled && material.IsKeywordEnabled("_EMISSION"));
		Assert.Equal(MaterialGlobalIlluminationFlags.RealtimeEmissive, material.globalIlluminationFlags);
		lights.DisableLights();
		Assert.False(light.enabled || material.IsKeywordEnabled("_EMISSION"));
		Assert.Equal(MaterialGlobalIlluminationFlags.None, material.globalIlluminationFlags);
	}

	[Fact]
	public void DoorOpensForPlayerOrWorkerOnly()
	{
		Animator animator = null;
		GameObject[] visitors = null;
		Host.Build(() =>
		{
			var door = Go("Door");
			// The door's trigger sits at the origin. Visitors start at x = 10, 20 and 30, outside
			// it, and each takes its name as its tag.
			door.AddComponent<BoxCollider>().isTrigger = true;
			With(door.AddComponent<DoorScript>(), "_animator", animator = door.AddComponent<Animator>());
			visitors = new[] { "Player", "Untagged", "Worker" }.Select((tag, i) => At(tag, new Vector3(10 * i + 10, 0, 0))).ToArray();
			foreach (var v in visitors) { v.tag = v.name; v.AddComponent<BoxCollider>(); }
		});
		// Moves one visitor, runs a frame so trigger events fire, then reads the Open parameter.
		bool Visit(int i, Vector3 at) { visitors[i].transform.position = at; Host.Frame(); return animator.GetBool("Open"); }
		Host.Frame();
		// A Player entering opens the door and leaving closes it. An untagged object entering
		// keeps it closed, and a Worker opens it.
		Assert.True(Visit(0, Vector3.zero));
		Assert.False(Visit(0, new Vector3(10, 0, 0)));
		Assert.False(Visit(1, Vector3.zero));
		Assert.True(Visit(2, Vector3.zero));
	}

	[Fact]
	public void FlashLightFTogglesTheLight()
	{
		Light light = null;
		Host.Build(() => With(Go("Hand").AddComponent<FlashLight>(), "flashLight", light = Go("Torch").AddComponent<Light>()));
		// A three frame press toggles once, turning the enabled light off; a second press turns it
		// back on.
		Press(KeyCode.F, 3);
		Assert.False(light.enabled);
		Press(KeyCode.F);
		Assert.True(light.enabled);
	}

	[Fact]
	public void FacePlayerTurnsLikeThePlayerCamera()
	{
		Transform icon = null, cam = null;
		Host.Build(() =>
		{
			(cam = Go("Camera", Go("Player", null, "Player").transform).transform).gameObject.AddComponent<Camera>();
			// The camera is a child of an object tagged Player. After one frame, the icon must
			// match the camera's world rotation.
			cam.rotation = Quaternion.Euler(20, 30, 0);
			(icon = At("Icon", new Vector3(5, 1, 5)).transform).gameObject.AddComponent<FacePlayer>();
		});
		Host.Frame();
		Assert.True(Angle(icon, cam) < 0.1f);
	}

	[Fact]
	public void OnStartFaderFadesThenHidesItself()
	{
		GameObject fader = null;
		Image black = null;
		// After two frames the black image's alpha is 0.8, and after six more the fader has hidden
		// itself. Enabling it again restores alpha 1 on the next frame.
		Host.Build(() => With((fader = Go("Fader")).AddComponent<OnStartFader>(), "black", black = Go("Black", fader.transform).AddComponent<Image>(), "speed", 10f));
		Host.Frames(2);
		Near(0.8f, black.color.a, 0.01f);
		Host.Frames(6);
		Assert.False(fader.activeSelf);
		Assert.True(black.color.a < 0.25f);
		fader.SetActive(true);
		Host.Frame();
		Assert.Equal(1f, black.color.a);
	}

	// ---- J23 camera and pointing

	Transform Orbit(float wallZ = 0)
	{
		// The camera starts 5 units from the target along -z. The optional wall is centered at z =
		// wallZ, 4 by 4 in size and 0.2 thick.
		Transform cam = null;
		Host.Build(() =>
		{
			(cam = At("Camera", new Vector3(0, 0, -5)).transform).gameObject.AddComponent<MouseOrbitImproved>().target = Go("Target").transform;
			if (wallZ != 0) At("Wall", new Vector3(0, 0, wallZ)).AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.2f);
		});
		return cam;
	}

	[Fact]
	public void MouseOrbitTurnsZoomsAndClampsPitch()
	{
		var cam = Orbit();
		Input.SetAxis("Mouse X", 0.5f);             // x += 0.5 * 120 * distance 5 * 0.02 = 6
		Input.SetAxis("Mouse Y", -50f);             // y += 120, clamped to 80
		Input.SetAxis("Mouse ScrollWheel", 0.2f);   // distance 5 - 1 = 4
		Host.Frame();
		var rotation = Quaternion.Euler(80, 6, 0);
		Assert.True(Angle(cam, rotation) < 0.1f);
		Near(rotation * new Vector3(0, 0, -4), cam.position);
	}

	[Fact]
	public void MouseOrbitPullsCameraInFrontOfAWallBehindIt()
	{
		var cam = Orbit(-3f);       // the wall's near face 2.9 from the target
		Host.Frame();
		// The camera stops at the wall's face, within 0.01, rather than leaving a margin in front
		// of it.
		Near(2.9f, cam.position.magnitude, 0.01f);
	}

	/// <summary>
	/// Counts enter and exit calls so tests can see when the raycaster gives this collider focus or
	/// takes it away.
	/// </summary>
	public class Probe : RayCastable
	{
		public int enters, exits;
		public override void HandleRayEnter() => enters++;
		public override void HandleRayExit() => exits++;
	}

	Probe probe;
	int casts;
	Transform eye;

	void Aim()
	{
		// The eye sits at the origin looking along +z at a target 3 units away. casts counts
		// completedEvent calls, which E triggers only while the target is under the ray.
		Host.Build(() =>
		{
			(eye = Go("Eye").transform).gameObject.AddComponent<Raycaster>();
			var target = At("Target", new Vector3(0, 0, 3));
			target.AddComponent<BoxCollider>();
			probe = target.AddComponent<Probe>();
			probe.completedEvent.AddListener(() => casts++);
		});
		Host.Frame();
	}

	[Fact]
	public void RaycasterEntersCastsOnEAndExitsForAnotherCollider()
	{
		Aim();
		Assert.True(probe.enters > 0);
		Press(KeyCode.E);
		Assert.Equal(1, casts);
		// A crate at z = 1 blocks the ray, so the target gets one exit and E no longer casts to
		// it.
		At("Crate", new Vector3(0, 0, 1)).AddComponent<BoxCollider>();
		Host.Frame();
		Assert.Equal(1, probe.exits);
		Press(KeyCode.E);
		Assert.Equal(1, casts);
	}

	[Fact]
	public void RaycasterExitsWhenTheRayHitsNothing()
	{
		Aim();
		// Turning the eye away leaves the ray hitting nothing, which must also count as an exit.
		eye.rotation = Quaternion.Euler(0, 180, 0);
		Host.Frame();
		Assert.Equal(1, probe.exits);
		Press(KeyCode.E);
		// E is pressed only after the exit, so nothing is cast.
		Assert.Equal(0, casts);
	}

	[Fact]
	public void AlphaButtonClickMaskAcceptsOpaquePixelsAndLogsUnreadableTexture()
	{
		var log = new StringWriter();
		// Log output is redirected so the error for an unreadable texture can be found.
		Debug.output = log;
		AlphaButtonClickMask Mask(bool readable)
		{
			AlphaButtonClickMask mask = null;
			Color clear = new Color(1, 1, 1, 0), white = Color.white;
			// Two opaque white pixels on the left and two clear ones on the right; the readable
			// flag decides whether the pixels can be sampled.
			var texture = new Texture2D(4, 1, new[] { white, white, clear, clear }, readable);
			Host.Build(() =>
			{
				var go = Go("Button");
				go.AddComponent<RectTransform>();
				go.AddComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, 4, 1), new Vector2(0.5f, 0.5f));
				mask = go.AddComponent<AlphaButtonClickMask>();
			});
			Host.Frame();
			return mask;
		}
		var good = Mask(true);
		Assert.True(good.IsRaycastLocationValid(new Vector2(-40, 0), null));    // left of the 100 wide rect: opaque
		Assert.False(good.IsRaycastLocationValid(new Vector2(40, 0), null));    // right: transparent
		Assert.DoesNotContain("Error", log.ToString());
		// A texture that cannot be read must log an error starting with Error: Texture.
		Mask(false);
		Assert.Contains("Error: Texture", log.ToString());
	}

	[Fact]
	public void EventSystemCheckerAddsAnEventSystemOnlyWhenNoneExists()
	{
		// The first checker finds no EventSystem and adds one whose StandaloneInputModule is
		// forced active. The second finds it and adds none.
		Host.Build(() => Go("Checker").AddComponent<EventSystemChecker>());
		var system = Assert.Single(Object.FindObjectsOfType<EventSystem>());
		Assert.True(system.GetComponent<StandaloneInputModule>().forceModuleActive);
		Host.Build(() => Go("Checker2").AddComponent<EventSystemChecker>());
		Assert.Single(Object.FindObjectsOfType<EventSystem>());
	}

	// ---- J24 VR: InputDevices keeps what a test sets, so each test sets it back

	[Fact]
	public void TeleportActivatorShowsTheRayWhileTriggerHeld()
	{
		GameObject ray = null, notRay = null;
		Behaviour[] parts = null;
		LineRenderer line = null;
		Host.Build(() =>
		{
			// The ray starts inactive. Holding the right-hand trigger must enable both behaviours,
			// the line renderer and the ray object and hide notRay; releasing it must undo all of
			// that.
			ray = Scenes.Go("Ray", null, "Untagged", false);
			parts = new Behaviour[] { ray.AddComponent<XRRayInteractor>(), ray.AddComponent<XRInteractorLineVisual>() };
			var activator = With(Go("Hand").AddComponent<TeleportActivator>(), "ray", ray, "notRay", notRay = Go("NotRay"),
				"r1", parts[0], "r2", line = ray.AddComponent<LineRenderer>(), "r3", parts[1]);
			activator.inputSource = XRNode.RightHand;
		});
		try
		{
			foreach (bool held in new[] { true, false })
			{
				InputDevices.SetFeature(XRNode.RightHand, CommonUsages.triggerButton, held);
				Host.Frame();
				Assert.True(parts.All(b => b.enabled == held) && line.enabled == held);
				Assert.True(ray.activeSelf == held && notRay.activeSelf != held);
			}
		}
		finally { InputDevices.SetFeature(XRNode.RightHand, CommonUsages.triggerButton, false); }
	}

	[Fact]
	public void ContiniousMovementWalksAlongHeadYawAndFallsWithoutGround()
	{
		GameObject ground = null;
		Transform rig = null;
		Host.Build(() =>
		{
			(ground = At("Ground", new Vector3(0, -0.5f, 0))).AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
			// The ground's top face is at y = 0. The floor offset pose is yawed 90 degrees, so
			// forward stick input walks along +x.
			rig = Go("Rig").transform;
			rig.gameObject.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
			rig.gameObject.AddComponent<XROrigin>().CameraFloorOffsetObject = Rot(0, 90, 0).gameObject;
			var move = With(rig.gameObject.AddComponent<ContiniousMovement>(), "groundLayer", (LayerMask)(1 << 0));
			move.speed = 2f;
			move.inputSource = XRNode.LeftHand;
		});
		try
		{
			InputDevices.SetFeature(XRNode.LeftHand, CommonUsages.primary2DAxis, new Vector2(0, 1));
			Host.Frame();
			Vector3 start = rig.position;
			Host.Frames(5);
			Near(start + new Vector3(0.2f, 0, 0), rig.position);    // 5 steps of 2 * 0.02 along +x
			InputDevices.SetFeature(XRNode.LeftHand, CommonUsages.primary2DAxis, Vector2.zero);
			Host.Frame();
			// With the ground gone, the fall speed grows by 9.81 times 0.02 each frame. Over five
			// frames the drops add up to 1+2+3+4+5 = 15 times 9.81 times 0.02 squared, about
			// 0.059.
			ground.SetActive(false);
			Host.Frames(5);
			Near(-9.81f * 0.02f * 0.02f * 15f, rig.position.y, 1e-3f);
		}
		finally { InputDevices.SetFeature(XRNode.LeftHand, CommonUsages.primary2DAxis, Vector2.zero); }
	}

	// ---- J25 clothing

	[Fact]
	public void StitcherBindsClothingBonesToTheAvatarsBones()
	{
		GameObject avatar = Go("Avatar"), shirt = Go("Shirt");
		// The avatar has Hips, Spine and Head. The shirt has its own Hips and Spine, which bind
		// its skinned mesh.
		Transform hips = Go("Hips", avatar.transform).transform, spine = Go("Spine", hips).transform, armature = Go("Hips", shirt.transform).transform;
		Go("Head", spine);
		var skin = Go("ShirtMesh", shirt.transform).AddComponent<SkinnedMeshRenderer>();
		skin.sharedMesh = new Mesh();
		skin.bones = new[] { armature, Go("Spine", armature).transform };

		// Stitch must put the result under the avatar, keep the shared mesh and point its bones at
		// the avatar bones with the same names.
		var stitched = new Stitcher().Stitch(shirt, avatar);
		Host.Frame();

		Assert.Same(avatar.transform, stitched.transform.parent);
		var renderer = Assert.Single(stitched.GetComponentsInChildren<SkinnedMeshRenderer>());
		Assert.Same(skin.sharedMesh, renderer.sharedMesh);
		Assert.Equal(new[] { hips, spine }, renderer.bones);
	}

	// ---- J26 text tools

	static readonly string menuCsv = Path.Combine(Scenes.Root(), "Assets/Resources/Lang2/MainMenu.csv");

	// LocalizationScript.WriteMenu over a copy of MainMenu.csv: the copy's lines after its Start
	string[] WriteMenu(string end, params (string id, string text)[] texts)
	{
		// A fresh folder holds a copy of MainMenu.csv at the same relative path. The frame runs
		// with that folder as the current directory, so the write lands on the copy. The script
		// reads the original text plus end.
		string dir = Path.Combine(data, "loc" + System.Guid.NewGuid().ToString("N")), file = Path.Combine(dir, "Assets/Resources/Lang2/MainMenu.csv");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.Copy(menuCsv, file);
		Host.Build(() =>
		{
			Go("GameManager").AddComponent<GameManager>().courses = new GameManager.Course[0];
			var menu = Go("Menu").transform;
			foreach (var (id, text) in texts) Scenes.Tmp(id, menu, text, id);
			var loc = Go("Localization").AddComponent<LocalizationScript>();
			loc.WriteMenu = true;
			loc.mainMenuContainer = menu;
			loc.MenuTextAsset = new TextAsset(File.ReadAllText(menuCsv) + end);
		});
		string current = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try { Host.Frame(); }
		finally { Directory.SetCurrentDirectory(current); }
		return File.ReadAllLines(file);
	}

	/// <summary>
	/// Reads the first count lines as (id, text) pairs split at semicolons, giving a scene texts
	/// the file already holds.
	/// </summary>
	static (string, string)[] Known(int count) => File.ReadAllLines(menuCsv).Take(count).Select(l => (l.Split(';')[0], l.Split(';')[1])).ToArray();

	[Fact]
	public void WriteMenuAppendsTheScenesNewTexts()
	{
		string[] before = File.ReadAllLines(menuCsv);
		// The scene has every known text plus two new ones, so only the new ones are appended,
		// each written as id;text;.
		var lines = WriteMenu("", Known(before.Length).Concat(new[] { ("menu.new1", "Новое"), ("menu.new2", "Ещё") }).ToArray());
		Assert.Equal(before.Concat(new[] { "menu.new1;Новое;", "menu.new2;Ещё;" }), lines);

		// a scene with fewer texts than the file, whose text ends with a newline: only the new text, once
		Assert.Equal(before.Append("menu.new1;Новое;"), WriteMenu("\n", Known(2).Append(("menu.new1", "Новое")).ToArray()));
	}

	[Fact]
	public void CommaChangerWritesTheTextWithSemicolons()
	{
		// The platform newline is used both in the input and in the expected output, so the
		// comparison holds on any platform.
		string file = Path.Combine(data, "out.csv"), nl = System.Environment.NewLine;
		Host.Build(() => With(Go("Changer").AddComponent<CommaChanger>(), "t", new TextAsset("a,b,c" + nl + "d,e"), "filePath", file));
		Host.Frame();
		Assert.Equal("a;b;c" + nl + "d;e", File.ReadAllText(file));
	}
}
