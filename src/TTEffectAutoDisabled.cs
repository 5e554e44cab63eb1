/*
 * Hides or destroys a visual effect once its longest non-looping particle system or animation clip
 * has finished, plus a fixed delay. Start measures the effect once through Init, and Update then
 * counts time from each OnEnable. When the timeout is reached, the optional callback runs first.
 * After that the object is destroyed if autodestroy is set, or deactivated unless isShow is true.
 * Because OnEnable resets the timer, a reused (re-enabled) effect starts its countdown again.
 */
using UnityEngine;

public class TTEffectAutoDisabled : MonoBehaviour
{
    //Effect Destroy
    public float m_timeToDespwn = -1f;
    public float delay = 0.5f;
    public System.Action callback;
    public bool autodestroy = false;
    //显示中
    private bool isActive;
    //非主动隐藏中
    public bool isShow;
    //初始化完毕中
    public bool isInit;

    private float m_timer;

    /// <summary>
    /// Runs after the first OnEnable, so Update does nothing until isInit is set here.
    /// </summary>
    void Start()
    {
        Init(false);
    }

    void OnEnable()
    {
        m_timer = 0f;
        isActive = true;
    }

    // Update is called once per frame
    void Update()
    {
        // The isShow field is not checked here, so the callback still fires while isShow is true,
        // but the object stays visible.
        if (!isActive || !isInit) { return; }

        // With the default -1 and a 0.5 delay, an effect with nothing finite to measure gives
        // -0.5, so it never times out.
        if (m_timeToDespwn + delay <= 0f) { return; }

        m_timer += Time.deltaTime;

        //刷新周期大于
        if (m_timer >= m_timeToDespwn + delay)
        {
            isActive = false;
            if (callback != null) { this.callback(); }
            if (autodestroy)
            {
                Destroy(this.gameObject);
            }
            else if (!isShow)
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Can only raise m_timeToDespwn above its inspector value. For example, a particle system with
    /// a 0.2 delay and 1.5 duration gives 1.7, and a 2.0 clip then raises it to 2.0, so the effect
    /// ends at 2.5 seconds.
    /// </summary>
    void Init(bool isEditor)
    {
        ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>(true);

        for (int i = 0; particles != null && i < particles.Length; i++)
        {
            // continue if enable loop
            if (particles[i].main.loop) { continue; }

            float length = particles[i].main.startDelayMultiplier + particles[i].main.duration;

            if (length > m_timeToDespwn)
            {
                m_timeToDespwn = length;
            }
        }

        Animator[] animators = this.GetComponentsInChildren<Animator>(true);

        for (int j = 0; animators != null && j < animators.Length; j++)
        {
            // Animators without a controller have no clips to measure.
            if (animators[j].runtimeAnimatorController == null) { continue; }

            AnimationClip[] animationClips = animators[j].runtimeAnimatorController.animationClips;

            for (int i = 0; animationClips != null && i < animationClips.Length; i++)
            {
                if (animationClips[i] != null && animationClips[i].wrapMode != WrapMode.Loop)
                {
                    float length = animationClips[i].length;

                    if (length > m_timeToDespwn)
                    {
                        m_timeToDespwn = length;
                    }
                }
            }
        }
        isInit = true;
    }
}
