/*
 * Shows the particle systems as confetti for a fixed time and scales their start size and speed
 * with the main camera's orthographic size. ShowConfetti sets the timer and starts playback.
 * Update counts the timer down and stops every system when it runs out. LateUpdate rescales only
 * while the timer is positive.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleScaleManager : Singleton<ParticleScaleManager>
{
    private float _particleTimer;
    private bool _particlePlaying = false;
    public List<ParticleSystem> _particles = new List<ParticleSystem>();
    private float _normalSize = 1f;
    private float _normalSpeed = 1f;
    public float _factor = 0.02f;
    public float _particleShowingTime = 4f;

    protected override void Awake()
    {
        base.Awake();
        this._particlePlaying = true;
        // Setting the flag to true first lets the stop branch pass its guard, so every system is
        // stopped at startup.
        this.PaticleHadlePlay(true);
        if (this._particles.Count > 0)
        {
            // The first system's values serve as the base for every system.
            this._normalSize = this._particles[0].startSize;
            this._normalSpeed = this._particles[0].startSpeed;
        }
    }

    private void LateUpdate()
    {
        if (this._particleTimer > 0f)
        {
            for (int i = 0; i < this._particles.Count; i++)
            {
                // With base size 1, orthographic size 50 and factor 0.02, the start size becomes
                // 1.
                this._particles[i].startSize = this._normalSize * Camera.main.orthographicSize * _factor;
                this._particles[i].startSpeed = this._normalSpeed * Camera.main.orthographicSize * _factor;
            }
        }
    }

    public void ShowConfetti()
    {
        this._particleTimer = this._particleShowingTime;
        this.PaticleHadlePlay(false);
    }

    private void Update()
    {
        if (this._particleTimer > 0f)
        {
            this._particleTimer -= Time.deltaTime;
            return;
        }
        this.PaticleHadlePlay(true);
    }

    private void PaticleHadlePlay(bool pause = false)
    {
        // Acts only when the requested state differs from the current one, so Update's call every
        // idle frame does nothing after the first stop.
        if ((this._particlePlaying && pause) || (!this._particlePlaying && !pause))
        {
            for (int i = 0; i < this._particles.Count; i++)
            {
                if (!pause)
                {
                    this._particles[i].Play();
                }
                else
                {
                    this._particles[i].Stop();
                }
            }
            this._particlePlaying = !pause;
        }
    }
}
