/*
 * Static registry through which every script reaches the game's shared components as
 * Manager.field. Init keeps this object alive across scene loads and fills part of the registry
 * from its named children. Other fields, such as curtain, are set by their own components; Curtain
 * does this in Start.
 */
using UnityEngine;

public class Manager : MonoBehaviour
{
    public static bool mDevVersion = false;           // WARNING: THIS SHOULD BE FALSE IN RELEASE VERSION EVEN IF THE DEV VERSION WAS ACTIVATED IN THE EDITOR!!!
    public static float mVersion = 1.00f;

    public static MenuManager menuManager;
    public static AudioManager audioManager;
    public static BulletCamera bulletCamera;
    public static Game game;
    public static Spots spots;
    public static BloodSplats bloodSplats;
    public static Points points;
    public static Points_Hit points_hit;
    public static Camera camera;
    public static HoldBreath holdBreath;
    public static Shooter shooter;
    public static Curtain curtain;
    public static ObjectivesPanel objectives;
    public static Camera weaponCamera;
    public static WeaponShop3D weaponShop3D;
    public static Options options;

    public static VideoManager videoManager;

    public static bool devVersion;



    /// <summary>
    /// Children are looked up by exact name, so a renamed child makes the GetComponent call on a
    /// null Find result fail. Options are initialised before they are loaded, and menu music starts
    /// only after AudioManager.Init.
    /// </summary>
    public void Init()
    {
        DontDestroyOnLoad(gameObject);

        audioManager = transform.Find("AudioManager").GetComponent<AudioManager>();
        audioManager.Init();

        bulletCamera = transform.Find("BulletCamera").GetComponent<BulletCamera>();
        game = transform.Find("Game").GetComponent<Game>();
        spots = transform.Find("Spots").GetComponent<Spots>();
        bloodSplats = transform.Find("BloodSplats").GetComponent<BloodSplats>();

        
        options = transform.Find("Options").GetComponent<Options>();
        options.Init();
        options.Load();
        

        videoManager = transform.Find("VideoManager").GetComponent<VideoManager>();
        videoManager.SetVideo(false);


        audioManager.PlayMusic(AudioManager.Music_Type.Menu);

    }
}
