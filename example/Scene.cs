/*
 * Builds in code the objects and prefabs the game's scripts look up by name, path or component.
 * Load registers the prefabs under their Resources paths first, then registers builders for the
 * "Loading" and "Game" scenes with SceneManager and builds the loading scene at once. The world is
 * laid out from a few constants, and GroundY gives the ground height at each z so that slopes,
 * cameras, spots, the lift and the jumper's start all sit on one profile. Components get the
 * starting values their scripts read, and controls on menu prefabs are wired to their handlers by
 * method name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Does the engine's part of loading: builds in code the scenes and the prefabs under Resources that
/// the scripts look up, with the components and values they read. Art is left out.
/// </summary>
public static class Scene
{
    public static void Load()
    {
        // Prefabs are registered before any scene is built, so lookups made by the scene's
        // behaviours find them.
        RegisterPrefabs();
        // The Game scene is only registered by name here and built when SceneManager loads it; its
        // builder adds the world, cameras, shooter, canvas and shop.
        SceneManager.Register("Loading", BuildLoading);
        SceneManager.Register("Game", BuildGame);
        // The loading scene is the first scene and is built directly.
        BuildLoading();
    }

    // ---------------------------------------------------------------- helpers

    static GameObject Obj(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps local values, so a new child sits at its parent's origin with no
        // rotation.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Obj(string name, Transform parent, Vector3 pos, Quaternion rot)
    {
        // Position and rotation are local to the parent, and world values when the parent is null.
        GameObject go = Obj(name, parent);
        go.transform.localPosition = pos;
        go.transform.localRotation = rot;
        return go;
    }

    static GameObject UI(string name, Transform parent = null)
    {
        // CreateUI makes the object with a RectTransform, which BuildMenus later casts to set
        // sizes.
        GameObject go = GameObject.CreateUI(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Transform Button(string name, Transform parent, string text)
    {
        // A button is an Image, a Button and a child label named "Text"; the transform is returned
        // so callers can hang more under it.
        GameObject b = UI(name, parent);
        b.AddComponent<Image>();
        b.AddComponent<Button>();
        Label("Text", b.transform, text);
        return b.transform;
    }

    static GameObject Prefab(string path, bool rect = false)
    {
        // The object is named after the last path segment, e.g. "Prefabs/Menu/Options" gives
        // "Options", while it is registered under the full path.
        string name = path.Substring(path.LastIndexOf('/') + 1);
        // rect makes a UI object for prefabs that go on a canvas, such as menu screens, scopes and
        // the flying points text.
        GameObject go = rect ? GameObject.CreateUI(name) : new GameObject(name);
        Resources.Register(path, go);
        return go;
    }

    static Quaternion Look(Vector3 from, Vector3 to)
    {
        // The rotation turns forward toward the target, so a camera placed at from looks at to.
        return Quaternion.LookRotation(to - from);
    }

    // ---------------------------------------------------------------- the world

    /// <summary>Where the jumpers take off; distances are measured from it.</summary>
    public static readonly Vector3 JumpTrigger = new Vector3(0f, 0f, -637.795f);

    /// <summary>The edge of the take-off table: the in-run ends and the landing hill begins here.</summary>
    public const float EdgeZ = -636f;
    /// <summary>
    /// Angles are in degrees below the horizontal, turned into slopes with a tangent in GroundY.
    /// </summary>
    public const float InRunAngle = 25f;
    public const float HillAngle = 30f;
    /// <summary>
    /// The hill starts 3 m below the edge of the table, so the ground steps down where the in-run
    /// ends.
    /// </summary>
    public const float HillDrop = 3f;
    public const float HillLength = 250f;

    /// <summary>Height of the ground at z, as the boxes below lay it out.</summary>
    public static float GroundY(float z)
    {
        // On the in-run the ground rises away from the edge: 120 m back, at z = -756, it is 120 ×
        // tan 25° ≈ 55.96 m high.
        if (z <= EdgeZ) return (EdgeZ - z) * (float)System.Math.Tan(InRunAngle * Mathf.Deg2Rad);
        float hillEnd = EdgeZ + HillLength;
        float tan = (float)System.Math.Tan(HillAngle * Mathf.Deg2Rad);
        // Down the hill it falls from -3 m: 100 m past the edge, at z = -536, it is -3 - 100 × tan
        // 30° ≈ -60.74 m.
        if (z <= hillEnd) return -HillDrop - (z - EdgeZ) * tan;
        // Past the hill's end the ground is flat at -3 - 250 × tan 30° ≈ -147.34 m.
        return -HillDrop - HillLength * tan;
    }

    /// <summary>Wide enough that a body thrown off the hill or a chair shot off the lift lands on the
    /// ground.</summary>
    const float GroundWidth = 400f;

    static void Slope(Transform parent, float zTop, float zBottom, float angle)
    {
        // The 0.001 nudges make each end use this segment's formula; at EdgeZ itself GroundY gives
        // the in-run's 0 m, while the hill starts at -3 m.
        Vector3 top = new Vector3(0f, GroundY(zTop + 0.001f), zTop);
        Vector3 bottom = new Vector3(0f, GroundY(zBottom - 0.001f), zBottom);
        // A positive angle about x pitches the box's forward end down, matching ground that falls
        // toward +z.
        Quaternion rot = Quaternion.Euler(angle, 0f, 0f);
        float length = Vector3.Distance(top, bottom);
        // The centre is lowered 1 m along the box's own up, half its 2 m thickness, so its top
        // face lies on the line from top to bottom.
        GameObject box = Obj("Terrain", parent, (top + bottom) / 2f - rot * Vector3.up * 1f, rot);
        // Its length is the slope length between the two ends, and its width spans x.
        box.AddComponent<BoxCollider>().size = new Vector3(GroundWidth, 2f, length);
    }

    static void BuildEnvironment()
    {
        Transform env = Obj("Enviroment").transform;
        Transform hill = Obj("skocznia", env).transform;
        // Enviroment and skocznia stay at the origin, so this local position is the world point
        // JumpTrigger.
        Obj("JumpTrigger", hill, JumpTrigger, Quaternion.identity);

        // The in-run reaches 120 m back from the edge in z.
        float inRunTop = EdgeZ - 120f;
        Slope(env, inRunTop, EdgeZ, InRunAngle);
        Slope(env, EdgeZ, EdgeZ + HillLength, HillAngle);
        // outY is the flat height past the hill, and the box is lowered by half its thickness so
        // its top is at that height.
        float outY = GroundY(EdgeZ + HillLength + 1f);
        // Centred 200 m past the hill's end and 400 m long, the outrun covers from the hill's end
        // to 400 m beyond it.
        GameObject outrun = Obj("Terrain", env, new Vector3(0f, outY - 1f, EdgeZ + HillLength + 200f), Quaternion.identity);
        outrun.AddComponent<BoxCollider>().size = new Vector3(GroundWidth, 2f, 400f);

        // The lift sits 35 m to the side and 8 m above the ground 90 m down the hill.
        GameObject lift = Obj("Ski_Lift", env, new Vector3(35f, GroundY(EdgeZ + 90f) + 8f, EdgeZ + 90f), Quaternion.identity);
        lift.AddComponent<Ski_Lift>();

        // The crowd stands at the height of the hill's end, 20 m past it.
        Obj("crowd_all", env, new Vector3(40f, GroundY(EdgeZ + HillLength), EdgeZ + HillLength + 20f), Quaternion.identity);
    }

    static void BuildCameras()
    {
        GameObject main = Obj("MainCamera");
        main.AddComponent<Camera>().fieldOfView = 70f;
        main.AddComponent<DepthOfField>();
        // Blur starts disabled while depth of field is on.
        main.AddComponent<BlurOptimized>().enabled = false;

        Obj("CameraSkeleton").AddComponent<Camera>();

        // The point 80 m down the hill, on the ground, which several cameras are turned toward.
        Vector3 hillMiddle = new Vector3(0f, GroundY(EdgeZ + 80f), EdgeZ + 80f);
        Vector3 p = new Vector3(160f, 40f, -600f);
        Obj("CameraSpotSelection", null, p, Look(p, hillMiddle));
        p = new Vector3(-30f, 60f, EdgeZ - 140f);
        Obj("TopObservatorCamera", null, p, Look(p, JumpTrigger));
        // This second top camera keeps an identity rotation rather than being aimed.
        Obj("TopObservatorCamera2", null, new Vector3(-25f, 50f, EdgeZ - 60f), Quaternion.identity);
        p = new Vector3(-40f, GroundY(EdgeZ + 160f) + 10f, EdgeZ + 140f);
        // The landing camera stands 40 m to the side and 10 m above the ground 160 m down the
        // hill.
        Obj("LandingObservatorCamera", null, p, Look(p, hillMiddle));
        p = new Vector3(0f, GroundY(EdgeZ + 260f) + 15f, EdgeZ + 330f);
        Obj("SummaryCameraPos", null, p, Look(p, hillMiddle));
    }

    static void BuildShooter()
    {
        GameObject shooter = Obj("Shooter");
        shooter.AddComponent<Shooter>();
        Transform body = Obj("Body", shooter.transform).transform;
        Transform arms = Obj("Arms", body).transform;
        // WeaponCamera and Weapon both hang under ArmsMove, so moving the arms moves the weapon
        // and its camera together.
        Transform armsMove = Obj("ArmsMove", arms).transform;
        GameObject weapon = Obj("Weapon", armsMove);
        weapon.AddComponent<Animator>();
        weapon.AddComponent<Weapon>();
        // The weapon model sits two levels down, under Armature.001, with an Animator on the
        // Weapon object above it.
        Obj("weapon", Obj("Armature.001", weapon.transform).transform);
        Obj("WeaponCamera", armsMove).AddComponent<Camera>();
        Obj("WorldPos", shooter.transform);
    }

    // ---------------------------------------------------------------- the menu canvas and HUD

    static void BuildMenuCanvas()
    {
        Transform canvas = UI("MenuCanvas").transform;
        canvas.gameObject.AddComponent<Canvas>();
        // A screen-space canvas: its children's positions are screen pixels, its centre mid-screen.
        canvas.localPosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f);

        GameObject inGame = UI("InGameMenu", canvas);
        // Hidden: InGameMenu.Show lets it take clicks when it opens.
        CanvasGroup inGameGroup = inGame.AddComponent<CanvasGroup>();
        // Fully faded, not interactable and blocking no raycasts, the menu's texts are left out of
        // Look and clicks on its buttons are refused until Show changes the group.
        inGameGroup.alpha = 0f;
        inGameGroup.interactable = false;
        inGameGroup.blocksRaycasts = false;
        inGame.AddComponent<InGameMenu>();
        Button("Button_Continue", inGame.transform, "CONTINUE");
        Button("Button_Options", inGame.transform, "OPTIONS");
        Button("Button_Quit", inGame.transform, "QUIT");

        Text points = Label("Points", canvas);
        points.gameObject.AddComponent<Points>();

        GameObject pointsHit = UI("Points_Hit", canvas);
        // Ten part labels, then a line and a Sum label, all under Points_Hit.
        for (int i = 0; i < 10; i++) Label("part" + i, pointsHit.transform);
        UI("Line", pointsHit.transform).AddComponent<Image>();
        Label("Sum", pointsHit.transform);
        pointsHit.AddComponent<Points_Hit>();

        GameObject holdBreath = UI("HoldBreath", canvas);
        holdBreath.AddComponent<Image>();
        holdBreath.AddComponent<CanvasGroup>();
        holdBreath.AddComponent<HoldBreath>();

        Label("MultiRun", canvas).gameObject.AddComponent<MultirunText>();
        Text multiplier = Label("ScoreMultiplier", canvas);
        // Disabled, the multiplier text is skipped by Look until its behaviour enables it.
        multiplier.enabled = false;
        multiplier.gameObject.AddComponent<ScoreMultiplier>();
        // The skeleton layer image starts fully transparent.
        UI("SkeletonLayer", canvas).AddComponent<RawImage>().color = new Color(1f, 1f, 1f, 0f);

        // Two empty points 600 px apart; for screens narrower than 2600 px the hidden one lies
        // left of the screen edge, which Hidden treats as off screen.
        UI("obj_shown", canvas).transform.localPosition = new Vector3(-700f, 200f, 0f);
        UI("obj_hidden", canvas).transform.localPosition = new Vector3(-1300f, 200f, 0f);
        GameObject objectives = UI("Objectives", canvas);
        Transform missions = UI("missions_group", objectives.transform).transform;
        // Six mission rows, each with a "done" image under its label.
        for (int i = 0; i < 6; i++)
        {
            Text row = Label("mission" + i, missions);
            UI("done", row.transform).AddComponent<Image>();
        }
        foreach (string label in new string[] { "SpotName", "distance", "Round_label", "hit_label", "miss_label", "cash_label", "special_reward" })
            Label(label, objectives.transform);
        objectives.AddComponent<ObjectivesPanel>();

        Image curtain = UI("Curtain", canvas).AddComponent<Image>();
        // The curtain starts white with zero alpha, so it covers nothing and Look ignores it.
        curtain.color = new Color(1f, 1f, 1f, 0f);
        curtain.gameObject.AddComponent<Curtain>();
    }

    // ---------------------------------------------------------------- the shop

    static void ShopItemObj(Transform shop, string prefabName, string itemName, ShopItem.ItemType type, int id, int price,
        float stat1, float stat2, float stat3)
    {
        // The item object takes the display name, and a child takes the prefab name, e.g. "Sniper
        // Rifle" holding "sniper_rifle".
        GameObject go = Obj(itemName, shop);
        Obj(prefabName, go.transform);
        ShopItem item = go.AddComponent<ShopItem>();
        item.itemName = itemName;
        item.type = type;
        item.ID = id;
        item.price = price;
        // The three stats mean rate of fire, stability and zoom for a weapon, and focus duration,
        // recharge and power for a booster.
        if (type == ShopItem.ItemType.Weapon)
        {
            // The sound name comes from the prefab name, e.g. "shot_sniper_rifle".
            item.shoot_sound = "shot_" + prefabName;
            item.rateOfFire = stat1;
            item.stability = stat2;
            item.zoom = stat3;
        }
        else
        {
            item.focusDuration = stat1;
            item.focusRecharge = stat2;
            item.focusPower = stat3;
        }
    }

    /// <summary>The bullet of the bullet camera; its animation's cam_1..cam_5 clips slow time down
    /// through BulletAnimReceiver a second into the flight.</summary>
    static void BuildBulletPrefab(string weapon)
    {
        GameObject bullet = Prefab("Prefabs/Bullet/" + weapon);
        // The bullet's body is kinematic, so physics does not push it.
        bullet.AddComponent<Rigidbody>().isKinematic = true;
        bullet.AddComponent<Bullet>();
        GameObject animated = Obj("bullet", bullet.transform);
        Animator anim = animated.AddComponent<Animator>();
        for (int i = 1; i <= 5; i++)
            anim.events.Add(new UnityEngine.AnimationEvent { stateName = "cam_" + i, time = 1f, functionName = "ChangeTimescale" });
        animated.AddComponent<BulletAnimReceiver>();
        Transform root = Obj("Root_bone", animated.transform).transform;
        // The visible bullet hangs under Bullet_bone and the camera mount under camera_arm, both
        // from Root_bone.
        Obj("bullet", Obj("Bullet_bone", root).transform).AddComponent<MeshRenderer>();
        Transform arm = Obj("camera_arm", root).transform;
        // camera_pos sits 0.3 m up and 0.6 m behind its arm's origin.
        Obj("camera_pos", Obj("camera_arm.001", arm, new Vector3(0f, 0.3f, -0.6f), Quaternion.identity).transform);
    }

    static void BuildShop()
    {
        // The shop is built 500 m below the origin, away from the hill.
        Transform shop = Obj("WeaponShop3D", null, new Vector3(0f, -500f, 0f), Quaternion.identity).transform;
        // The weapons have IDs 1, 2 and 6 and the boosters 3, 4 and 5; the hunting rifle and
        // coffee cost 0, while the others rise in price with their stats.
        ShopItemObj(shop, "hunting_rifle", "Hunting Rifle", ShopItem.ItemType.Weapon, 1, 0, 0.3f, 0.4f, 0.33f);
        ShopItemObj(shop, "sniper_rifle", "Sniper Rifle", ShopItem.ItemType.Weapon, 2, 4000, 0.5f, 0.6f, 0.66f);
        ShopItemObj(shop, "heavy_rifle", "Heavy Rifle", ShopItem.ItemType.Weapon, 6, 12000, 0.8f, 0.9f, 1f);
        ShopItemObj(shop, "coffee", "Coffee", ShopItem.ItemType.Booster, 3, 0, 0.3f, 0.3f, 0.33f);
        ShopItemObj(shop, "energy_drink", "Energy Drink", ShopItem.ItemType.Booster, 4, 3000, 0.6f, 0.6f, 0.66f);
        ShopItemObj(shop, "focus_pills", "Focus Pills", ShopItem.ItemType.Booster, 5, 8000, 0.9f, 0.8f, 1f);
        // WeaponShop3D is added after its items exist as children.
        shop.gameObject.AddComponent<WeaponShop3D>();

        // For each weapon the bullet, weapon model, scope image and animator controller are
        // registered under the same weapon name in their own folders.
        foreach (string weapon in new string[] { "hunting_rifle", "sniper_rifle", "heavy_rifle" })
        {
            BuildBulletPrefab(weapon);
            Prefab("Prefabs/Weapon/" + weapon);
            Prefab("Prefabs/Weapon/scopes/" + weapon, true).AddComponent<Image>();
            // The animator controller is registered as an asset, not a GameObject, named after the
            // weapon.
            Resources.Register("Prefabs/Weapon/animators/" + weapon, new RuntimeAnimatorController { name = weapon });
        }
    }

    // ---------------------------------------------------------------- jumpers and effects

    /// <summary>Where the baked run (Resources/Prefabs/BakedMotion/JumperMotion/flight) starts.</summary>
    public static readonly Vector3 InRunStart = new Vector3(0f, GroundY(-723.5493f), -723.5493f);

    /// <summary>
    /// Ragdoll parts, the jumper root, skeleton parts and skis each get their own layer.
    /// </summary>
    public const int RagdollLayer = 8, JumperLayer = 9, SkeletonLayer = 11, SkiLayer = 12;

    /// <summary>A ragdoll part: a kinematic body of that mass (kg; the parts add up to a grown
    /// person's 75 kg) with a sphere collider on the ragdoll layer.</summary>
    static Transform Bone(string name, Transform parent, Vector3 offset, float radius, float mass)
    {
        GameObject b = Obj(name, parent, offset, Quaternion.identity);
        // Each part is kinematic with gravity off, so it follows the animated skeleton until
        // something changes that.
        b.layer = RagdollLayer;
        Rigidbody rb = b.AddComponent<Rigidbody>();
        rb.mass = mass;
        rb.isKinematic = true;
        rb.useGravity = false;
        // Every ragdoll part gets its own sphere collider on the ragdoll layer.
        b.AddComponent<SphereCollider>().radius = radius;
        return b.transform;
    }

    /// <summary>A skeleton layer part: a mesh whose material names bone or organs, with a collider.</summary>
    static void Skel(string name, Transform parent, string material, float radius)
    {
        GameObject s = Obj(name, parent);
        s.layer = SkeletonLayer;
        // The material is named "bone" for bones and "organs" for the organs.
        s.AddComponent<MeshRenderer>().material = new Material(material);
        s.AddComponent<SphereCollider>().radius = radius;
    }

    static void Limb(Transform parent, string side, float x)
    {
        // x is -1 for the left side and 1 for the right, mirroring the offsets: the upper arm sits
        // 0.2 m out and up from the ribs, the forearm 0.28 m further out.
        Transform upper = Bone("upper_arm." + side, parent, new Vector3(x * 0.2f, 0.2f, 0f), 0.07f, 2.5f);
        Transform forearm = Bone("forearm." + side, upper, new Vector3(x * 0.28f, 0f, 0f), 0.06f, 2f);
        // The hand is a plain object without a body or collider.
        Obj("hand." + side, forearm, new Vector3(x * 0.25f, 0f, 0f), Quaternion.identity);
        Skel("skel_upper_arm." + side, upper, "bone", 0.03f);
        Skel("skel_forearm." + side, forearm, "bone", 0.03f);
    }

    static void Leg(Transform hips, string side, float x)
    {
        // The thigh hangs 0.1 m out and down from hips.2, the shin 0.45 m below it and the foot
        // 0.4 m below that.
        Transform thigh = Bone("thigh." + side, hips, new Vector3(x * 0.1f, -0.1f, 0f), 0.09f, 8f);
        Transform shin = Bone("shin." + side, thigh, new Vector3(0f, -0.45f, 0f), 0.07f, 4.5f);
        Transform foot = Obj("foot." + side, shin, new Vector3(0f, -0.4f, 0f), Quaternion.identity).transform;
        // The ski bone is turned 90° about x under the foot.
        Obj("ski_bone." + side, foot, new Vector3(0f, -0.05f, 0f), Quaternion.Euler(90f, 0f, 0f));
        Skel("skel_thigh." + side, thigh, "bone", 0.04f);
        Skel("skel_shin." + side, shin, "bone", 0.03f);
    }

    static void BuildJumperPrefab()
    {
        GameObject root = Prefab("Prefabs/Jumper/Jumper2");
        // The prefab's template stands at the start of the baked run.
        root.transform.localPosition = InRunStart;
        root.layer = JumperLayer;
        Rigidbody rb = root.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        SphereCollider sphere = root.AddComponent<SphereCollider>();
        // The root's collider is a 0.6 m sphere centred 1 m up.
        sphere.center = new Vector3(0f, 1f, 0f);
        sphere.radius = 0.6f;
        root.AddComponent<BakedAnimation>();
        root.AddComponent<Jumper>();
        // camera1 rides with the jumper, 2 m to the side, 2 m up and 4 m behind.
        Obj("camera1", root.transform, new Vector3(2f, 2f, -4f), Quaternion.Euler(10f, -20f, 0f));

        GameObject model = Obj("jumper", root.transform);
        // The model's Animator starts in the "Prepare_idle 0" state.
        model.AddComponent<Animator>().stateName = "Prepare_idle 0";
        Transform armature = Obj("Armature.001", model.transform).transform;
        // Masses add up to 75 kg: 12 + 8 + 15 + 1 + 5 = 41 for trunk and head, 2 × 4.5 for the
        // arms and 2 × 12.5 for the legs.
        Transform hips2 = Bone("hips.2", armature, new Vector3(0f, 1f, 0f), 0.14f, 12f);
        // hips is a plain object under hips.2: the spine hangs from it, while the legs hang from
        // hips.2 directly.
        Transform hips = Obj("hips", hips2).transform;
        Transform spine = Bone("spine", hips, new Vector3(0f, 0.2f, 0f), 0.13f, 8f);
        Transform ribs = Bone("ribs", spine, new Vector3(0f, 0.25f, 0f), 0.15f, 15f);
        Transform neck = Bone("neck", ribs, new Vector3(0f, 0.25f, 0f), 0.06f, 1f);
        Transform head = Bone("head", neck, new Vector3(0f, 0.15f, 0f), 0.11f, 5f);
        Limb(ribs, "L", -1f);
        Limb(ribs, "R", 1f);
        Leg(hips2, "L", -1f);
        Leg(hips2, "R", 1f);
        Skel("skel_hips", hips2, "bone", 0.1f);
        Skel("skel_spine", spine, "bone", 0.05f);
        Skel("skel_ribs", ribs, "bone", 0.12f);
        Skel("skel_neck", neck, "bone", 0.04f);
        Skel("skel_head", head, "bone", 0.09f);
        // Organs share the parts of the bones around them: brain in the head, heart and lungs in
        // the ribs, and liver, kidneys and spleen on the spine.
        Skel("skel_brain", head, "organs", 0.06f);
        Skel("skel_heart", ribs, "organs", 0.05f);
        Skel("skel_lungs", ribs, "organs", 0.09f);
        Skel("skel_liver", spine, "organs", 0.06f);
        Skel("skel_kidneys", spine, "organs", 0.05f);
        Skel("skel_spleen", spine, "organs", 0.04f);

        // The skinned body is a second object named "jumper" inside the model object of the same
        // name, with body and suit materials.
        SkinnedMeshRenderer skin = Obj("jumper", model.transform).AddComponent<SkinnedMeshRenderer>();
        skin.materials = new Material[] { new Material("jumper_body"), new Material("suit") };
        Obj("jumper_inside", model.transform).AddComponent<MeshRenderer>();

        // Thirteen ski prefabs, ski1 to ski13, on the ski layer.
        for (int i = 1; i <= 13; i++)
        {
            GameObject ski = Prefab("Prefabs/Jumper/ski/ski" + i);
            ski.layer = SkiLayer;
            ski.AddComponent<MeshRenderer>();
        }
    }

    static void BuildChairHookPrefab()
    {
        GameObject hook = Prefab("Prefabs/Misc/chair_hook");
        hook.AddComponent<Animator>();
        hook.AddComponent<Chair_Hook>();
        // The hook itself is kinematic, while the chair below it has a free body joined by a
        // ConfigurableJoint.
        Obj("hook", hook.transform).AddComponent<Rigidbody>().isKinematic = true;
        // The chair hangs 2 m below target_wagonik.001.
        GameObject chair = Obj("chair", Obj("target_wagonik.001", hook.transform).transform, new Vector3(0f, -2f, 0f), Quaternion.identity);
        chair.AddComponent<Rigidbody>();
        chair.AddComponent<ConfigurableJoint>();
        BoxCollider col = Obj("chair_col", chair.transform).AddComponent<BoxCollider>();
        col.size = new Vector3(1.5f, 1f, 1f);
        // The chair's collider is a trigger, so it reports overlaps without blocking.
        col.isTrigger = true;
    }

    static void Effect(string path)
    {
        Prefab(path).AddComponent<ParticleSystem>();
    }

    static void BuildEffects()
    {
        foreach (string fx in new string[] { "Body_Hit_Blood", "SnowHit", "Bone_Break3", "Organs_break2" })
            Effect("Prefabs/FX/Particles/" + fx);
        Prefab("Prefabs/FX/Wounds/HitWound").AddComponent<MeshRenderer>();
        for (int i = 0; i < 4; i++)
            Obj("decal", Prefab("Prefabs/FX/BloodGround/Blood_Splat_" + i).transform).AddComponent<MeshRenderer>();

        // PointsFly is a UI prefab, so its Text can sit on a canvas.
        GameObject fly = Prefab("Prefabs/Points/PointsFly", true);
        fly.AddComponent<Text>();
        fly.AddComponent<PointsFly>();

        GameObject meter = Prefab("Prefabs/DstMeter/DstMeter");
        meter.AddComponent<DistanceMeter>();
        Label("Text", Obj("Canvas", meter.transform).transform);
        // The meter has a text on its own canvas and two quads 0.5 m to either side of its centre.
        Obj("leftQuad", meter.transform, new Vector3(-0.5f, 0f, 0f), Quaternion.identity).AddComponent<MeshRenderer>();
        Obj("rightQuad", meter.transform, new Vector3(0.5f, 0f, 0f), Quaternion.identity).AddComponent<MeshRenderer>();
    }

    // ---------------------------------------------------------------- the Manager prefab

    static void Option(Transform options, string name, string value)
    {
        Option o = Obj(name, options).AddComponent<Option>();
        // Default and current value start the same, as strings.
        o.defaultValue = value;
        o.value = value;
    }

    static Mission Mission(Transform spot, Mission.MissionType type)
    {
        Mission m = Obj("Mission", spot).AddComponent<Mission>();
        m.missionType = type;
        // Each mission starts with a fresh progress object.
        m.mMissionProgress = new MissionProgress();
        return m;
    }

    static Spot Spot(Transform spots, string name, Vector3 pos, int killBonus, int reward, int stages)
    {
        // Every spot is turned toward a point 10 m above the ground 40 m down the hill.
        Vector3 target = new Vector3(0f, GroundY(EdgeZ + 40f) + 10f, EdgeZ + 40f);
        Spot s = Obj(name, spots, pos, Look(pos, target)).AddComponent<Spot>();
        s.killBonus = killBonus;
        s.missionReward = reward;
        s.stages = stages;
        return s;
    }

    static void BuildManagerPrefab()
    {
        GameObject manager = Prefab("Prefabs/Manager");
        manager.AddComponent<Manager>();
        Obj("AudioManager", manager.transform).AddComponent<AudioManager>();
        Obj("BulletCamera", manager.transform).AddComponent<BulletCamera>();
        Obj("Game", manager.transform).AddComponent<Game>();
        Obj("BloodSplats", manager.transform).AddComponent<BloodSplats>();
        Obj("VideoManager", manager.transform).AddComponent<VideoManager>();

        Transform options = Obj("Options", manager.transform).transform;
        options.gameObject.AddComponent<Options>();
        // Keys are stored as the KeyCode number in text, a form Program.Key also accepts.
        Option(options, "key_fire", ((int)KeyCode.Mouse0).ToString());
        Option(options, "key_aim", ((int)KeyCode.Mouse1).ToString());
        Option(options, "key_focus", ((int)KeyCode.LeftShift).ToString());
        Option(options, "key_skip", ((int)KeyCode.Space).ToString());
        Option(options, "key_objectives", ((int)KeyCode.Tab).ToString());
        // The default sensitivity of 5 lies inside the 1 to 10 range of the options screen's
        // slider.
        Option(options, "mouse_sensivity", "5");
        Option(options, "mouse_invert", "False");
        Option(options, "audio_fx_volume", "1");
        Option(options, "audio_music_volume", "0.8");
        Option(options, "video_res_width", "0");
        Option(options, "video_res_height", "0");
        Option(options, "video_windowed", "false");
        Option(options, "video_vsync", "true");
        Option(options, "blood_enabled", "true");
        // The default quality of 2 lies inside the 0 to 4 range of the quality slider.
        Option(options, "video_quality", "2");
        Option(options, "video_ssao", "3");
        Option(options, "video_shadow_qual", "4");
        Option(options, "video_pxl", "2");
        Option(options, "video_tex_qual", "0");
        Option(options, "video_aniso_tex", "1");
        Option(options, "video_ssaa", "0");
        Option(options, "video_bloom", "true");
        Option(options, "video_terdetail_dst", "80");

        Transform spots = Obj("Spots", manager.transform).transform;
        spots.gameObject.AddComponent<Spots>();

        // Judges Tower: kill bonus 100, mission reward 2000, three stages.
        Spot tower = Spot(spots, "Judges Tower", new Vector3(-45f, 12f, -600f), 100, 2000, 3);
        // global:: names the type Mission, not this class's method of the same name.
        Mission m = Mission(tower.transform, global::Mission.MissionType.Hit_Part);
        m.hitPartName = "Head";
        m.hitPartTimes = 2;
        Mission(tower.transform, global::Mission.MissionType.Kill_in_row).inRowKillCount = 2;
        Mission(tower.transform, global::Mission.MissionType.Reach_Distance).distanceToReach = 120;

        // Forest stands 90 m to the side and 30 m above the ground 120 m down the hill, with kill
        // bonus 200, reward 5000 and five stages.
        Spot forest = Spot(spots, "Forest", new Vector3(90f, GroundY(EdgeZ + 120f) + 30f, EdgeZ + 120f), 200, 5000, 5);
        Mission(forest.transform, global::Mission.MissionType.Kill_without_holdbreath).killWithoutHbCount = 3;
        Mission(forest.transform, global::Mission.MissionType.Kill_with_1x_zoom).killWith1xZoomCount = 2;
        m = Mission(forest.transform, global::Mission.MissionType.Hit_Part);
        m.hitPartName = "Heart";
        m.hitPartTimes = 1;
    }

    // ---------------------------------------------------------------- menu screens

    static GameObject Screen(string name)
    {
        GameObject screen = Prefab("Prefabs/Menu/" + name, true);
        // Every screen gets a CanvasGroup and a CanvasFader.
        screen.AddComponent<CanvasGroup>();
        screen.AddComponent<CanvasFader>();
        return screen;
    }

    static Slider Slider(string name, Transform parent, float min, float max)
    {
        Slider slider = UI(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    /// <summary>Wires a control's change event to a method of the screen's behaviour, as the scene
    /// does; Instantiate copies the wiring with the screen.</summary>
    static void OnChange(Selectable control, MonoBehaviour screen, string method)
    {
        // Sliders and toggles use their own change events; any other control is taken as an
        // InputField.
        UnityEngine.Events.UnityEventBase changed = control is Slider ? ((Slider)control).onValueChanged
            : control is Toggle ? ((Toggle)control).onValueChanged : (UnityEngine.Events.UnityEventBase)((InputField)control).onValueChanged;
        // Listeners are added by method name; setting the control's value through Program.Set
        // fires them.
        changed.AddPersistentListener(screen, method);
    }

    static void KeyLine(Transform list, string action, string label)
    {
        GameObject line = UI(action, list);
        line.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        // The line is named after its action, the same names as the key options in the Manager
        // prefab, e.g. key_fire.
        line.AddComponent<Keyboard_Key_Line>().actionName = action;
        Label("Text", line.transform, label);
        // "Text" holds the action's label, while "Text 2" starts empty.
        Label("Text 2", line.transform);
    }

    static void BuildOptionsScreen()
    {
        // The options screen is made with Prefab, not Screen, so it has a CanvasGroup but no
        // CanvasFader.
        GameObject options = Prefab("Prefabs/Menu/Options", true);
        options.AddComponent<CanvasGroup>();
        Menu_Options menu = options.AddComponent<Menu_Options>();
        Transform tabs = UI("tabs", options.transform).transform;
        foreach (string tab in new string[] { "Keyboard", "Mouse", "Audio", "Video" })
            Button(tab + "_tab", tabs, tab.ToUpper());
        Button("Button_Apply", options.transform, "APPLY");
        Button("Button_Cancel", options.transform, "CANCEL");
        Button("Button_OK", options.transform, "OK");

        Transform keyboard = UI("Sec_Keyboard", options.transform).transform;
        Transform keysList = UI("KeysList", keyboard).transform;
        Transform list = UI("List", UI("Mask", keysList).transform).transform;
        KeyLine(list, "key_fire", "Fire");
        KeyLine(list, "key_aim", "Aim");
        KeyLine(list, "key_focus", "Focus");
        KeyLine(list, "key_skip", "Skip");
        KeyLine(list, "key_objectives", "Objectives");
        // A 0 to 1 slider beside the masked list scrolls the key lines.
        OnChange(Slider("Slider", keysList, 0f, 1f), menu, "ScrollKeysSlider");
        Button("Button_key_default", keyboard, "Default");
        Button("Button_key_change", keyboard, "Change");

        Transform mouse = UI("Sec_Mouse", options.transform).transform;
        Label("sensitivity_label", mouse, "Sensitivity");
        OnChange(Slider("Slider", mouse, 1f, 10f), menu, "OnMouseSensivitySlider");
        // The sensitivity has both a slider and an input field, each with its own handler.
        OnChange(UI("InputField", mouse).AddComponent<InputField>(), menu, "OnMouseSensivityInput");
        Label("invert_label", mouse, "Invert Vertically");
        OnChange(UI("Toggle", mouse).AddComponent<Toggle>(), menu, "OnMouseInverToggle");

        Transform audio = UI("Sec_Audio", options.transform).transform;
        Label("fx_volume_label", audio, "Volume");
        OnChange(Slider("Slider_fx", audio, 0f, 1f), menu, "OnFXVolumeSlider");
        OnChange(Slider("Slider_music", audio, 0f, 1f), menu, "OnMusicVolumeSlider");

        Transform video = UI("Sec_Video", options.transform).transform;
        Transform basic = UI("basic", video).transform;
        Label("monitor_name", basic, "Display");
        UI("monitor_list", basic).AddComponent<Dropdown>();
        Label("res_name", basic, "Resolution");
        OnChange(Slider("res_slider", basic, 0f, 1f), menu, "OnResolutionSlider");
        Label("res_label", basic);
        OnChange(UI("wind_toggle", basic).AddComponent<Toggle>(), menu, "OnWindowedModeToggle");
        Label("vs_name", basic, "Vertical Sync.");
        OnChange(UI("vs_toggle", basic).AddComponent<Toggle>(), menu, "OnVSyncToggle");
        OnChange(UI("blood_toggle", basic).AddComponent<Toggle>(), menu, "OnBloodToggle");
        Label("quality_name", basic, "Quality");
        // The quality slider runs from 0 to 4.
        OnChange(Slider("quality_slider", basic, 0f, 4f), menu, "OnVideoQualitySlider");
        Label("quality_label", basic);
        Transform advanced = UI("advanced", video).transform;
        // With advanced inactive, GameObject.Find skips its children, so clicks and sets on them
        // fail as missing until it is activated.
        advanced.gameObject.SetActive(false);
        // The pxl slider runs from 0 to 7.
        OnChange(Slider("pxl_slider", advanced, 0f, 7f), menu, "OnPxLightSlider");
        Label("pxl_label", advanced);
    }

    static void BuildMenus()
    {
        // The options screen is built first, before the other menu screens.
        BuildOptionsScreen();

        GameObject main = Screen("Menu_Main");
        main.AddComponent<Menu_Main>();
        Button("Button_Start", main.transform, "START GAME");
        Button("Button_Weapons", main.transform, "WEAPONS");
        Button("Button_Leaderboards", main.transform, "LEADERBOARDS");
        // The info text starts fully transparent, so Look leaves it out.
        Label("leaderboards_info", main.transform, "Leaderboards are available when logged in to Steam").color = new Color(1f, 1f, 1f, 0f);

        GameObject selection = Screen("Menu_SpotSelection");
        selection.AddComponent<Menu_SpotSelection>();
        Button("Button_Back", selection.transform, "BACK");
        GameObject desc = UI("SpotDescRoot", selection.transform);
        // The spot description starts faded out.
        desc.AddComponent<CanvasGroup>().alpha = 0f;
        desc.AddComponent<SpotDescription>();
        Transform descTexts = UI("SpotDesc", desc.transform).transform;
        foreach (string label in new string[] { "Name", "Distance", "Kill bonus", "Progress" })
            Label(label, descTexts);
        Transform buttons = UI("SpotButtons", selection.transform).transform;
        // The spot buttons take the names of the spots in the Manager prefab.
        foreach (string spot in new string[] { "Judges Tower", "Forest" })
            UI(spot, buttons).AddComponent<Image>();

        GameObject shop = Screen("Menu_Weapon");
        shop.AddComponent<Menu_Weapon>();
        Label("ItemName", shop.transform);
        Label("CurrentCash", shop.transform);
        Transform stats = UI("Weapon_stats", shop.transform).transform;
        for (int i = 1; i <= 3; i++)
        {
            Label("Stat" + i, stats);
            UI("stat_level", UI("stat" + i + "_bcg", stats).transform).AddComponent<Image>();
        }
        // The buy or equip button starts with an empty label.
        Button("Buy_Equip_Button", stats, "");
        Button("Button_arrow_left", shop.transform, "<");
        Button("Button_arrow_right", shop.transform, ">");
        Button("Button_Back", shop.transform, "BACK");
        UI("Image", shop.transform).AddComponent<Image>();

        GameObject leaderboards = Screen("Leaderboards");
        Menu_Leaderboards leaderboardsMenu = leaderboards.AddComponent<Menu_Leaderboards>();
        Transform board = UI("Board", leaderboards.transform).transform;
        Label("loading_txt", board, "LOADING...");
        OnChange(Slider("Slider", board, 0f, 1f), leaderboardsMenu, "OnSliderChanged");
        GameObject mask = UI("list_mask", board);
        ((RectTransform)mask.transform).sizeDelta = new Vector2(600f, 400f);
        // Sized for the top 50 lines of 40 pixels, as its layout would make it.
        ((RectTransform)UI("list", mask.transform).transform).sizeDelta = new Vector2(600f, 2000f);
        Button("Button_Back", leaderboards.transform, "BACK");
        // A leaderboard row prefab with place, name and score texts.
        GameObject line = Prefab("Prefabs/Leaderboards/player_line", true);
        foreach (string field in new string[] { "place", "name", "score" })
            Label(field, line.transform);

        GameObject logo = Screen("Menu_Logo");
        logo.AddComponent<Menu_Logo>();
        // The logo screen holds one image.
        UI("logo", logo.transform).AddComponent<Image>();
    }

    static void RegisterPrefabs()
    {
        // Weapon and bullet prefabs are not among these; BuildShop registers them when the Game
        // scene is built.
        BuildManagerPrefab();
        BuildMenus();
        BuildJumperPrefab();
        BuildEffects();
        BuildChairHookPrefab();
    }

    // ---------------------------------------------------------------- scenes

    static void BuildLoading()
    {
        // The loading scene is just two behaviour objects; Program.Start runs half a second after
        // it is built.
        Obj("PlayfabLogin").AddComponent<PlayfabLogin>();
        Obj("LoadingScreen").AddComponent<LoadingScreen>();
    }

    static void BuildGame()
    {
        BuildEnvironment();
        BuildCameras();
        BuildShooter();
        BuildMenuCanvas();
        BuildShop();
        // The MenuManager object is made last, after the canvas, shop and world it may look up.
        Obj("MenuManager").AddComponent<MenuManager>();
    }
}
