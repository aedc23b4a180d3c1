/*
 * Caps the frame rate at 60 and starts at quality level 1. After 15 seconds it checks a smoothed
 * frame time, drops to quality 0 if frames are slow, and applies the result through Style.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;
using UnityEngine.UI;

public class PerformanceStats : MonoBehaviour
{
    private int frames;
    private float levelTime;
    private float timeAtStartup;

    private float[] ticklist = new float[MAXSAMPLES];
    private float avgUpdateTime; // fast exponential average delta t

    private int tickindex;
	private float ticksum;
	private static int MAXSAMPLES = 100;

    public Text fpsText;

    private float fpsUpdateTime;

    void Start()
    {
        Application.targetFrameRate = 60;
        SaveManager.Instance.qualityLevel = 1;

        Invoke("TestFPS", 15f);
    }
     void Update () {
		fpsUpdateTime = Mathf.Max(0,fpsUpdateTime - Time.deltaTime);
		if(fpsUpdateTime == 0)
		{
			fpsUpdateTime = 1f;//Default time(second)

			frames = 0;
		} else {
			frames ++;
		}

		float smoothlevel = 0.9f;
		// Exponential average that keeps 90% of the old value each frame, so steady 0.05 s frames
		// converge to 0.05.
		avgUpdateTime = (avgUpdateTime*smoothlevel) + Time.deltaTime*(1f-smoothlevel);
		
	}

    void ApplySettings()
    {
        Style.Instance.UpdateQualitySettings();
    }

    public void Restart()
    {
        Time.timeScale = 1f;
    }

    public void TestFPS()
    {
        // 1/20 is 0.05 s, so an average below 20 frames per second lowers quality.
        if (avgUpdateTime > 1.0f / 20)
        {
            SaveManager.Instance.qualityLevel = 0;
        }

        ApplySettings();
    }
}
