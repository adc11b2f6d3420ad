using UnityEngine;
using System;

public class VideoManager : MonoBehaviour {

    GameObject crowd;

    // Use launch options graphics used on menu scene
    public void SetVideo(bool advancedOnly = false)
    {
        // Basic settings
        if (!advancedOnly)
        {
            int width = int.Parse(Manager.options.GetValue("video_res_width"));
            int height = int.Parse(Manager.options.GetValue("video_res_height"));

            // If resolution is zero, default config was not saved
            if (width == 0 || height == 0)
            {
                width = 1920;
                height = 1080;
                Manager.options.SetValue("video_res_width", width.ToString());
                Manager.options.SetValue("video_res_height", height.ToString());
                Manager.options.Save();
            }

            // The windowed option "true" ends up as the false fullscreen argument.
            bool windowed = false;
            if (Manager.options.GetValue("video_windowed") == "true")
            {
                windowed = true;
            }
            Screen.SetResolution(width, height, !windowed);
        }

        // Advanced settings
        int videoQuality = int.Parse(Manager.options.GetValue("video_quality"));
        SetVideoQualityPreset(videoQuality);

        // Update render texture
        ChangeSkeletonRenderTexture();
    }


    /// <summary>
    /// The old texture is released and a new one at the screen size is given to the camera.
    /// </summary>
    public void ChangeSkeletonRenderTexture()
    {
        // Release old in case it exists
        Camera skeletonCamera = GameObject.Find("CameraSkeleton").GetComponent<Camera>();
        RenderTexture texture = skeletonCamera.targetTexture;
        if (texture != null) {
            texture.Release ();
        }
        // Create new resolution 
        texture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
        skeletonCamera.targetTexture = texture;
    }


    // Use Player prefs to set these options
    public void SetVideoQualityFromPlayerPrefs()
    {
        // SSAO falls back to 3 if the stored value does not parse; the other fields throw on bad
        // input.
        int ssaoOption = 3;
        if (!Int32.TryParse (Manager.options.GetValue ("video_ssao"), out ssaoOption)) {
            ssaoOption = 3;
        }
        SetVideoQuality
        (
            int.Parse(Manager.options.GetValue("video_shadow_qual")),
            int.Parse(Manager.options.GetValue("video_pxl")),
            int.Parse(Manager.options.GetValue("video_tex_qual")),
            int.Parse(Manager.options.GetValue("video_aniso_tex")),
            int.Parse(Manager.options.GetValue("video_ssaa")),
            ssaoOption,
            bool.Parse(Manager.options.GetValue("video_bloom")),
            float.Parse(Manager.options.GetValue("video_terdetail_dst")),
            bool.Parse(Manager.options.GetValue("video_vsync"))
        );
    }

    /// <summary>
    /// shadowDetail selects the whole Unity quality level, and the true flag also applies expensive
    /// changes.
    /// </summary>
    public void SetVideoQuality(int shadowDetail, int pixelLightCount, int texQuality,
        int anisotropicTextures, int ssaaOption, int ssaoOption, 
        bool bloomEnabled, float terrainDetailsDst, bool vsync)
    {
        // ** Entire scene quality **
        QualitySettings.SetQualityLevel(shadowDetail, true);

        // ** Pixel light count **
        QualitySettings.pixelLightCount = pixelLightCount;

        // ** Texture quality **
        QualitySettings.masterTextureLimit = texQuality;

        // ** Anisotropic filtering **
        QualitySettings.anisotropicFiltering = (AnisotropicFiltering)(anisotropicTextures);

        // ** Vsync **
        QualitySettings.vSyncCount = vsync ? 1 : 0;
    }


    /// <summary>
    /// Maps presets 0..3 to quality levels 0, 2, 4, 5 with a shader LOD cap; 4, the advanced page,
    /// applies the stored advanced settings. The crowd is shown only on 2 and 3. Vsync follows the
    /// stored option.
    /// </summary>
    public void SetVideoQualityPreset(int option)
    {
        bool vsync = bool.Parse(Manager.options.GetValue("video_vsync"));

        // The crowd object exists only in some scenes; otherwise any earlier reference is kept.
        if (GameObject.Find("Enviroment/crowd_all") != null)
        {
            crowd = GameObject.Find("Enviroment/crowd_all");
        }

        // ** Shadow detail **
        switch (option)
        {
            case 0:
                QualitySettings.SetQualityLevel(0, true);
                Shader.globalMaximumLOD = 100;
                if (crowd != null) crowd.SetActive(false);
                break;
            case 1:
                QualitySettings.SetQualityLevel(2, true);
                Shader.globalMaximumLOD = 300;
                if (crowd != null) crowd.SetActive(false);
                break;
            case 2:
                QualitySettings.SetQualityLevel(4, true);
                Shader.globalMaximumLOD = 600;
                if (crowd != null) crowd.SetActive(true);
                break;
            case 3:
                QualitySettings.SetQualityLevel(5, true);
                Shader.globalMaximumLOD = 600;
                if (crowd != null) crowd.SetActive(true);
                break;
            case 4:
                SetVideoQualityFromPlayerPrefs();
                break;
        }
        QualitySettings.vSyncCount = vsync ? 1 : 0;
    }
}
