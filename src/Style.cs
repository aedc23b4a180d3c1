/*
 * Holds the shared style asset. At start it sets the transparency vector on the locked chapter
 * materials and applies the saved quality level.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class Style : SingletonPattern<Style>
{
    public StyleScriptableObject style;
    [System.NonSerialized]
    public Color transparent = new Color(1, 1, 1, 0);

    void Start()
    {
        style.chaptersMatTopLocked.SetVector("_TransparencyY", new Vector4(-5.5f, 16, 0, 0));
        style.chaptersMatBottomLocked.SetVector("_TransparencyY", new Vector4(-5.5f, 16, 0, 0));
        UpdateQualitySettings();
    }

    public void UpdateQualitySettings()
    {
        if (SaveManager.Instance != null)
        {
            int qualityLevel = SaveManager.Instance.qualityLevel;
            // Level 1 or higher turns shadows on with lighter ambient occlusion. Level 0 turns
            // shadows off and uses stronger occlusion. The unset default of -1 matches neither
            // branch and leaves the settings as they are.
            if (qualityLevel >= 1)
            {
                QualitySettings.shadows = ShadowQuality.All;
                style.aqueductMaterial.SetFloat("_AO_Strength", .8f);
                style.aqueductMaterial.SetFloat("_LightAttenuation", .95f);
            }

            if (qualityLevel == 0)
            {
                QualitySettings.shadows = ShadowQuality.Disable;
                style.aqueductMaterial.SetFloat("_AO_Strength", 1.1f);
                style.aqueductMaterial.SetFloat("_LightAttenuation", .87f);
            }
        }
    }
}
