/*
 * Drives the cloud particle system that covers scene transitions. Emission is started at a
 * multiple of the rate read at Start, and lifetime is switched between 3 for transitions and 6 for
 * dialog clouds. After a stop, it polls until the cloud count falls to 80 or below and then raises
 * SkyBecomeClear. A game restart plays a one-second burst.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class CloudsParticles : MonoBehaviour {

    [SerializeField]
    ParticleSystem ps;
    /// <summary>
    /// Used until Start replaces it with the rate authored on the particle system.
    /// </summary>
    float stockEmissionRate = 70;

    public delegate void SkyBecomeClearDelegate();
    public event SkyBecomeClearDelegate SkyBecomeClear;

    IEnumerator waitForClearSky;

    void Start() {
        if (ps == null)
            ps = GetComponent<ParticleSystem>();
        stockEmissionRate = ps.emission.rateOverTimeMultiplier;
    }

    // Subscribed on each enable, since OnDisable unsubscribes.
    void OnEnable() {
        if (GameManager.Instance != null) {
            GameManager.Instance.RestartEvent += OnRestart;
        }
    }

    private void OnDisable() {
        if (GameManager.Instance != null) {
            GameManager.Instance.RestartEvent -= OnRestart;
        }
    }

    public void StartParticles() {
        // No cloud sound plays on the first launch.
        if (SaveManager.Instance.FirstStart == false)
            SoundManager.Instance.PlaySound(AudioClipEnum.CloudsIn);
        AdjustForTransition();
        StartParticles(1f);
    }

    public void StartParticles(float emissionRate) {
        ParticleSystem.EmissionModule em = ps.emission;
        em.enabled = true;
        // The rate is relative to the authored rate. For example, 0.2 emits at 20% of it for
        // dialog clouds.
        em.rateOverTimeMultiplier = stockEmissionRate*emissionRate;
        ps.Play();
    }

    public void StopParticles() { 
        ParticleSystem.EmissionModule em = ps.emission;
        em.enabled = false;
        ps.Stop();

        // Any earlier wait is replaced, so SkyBecomeClear follows the latest stop.
        if (waitForClearSky != null)
            StopCoroutine(waitForClearSky);

        waitForClearSky = WaitForClearSky();

        // A coroutine cannot start on an inactive object. In that case no clear-sky event is
        // raised.
        if (gameObject.activeInHierarchy)
            StartCoroutine(waitForClearSky);
    }

    public IEnumerator StartParticlesForDialog(float delay) {
        yield return new WaitForSeconds(delay);
        ParticleSystem.MainModule main = ps.main;
        main.startLifetimeMultiplier = 6f;
        StartParticles(0.2f);
    }

    public void AdjustForTransition() {
        ParticleSystem.MainModule main = ps.main;
        main.startLifetimeMultiplier = 3f;
    }

    /// <summary>
    /// Ends one frame after the count reaches 80 or fewer.
    /// </summary>
    IEnumerator WaitForClearSky() {//After particles stop, we need to wait for a clear sky. And only after that we load a new scene
        while (ps.particleCount > 80)
            yield return null;
        SkyIsClear();
    }

    void SkyIsClear() {

        if (SkyBecomeClear != null)
            SkyBecomeClear();
    }

    void OnRestart() {
        AdjustForTransition();
        StartParticles();
        // Invoke by name schedules StopParticles one second later.
        Invoke("StopParticles", 1f);
    }
}
